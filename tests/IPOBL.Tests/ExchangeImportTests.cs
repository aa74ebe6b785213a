/*
 * Drives the BSE and NSE response-file imports against bids placed in the test database. It checks
 * both the rows each import refuses and the state each import leaves on the bids. Every test makes
 * an offer with IPOData.AddOffer and places one-line bids for new clients through PlaceBid. It
 * then builds the file with Db.File, using the column set the import class exposes, and imports it
 * as an admin user. Bid reads the stored status, bid id and error columns of the first bid line,
 * and Errors flattens the returned log. The last test makes the work table refuse one symbol and
 * expects every import kind to report failure with the IPO11 message.
 */
using System;
using System.Data;
using System.Linq;
using LORVETRO.GenericBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// Exchange response files (J37 BSE, J38 NSE): offers made through IPO and FPOCategory, bids placed through
    /// Transaction.SaveTransaction, the file written as the exchange sends it. Codes X9..., clients X9C..., group X9G.
    /// </summary>
    public class ExchangeImportTests
    {
        #region "Data"
        /// <summary>
        /// The group of every client made in this class. AddClient and Bid's lookups use it
        /// together with the client id.
        /// </summary>
        private const string GROUP = "X9G";

        /// <summary>A new client's online bid of one line (price in paise) through Transaction; gives its application number</summary>
        private static long PlaceBid(string strCode, string strClientId, int nExchange, long nQuantity, double dblPrice, int nOfferType = 1)
        {
            // Each client gets 5,000,000 paise on the IPO product. Its NSE code is N plus the id
            // and its BSE code B plus the id; the OFS rows below use these as UCC, e.g. BX9C9 and
            // NX9C11.
            Db.AddClient(strClientId, GROUP, "First", "PAN" + strClientId, "IN300100", "1" + strClientId, 5000000, $"sNSECode='N{strClientId}'", $"sBSECode='B{strClientId}'");
            // The price is in paise, so the 9500 passed by the tests appears as 95.00 in the
            // files.
            return IPOData.Place(IPOData.NewBid(strCode, strClientId, GROUP, nQuantity, dblPrice, nExchange: nExchange), nOfferType.ToString()).ApplicationNo;
        }

        /// <summary>Status, bid id, error code and error text of the bid (its first line)</summary>
        private static string Bid(string strCode, long lApplicationNo)
        {
            return string.Join("|", Db.Query("SELECT t.nBidStatus, d.sBidId, d.sErrorCode, d.sErrorText FROM tblIPOTransaction t JOIN tblIPOBidDetails d"
                + " ON d.nTransactionNo = t.nTransactionNo AND d.nBidLineNo = 1 WHERE t.sIPOCode = '" + strCode + "' AND t.nApplicationNo = " + lApplicationNo).Rows[0].ItemArray);
        }

        private static string[] Errors(GenericResponse objResponse)
        {
            // Flattens each refused row to application number, order number and message.
            return objResponse.ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["ApplicationNo"] + "|" + dr["OrderNo"] + "|" + dr["ErrorMessage"]).ToArray();
        }
        #endregion

        #region "BSE (J37)"
        /// <summary>Symbol, application no, client type, name, depository, DP id, beneficiary, quantity, cut-off, price, cheque flag, amount,
        /// cheque no, PAN, bank, location, account, bid id, action code</summary>
        private static string BseRow(string strCode, object objApplicationNo, string strBidId, string strAction = "N")
        {
            // Field 18 is the exchange's bid id and field 19 the action code. The PAN and
            // beneficiary fields differ from those of the placed clients, yet the success tests
            // expect the bids to be matched.
            return strCode + "|" + objApplicationNo + "|IND|First|NSDL|IN300100|12345678|50|N|95.00|N|4750||PANX|HDFC|MUM||" + strBidId + "|" + strAction;
        }

        [Fact]
        public void BseResponseFileConfirmsTheBidsAndLogsTheUnknownApplication()
        {
            IPOData.AddOffer("X9BSE", "R,1000,1999", 1, 1);
            // Exchange 3 is BSE in this test database.
            long lFirst = PlaceBid("X9BSE", "X9C1", 3, 50, 9500);
            long lSecond = PlaceBid("X9BSE", "X9C2", 3, 50, 9500);

            // Application 5555 belongs to no bid of the offer, so it is the only row logged. The
            // last argument selects the success layout.
            GenericResponse objResponse = new BSE(Db.Connection).ImportTranstaction(Db.File(BSE.TotalColumnS, '|', BseRow("X9BSE", lFirst, "2025000001"),
                BseRow("X9BSE", lSecond, "2025000002"), BseRow("X9BSE", 5555, "2025000003")), Db.Admin("X9ADM11"), true, (int)IPOEnums.FailSuccessBid.SUCCESS);

            Assert.Equal(new[] { "5555|2025000003|Application number not found for the IPO" }, Errors(objResponse));
            // The bid is expected to have status 2, the exchange's bid id stored, and no error.
            Assert.Equal("2|2025000001||", Bid("X9BSE", lFirst));
            Assert.Equal("2|2025000002||", Bid("X9BSE", lSecond));
        }

        [Fact]
        public void BseFailureFileRejectsTheBidWithTheDescriptionOfItsErrorCode()
        {
            IPOData.AddOffer("X9BSF", "R,1000,1999", 1, 1);
            // X9B01 is put in the BSE error-code master so that the failure import can take its
            // description from there.
            new ExchangeErrorCode(Db.Connection) { Exchange = "3", ErrorCode = "X9B01", ErrorDescp = "Beneficiary account not found" }.SubmitExchError("A");
            long lFirst = PlaceBid("X9BSF", "X9C3", 3, 50, 9500);
            long lSecond = PlaceBid("X9BSF", "X9C4", 3, 50, 9500);

            // The failure layout adds an error-code column after the action code. The second row
            // leaves that column empty.
            GenericResponse objResponse = new BSE(Db.Connection).ImportTranstaction(Db.File(BSE.TotalColumnF, '|', BseRow("X9BSF", lFirst, "", "N") + "|X9B01",
                BseRow("X9BSF", lSecond, "", "N") + "|"), Db.Admin("X9ADM12"), true, (int)IPOEnums.FailSuccessBid.FAILED);

            // The row with an empty code is refused with a message ending in " | ".
            Assert.Equal(new[] { lSecond + "||Error Text not provided | " }, Errors(objResponse));
            // The first bid gets status 4, no bid id, code X9B01, and the description from the
            // master.
            Assert.Equal("4||X9B01|Beneficiary account not found", Bid("X9BSF", lFirst));
            // The refused row left the second bid untouched at status 1.
            Assert.Equal("1|||", Bid("X9BSF", lSecond));
        }

        [Fact]
        public void BseOfsFileFindsTheBidsByUccAndReportsTheRefusedRows()
        {
            // The OFS import finds bids by UCC, quantity and price, not by application number.
            IPOData.AddOffer("X9BOFS", "R,1000,1999", (int)IPOEnums.enOfferType.OFS, 1);
            long lFirst = PlaceBid("X9BOFS", "X9C9", 3, 50, 9500, (int)IPOEnums.enOfferType.OFS);
            long lSecond = PlaceBid("X9BOFS", "X9C10", 3, 50, 9500, (int)IPOEnums.enOfferType.OFS);

            // symbol, category, client/CP code, UCC, custodian clearing code, quantity, price, margin, bid id, action code
            GenericResponse objResponse = new BSE(Db.Connection).ImportTranstactionOFS(Db.File(BSE.TotalColumnOFS_S, '|', "X9BOFS|IND|CP9|BX9C9|CC|50|95.00|1|2025000301|N",
                "X9BOFS|IND|CP9|BX9C99|CC|50|95.00|1|2025000302|N", "X9BOFS||CP9|BX9C10|CC|50|95.005|1|2025000303|N"), Db.Admin("X9ADM13"), true, (int)IPOEnums.FailSuccessBid.SUCCESS);

            // The third row fails two rules, and both messages are joined in one entry. That entry
            // comes before the lookup failure of UCC BX9C99, which has no bid.
            Assert.Equal(new[] { "X9BOFS|BX9C10|2025000303|Category not provided | Price should have max 2 decimals | ",
                "X9BOFS|BX9C99|2025000302|No bid of UCC BX9C99 for 50 at 95.00 found for the offer" },
                objResponse.ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["Symbol"] + "|" + dr["UCC"] + "|" + dr["OrderNo"] + "|" + dr["ErrorMessage"]));
            Assert.Equal("2|2025000301||", Bid("X9BOFS", lFirst));
            // The second client's only row was refused, so its bid keeps status 1 and no bid id.
            Assert.Equal("1|||", Bid("X9BOFS", lSecond));
        }
        #endregion

        #region "NSE (J38)"
        /// <summary>Symbol, application no, category, name, depository, DP id, beneficiary, quantity, cut-off, price, cheque flag, margin,
        /// cheque no, PAN, bank, location, reference no, order no, action, user</summary>
        private static string NseRow(string strCode, object objApplicationNo, string strOrderNo)
        {
            return strCode + "|" + objApplicationNo + "|IND|First|NSDL|IN300100|12345678|50|N|95.00|N|4750||PANX|HDFC|MUM||" + strOrderNo + "|N|X9USER";
        }

        [Fact]
        public void NseResponseFileConfirmsTheBidsAndLogsTheUnknownApplication()
        {
            IPOData.AddOffer("X9NSE", "R,1000,1999", 1, 1);
            // Exchange 1 is NSE in this test database.
            long lFirst = PlaceBid("X9NSE", "X9C5", 1, 50, 9500);
            long lSecond = PlaceBid("X9NSE", "X9C6", 1, 50, 9500);

            // For NSE the order number takes the place of the BSE bid id and is stored in the bid
            // id column.
            GenericResponse objResponse = new NSE(Db.Connection).ImportTranstaction(Db.File(NSE.TotalColumnS, '|', NseRow("X9NSE", lFirst, "1100000000000001"),
                NseRow("X9NSE", lSecond, "1100000000000002"), NseRow("X9NSE", 5555, "1100000000000003")), Db.Admin("X9ADM21"), true, (int)IPOEnums.FailSuccessBid.SUCCESS);

            Assert.Equal(new[] { "5555|1100000000000003|Application number not found for the IPO" }, Errors(objResponse));
            Assert.Equal("2|1100000000000001||", Bid("X9NSE", lFirst));
            Assert.Equal("2|1100000000000002||", Bid("X9NSE", lSecond));
        }

        [Fact]
        public void NsePostIssueFileTakesTheExchangeErrorCodes()
        {
            IPOData.AddOffer("X9NPI", "R,1000,1999", 1, 1);
            // X9N01 is in the NSE master; X9N99 is not.
            new ExchangeErrorCode(Db.Connection) { Exchange = "1", ErrorCode = "X9N01", ErrorDescp = "DP id not active" }.SubmitExchError("A");
            long lFirst = PlaceBid("X9NPI", "X9C7", 1, 50, 9500);
            long lSecond = PlaceBid("X9NPI", "X9C8", 1, 50, 9500);

            // market type, buy/sell, symbol, series, quantity, price, margin, application no, cheque no, PAN, category, depository, DP id,
            // beneficiary, action, order no, user, remarks, error code
            GenericResponse objResponse = new NSE(Db.Connection).PIImportTranstaction(Db.File(NSE.TotalColumnsPIModifyBid, '|',
                "RL|B|X9NPI|EQ|50|95.00|4750|" + lFirst + "||PANX|IND|NSDL|IN300100|12345678|N|1100000000000011|X9USER|DP check|X9N01",
                "RL|B|X9NPI|EQ|50|95.00|4750|" + lSecond + "||PANX|IND|NSDL|IN300100|12345678|N|1100000000000012|X9USER|unknown code|X9N99",
                "RL|B|X9NPI|EQ|50|95.00|4750|" + lSecond + "||PANX|IND|NSDL|IN300100|12345678|N|1100000000000013|X9USER||"), Db.Admin("X9ADM22"), 1);

            // Only the row with an empty error code is refused, with the rule message ending in "
            // | ".
            Assert.Equal(new[] { lSecond + "|1100000000000013|ErrorCode not provided | " }, Errors(objResponse));
            // For a code found in the master, the master's description replaces the file's remark
            // "DP check".
            Assert.Equal("4||X9N01|DP id not active", Bid("X9NPI", lFirst));
            // The unknown code X9N99 is still stored, with the row's remark as its text. The
            // refused third row leaves the bid as the second row set it.
            Assert.Equal("4||X9N99|unknown code", Bid("X9NPI", lSecond));
        }

        [Fact]
        public void NseOfsFileConfirmsTheBidAndReportsTheRefusedRows()
        {
            IPOData.AddOffer("X9NOFS", "R,1000,1999", (int)IPOEnums.enOfferType.OFS, 1);
            // Only the first client places a bid; UCC NX9C12 in the second file row has none.
            long lFirst = PlaceBid("X9NOFS", "X9C11", 1, 50, 9500, (int)IPOEnums.enOfferType.OFS);

            // book type, buy/sell, symbol, series, quantity, price, pro/cli, UCC, client/CP code, block collateral, order no, error code
            GenericResponse objResponse = new NSE(Db.Connection).ImportTranstactionOFS(Db.File(NSE.TotalColumnsOFSNewBid, '|',
                "RL|B|X9NOFS|EQ|50|95.00|CLI|NX9C11|CP9|N|1100000000000301|", "RL|B|X9NOFS|EQ|50|95.005|CLI|NX9C12|CP9|N|1100000000000302|"),
                Db.Admin("X9ADM23"), true, (int)IPOEnums.FailSuccessBid.SUCCESS);

            // The log row repeats the file's symbol, client/CP code, UCC, quantity, price and
            // order number before the message. Only the decimals rule is reported, although the
            // UCC has no bid either.
            Assert.Equal(new[] { "X9NOFS|CP9|NX9C12|50|95.005|1100000000000302|Price should have max 2 decimals | " },
                objResponse.ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => string.Join("|", dr.ItemArray)));
            // The row matching UCC NX9C11 at 50 for 95.00 gives the bid status 2 and stores the
            // order number as its bid id.
            Assert.Equal("2|1100000000000301||", Bid("X9NOFS", lFirst));
        }
        #endregion

        #region "Failures"
        /// <summary>
        /// A file that the database fails to take (its rows refused by the work table for symbol X9FAIL) is reported as not imported
        /// </summary>
        [Fact]
        public void ImportsThatFailInTheDatabaseAreReportedAsFailed()
        {
            // The trigger refuses any row with symbol X9FAIL written to the import work table.
            // Every import below uses that symbol, and the application numbers 7001 to 7005 belong
            // to no bid.
            Db.Execute("CREATE OR REPLACE TRIGGER trgX9ImportWorkFails BEFORE INSERT ON tblIPOImportWork FOR EACH ROW"
                + " IF NEW.sSymbol = 'X9FAIL' THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Disk full'; END IF");
            // This value selects the success layouts; the PI imports take their own last argument
            // instead.
            int nSuccess = (int)IPOEnums.FailSuccessBid.SUCCESS;
            GenericResponse[] arrResponses =
            {
                new BSE(Db.Connection).ImportTranstaction(Db.File(BSE.TotalColumnS, '|', BseRow("X9FAIL", 7001, "2025000901")), Db.Admin("X9ADM31"), true, nSuccess),
                new BSE(Db.Connection).PIImportTranstaction(Db.File(BSE.TotalColumnPIF, '|', BseRow("X9FAIL", 7002, "2025000902")), Db.Admin("X9ADM31"), nSuccess),
                new BSE(Db.Connection).ImportTranstactionOFS(Db.File(BSE.TotalColumnOFS_S, '|', "X9FAIL|IND|CP9|BX9C9|CC|50|95.00|1|2025000903|N"),
                    Db.Admin("X9ADM31"), true, nSuccess),
                new NSE(Db.Connection).ImportTranstaction(Db.File(NSE.TotalColumnS, '|', NseRow("X9FAIL", 7004, "1100000000000904")), Db.Admin("X9ADM32"), true, nSuccess),
                new NSE(Db.Connection).PIImportTranstaction(Db.File(NSE.TotalColumnsPIModifyBid, '|',
                    "RL|B|X9FAIL|EQ|50|95.00|4750|7005||PANX|IND|NSDL|IN300100|12345678|N|1100000000000905|X9USER||X9N01"), Db.Admin("X9ADM32"), 1),
                new NSE(Db.Connection).ImportTranstactionOFS(Db.File(NSE.TotalColumnsOFSNewBid, '|', "RL|B|X9FAIL|EQ|50|95.00|CLI|NX9C11|CP9|N|1100000000000906|"),
                    Db.Admin("X9ADM32"), true, nSuccess)
            };

            // Each of the six responses is expected to be False with only the IPO11 message, so
            // the database error is reported rather than thrown.
            Assert.All(arrResponses, objResponse => Assert.Equal("False|" + MsgManager.GetMsgCodeValue("IPO11"),
                objResponse.ResponseStatus + "|" + string.Join("|", objResponse.Messages)));
        }
        #endregion
    }
}
