/*
 * Tests the exchange export files, their recording and regeneration, and allotment by file and by
 * hand, against the test database. Place makes a client and an online bid and returns the bid's
 * application and transaction numbers. GiveCheques stores cheque numbers for chosen bids, and
 * Select lists an offer's bids still pending export on one exchange. The export tests pass that
 * list to ImportExportTransaction, which writes the file and a failed-rows file under Db.TempFile
 * and adds to the ref counters. The allotment tests upload a comma-separated file, then read back
 * the stored quantities, prices and refunds and each client's product balance. All amounts are in
 * paise: a 9500 price is 95.00, and every client starts with 5,000,000.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// Exchange export files and allotment (J39-J43): offers made through IPO and FPOCategory, bids placed through
    /// Transaction.SaveTransaction, cheque details given through PGChequeUpdation, the exchanges' bid ids through the BSE and NSE
    /// response-file imports. Codes EX..., clients EX...C n, group EXG.
    /// </summary>
    public class ExportTests
    {
        #region "Data"
        /// <summary>
        /// The group of every client made in this class.
        /// </summary>
        private const string GROUP = "EXG";

        /// <summary>A new client (PAN EXPAN + 4 digits, Rs 50,000 on the IPO product) places an online retail bid of one line (price in paise)
        /// on the exchange; gives its application and transaction numbers</summary>
        private static string[] Place(string strCode, string strClientId, int nPANNo, int nExchange, long nQuantity, double dblPrice, string strOfferType = "1")
        {
            // The PAN is EXPAN, the number and F (e.g. EXPAN3902F), and the beneficiary is 1010
            // plus the number (e.g. 10104001). Both exchange codes are U plus the client id, which
            // the OFS files carry as UCC. The last name defaults to the client id, so names print
            // as "Meera EX40C1".
            Db.AddClient(strClientId, GROUP, "Meera", $"EXPAN{nPANNo}F", "IN301010", "1010" + nPANNo, 5000000, $"sNSECode='U{strClientId}'", $"sBSECode='U{strClientId}'");
            Transaction objBid = IPOData.Place(IPOData.NewBid(strCode, strClientId, GROUP, nQuantity, dblPrice, nExchange: nExchange), strOfferType);
            return new[] { objBid.ApplicationNo.ToString(), objBid.TransactionNo };
        }

        /// <summary>Gives the PG bids of the offer cheque numbers from the series starting at the number given</summary>
        private static void GiveCheques(string strCode, int nFromCheque, params string[] arrApplicationNos)
        {
            // The XML leaves each cheque number empty, and the series runs from nFromCheque to
            // nFromCheque + 99. In the EX40 test the bids receive 400100 to 400103 in the order
            // they are passed.
            string strXml = string.Concat(arrApplicationNos.Select(s => $"<Bid><sIPOCode>{strCode}</sIPOCode><nApplicationNo>{s}</nApplicationNo><sChequeNo></sChequeNo></Bid>"));
            Assert.True(new PGChequeUpdation(Db.Connection).UpdatePGChequeDetails(strXml, "HDFC BANK", nFromCheque.ToString(), (nFromCheque + 99).ToString(), "400240002",
                DateTime.Today, "5010001", "Fort").ResponseStatus);
        }

        private static DataTable Select(string strCode, int nExchange)
        {
            // Lists the offer's bids still pending on one exchange (1 for NSE, 3 for BSE), with no
            // date range. Bids already exported no longer appear, as the EX41 test checks.
            return new ImportExportTransaction(Db.Connection).GetIPOExportDetailsForView(1, strCode, "P", "", "", "admin", "", 0, nExchange, "").ResponseDataset.Tables[0];
        }

        /// <summary>The offer codes of a list of offers</summary>
        private static string[] Codes(GenericResponse objOffers)
        {
            return objOffers.ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sIPOCode"].ToString()).ToArray();
        }

        /// <summary>An allotment file: comma-separated fields, as many columns as its longest row</summary>
        private static DataTable AllotmentFile(params string[] arrRows)
        {
            // The column count comes from the longest row, and shorter rows are padded with empty
            // fields. A trailing comma counts as a field: "EX42,EX42,{no},50,UEX42C1,95,20,95,"
            // splits into 9 fields.
            return Db.File(arrRows.Max(r => r.Split(',').Length), ',', arrRows);
        }
        #endregion

        [Fact]
        public void OffersAndTheBidsToExportAreListed()
        {
            IPOData.AddOffer("EX39", "R,1000,1999", 1, 1);
            // Two NSE bids and one BSE bid are placed. The NSE list must hold exactly the first
            // two, in order of application number.
            string[] arrFirst = Place("EX39", "EX39C1", 3901, 1, 50, 9500);
            string[] arrSecond = Place("EX39", "EX39C2", 3902, 1, 100, 9400);
            Place("EX39", "EX39C3", 3903, 3, 50, 9500);
            ImportExportTransaction objExport = new ImportExportTransaction(Db.Connection);

            Assert.Contains("EX39", objExport.BindCurrPastIPOForExport(1).ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sIPOCode"].ToString()));
            DataTable dtNSE = Select("EX39", 1);
            Assert.Equal(new[] { arrFirst[0], arrSecond[0] }, dtNSE.Rows.Cast<DataRow>().Select(dr => dr["nApplicationNo"].ToString()));
            // Row 1 is the second bid. Quantity 100 and price 9400 come back in paise as longs,
            // and the exchange code equals the offer code.
            Assert.Equal(new object[] { "EX39", 100L, 9400L, "EXPAN3902F", "IND" },
                new[] { "sExchangeCode", "nQuantity", "nPrice", "sPAN", "sClientTypeCode" }.Select(c => dtNSE.Rows[1][c]));
            // Selecting by transaction number returns only that bid.
            DataTable dtPicked = objExport.GetIPOSelectedExport($"<Trans><nTransactionNo>{arrSecond[1]}</nTransactionNo></Trans>", 1, "P").ResponseDataset.Tables[0];
            Assert.Equal(arrSecond[0], dtPicked.Rows.Cast<DataRow>().Single()["nApplicationNo"].ToString());
            string strTomorrow = DateTime.Today.AddDays(1).ToString("dd/MM/yyyy");
            // A date range of only tomorrow is expected to find none of the bids placed today.
            Assert.Empty(objExport.GetIPOExportDetailsForView(1, "EX39", "P", strTomorrow, strTomorrow, "admin", "", 1, 1, "").ResponseDataset.Tables[0].Rows);
        }

        [Fact]
        public void NSEAndBSEFilesAreWrittenAndABidWithoutChequeGoesToTheFailedFile()
        {
            IPOData.AddOffer("EX40", "R,1000,1999", 1, 1);
            string[] arrFirst = Place("EX40", "EX40C1", 4001, 1, 50, 9500);
            string[] arrNoCheque = Place("EX40", "EX40C2", 4002, 1, 50, 9500);
            string[] arrSecond = Place("EX40", "EX40C3", 4003, 1, 100, 9300);
            string[] arrBSE1 = Place("EX40", "EX40C4", 4004, 3, 50, 9500);
            string[] arrBSE2 = Place("EX40", "EX40C5", 4005, 3, 150, 9000);
            // The bid without a cheque is left out. The four remaining bids get 400100, 400101,
            // 400102 and 400103, in the order passed.
            GiveCheques("EX40", 400100, arrFirst[0], arrSecond[0], arrBSE1[0], arrBSE2[0]);
            ImportExportTransaction objExport = new ImportExportTransaction(Db.Connection);

            // The ref values come back as whether any bid failed, how many bids were written, and
            // how many failed.
            bool bFailed = false;
            int nCount = 0, nFailed = 0;
            GenericResponse objNSE = objExport.ExportNSEFile(Select("EX40", 1), "P", Db.TempFile("EX40_NSE.txt"), "EX40_NSE.txt", "admin", GROUP, "N",
                Db.TempFile("EX40_NSE_failed.txt"), ref bFailed, ref nCount, ref nFailed);
            Assert.True(objNSE.ResponseStatus);
            // Two bids are written and the one without a cheque fails.
            Assert.Equal(new object[] { true, 2, 1 }, new object[] { bFailed, nCount, nFailed });
            // The price prints in rupees, and the amount field is quantity × price. For example,
            // 50 × 95.00 = 4750 and 100 × 93.00 = 9300; the cheque number follows the amount.
            Assert.Equal(new[] {
                $"EX40|{arrFirst[0]}|IND|Meera EX40C1|NSDL|IN301010|10104001|50|0|95.00|N|4750|400100|EXPAN4001F||||0|N",
                $"EX40|{arrSecond[0]}|IND|Meera EX40C3|NSDL|IN301010|10104003|100|0|93.00|N|9300|400101|EXPAN4003F||||0|N" },
                File.ReadAllLines(Db.TempFile("EX40_NSE.txt")));
            // The failed line gives the transaction number, offer, application number, client and
            // reason.
            Assert.Equal(new[] { $"{arrNoCheque[1]}|EX40|{arrNoCheque[0]}|EX40C2|Cheque No is blank" }, File.ReadAllLines(Db.TempFile("EX40_NSE_failed.txt")));

            bFailed = false;
            // The counters are reset here because an export adds to them; the OFS test reaches 2
            // after two one-bid exports without a reset.
            nCount = nFailed = 0;
            GenericResponse objBSE = objExport.ExportBSEFile(Select("EX40", 3), "P", Db.TempFile("EX40_BSE.txt"), "EX40_BSE.txt", "admin", GROUP, "N",
                Db.TempFile("EX40_BSE_failed.txt"), ref bFailed, ref nCount, ref nFailed);
            Assert.True(objBSE.ResponseStatus);
            // With no failed bid the BSE export returns no message, and its failed file is still
            // written, empty.
            Assert.Empty(objBSE.Messages);
            Assert.Equal(new object[] { false, 2, 0 }, new object[] { bFailed, nCount, nFailed });
            // The second BSE amount is 150 × 90.00 = 13500.
            Assert.Equal(new[] {
                $"EX40|{arrBSE1[0]}|IND|Meera EX40C4|NSDL|IN301010|10104004|50|0|95.00|N|4750|400102|EXPAN4004F||||0|N",
                $"EX40|{arrBSE2[0]}|IND|Meera EX40C5|NSDL|IN301010|10104005|150|0|90.00|N|13500|400103|EXPAN4005F||||0|N" },
                File.ReadAllLines(Db.TempFile("EX40_BSE.txt")));
            Assert.Empty(File.ReadAllLines(Db.TempFile("EX40_BSE_failed.txt")));
        }

        [Fact]
        public void ExportIsRecordedAndItsFileRegeneratedWithoutRecordingAgain()
        {
            IPOData.AddOffer("EX41", "R,1000,1999", 1, 1);
            string[] arrFirst = Place("EX41", "EX41C1", 4101, 1, 50, 9500);
            string[] arrSecond = Place("EX41", "EX41C2", 4102, 1, 100, 9200);
            GiveCheques("EX41", 410100, arrFirst[0], arrSecond[0]);
            ImportExportTransaction objExport = new ImportExportTransaction(Db.Connection);
            // The unique name makes the lookups by file name below find only this export's record.
            string strFile = "EX41_" + Guid.NewGuid().ToString("N") + ".txt";
            bool bFailed = false;
            int nCount = 0, nFailed = 0;
            objExport.ExportNSEFile(Select("EX41", 1), "P", Db.TempFile(strFile), strFile, "admin", GROUP, "N", Db.TempFile("EX41_failed.txt"), ref bFailed, ref nCount, ref nFailed);

            // Once exported, neither bid is listed as pending, and both bids carry export status
            // Y.
            Assert.Empty(Select("EX41", 1).Rows);
            Assert.Equal(new[] { "Y", "Y" }, Db.Query("SELECT sExportStatus FROM tblIPOTransaction WHERE sIPOCode = 'EX41'").Rows.Cast<DataRow>().Select(dr => dr[0].ToString()));
            // Today's file record is found by name and is expected to hold exchange 1, status P
            // and 2 records.
            DataRow drFile = objExport.GetIPOExportFile(DateTime.Today.ToString("dd/MM/yyyy"), "admin", "", GROUP).ResponseDataset.Tables[0].Rows.Cast<DataRow>()
                .Single(dr => dr["sExportFileName"].ToString() == strFile);
            Assert.Equal(new object[] { 1, "P", 2L }, new[] { drFile["nExchangeID"], drFile["sBidStatus"], drFile["nRecords"] });

            // Regeneration reads the bids back by file name. Writing them with mode "R" must
            // reproduce the first file line for line.
            GenericResponse objRegen = objExport.GetIPOExportDetailsRegenerate(strFile, "");
            Assert.True(objRegen.ResponseStatus);
            // Only nCount is reset; the assertions below do not read bFailed or nFailed.
            nCount = 0;
            GenericResponse objWritten = objExport.ExportNSEFile(objRegen.ResponseDataset.Tables[0], "P", Db.TempFile("again_" + strFile), strFile, "admin", GROUP, "R",
                Db.TempFile("EX41_failed2.txt"), ref bFailed, ref nCount, ref nFailed);
            Assert.Empty(objWritten.Messages);
            Assert.Equal(File.ReadAllLines(Db.TempFile(strFile)), File.ReadAllLines(Db.TempFile("again_" + strFile)));
            // After regenerating, the test expects exactly two rows under the file name.
            Assert.Equal(2L, Db.Query($"SELECT COUNT(*) FROM tblIPOExportInfo WHERE sExportFileName = '{strFile}'").Rows[0][0]);
            // An unknown file name fails with the message "No records found.".
            GenericResponse objNone = objExport.GetIPOExportDetailsRegenerate("EX41_none.txt", "");
            Assert.False(objNone.ResponseStatus);
            Assert.Equal("No records found.", objNone.Messages[0]);

            // The offer has an exchange code on NSE and on BSE, each equal to the offer code.
            Assert.Equal(new[] { "NSE EX41", "BSE EX41" }, objExport.GetExchangeCode_IPO("EX41").ResponseDataset.Tables[0].Rows.Cast<DataRow>()
                .Select(dr => dr["sExchangeName"] + " " + dr["sExchangeCode"]));
            // The offer made by IPOData.AddOffer is expected to have yesterday as its first date.
            Assert.Equal(DateTime.Today.AddDays(-1), objExport.GetStartEndDates_IPO("EX41").ResponseDataset.Tables[0].Rows[0]["dtFirstDate"]);
            // Client type IND on exchange 3 is expected to map to the code IND.
            Assert.Equal("IND", objExport.GetExchangeCode("IND", 3).ResponseDataset.Tables[0].Rows[0]["sExchangeCode"]);
        }

        [Fact]
        public void AllotmentFileIsAppliedAndTheRefundReleasedWithUnknownApplicationsReported()
        {
            IPOData.AddOffer("EX42", "R,1000,1999", 1, 1);
            string[] arrFirst = Place("EX42", "EX42C1", 4201, 1, 50, 9500);
            string[] arrSecond = Place("EX42", "EX42C2", 4202, 1, 100, 9500);
            // The seventh field is the allotted quantity: 20 for the first bid and 0 for the
            // second. Application 7777 in the third row has no bid of the offer.
            DataTable dtFile = AllotmentFile($"EX42,EX42,{arrFirst[0]},50,UEX42C1,95,20,95,", $"EX42,EX42,{arrSecond[0]},100,UEX42C2,95,0,95,9500", "EX42,EX42,7777,50,UX,95,50,95,");

            // Only the unknown application is refused, logged as application number, UCC and
            // message.
            DataTable dtErrors = ImportExportAllocation.SaveUploadedData(dtFile, new AdminUser("EX42ADM"), "EX42").ResponseDataset.Tables[0];
            Assert.Equal("7777|UX|Application No not found for the offer", string.Join("|", dtErrors.Rows.Cast<DataRow>().Single().ItemArray));
            DataTable dtBids = Db.Query("SELECT nAllotedQty, nAllotedPrice, nRefundAmount FROM tblIPOTransaction WHERE sIPOCode = 'EX42' ORDER BY nApplicationNo");
            // The first bid is allotted 20 of 50 at 9500, so its refund is (50 − 20) × 9500 =
            // 285000.
            Assert.Equal(new object[] { 20L, 9500L, 285000L }, dtBids.Rows[0].ItemArray);
            // Nothing is allotted to the second bid, so all of 100 × 9500 = 950000 is refunded.
            Assert.Equal(new object[] { 0L, 9500L, 950000L }, dtBids.Rows[1].ItemArray);
            // The first client's balance is 5,000,000 less the allotted 20 × 9500 = 190000. The
            // second client gets the full 5,000,000 back.
            Assert.Equal(5000000 - 190000, new RMSComp.clsFundAllocation().ProductBalance(Db.Connection, "EX42C1", 7, GROUP));
            Assert.Equal(5000000, new RMSComp.clsFundAllocation().ProductBalance(Db.Connection, "EX42C2", 7, GROUP));
        }

        [Fact]
        public void AllotmentRowsAgainstTheRulesOrAllottedBeforeAreRefused()
        {
            IPOData.AddOffer("EX42R", "R,1000,1999", 1, 1);
            string[] arrBid = Place("EX42R", "EX42RC1", 4211, 1, 50, 9500);
            string[] arrOther = Place("EX42R", "EX42RC2", 4212, 1, 50, 9500);
            // The first bid is allotted 50 at 95 here, so the repeated row below finds that
            // allotment already applied.
            ImportExportAllocation.SaveUploadedData(AllotmentFile($"EX42R,EX42R,{arrBid[0]},50,C1,95,50,95,"), new AdminUser("EX42RADM"), "EX42R");

            // The rows are: the repeated allotment, a wrong offer code, a price with three
            // decimals, and 60 allotted on a bid of 50.
            DataTable dtErrors = ImportExportAllocation.SaveUploadedData(AllotmentFile($"EX42R,EX42R,{arrBid[0]},50,C1,95,50,95,",
                $"EX42R,OTHER,{arrOther[0]},50,C2,95,50,95,", $"EX42R,EX42R,{arrOther[0]},50,C2,95,50,95.125,", $"EX42R,EX42R,{arrOther[0]},50,C2,95,60,95,"),
                new AdminUser("EX42RADM"), "EX42R").ResponseDataset.Tables[0];
            // The rule messages ending in " | " are expected before the two messages found against
            // stored bids, regardless of file order.
            Assert.Equal(new[] {
                "System Offer Code is not equal to the selected Offer Code | ",
                "Allotment Price should have max 2 decimals | ",
                "Allotment already applied to the application",
                "Alloted Qty is more than the Qty applied" }, dtErrors.Rows.Cast<DataRow>().Select(dr => dr["ErrorMessage"].ToString()));
            // The balance reflects only the one applied allotment: 5,000,000 − 50 × 9500 =
            // 4,525,000.
            Assert.Equal(5000000 - 475000, new RMSComp.clsFundAllocation().ProductBalance(Db.Connection, "EX42RC1", 7, GROUP));
            // None of the rows for the second bid stored an allotment.
            Assert.Equal(0L, Db.Query($"SELECT COUNT(*) FROM tblIPOTransaction WHERE sIPOCode = 'EX42R' AND nAllotedQty IS NOT NULL AND nApplicationNo = {arrOther[0]}").Rows[0][0]);
        }

        [Fact]
        public void AllotmentUploadsOfTwoUsersAtTheSameTimeKeepTheirOwnRefusedRows()
        {
            // two users' files of refused rows, long enough for the two uploads to overlap
            DataTable dtOtherOffer = AllotmentFile(Enumerable.Range(1, 3000).Select(i => $"EX44,OTHER,{440000 + i},50,C1,95,50,95,").ToArray());
            // Every row of one file fails the offer-code rule and every row of the other fails the
            // decimals rule, so a mix-up between the users shows in the messages. No bid has to
            // exist for these application numbers.
            DataTable dtDecimals = AllotmentFile(Enumerable.Range(1, 3000).Select(i => $"EX44,EX44,{450000 + i},50,C2,95,50,95.125,").ToArray());
            AdminUser objFirst = new AdminUser("EX44ADM1"), objSecond = new AdminUser("EX44ADM2");
            DataTable[] arrResults = new DataTable[2];
            // LongRunning gives each task its own thread, so both can reach the barrier and be
            // released together.
            Barrier objStart = new Barrier(2);

            // WaitAll returns false if the two uploads take longer than a minute.
            Assert.True(Task.WaitAll(new[] {
                Task.Factory.StartNew(() => { objStart.SignalAndWait(); arrResults[0] = ImportExportAllocation.SaveUploadedData(dtOtherOffer, objFirst, "EX44").ResponseDataset.Tables[0]; },
                    TaskCreationOptions.LongRunning),
                Task.Factory.StartNew(() => { objStart.SignalAndWait(); arrResults[1] = ImportExportAllocation.SaveUploadedData(dtDecimals, objSecond, "EX44").ResponseDataset.Tables[0]; },
                    TaskCreationOptions.LongRunning) }, TimeSpan.FromMinutes(1)));
            // Each user's result holds exactly its own 3000 rows, in file order.
            Assert.Equal(Enumerable.Range(1, 3000).Select(i => $"{440000 + i}|C1|System Offer Code is not equal to the selected Offer Code | "),
                arrResults[0].Rows.Cast<DataRow>().Select(dr => string.Join("|", dr.ItemArray)));
            Assert.Equal(Enumerable.Range(1, 3000).Select(i => $"{450000 + i}|C2|Allotment Price should have max 2 decimals | "),
                arrResults[1].Rows.Cast<DataRow>().Select(dr => string.Join("|", dr.ItemArray)));
        }

        [Fact]
        public void AllotmentUploadsThatTheDatabaseFailsToProcessAreReportedAsFailed()
        {
            // the processing procedures cannot write their error log, so they fail after the rows are staged
            Db.Execute("RENAME TABLE tblIPOAllocationErrorLog TO tblIPOAllocationErrorLog_EX45");
            // The finally block restores the table name even when an assertion fails.
            try
            {
                DataTable dtIPO = ImportExportAllocation.SaveUploadedData(AllotmentFile("EX45,EX45,4601,50,C1,95,50,95,"), new AdminUser("EX45ADM"), "EX45").ResponseDataset.Tables[0];
                // The IPO upload is expected to return one row with empty application and UCC
                // fields and the generic failure message.
                Assert.Equal("||The transaction could not be completed. Please try again.", string.Join("|", dtIPO.Rows.Cast<DataRow>().Single().ItemArray));
                // The OFS file fields are: exchange, offer, UCC, BSE bid id, NSE order number,
                // allotted quantity and price.
                DataTable dtOFS = ImportExportAllocation.SaveOFSUploadedData(AllotmentFile("BSE,EX45,UEX45C1,2024000000000001,,30,95"), new AdminUser("EX45ADM"), "EX45").ResponseDataset.Tables[0];
                // The OFS log has one more column than the IPO log, which also comes back empty.
                Assert.Equal("|||The transaction could not be completed. Please try again.", string.Join("|", dtOFS.Rows.Cast<DataRow>().Single().ItemArray));
            }
            finally
            {
                Db.Execute("RENAME TABLE tblIPOAllocationErrorLog_EX45 TO tblIPOAllocationErrorLog");
            }
        }

        [Fact]
        public void OFSAllotmentFileFindsTheBidByUCCAndBSEBidIdOrNSEOrderNo()
        {
            IPOData.AddOffer("EXOFS", "R,1000,1999", 3, 1);
            // The first client bids 100 on BSE and the second bids 50 on NSE.
            Place("EXOFS", "EXOC1", 4221, 3, 100, 9500, "3");
            Place("EXOFS", "EXOC2", 4222, 1, 50, 9500, "3");
            // the exchanges' responses give the bids their BSE bid id and NSE order number
            new BSE(Db.Connection).ImportTranstactionOFS(Db.File(BSE.TotalColumnOFS_S, '|', "EXOFS|IND|CP1|UEXOC1|CC|100|95.00|1|2024000000000001|N"),
                new AdminUser("EXOFSADM"), true, (int)IPOEnums.FailSuccessBid.SUCCESS);
            // The NSE import stores the order number as the second bid's id, which the allotment
            // row then matches.
            new NSE(Db.Connection).ImportTranstactionOFS(Db.File(NSE.TotalColumnsOFSNewBid, '|', "RL|B|EXOFS|EQ|50|95.00|CLI|UEXOC2|CP1|N|1100000000000002|"),
                new AdminUser("EXOFSADM"), true, (int)IPOEnums.FailSuccessBid.SUCCESS);

            // The third row gives a BSE bid id that no bid has.
            DataTable dtErrors = ImportExportAllocation.SaveOFSUploadedData(AllotmentFile("BSE,EXOFS,UEXOC1,2024000000000001,,30,95",
                "NSE,EXOFS,UEXOC2,,1100000000000002,50,95", "BSE,EXOFS,UEXOC1,2024000000000009,,10,95"), new AdminUser("EXOFSADM"), "EXOFS").ResponseDataset.Tables[0];
            // The log row gives the UCC, the BSE bid id, the NSE order number and the message.
            Assert.Equal("UEXOC1|2024000000000009||Bid not found for the UCC, Bid Id / Order No and exchange", string.Join("|", dtErrors.Rows.Cast<DataRow>().Single().ItemArray));
            // The expected allotments are 30 of the BSE bid's 100 and all 50 of the NSE bid.
            Assert.Equal(new object[] { 30L, 50L }, Db.Query("SELECT nAllotedQty FROM tblIPOTransaction WHERE sIPOCode = 'EXOFS' ORDER BY nApplicationNo").Rows.Cast<DataRow>().Select(dr => dr[0]));
            // The first client's balance is 5,000,000 − 30 × 9500 = 4,715,000.
            Assert.Equal(5000000 - 285000, new RMSComp.clsFundAllocation().ProductBalance(Db.Connection, "EXOC1", 7, GROUP));
        }

        [Fact]
        public void AllotmentIsEnteredByHandAllOrNothing()
        {
            IPOData.AddOffer("EX43", "R,1000,1999", 1, 1);
            string[] arrFirst = Place("EX43", "EX43C1", 4301, 1, 50, 9500);
            string[] arrSecond = Place("EX43", "EX43C2", 4302, 1, 100, 9500);
            // Moves the offer's dates into the past so that BindPastIPO lists it.
            IPOData.MoveDates("EX43", -5, -1);
            AllocateTransaction objAllocate = new AllocateTransaction(Db.Connection);

            Assert.Contains("EX43", objAllocate.BindPastIPO().ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sIPOCode"].ToString()));
            Assert.Contains("EX43", objAllocate.BindPastIPO(1).ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sIPOCode"].ToString()));
            // The bids are expected in transaction order, with no allotment yet.
            DataTable dtBids = objAllocate.GetTransactionForAllocation("EX43", "admin", "", GROUP, 1, "", "").ResponseDataset.Tables[0];
            Assert.Equal(new[] { arrFirst[1], arrSecond[1] }, dtBids.Rows.Cast<DataRow>().Select(dr => dr["nTransactionNo"].ToString()));

            string strFirst = $"<Allot><nTransactionNo>{arrFirst[1]}</nTransactionNo><nAllotedQty>50</nAllotedQty><nAllotedPrice>95</nAllotedPrice></Allot>";
            // The second entry's 101 exceeds the bid's 100, so the whole update fails. The valid
            // first entry is not kept either.
            Assert.False(objAllocate.UpdateAllocationDetails(strFirst
                + $"<Allot><nTransactionNo>{arrSecond[1]}</nTransactionNo><nAllotedQty>101</nAllotedQty><nAllotedPrice>95</nAllotedPrice></Allot>").ResponseStatus);
            Assert.Empty(objAllocate.GetTransactionForAllocation("EX43", "admin", "", GROUP, 1, "", "").ResponseDataset.Tables[0].Select("nAllotedQty IS NOT NULL"));

            // The allotted price is given in rupees; "95.00" is stored as 9500 paise.
            Assert.True(objAllocate.UpdateAllocationDetails(strFirst
                + $"<Allot><nTransactionNo>{arrSecond[1]}</nTransactionNo><nAllotedQty>40</nAllotedQty><nAllotedPrice>95.00</nAllotedPrice></Allot>").ResponseStatus);
            // Filters the list down to the second client and its group.
            DataRow drSecond = objAllocate.GetTransactionForAllocation("EX43", "admin", "", GROUP, 1, "EX43C2", GROUP).ResponseDataset.Tables[0].Rows[0];
            // The refund for the second bid is (100 − 40) × 9500 = 570000.
            Assert.Equal(new object[] { 40L, 9500L, 570000L }, new[] { drSecond["nAllotedQty"], drSecond["nAllotedPrice"], drSecond["nRefundAmount"] });
            // The second client's balance is 5,000,000 − 40 × 9500 = 4,620,000.
            Assert.Equal(5000000 - 380000, new RMSComp.clsFundAllocation().ProductBalance(Db.Connection, "EX43C2", 7, GROUP));
        }

        [Fact]
        public void OFSFilesForBSEAndNSEAreWrittenWithTheClientsUCCAndRecorded()
        {
            IPOData.AddOffer("T1OFS", "R,1000,1999", 3, 1);
            string[] arrBSE = Place("T1OFS", "T1OC1", 7101, 3, 100, 9500, "3");
            Place("T1OFS", "T1OC2", 7102, 1, 50, 9400, "3");
            ImportExportTransaction objExport = new ImportExportTransaction(Db.Connection);
            bool bFailed = false;
            int nCount = 0, nFailed = 0;

            // The BSE list is read for exchange 3 and the NSE list below for exchange 1.
            DataTable dtBSE = objExport.GetIPOExportDetailsForView(3, "T1OFS", "P", "", "", "admin", "", 0, 3, "").ResponseDataset.Tables[0];
            Assert.True(objExport.ExportOFSBSEFile(dtBSE, "P", Db.TempFile("T1OFS_BSE.txt"), "T1OFS_BSE.txt", "admin", GROUP, "N",
                Db.TempFile("T1OFS_BSE_failed.txt"), ref bFailed, ref nCount, ref nFailed).ResponseStatus);
            DataTable dtNSE = objExport.GetIPOExportDetailsForView(3, "T1OFS", "P", "", "", "admin", "", 0, 1, "").ResponseDataset.Tables[0];
            Assert.True(objExport.ExportOFSNSEFile(dtNSE, "P", Db.TempFile("T1OFS_NSE.txt"), "T1OFS_NSE.txt", "admin", GROUP, "N",
                Db.TempFile("T1OFS_NSE_failed.txt"), ref bFailed, ref nCount, ref nFailed).ResponseStatus);

            // The BSE OFS line carries the offer, category, application number, UCC, an empty
            // field, quantity and price 95.00, followed by fixed fields.
            Assert.Equal(new[] { $"T1OFS|IND|{arrBSE[0]}|UT1OC1||100|95.00|2|0|N" }, File.ReadAllLines(Db.TempFile("T1OFS_BSE.txt")));
            // The NSE OFS line is comma-separated and carries the 9400 price as 94.00 with UCC
            // UT1OC2.
            Assert.Equal(new[] { "01,01,T1OFS,EQ,50,94.00,CLI,UT1OC2,,01" }, File.ReadAllLines(Db.TempFile("T1OFS_NSE.txt")));
            // the OFS exports have no check that refuses a bid: the failed files stay empty
            Assert.Equal(2, nCount);
            // Both failed files are created and stay empty.
            Assert.Empty(File.ReadAllLines(Db.TempFile("T1OFS_BSE_failed.txt")).Concat(File.ReadAllLines(Db.TempFile("T1OFS_NSE_failed.txt"))));
            // One record is kept per file, each with its exchange id.
            Assert.Equal(new[] { "T1OFS_BSE.txt:3", "T1OFS_NSE.txt:1" }, Db.Query("SELECT sExportFileName, nExchangeID FROM tblIPOExportInfo"
                + " WHERE sExportFileName LIKE 'T1OFS%' ORDER BY sExportFileName").Rows.Cast<DataRow>().Select(dr => dr[0] + ":" + dr[1]));
            // Once both bids are exported, exchange 0 lists no pending bid.
            Assert.Empty(objExport.GetIPOExportDetailsForView(3, "T1OFS", "P", "", "", "admin", "", 0, 0, "").ResponseDataset.Tables[0].Rows);
        }

        [Fact]
        public void PostIssueModificationsOfARecentlyClosedOfferAreListedForExport()
        {
            IPOData.AddOffer("T1PI", "R,1000,1999", 1, 1);
            // T1PX gets no bids; it only tests the post-issue window.
            IPOData.AddOffer("T1PX", "R,1000,1999", 1, 1);
            string[] arrKept = Place("T1PI", "T1PC1", 7201, 1, 50, 9500);
            string[] arrModified = Place("T1PI", "T1PC2", 7202, 1, 100, 9400);
            ImportExportTransaction objExport = new ImportExportTransaction(Db.Connection);
            // T1PI is moved to close yesterday and T1PX to close five days ago.
            IPOData.MoveDates("T1PI", -5, -1);
            IPOData.MoveDates("T1PX", -10, -5);
            // after the issue the second client changes its demat account: a post-issue modification
            Assert.True(IPOData.ModifyDP("T1PI", arrModified[0], "T1PC2", GROUP, "IN301010", "10109999").ResponseStatus);

            // Only the offer that closed yesterday is listed for post-issue export. The one that
            // closed five days ago is still among current and past offers.
            Assert.Contains("T1PI", Codes(objExport.BindPostIssueIPO()));
            Assert.DoesNotContain("T1PX", Codes(objExport.BindPostIssueIPO()));
            Assert.Contains("T1PX", Codes(objExport.BindCurrPastIPO()));
            Assert.Contains("T1PI", Codes(objExport.BindCurrPastIPOFPO()));
            // Only the modified bid is listed, with status PIMR and its quantity of 100.
            DataTable dtPI = objExport.GetIPOPIExportDetailsForView("T1PI", "", "", "", "admin", "", 0, 1, "").ResponseDataset.Tables[0];
            Assert.Equal(arrModified[0] + ":PIMR:100", string.Join("|", dtPI.Rows.Cast<DataRow>().Select(dr => dr["nApplicationNo"] + ":" + dr["sBidStatus"] + ":" + dr["nQuantity"])));
            // Both transactions are selected, but only the modified one comes back for export.
            DataTable dtPicked = objExport.GetPIIPOSelectedExport($"<Trans><nTransactionNo>{arrKept[1]}</nTransactionNo></Trans>"
                + $"<Trans><nTransactionNo>{arrModified[1]}</nTransactionNo></Trans>", 1, "PIMR").ResponseDataset.Tables[0];
            Assert.Equal(arrModified[0], dtPicked.Rows.Cast<DataRow>().Single()["nApplicationNo"].ToString());
        }
    }
}
