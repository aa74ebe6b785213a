using System;
using System.Data;
using System.Linq;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using MySqlConnector;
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
        private const string GROUP = "X9G";

        /// <summary>An offer (lot 50, Rs 90-95, retail) whose symbol is its code on both exchanges</summary>
        private static void NewOffer(string strCode, int nOfferType = 1)
        {
            IPO objIPO = IPOData.NewIPO(strCode);
            objIPO.OfferType = nOfferType;
            objIPO.ExchangeDetails = "1," + strCode + "#3," + strCode;
            objIPO.ApplnNoDetails = "R,1000,1999";
            Assert.True(objIPO.AddUpdateIPO("").ResponseStatus);
            FPOCategory objCategory = new FPOCategory(Db.Connection)
            {
                OfferCode = strCode, OfferCategory = 1, StartDate = DateTime.Today.AddDays(-1), EndDate = DateTime.Today.AddDays(3).AddHours(17),
                FloorPrice = 90, CapPrice = 95, MaxAmt = 200000, MaxBidQtyLots = 4, BidModification = 1, BidPriceModification = 1, BidQtyModification = 1,
                BidTypeManual = true, BidTypeCutOff = true, BidCancellation = 1, WalkinRevisionAllowed = 1, Mode = "A", Modifiedby = "admin"
            };
            Assert.True(objCategory.AddUpdateFPO(strCode).ResponseStatus);
        }

        /// <summary>A registered client with a demat account and funds for IPOs (product 7); no job of this layer registers clients</summary>
        private static void NewClient(string strClientId)
        {
            Db.Execute("INSERT INTO tblWAClientMaster (sLoginUserId, sLoginGroupId, sFName, sLName, sPAN, sNSECode, sBSECode, sClientTypeCode, nProductAllowed)"
                + " VALUES ('" + strClientId + "', '" + GROUP + "', 'First', '" + strClientId + "', 'PAN" + strClientId + "', 'N" + strClientId + "', 'B" + strClientId + "', 'IND', 4);"
                + "INSERT INTO tblWAClientDPDetails SELECT nWAUserId, 'IN300100', '1" + strClientId + "', 1, 'NSDL DP One' FROM tblWAClientMaster WHERE sLoginUserId = '" + strClientId + "';"
                + "INSERT INTO tblPGTransaction (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTxnType) VALUES ('DEP', '" + strClientId + "', '" + GROUP + "', 7, 5000000, 'DEP')");
        }

        /// <summary>Places a new online bid of one line (price in paise) through Transaction and gives its application number</summary>
        private static long PlaceBid(string strCode, string strClientId, int nExchange, long nQuantity, double dblPrice, int nOfferType = 1)
        {
            NewClient(strClientId);
            Transaction objBid = new Transaction(Db.Connection);
            Assert.True(objBid.User.GetRegisteredClientDetails(strClientId, GROUP, Db.Connection, Db.Connection).ResponseStatus);
            objBid.User.IPOCategoryCode = 1;
            objBid.User.DPId = objBid.User.BeneficiaryDetails.Rows[0]["sDPId"].ToString();
            objBid.User.BeneficiaryId = objBid.User.BeneficiaryDetails.Rows[0]["sClientBeneficiaryId"].ToString();
            objBid.IPOCode = strCode;
            objBid.BidMode = (int)IPOEnums.BidAction.Add;
            objBid.BidType = 1;
            objBid.PaymentMode = (int)IPOEnums.IPOPaymentMode.Online;
            objBid.Exchange = nExchange;
            objBid.BidEnteredByClientId = strClientId;
            objBid.BidEnteredByGroupId = GROUP;
            objBid.Quantity1 = nQuantity;
            objBid.Price1 = dblPrice;
            objBid.BidIdCutOffFlag1 = "N";
            objBid.TotalBids = 1;
            objBid.BestBid = 1;
            objBid.BestBidAmount = objBid.MarginAmount = objBid.PayableAmount = objBid.BidAmount = nQuantity * dblPrice;
            GenericResponse objPlaced = objBid.SaveTransaction(false, false, nOfferType.ToString());
            Assert.True(objPlaced.ResponseStatus, string.Join(";", objPlaced.Messages));
            return Convert.ToInt64(objPlaced.ResponseDataset.Tables[0].Rows[0]["nApplicationNo"]);
        }

        private static AdminUser Admin(string strAdminId)
        {
            Db.Execute("INSERT IGNORE INTO tblWAAdminUser (sAdminUserId) VALUES ('" + strAdminId + "')");
            return new AdminUser(strAdminId);
        }

        /// <summary>A response file as the caller parses it: one column a field, the fields of a row separated by |</summary>
        private static DataTable File(int nColumns, params string[] arrRows)
        {
            DataTable dt = new DataTable();
            for (int i = 0; i < nColumns; i++)
                dt.Columns.Add("C" + i);
            foreach (string strRow in arrRows)
                dt.Rows.Add(strRow.Split('|'));
            return dt;
        }

        /// <summary>Status, bid id, error code and error text of the bid (its first line)</summary>
        private static string Bid(string strCode, long lApplicationNo)
        {
            using (MySqlConnection conn = new MySqlConnection(Db.Connection))
            {
                DataTable dt = new DataTable();
                new MySqlDataAdapter("SELECT t.nBidStatus, d.sBidId, d.sErrorCode, d.sErrorText FROM tblIPOTransaction t JOIN tblIPOBidDetails d"
                    + " ON d.nTransactionNo = t.nTransactionNo AND d.nBidLineNo = 1 WHERE t.sIPOCode = '" + strCode + "' AND t.nApplicationNo = " + lApplicationNo, conn).Fill(dt);
                return string.Join("|", dt.Rows[0].ItemArray);
            }
        }

        private static string[] Errors(GenericResponse objResponse)
        {
            return objResponse.ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["ApplicationNo"] + "|" + dr["OrderNo"] + "|" + dr["ErrorMessage"]).ToArray();
        }
        #endregion

        #region "BSE (J37)"
        /// <summary>Symbol, application no, client type, name, depository, DP id, beneficiary, quantity, cut-off, price, cheque flag, amount,
        /// cheque no, PAN, bank, location, account, bid id, action code</summary>
        private static string BseRow(string strCode, object objApplicationNo, string strBidId, string strAction = "N")
        {
            return strCode + "|" + objApplicationNo + "|IND|First|NSDL|IN300100|12345678|50|N|95.00|N|4750||PANX|HDFC|MUM||" + strBidId + "|" + strAction;
        }

        [Fact]
        public void BseResponseFileConfirmsTheBidsAndLogsTheUnknownApplication()
        {
            NewOffer("X9BSE");
            long lFirst = PlaceBid("X9BSE", "X9C1", 3, 50, 9500);
            long lSecond = PlaceBid("X9BSE", "X9C2", 3, 50, 9500);

            GenericResponse objResponse = new BSE(Db.Connection).ImportTranstaction(File(BSE.TotalColumnS, BseRow("X9BSE", lFirst, "2025000001"),
                BseRow("X9BSE", lSecond, "2025000002"), BseRow("X9BSE", 5555, "2025000003")), Admin("X9ADM11"), true, (int)IPOEnums.FailSuccessBid.SUCCESS);

            Assert.Equal(new[] { "5555|2025000003|Application number not found for the IPO" }, Errors(objResponse));
            Assert.Equal("2|2025000001||", Bid("X9BSE", lFirst));
            Assert.Equal("2|2025000002||", Bid("X9BSE", lSecond));
        }

        [Fact]
        public void BseFailureFileRejectsTheBidWithTheDescriptionOfItsErrorCode()
        {
            NewOffer("X9BSF");
            new ExchangeErrorCode(Db.Connection) { Exchange = "3", ErrorCode = "X9B01", ErrorDescp = "Beneficiary account not found" }.SubmitExchError("A");
            long lFirst = PlaceBid("X9BSF", "X9C3", 3, 50, 9500);
            long lSecond = PlaceBid("X9BSF", "X9C4", 3, 50, 9500);

            GenericResponse objResponse = new BSE(Db.Connection).ImportTranstaction(File(BSE.TotalColumnF, BseRow("X9BSF", lFirst, "", "N") + "|X9B01",
                BseRow("X9BSF", lSecond, "", "N") + "|"), Admin("X9ADM12"), true, (int)IPOEnums.FailSuccessBid.FAILED);

            Assert.Equal(new[] { lSecond + "||Error Text not provided | " }, Errors(objResponse));
            Assert.Equal("4||X9B01|Beneficiary account not found", Bid("X9BSF", lFirst));
            Assert.Equal("1|||", Bid("X9BSF", lSecond));
        }

        [Fact]
        public void BseOfsFileFindsTheBidsByUccAndReportsTheRefusedRows()
        {
            NewOffer("X9BOFS", (int)IPOEnums.enOfferType.OFS);
            long lFirst = PlaceBid("X9BOFS", "X9C9", 3, 50, 9500, (int)IPOEnums.enOfferType.OFS);
            long lSecond = PlaceBid("X9BOFS", "X9C10", 3, 50, 9500, (int)IPOEnums.enOfferType.OFS);

            // symbol, category, client/CP code, UCC, custodian clearing code, quantity, price, margin, bid id, action code
            GenericResponse objResponse = new BSE(Db.Connection).ImportTranstactionOFS(File(BSE.TotalColumnOFS_S, "X9BOFS|IND|CP9|BX9C9|CC|50|95.00|1|2025000301|N",
                "X9BOFS|IND|CP9|BX9C99|CC|50|95.00|1|2025000302|N", "X9BOFS||CP9|BX9C10|CC|50|95.005|1|2025000303|N"), Admin("X9ADM13"), true, (int)IPOEnums.FailSuccessBid.SUCCESS);

            Assert.Equal(new[] { "X9BOFS|BX9C10|2025000303|Category not provided | Price should have max 2 decimals | ",
                "X9BOFS|BX9C99|2025000302|No bid of UCC BX9C99 for 50 at 95.00 found for the offer" },
                objResponse.ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["Symbol"] + "|" + dr["UCC"] + "|" + dr["OrderNo"] + "|" + dr["ErrorMessage"]));
            Assert.Equal("2|2025000301||", Bid("X9BOFS", lFirst));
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
            NewOffer("X9NSE");
            long lFirst = PlaceBid("X9NSE", "X9C5", 1, 50, 9500);
            long lSecond = PlaceBid("X9NSE", "X9C6", 1, 50, 9500);

            GenericResponse objResponse = new NSE(Db.Connection).ImportTranstaction(File(NSE.TotalColumnS, NseRow("X9NSE", lFirst, "1100000000000001"),
                NseRow("X9NSE", lSecond, "1100000000000002"), NseRow("X9NSE", 5555, "1100000000000003")), Admin("X9ADM21"), true, (int)IPOEnums.FailSuccessBid.SUCCESS);

            Assert.Equal(new[] { "5555|1100000000000003|Application number not found for the IPO" }, Errors(objResponse));
            Assert.Equal("2|1100000000000001||", Bid("X9NSE", lFirst));
            Assert.Equal("2|1100000000000002||", Bid("X9NSE", lSecond));
        }

        [Fact]
        public void NsePostIssueFileTakesTheExchangeErrorCodes()
        {
            NewOffer("X9NPI");
            new ExchangeErrorCode(Db.Connection) { Exchange = "1", ErrorCode = "X9N01", ErrorDescp = "DP id not active" }.SubmitExchError("A");
            long lFirst = PlaceBid("X9NPI", "X9C7", 1, 50, 9500);
            long lSecond = PlaceBid("X9NPI", "X9C8", 1, 50, 9500);

            // market type, buy/sell, symbol, series, quantity, price, margin, application no, cheque no, PAN, category, depository, DP id,
            // beneficiary, action, order no, user, remarks, error code
            GenericResponse objResponse = new NSE(Db.Connection).PIImportTranstaction(File(NSE.TotalColumnsPIModifyBid,
                "RL|B|X9NPI|EQ|50|95.00|4750|" + lFirst + "||PANX|IND|NSDL|IN300100|12345678|N|1100000000000011|X9USER|DP check|X9N01",
                "RL|B|X9NPI|EQ|50|95.00|4750|" + lSecond + "||PANX|IND|NSDL|IN300100|12345678|N|1100000000000012|X9USER|unknown code|X9N99",
                "RL|B|X9NPI|EQ|50|95.00|4750|" + lSecond + "||PANX|IND|NSDL|IN300100|12345678|N|1100000000000013|X9USER||"), Admin("X9ADM22"), 1);

            Assert.Equal(new[] { lSecond + "|1100000000000013|ErrorCode not provided | " }, Errors(objResponse));
            Assert.Equal("4||X9N01|DP id not active", Bid("X9NPI", lFirst));
            Assert.Equal("4||X9N99|unknown code", Bid("X9NPI", lSecond));
        }
        #endregion
    }
}
