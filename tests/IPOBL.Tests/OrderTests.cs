/*
 * Tests the order side of the offers. ValidateBulkOrder checks bulk bid files and SubmitBulkOrder
 * places them; the order books read placed bids back; IPOTransaction writes them to CSV exports.
 * OrderData sets up each test's offer (NewOffer), its clients (NewClient) and the offer as loaded
 * (Offer). Every bulk call takes Offer's two IPO objects, and Lookups supplies the check's
 * reference tables. Both bulk calls answer with a DataSet: table 0 holds accepted rows, table 1
 * holds refused rows with ClientID and ErrorMessage. Funds and stored bid amounts are in paise;
 * the books and exports show rupees.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using LORVETRO.GenericBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// Offers, client types and ASBA bank mappings made through their jobs, bids placed through Transaction; clients, their DP
    /// accounts and funds (which no job of this layer makes) written straight in. Clients sit in group G1, the group of the offers' range R
    /// </summary>
    internal static class OrderData
    {
        /// <summary>
        /// The group of every NewClient client, used by the bulk files and the fund look-up.
        /// </summary>
        public const string Group = "G1";

        /// <summary>An offer open today: lot 50 shares; retail (at most 40 lots, Rs 2 lakh) and NIB, band 90-95 (or as given) with full margin;
        /// client type IND mapped</summary>
        public static void NewOffer(string strCode, double dblTick = 1, double dblFloor = 90, double dblCap = 95)
        {
            // Starts from NewIPO's offer and changes only the tick size and band, so the master
            // and both categories share one band.
            IPO objIPO = IPOData.NewIPO(strCode);
            objIPO.TickSize = dblTick;
            objIPO.MinPrice = dblFloor;
            objIPO.MaxPrice = dblCap;
            Assert.True(objIPO.AddUpdateIPO("").ResponseStatus);
            foreach (int nCategory in new[] { 1, 2 })
            {
                FPOCategory objCategory = IPOData.NewCategory(strCode, nCategory);
                // The categories close with the offer, at 17:00 five days ahead, instead of
                // NewCategory's three days.
                objCategory.EndDate = DateTime.Today.AddDays(5).AddHours(17);
                objCategory.FloorPrice = dblFloor;
                objCategory.CapPrice = dblCap;
                // Retail is capped at 40 lots, so a file row asking 41 is refused.
                objCategory.MaxBidQtyLots = nCategory == 1 ? 40 : 0;
                objCategory.MinMarginFlag = "1";
                objCategory.MinMargin = 100;
                objCategory.DiscountFlag = "0";
                Assert.True(objCategory.AddUpdateFPO(strCode).ResponseStatus);
            }
            // Maps client type IND to the offer; Lookups lists IND as the only client type.
            Assert.True(new ClientType(Db.Connection).SaveInstrTypeClientType(strCode, "IPO", "IND", "", 1, "", "", "A").ResponseStatus);
        }

        /// <summary>A registered client of group G1 with its default DP account and IPO funds (paise)</summary>
        public static void NewClient(string strClientId, string strPAN, long lPaise, string strMobile = "")
        {
            // The DP id is the one Lookups lists. The beneficiary id is "1" + the PAN's four
            // characters from index 5 + "0008", so "OBKVA1001K" gives "110010008"; a PAN shorter
            // than nine characters makes Substring throw. The email is the lower-cased client id.
            Db.AddClient(strClientId, Group, "Meera", strPAN, "IN300126", "1" + strPAN.Substring(5, 4) + "0008", lPaise, "sAddress1='Fort, Mumbai'",
                "bMobileNo=" + Db.Packed(strMobile), "bEmailId=" + Db.Packed(strClientId.ToLower() + "@mail.in"));
        }

        public static double Balance(string strClientId)
        {
            // The client's remaining funds in group G1, in the same paise NewClient was given, so
            // a bid's blocked amount shows as the drop from that figure.
            return new RMSComp.clsFundAllocation().ProductBalance(Db.Connection, strClientId, 7, Group);
        }

        /// <summary>The offer as the bid screens load it: master (first) and category details (second)</summary>
        public static IPO[] Offer(string strCode)
        {
            // Two objects because each load fills its own members: GetIPOCommonDetails fills the
            // master and its tables, GetIPOBrokerSpecificDetails fills the category details such
            // as IPODetails.
            IPO objIPO = new IPO(Db.Connection);
            Assert.True(objIPO.GetIPOCommonDetails(strCode).ResponseStatus);
            IPO objSpIPO = new IPO(Db.Connection);
            Assert.True(objSpIPO.GetIPOBrokerSpecificDetails(strCode).ResponseStatus);
            return new[] { objIPO, objSpIPO };
        }

        /// <summary>Places an online bid of one line (lots of 50 shares at a price in rupees) for a registered client, as the bid
        /// screen does; the bid comes back with its application and transaction numbers</summary>
        public static Transaction PlaceBid(string strCode, string strClientId, long lLots, double dblPrice, int nCategory = 1)
        {
            // Lots become shares at 50 a lot and rupees become paise, e.g. 2 lots at 95 give 100
            // shares at 9500, an amount of 950000.
            return IPOData.Place(IPOData.NewBid(strCode, strClientId, Group, lLots * 50, dblPrice * 100, nCategory));
        }

        /// <summary>Modifies a placed bid to new lots and price, as the modification screen does</summary>
        public static GenericResponse ModifyBid(Transaction objBid, long lLots, double dblPrice)
        {
            IPOData.ToModification(objBid, lLots * 50, dblPrice * 100);
            // Returns the save's answer unasserted, so a test can check a refused modification.
            return objBid.SaveTransaction(false, false, "1");
        }

        /// <summary>
        /// The 28 bulk-file columns in file order; File assigns each row's fields to them by
        /// position.
        /// </summary>
        private static readonly string[] arrFileColumns = { "GroupID", "ClientID", "DPID", "BeneficiaryId", "ClientType", "ClientName", "PAN", "Address",
            "Broker", "SubBroker", "ExApplnNo", "IPOCategory", "ApplnType", "Bid1Lots", "Bid2Lots", "Bid3Lots", "Bid1Price", "Bid2Price", "Bid3Price", "ChequeNo",
            "ChequeDate", "BankId", "MICRNo", "MappingType", "ASBALocationCode", "ASBABANKCode", "ASBABANKBranch", "AccountNumber" };

        /// <summary>A bulk bid file of registered clients (group G1): "client,category,application type,lots,price" a row, then
        /// optionally the cheque (number, date, bank, MICR) and ASBA fields (mapping type, location, bank, branch, account)</summary>
        public static DataTable BulkFile(params string[] arrRows)
        {
            // Fits the short row into the full layout: G1 and the client, nine blanks up to
            // ExApplnNo, then category, application type and Bid1Lots, two blank lot columns,
            // Bid1Price, two blank price columns, and any fields after the price from ChequeNo on.
            // For example, "O8S1,R,M,2,95" becomes "G1,O8S1,,,,,,,,,,R,M,2,,,95,,,".
            return File(arrRows.Select(strRow => "G1," + strRow.Split(',')[0] + ",,,,,,,,,," + string.Join(",", strRow.Split(',').Skip(1).Take(3)) + ",,,"
                + strRow.Split(',')[4] + ",,," + string.Join(",", strRow.Split(',').Skip(5))).ToArray());
        }

        /// <summary>A bulk bid file with all its columns, comma-separated in the file's order</summary>
        public static DataTable File(params string[] arrRows)
        {
            return Db.File(arrFileColumns, ',', arrRows);
        }

        /// <summary>The bids of an offer as the bid table holds them, by application number</summary>
        public static DataTable Bids(string strCode)
        {
            // Reads the table directly, so amounts are in paise as stored.
            return Db.Query("SELECT * FROM tblIPOTransaction WHERE sIPOCode = '" + strCode + "' ORDER BY nApplicationNo");
        }

        /// <summary>The screen's look-ups that the bulk check reads: the offer's banks and categories, the DPs and client types</summary>
        public static DataSet Lookups(string strCode, IPO objIPO)
        {
            // The check finds its tables by these names; with one missing, rows are refused, as a
            // test below shows.
            DataSet dsLookups = new DataSet();
            // Copied so the table can join this DataSet whichever DataSet owns the loaded one, and
            // edits here leave the offer untouched.
            DataTable dtBanks = objIPO.Bank.Copy();
            dtBanks.TableName = "BankList";
            dsLookups.Tables.Add(dtBanks);
            DataTable dtDPs = new DataTable("DPList");
            dtDPs.Columns.Add("sDPId");
            // Only the DP that NewClient gives its clients is known.
            dtDPs.Rows.Add("IN300126");
            dsLookups.Tables.Add(dtDPs);
            DataTable dtTypes = new DataTable("ClientType");
            dtTypes.Columns.Add("sClientTypeCode");
            dtTypes.Rows.Add("IND");
            dsLookups.Tables.Add(dtTypes);
            DataTable dtCategories = new IPODetails(Db.Connection).GetIPODetails(strCode).ResponseDataset.Tables[0].Copy();
            dtCategories.TableName = "AppCategry";
            dsLookups.Tables.Add(dtCategories);
            return dsLookups;
        }
    }

    public class OrderTests
    {
        /// <summary>
        /// Splits on every comma with no quoting, so a field holding a comma would shift the cells
        /// after it.
        /// </summary>
        private static string[] Cells(string strLine) { return strLine.Split(','); }

        #region "Bulk bids (J33, J34)"
        [Fact]
        public void BulkFileIsSplitIntoGoodAndRefusedRows()
        {
            OrderData.NewOffer("BK8V");
            OrderData.NewClient("O8V1", "OBKVA1001K", 10000000);
            OrderData.NewClient("O8V2", "OBKVB1002K", 10000000);
            IPO[] arrOffer = OrderData.Offer("BK8V");

            IPOBulkOrderEntry objBulk = new IPOBulkOrderEntry(Db.Connection, Db.Connection, Db.Connection);
            // Row one has a lower-case client id; row two names no client; row three asks 41 lots,
            // over the retail limit of 40.
            DataSet dsResult = objBulk.ValidateBulkOrder(OrderData.BulkFile("o8v1,R,M,2,95", "O8NONE,R,M,1,95", "O8V2,R,M,41,95"),
                OrderData.Lookups("BK8V", arrOffer[0]), "BK8V", "1", true, arrOffer[0], arrOffer[1], true);

            // The accepted row comes back with its client id upper-cased.
            Assert.Equal("O8V1", dsResult.Tables[0].Rows.Cast<DataRow>().Single()["ClientID"]);
            // Each message ends with a "| " separator, and a row with several faults lists them in
            // turn.
            Assert.Equal(new[] { "O8NONE|Invalid Client Id or Group Id | ", "O8V2|Qty1(Lot) should be less than or equal to the Max Qty(Lot) 40| " },
                dsResult.Tables[1].Rows.Cast<DataRow>().Select(dr => dr["ClientID"] + "|" + dr["ErrorMessage"]));
            Assert.Empty(dsResult.Tables[2].Rows);
            // ValidateClientId checks only the client and group, so O8V2 passes although its row
            // was refused.
            Assert.True(objBulk.ValidateClientId("O8V2", OrderData.Group));
            Assert.False(objBulk.ValidateClientId("O8NONE", OrderData.Group));
        }

        [Fact]
        public void BulkRowsThatCannotBeCheckedOrPlacedAreListedAsRefused()
        {
            OrderData.NewOffer("BK8R");
            OrderData.NewClient("O8R1", "OBKRA1001K", 10000000);
            OrderData.NewClient("O8R2", "OBKRB1002K", 10000000);
            IPO[] arrOffer = OrderData.Offer("BK8R");
            DataTable dtFile = OrderData.BulkFile("O8R1,R,M,1,95", "O8R2,R,M,1,95");
            // A non-numeric second lot refuses the row, even though its second price is blank.
            dtFile.Rows[0]["Bid2Lots"] = "ab";

            DataSet dsResult = new IPOBulkOrderEntry(Db.Connection, Db.Connection, Db.Connection).ValidateBulkOrder(dtFile,
                OrderData.Lookups("BK8R", arrOffer[0]), "BK8R", "1", true, arrOffer[0], arrOffer[1], true);
            Assert.Equal("O8R1|Qty2(Lot) not in valid format.Should be numeric only with out decimal character | ",
                dsResult.Tables[1].Rows.Cast<DataRow>().Select(dr => dr["ClientID"] + "|" + dr["ErrorMessage"]).Single());

            DataSet dsLookups = OrderData.Lookups("BK8R", arrOffer[0]);
            // Without the ClientType table, the row can't be checked and is refused.
            dsLookups.Tables.Remove("ClientType");
            dsResult = new IPOBulkOrderEntry(Db.Connection, Db.Connection, Db.Connection).ValidateBulkOrder(OrderData.BulkFile("O8R2,R,M,1,95"),
                dsLookups, "BK8R", "1", true, arrOffer[0], arrOffer[1], true);
            Assert.Equal("O8R2", dsResult.Tables[1].Rows.Cast<DataRow>().Single()["ClientID"]);

            // A row submitted without validation, with mode "2" and a cheque number but no date or
            // MICR, is refused and no bid is written.
            DataSet dsSubmitted = new IPOBulkOrderEntry(Db.Connection, Db.Connection, Db.Connection).SubmitBulkOrder(OrderData.BulkFile("O8R2,R,M,1,95,123456,,HDFC,"),
                "BK8R", arrOffer[0], arrOffer[1], "ADO8", "ADMG", "2", true);
            Assert.Empty(dsSubmitted.Tables[0].Rows);
            Assert.Equal("O8R2", dsSubmitted.Tables[1].Rows.Cast<DataRow>().Single()["ClientID"]);
            Assert.Empty(OrderData.Bids("BK8R").Rows);
        }

        [Fact]
        public void ValidatedBulkBidsArePlacedWithTheirFundsBlocked()
        {
            OrderData.NewOffer("BK8S");
            OrderData.NewClient("O8S1", "OBKSA1001K", 5000000);
            OrderData.NewClient("O8S2", "OBKSB1002K", 5000000);
            OrderData.NewClient("O8S3", "OBKSC1003K", 500000);
            IPO[] arrOffer = OrderData.Offer("BK8S");
            // Validation accepts all three rows, including O8S3's, whose funds fall short; funds
            // are only checked on submit.
            DataTable dtValid = new IPOBulkOrderEntry(Db.Connection, Db.Connection, Db.Connection).ValidateBulkOrder(
                OrderData.BulkFile("O8S1,R,M,2,95", "O8S2,R,M,3,94", "O8S3,R,M,4,95"), OrderData.Lookups("BK8S", arrOffer[0]), "BK8S", "1", true,
                arrOffer[0], arrOffer[1], true).Tables[0];
            Assert.Equal(3, dtValid.Rows.Count);

            DataSet dsSubmitted = new IPOBulkOrderEntry(Db.Connection, Db.Connection, Db.Connection).SubmitBulkOrder(dtValid, "BK8S", arrOffer[0], arrOffer[1],
                "ADO8", "ADMG", "1", true);

            Assert.Equal(new[] { "O8S1", "O8S2" }, dsSubmitted.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["ClientID"].ToString()));
            Assert.Equal("O8S3|Insufficient funds.", dsSubmitted.Tables[1].Rows.Cast<DataRow>().Select(dr => dr["ClientID"] + "|" + dr["ErrorMessage"]).Single());
            // Funds drop by the bid amounts in paise: O8S1 by 100 × 9500 = 950000 and O8S2 by 150
            // × 9400 = 1410000. O8S3 needed 200 × 9500 = 1900000 against its 500000, so it keeps
            // it all.
            Assert.Equal(5000000 - 950000, OrderData.Balance("O8S1"));
            Assert.Equal(5000000 - 1410000, OrderData.Balance("O8S2"));
            Assert.Equal(500000, OrderData.Balance("O8S3"));
            // The book shows rupees and records ADO8, the id given to SubmitBulkOrder, as the
            // entering user.
            DataTable dtBook = IPOTransaction.GetOrderBook(Db.Connection, "BK8S", "", "", "", "", "", "", "", 1, "0", "").ResponseDataset.Tables[0];
            Assert.Equal(new[] { "O8S1|100|95.00|9500.00|ADO8", "O8S2|150|94.00|14100.00|ADO8" },
                dtBook.Rows.Cast<DataRow>().Select(dr => dr["ClientId"] + "|" + dr["nQuantity1"] + "|" + dr["nPrice1"] + "|" + dr["nAmountToPay"] + "|"
                    + dr["sEnteredByClientId"]).OrderBy(x => x));
        }

        [Fact]
        public void PricesAreCheckedForTheirFormatAndTheTickSize()
        {
            // Band 120-130 with tick 0.05.
            OrderData.NewOffer("BK8T", 0.05, 120, 130);
            OrderData.NewClient("O8T1", "OBKTA1001K", 1000000);
            IPO[] arrOffer = OrderData.Offer("BK8T");
            // 128.05 and 129.95 are multiples of 0.05 and pass; 128.07 is not. The last row's own
            // price is valid, but its second price is made non-numeric.
            DataTable dtFile = OrderData.BulkFile("O8T1,R,M,1,128.05", "O8T1,R,M,1,129.95", "O8T1,R,M,1,128.07", "O8T1,R,M,1,128.10");
            dtFile.Rows[3]["Bid2Price"] = "abc";

            DataSet dsResult = new IPOBulkOrderEntry(Db.Connection, Db.Connection, Db.Connection).ValidateBulkOrder(dtFile,
                OrderData.Lookups("BK8T", arrOffer[0]), "BK8T", "1", true, arrOffer[0], arrOffer[1], true);

            Assert.Equal(new[] { "128.05", "129.95" }, dsResult.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["Bid1Price"].ToString()));
            Assert.Equal(new[] { "Price 1(Rs.) should be in mulitiples of Tick size 0.05| ", "Price2 not in valid format | " },
                dsResult.Tables[1].Rows.Cast<DataRow>().Select(dr => dr["ErrorMessage"].ToString()));
        }

        [Fact]
        public void ChequeAndASBARowsAreCheckedForTheirPaymentDetailsAndPlacedWithThem()
        {
            OrderData.NewOffer("BK8M");
            foreach (string strClient in new[] { "O8M1", "O8M2", "O8M3", "O8M4" })
                OrderData.NewClient(strClient, "OBKM" + strClient.Substring(2) + "001K", 100000);
            // Maps location DEL to one bank code through the location-bank upload; ASBA rows must
            // name a mapped pair.
            DataTable dtMapping = Db.File(new[] { "City Code", "Bank Code", "Mapping Type", "Status" }, ',', "DEL,KKBK,1,1");
            Assert.True(ImportExport.SaveUploadedData(((int)UploadType.UploadLocationBankMapping).ToString(), dtMapping, Db.Admin("ADO8")).ResponseStatus);
            IPO[] arrOffer = OrderData.Offer("BK8M");
            DataSet dsLookups = OrderData.Lookups("BK8M", arrOffer[0]);

            // Mode "2" rows carry cheques. O8M1's is complete. O8M2's has a letter in its number,
            // is seven characters long, has a date not in DD/MM/YYYY and names a bank the offer
            // doesn't list.
            DataSet dsCheque = new IPOBulkOrderEntry(Db.Connection, Db.Connection, Db.Connection).ValidateBulkOrder(OrderData.BulkFile(
                "O8M1,R,M,2,95,123456,15/03/2025,HDFC,400240002", "O8M2,R,M,1,95,12A4567,2025-03-15,AXIS,"), dsLookups, "BK8M", "2", true, arrOffer[0], arrOffer[1], true);
            Assert.Equal("O8M2|Cheque No should be numeric | Cheque No should not be more than 6 digit | Cheque Date is not in DD/MM/YYYY format | Bank Id does not exist | ",
                dsCheque.Tables[1].Rows.Cast<DataRow>().Select(dr => dr["ClientID"] + "|" + dr["ErrorMessage"]).Single());
            // Mode "3" rows: O8M3 uses the mapped pair. O8M4's first row pairs DEL with an
            // unmapped bank; its second gives a cheque number and no account.
            DataSet dsASBA = new IPOBulkOrderEntry(Db.Connection, Db.Connection, Db.Connection).ValidateBulkOrder(OrderData.BulkFile(
                "O8M3,R,M,1,94,,,,,1,DEL,KKBK,Fort,50100200300", "O8M4,R,M,1,94,,,,,1,DEL,HDFC,Fort,50100200400", "O8M4,R,M,1,94,123456,,,,1,DEL,KKBK,,"),
                dsLookups, "BK8M", "3", true, arrOffer[0], arrOffer[1], true);
            Assert.Equal(new[] { "Either ASBA Bank Code or Location Code is Invalid | ",
                "Cheque Details should be blank in case of Payment Gateway or ASBA as Payment Mode | Account Number is not provided| " },
                dsASBA.Tables[1].Rows.Cast<DataRow>().Select(dr => dr["ErrorMessage"].ToString()));

            // Each submit places the single accepted row.
            Assert.Single(new IPOBulkOrderEntry(Db.Connection, Db.Connection, Db.Connection).SubmitBulkOrder(dsCheque.Tables[0], "BK8M", arrOffer[0], arrOffer[1],
                "ADO8", "ADMG", "2", true).Tables[0].Rows);
            Assert.Single(new IPOBulkOrderEntry(Db.Connection, Db.Connection, Db.Connection).SubmitBulkOrder(dsASBA.Tables[0], "BK8M", arrOffer[0], arrOffer[1],
                "ADO8", "ADMG", "3", true).Tables[0].Rows);
            DataTable dtBids = OrderData.Bids("BK8M");
            // The cheque bid is stored with mode 2, its number, its DD/MM/YYYY date as a date, its
            // bank and 100 × 9500 = 950000 paise. The ASBA bid is stored with mode 3, the mapped
            // bank code and 50 × 9400 = 470000.
            Assert.Equal(new[] { "O8M1|2|123456|2025-03-15|HDFC||950000", "O8M3|3||||KKBK|470000" }, dtBids.Rows.Cast<DataRow>().Select(dr => dr["sClientId"] + "|"
                + dr["nPaymentMode"] + "|" + dr["sChequeNo"] + "|" + (dr["dtChequeDate"] is DateTime ? ((DateTime)dr["dtChequeDate"]).ToString("yyyy-MM-dd") : "") + "|"
                + dr["sChequeBankBranch"] + "|" + dr["sASBABankCode"] + "|" + dr["nBidAmount"]));
            // O8M1 had only 100000 in funds, yet its 950000 cheque bid was placed and its balance
            // is unchanged.
            Assert.Equal(100000, OrderData.Balance("O8M1"));
        }

        [Fact]
        public void WalkInRowsAreCheckedAndPlacedAsChequeBidsUnderTheirOwnNumbers()
        {
            OrderData.NewOffer("BK8W");
            IPO[] arrOffer = OrderData.Offer("BK8W");
            // Walk-in rows have no client or group and carry DP, beneficiary, client type, name,
            // PAN and address themselves. The flag is passed as false here, where the
            // registered-client tests pass true.
            DataSet dsChecked = new IPOBulkOrderEntry(Db.Connection, Db.Connection, Db.Connection).ValidateBulkOrder(OrderData.File(
                ",,IN300126,12345678,IND,Ravi Kumar,WALKA1234K,MG Road,,,80000001,R,M,1,,,95,,,222333,15/03/2025,HDFC,,,,,,",
                ",,IN3001,12345678,IND,Ravi|Kumar,ABC12,MG Road,,,80000002,R,M,1,,,95,,,222334,15/03/2025,HDFC,,,,,,"),
                OrderData.Lookups("BK8W", arrOffer[0]), "BK8W", "2", false, arrOffer[0], arrOffer[1], true);
            // The second row fails four checks: a six-character DP id that is also unknown, a pipe
            // in the name, and a five-character PAN.
            Assert.Equal("DP Id should be of 8 characters | DP Id does not exist | Client Name should not contain pipe or comma | "
                + "PAN should be alphanumeric and should contains 10 characters | ", dsChecked.Tables[1].Rows[0]["ErrorMessage"]);

            DataSet dsSubmitted = new IPOBulkOrderEntry(Db.Connection, Db.Connection, Db.Connection).SubmitBulkOrder(dsChecked.Tables[0], "BK8W", arrOffer[0],
                arrOffer[1], "ADO8", "ADMG", "2", false);

            Assert.Equal("WALKA1234K", dsSubmitted.Tables[0].Rows.Cast<DataRow>().Single()["PAN"]);
            DataRow drBid = OrderData.Bids("BK8W").Rows.Cast<DataRow>().Single();
            // The bid keeps the file's ExApplnNo as its application number, is flagged as a manual
            // client, stores the name upper-cased and is a mode 2 cheque bid.
            Assert.Equal(new object[] { 80000001L, true, "RAVI KUMAR", "WALKA1234K", "IN300126", "12345678", 2, "222333" },
                new[] { "nApplicationNo", "bManualClient", "sFName", "sPAN", "sDPId", "sBeneficiaryId", "nPaymentMode", "sChequeNo" }.Select(c => drBid[c]));
        }
        #endregion

        #region "Order books (J35)"
        [Fact]
        public void OrderBookShowsTheBidsWithTheirModificationAndHistory()
        {
            OrderData.NewOffer("OB8B");
            OrderData.NewClient("O8B1", "OBKBA1001K", 5000000);
            OrderData.NewClient("O8B2", "OBKBB1002K", 5000000);
            // Application numbers come from range 1000-1999 in placing order, so O8B1 gets 1000
            // and O8B2 gets 1001.
            Transaction objFirst = OrderData.PlaceBid("OB8B", "O8B1", 2, 95);
            OrderData.PlaceBid("OB8B", "O8B2", 1, 92);
            // Modifies 1000 to 3 lots at 94: 150 × 94 = 14100.00 rupees.
            GenericResponse objModified = OrderData.ModifyBid(objFirst, 3, 94);
            Assert.True(objModified.ResponseStatus, string.Join(";", objModified.Messages));

            DataTable dtBook = IPOTransaction.GetOrderBook(Db.Connection, "OB8B", "", "", "", "", "", "", "", 1, "0", "").ResponseDataset.Tables[0];
            // The book shows each bid's current line only, with the category and exchange given by
            // name.
            Assert.Equal(new[] { "1000|O8B1|150|94.00|14100.00|Retail|ONLINE|NSE", "1001|O8B2|50|92.00|4600.00|Retail|ONLINE|NSE" },
                dtBook.Rows.Cast<DataRow>().Select(dr => dr["nApplicationNo"] + "|" + dr["ClientId"] + "|" + dr["nQuantity1"] + "|" + dr["nPrice1"] + "|"
                    + dr["nAmountToPay"] + "|" + dr["AppCategoryName"] + "|" + dr["sPaymentMode"] + "|" + dr["ExchangeName"]).OrderBy(x => x));
            Assert.Equal("O8B2", IPOTransaction.GetOrderBook(Db.Connection, "OB8B", "", "", "", "", "", "O8B2", OrderData.Group, 1, "0", "")
                .ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single()["ClientId"]);
            // Passing "3" as the second argument leaves no rows for this offer.
            Assert.Empty(IPOTransaction.GetOrderBook(Db.Connection, "OB8B", "3", "", "", "", "", "", "", 1, "0", "").ResponseDataset.Tables[0].Rows);

            // The acknowledgement report, filtered to O8B1, lists its one application.
            DataTable dtAck = IPOTransaction.GetOrderBook_AckRpt(Db.Connection, "OB8B", "", "", "", "", false, "ADO8", "ADMG", 0, 0, "", "", "", "O8B1",
                OrderData.Group, false, 1, "").ResponseDataset.Tables[0];
            Assert.Equal(1000L, Convert.ToInt64(dtAck.Rows.Cast<DataRow>().Single()["nApplicationNo"]));

            DataTable dtHistory = IPOTransaction.GetOrderBookHistory(Db.Connection, "OB8B", "1000", "O8B1", OrderData.Group, 1).ResponseDataset.Tables[0];
            // History keeps the add at revision 0 (100 × 95 = 9500.00) and the modification at
            // revision 1.
            Assert.Equal(new[] { "A|0|9500.00", "M|1|14100.00" },
                dtHistory.Rows.Cast<DataRow>().Select(dr => dr["sAction"] + "|" + dr["nRevisionNo"] + "|" + dr["nAmountToPay"]));
            // History also filters by client, so application 1000 under O8B2 gives nothing.
            Assert.Empty(IPOTransaction.GetOrderBookHistory(Db.Connection, "OB8B", "1000", "O8B2", OrderData.Group, 1).ResponseDataset.Tables[0].Rows);
        }

        [Fact]
        public void ApplicationsSharingAPANAreListedAndExported()
        {
            OrderData.NewOffer("OB8P");
            OrderData.NewClient("O8P1", "OBKPD1234K", 5000000);
            OrderData.NewClient("O8P2", "OBKPD1234K", 5000000);
            OrderData.NewClient("O8P3", "OBKPE5678K", 5000000);
            OrderData.PlaceBid("OB8P", "O8P1", 1, 95);
            // O8P2 bids in category 2 and receives 2000, from range 2000-2999; O8P3 then receives
            // 1001.
            OrderData.PlaceBid("OB8P", "O8P2", 2, 95, 2);
            OrderData.PlaceBid("OB8P", "O8P3", 1, 95);
            IPOTransaction objTransaction = new IPOTransaction();

            // Only the two clients sharing a PAN are listed, by login user id.
            DataTable dtDuplicates = objTransaction.GetDuplicatePANDetails(Db.Connection, "OB8P", "", "").ResponseDataset.Tables[0];
            Assert.Equal(new[] { "O8P1", "O8P2" }, dtDuplicates.Rows.Cast<DataRow>().Select(dr => dr["sLoginUserId"].ToString()));
            // Restricted to application 1001, O8P3's bid, whose PAN no one else has, nothing is
            // listed.
            Assert.Empty(objTransaction.GetDuplicatePANDetails(Db.Connection, "OB8P", "", "1001").ResponseDataset.Tables[0].Rows);
            string strFile = Db.TempFile("pan.csv");
            Assert.True(objTransaction.ExportDuplicatePANCSVFile(dtDuplicates, strFile).ResponseStatus);
            // The export writes its header and then one row per listed application.
            Assert.Equal(new[] { "Walkin client,Group Id,Client Id,Application Number,Client Name,Current Status", "N,G1,O8P1,1000,Meera O8P1,Pending",
                "N,G1,O8P2,2000,Meera O8P2,Pending" }, File.ReadAllLines(strFile));
            File.Delete(strFile);
        }
        #endregion

        #region "CSV exports (J36)"
        [Fact]
        public void PrintUtilityExportIsWrittenToTheGivenFile()
        {
            OrderData.NewOffer("EX8P");
            OrderData.NewClient("O8E1", "OBKEA1001K", 5000000, "9820012345");
            OrderData.PlaceBid("EX8P", "O8E1", 3, 95);
            // One bid: 3 lots at 95, i.e. 150 shares and 14250 rupees.
            DataTable dtRows = IPOTransaction.GetDataForPrintUtilityCSV(Db.Connection, "EX8P", "", "", "", "", false, "ADO8", "ADMG", 0, 0, "", "", "", "", "",
                false, 1, "").ResponseDataset.Tables[0];
            string strFile = Db.TempFile("print.csv");

            Assert.True(new IPOTransaction().ExportCSVFile(dtRows, strFile).ResponseStatus);

            string[] arrLines = File.ReadAllLines(strFile);
            File.Delete(strFile);
            Assert.Equal(2, arrLines.Length);
            string[] arrHeader = Cells(arrLines[0]);
            string[] arrRow = Cells(arrLines[1]);
            // Header and row both have 67 cells, so no value spilled across a comma.
            Assert.Equal(67, arrHeader.Length);
            Assert.Equal(67, arrRow.Length);
            // Finds a value by its header name, so these checks don't depend on column positions.
            Func<string, string> Cell = strColumn => arrRow[Array.IndexOf(arrHeader, strColumn)];
            // Quantity, price and total also come spelled out in words.
            Assert.Equal(new[] { "1000", "Meera O8E1", "OBKEA1001K", "150", "One Hundred Fifty", "95.00", "Ninety Five", "Fourteen Thousand Two Hundred Fifty" },
                new[] { "ApplicationNo", "FirstName", "PanNo1", "QuantityOpp1", "QuantityInWord1", "PriceOpp1", "PriceInWord1", "TotalAmount" }.Select(Cell));
            // Both phone columns carry the client's mobile, and the comma in the stored address
            // comes out as a space.
            Assert.Equal(new[] { "9820012345", "9820012345", "o8e1@mail.in", "Fort  Mumbai", "Pending" },
                new[] { "ContactNo", "MobileNo", "EMailAddress", "Address1", "OrderStatus" }.Select(Cell));
        }

        [Fact]
        public void ChequeAndVoucherExportsCarryTheChequesAndMargins()
        {
            OrderData.NewOffer("EX8C");
            OrderData.NewClient("O8C1", "OBKCA1001K", 5000000);
            OrderData.NewClient("O8C2", "OBKCB1002K", 5000000);
            OrderData.PlaceBid("EX8C", "O8C1", 2, 95);
            OrderData.PlaceBid("EX8C", "O8C2", 1, 90);
            // A one-row table naming application 1000, O8C1's bid, for the cheque update.
            DataTable dtApplication = Db.File(new[] { "sIPOCode", "nApplicationNo", "sChequeNo" }, ',', "EX8C,1000,");
            // Gives that application a cheque from 500101-500199, together with its bank, MICR,
            // date, account and branch; O8C2's bid gets none.
            Assert.True(new PGChequeUpdation(Db.Connection).UpdatePGChequeDetails(PGChequeUpdation.CreateElementXML("PGCheque", dtApplication), "HDFC BANK",
                "500101", "500199", "400240002", new DateTime(2025, 3, 15), "5010001", "Fort").ResponseStatus);
            IPOTransaction objTransaction = new IPOTransaction();

            string strCheques = Db.TempFile("cheques.csv");
            Assert.True(objTransaction.ExportChequeCSVFile(IPOTransaction.GetDataForChequeExportCSV(Db.Connection, "EX8C", "", "", "", "", false, "ADO8", "ADMG",
                0, 0, "", "", "", "", "", false, 1, "").ResponseDataset.Tables[0], strCheques).ResponseStatus);
            string[] arrCheques = File.ReadAllLines(strCheques);
            // Only the bid with a cheque is exported, below the header.
            Assert.Equal(2, arrCheques.Length);
            // Cells 0 and 2 to 5 (cell 1 is skipped) hold a flag, the account, 100 × 95 = 9500.00
            // rupees, the favouring name from the master, and the branch.
            Assert.Equal(new[] { "Y", "5010001", "9500.00", "IPO ESCROW", "Fort" }, Cells(arrCheques[1]).Take(6).Where((c, i) => i != 1));
            // Cells 21, 22 and 25 hold the cheque number, its date as DD/MM/YYYY, and the bank.
            Assert.Equal(new[] { "500101", "15/03/2025", "HDFC BANK" }, new[] { 21, 22, 25 }.Select(i => Cells(arrCheques[1])[i]));

            string strVouchers = Db.TempFile("vouchers.csv");
            Assert.True(objTransaction.ExportBidDetailsCSVFile(IPOTransaction.GetDataForBidDetailsExportCSV(Db.Connection, "EX8C", "", "", "", "", false, "ADO8",
                "ADMG", 0, 0, "", "", "", "", "", false, 1, "").ResponseDataset.Tables[0], strVouchers).ResponseStatus);
            string[] arrVouchers = File.ReadAllLines(strVouchers);
            Assert.Equal("Type(P),Bank Code,Date,Man V. no,Account Code,Amount,Chq. No,Narration,Micr Of Bank,Bank Ac Code of Client,ExportStatus", arrVouchers[0]);
            // Vouchers cover both bids, dated today. O8C1's carries its bank and cheque; O8C2's
            // (50 × 90 = 4500.00) has both blank. The narration joins offer, application and
            // amount with '|'.
            Assert.Equal(new[] { "P,HDFC BANK," + DateTime.Today.ToString("yyyyMMdd") + ",0,O8C1,9500.00,500101,EX8C|1000|9500.00,0,0,N",
                "P,," + DateTime.Today.ToString("yyyyMMdd") + ",0,O8C2,4500.00,,EX8C|1001|4500.00,0,0,N" }, arrVouchers.Skip(1));
            File.Delete(strCheques);
            File.Delete(strVouchers);
        }
        #endregion
    }
}
