/*
 * Tests the bond exchange-file jobs against the database: bonds and bids are made through
 * BondData, then exported to exchange files, matched against exchange response files, allotted by
 * hand or from an allotment file, and listed for printing. BondFileData does the setup that each
 * test needs: it lists a bond on two exchanges, places funded online bids, and builds response
 * lines in the exchange's field layout. The tests read results from the returned DataSets, from
 * the written files and from direct queries. Each test uses its own bond code and
 * application-number range, so rows in the common database reached through Db.Connection stay
 * apart.
 */
using System;
using System.Collections.Generic;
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
    /// Bond bids for the exchange files and the allotment, made through the bond jobs (BondData); files as the exchange and the
    /// registrar send them
    /// </summary>
    internal static class BondFileData
    {
        /// <summary>An open bond (BondData.AddOpenBond) listed on NSE as strCode + "N" and on BSE as strCode + "B"</summary>
        public static Dictionary<string, int> AddListedBond(string strCode, long nFrom)
        {
            // NewBond gives the application range nFrom to nFrom + 1, so a bond made here can take
            // only two bids before its numbers run out.
            Bond objBond = BondData.NewBond(strCode, nFrom);
            // Replaces NewBond's single exchange entry, so "BD12X" is listed as "BD12XN" and
            // "BD12XB"; the exports and response files below are matched on these codes.
            objBond.ExchangeDetails = BondData.Xml("Exchanges", "Exchange", "nExchangeID=NSE;sExchangeCode=" + strCode + "N", "nExchangeID=BSE;sExchangeCode=" + strCode + "B");
            Assert.True(objBond.AddUpdateBond().ResponseStatus);
            // Only category 1 is opened, for both series, from yesterday for three days;
            // BondData.NewBid places every bid in this category.
            Assert.True(BondData.SetUpCategory(strCode, 1, "A", 3, "S1", "S2").ResponseStatus);
            // Bids and allotment rows take series ids, so callers look them up here by name ("S1",
            // "S2").
            return Bond.GetSeriesList(Db.Connection, strCode).ResponseDataset.Tables[0].Rows.Cast<DataRow>()
                .ToDictionary(dr => dr["sSeriesName"].ToString(), dr => Convert.ToInt32(dr["nSeriesID"]));
        }

        /// <summary>Places an online bid of a new client (funds enough) over the series given (id, count); its application number</summary>
        public static long AddBid(string strCode, string strClientId, string strPAN, params int[] arrSeries)
        {
            // Funds of 100000000 paise cover every bid these tests place; each bid is given its
            // own client id, since BondTests shows a second bid by one client on a bond is
            // refused.
            BondData.AddClient(strClientId, strPAN, 100000000);
            GenericResponse objResponse = BondData.NewBid(strCode, strClientId, arrSeries).SaveTransaction(false, false);
            // The save's messages become the assertion text, so a refused bid shows its reason.
            Assert.True(objResponse.ResponseStatus, string.Join(" ", objResponse.Messages));
            return BondData.ApplicationNo(objResponse);
        }

        /// <summary>An NSE response line (21 fields, separated by |): "code-series", application no., status at 18, confirmation at 19, remark at 20</summary>
        public static string NseResponse(string strCodeSeries, string strApplicationNo, string strStatus, string strConfirmation, string strRemark)
        {
            // After the application number, 17 separators leave fields 2 to 17 empty, so the
            // status lands at 18, the confirmation at 19 and the remark at 20, giving 21 fields in
            // all.
            return strCodeSeries + "|" + strApplicationNo + new string('|', 17) + strStatus + "|" + strConfirmation + "|" + strRemark;
        }
    }

    /// <summary>
    /// Each test names its bond codes and application numbers with a prefix no other test uses, so
    /// the tests don't read each other's rows.
    /// </summary>
    public class BondFileTests
    {
        #region J55: bond export files
        /// <summary>
        /// Only bids with cheque details go to the exchange file; the one without goes to the
        /// failed file, and exporting locks the bid against cancelling.
        /// </summary>
        [Fact]
        public void BondBidsAreExportedToNSEAndBSEFilesWithTheChequelessBidInTheFailedFile()
        {
            Dictionary<string, int> dictSeries = BondFileData.AddListedBond("BD12X", 71200001);
            long nWithCheque = BondFileData.AddBid("BD12X", "BD12CX1", "BDXPA1212X", dictSeries["S1"], 2, dictSeries["S2"], 3);
            long nWithout = BondFileData.AddBid("BD12X", "BD12CX2", "BDXPA2212X", dictSeries["S1"], 1);
            // The cheque column is left empty, so UpdatePGChequeDetails numbers the bid from the
            // range it is given and this bid gets 500101, which shows up in the exported line; the
            // second bid gets no cheque.
            DataTable dtBids = Db.File(new[] { "sBondCode", "nApplicationNo", "sChequeNo" }, ',', "BD12X," + nWithCheque + ",");
            Assert.True(new BondPGChequeUpdation(Db.Connection).UpdatePGChequeDetails(BondPGChequeUpdation.CreateElementXML("PGCheque", dtBids), "ICIC", "500101",
                "500110", "400229002", new DateTime(2026, 12, 10), "0001234", "Fort").ResponseStatus);

            BondImportExportTransaction objExport = new BondImportExportTransaction(Db.Connection);
            Assert.Contains("BD12X", LookupData.Column(objExport.BindCurrPastBond().ResponseDataset.Tables[0], "sBondCode"));
            // There is one export row per series, so the two-series bid appears twice; the
            // trailing "N" selects bids not yet exported, as the repeat call further down shows.
            DataTable dtExport = objExport.GetBondExportDetailsForView("BD12X", "", "", "", "admin", "", 0, 1, "", "N").ResponseDataset.Tables[0];
            Assert.Equal(new[] { nWithCheque.ToString(), nWithCheque.ToString(), nWithout.ToString() }, LookupData.Column(dtExport, "nApplicationNo"));

            string strFile = Db.TempFile("BD12X_NSE.txt"), strFailed = Db.TempFile("BD12X_NSE_failed.txt");
            bool bFailed = false;
            int nCount = 0, nFailedCount = 0;
            // The two rows of the cheque bid are written (nCount 2), and the chequeless bid is
            // counted as failed (nFailedCount 1, bFailed set).
            Assert.True(objExport.ExportNSEFile(dtExport, "CF", strFile, "BD12X_NSE.txt", "admin", "BDG", "N", strFailed, ref bFailed, ref nCount, ref nFailedCount, "NSE", Db.Connection).ResponseStatus);
            Assert.Equal(new[] { 2, 1 }, new[] { nCount, nFailedCount });
            Assert.True(bFailed);
            string[] arrLines = System.IO.File.ReadAllLines(strFile);
            Assert.Equal(2, arrLines.Length);
            // Field 0 joins the exchange code, a dash and the series' NSE code (N1). Fields 7 to
            // 13 then carry 2 bonds at 1000.00 each, an amount of 2000 = 2 × 1000, cheque 500101
            // from the range, and the PAN.
            Assert.Equal(new[] { "BD12XN-N1", nWithCheque.ToString(), "IND", "Meena Iyer", "NSDL", "IN301111", "11110000", "2", "1", "1000.00", "Y", "2000", "500101", "BDXPA1212X" },
                arrLines[0].Split('|').Take(14));
            Assert.StartsWith("BD12XN-N2|", arrLines[1]);
            // A failed line carries the bond, the application, the client and the reason,
            // separated by |.
            Assert.Equal(new[] { "BD12X|" + nWithout + "|BD12CX2|Cheque No is blank" }, System.IO.File.ReadAllLines(strFailed));

            // the exported bid is marked: it leaves the not-exported list and can no longer be cancelled
            Assert.Equal(new[] { nWithout.ToString() }, LookupData.Column(objExport.GetBondExportDetailsForView("BD12X", "", "", "", "admin", "", 0, 1, "", "N").ResponseDataset.Tables[0], "nApplicationNo"));
            // An admin cancel (first argument true) returns nSuccess 0 once the bid is exported,
            // while BondTests shows the same call succeeding on an unexported bid.
            Assert.Equal("0", BondsTransaction.CancelTransaction(true, "BD12X|" + nWithCheque, Db.Connection, "admin", "").ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());

            // Picks export rows by the transaction numbers in the XML; the same two series rows
            // come back, now with the bond's BSE code.
            DataTable dtSelected = objExport.GetBondSelectedExport("<Trans><Bid><nTransactionNo>" + dtExport.Rows[0]["nTransactionNo"] + "</nTransactionNo></Bid></Trans>", "", 3).ResponseDataset.Tables[0];
            Assert.Equal(new[] { "BD12XB", "BD12XB" }, LookupData.Column(dtSelected, "sExchangeCode"));
            strFile = Db.TempFile("BD12X_BSE.txt");
            // Only the count is reset, so bFailed and nFailedCount still hold their values from
            // the NSE export.
            nCount = 0;
            Assert.True(objExport.ExportBSEFile(dtSelected, "CF", strFile, "BD12X_BSE.txt", "admin", "BDG", "N", strFailed, ref bFailed, ref nCount, ref nFailedCount, "BSE", Db.Connection).ResponseStatus);
            // The line at index 1 is the S2 row, so field 18 carries S2's BSE series code, B2,
            // from NewBond.
            Assert.Equal(new[] { "BD12XB", nWithCheque.ToString(), "IND" }, System.IO.File.ReadAllLines(strFile)[1].Split('|').Take(3));
            Assert.Equal("B2", System.IO.File.ReadAllLines(strFile)[1].Split('|')[18]);
            // Each export logs one row per exported series row with its file name, so two NSE rows
            // are followed by two BSE rows in nExportId order.
            Assert.Equal(new[] { "BD12X_NSE.txt", "BD12X_NSE.txt", "BD12X_BSE.txt", "BD12X_BSE.txt" },
                LookupData.Column(Db.Query("SELECT sExportFileName FROM tblBondExportInfo WHERE nTransactionNo = " + dtExport.Rows[0]["nTransactionNo"] + " ORDER BY nExportId"), "sExportFileName"));
        }

        /// <summary>
        /// Band and map rows are inserted directly, so the expected codes can be traced to them.
        /// </summary>
        [Fact]
        public void ExchangeCategoryComesFromTheBondCategoryMapElseTheClientTypesBand()
        {
            BondFileData.AddListedBond("BD12G", 71200101);
            // Client type BD12T gets two bands on exchange 1, both at 500000: condition 1 gives
            // '41' and condition 2 gives '31'. The bond-category map gives HUF in BD12G's category
            // 1 the codes '42' and '52'.
            Db.Execute("INSERT INTO tblIPOClientTypeMaster VALUES ('BD12T', 'Bond Twelve Type', '1');"
                + " INSERT INTO tblIPOClientTypeExchangeCode (sClientTypeCode, bCounter, nAmount, nCondition, nExchangeID, sBondExchCode) VALUES"
                + " ('BD12T', 0, 500000, 1, 1, '41'), ('BD12T', 1, 500000, 2, 1, '31');"
                + " INSERT INTO tblBondCategoryClientTypeMap VALUES ('BD12G', 1, 'HUF', '42', '52')");
            BondImportExportTransaction objExport = new BondImportExportTransaction(Db.Connection);
            // An amount of exactly 500000 falls in the condition-1 band, and 500000.5, just above
            // it, falls in the condition-2 band.
            Assert.Equal("41", objExport.GetMappedClientType(Db.Connection, "BD12T", 500000, "BD12G", "NSE", "1"));
            Assert.Equal("31", objExport.GetMappedClientType(Db.Connection, "BD12T", 500000.5, "BD12G", "NSE", "1"));
            // HUF has no band rows, so its code comes from the bond-category map, here the last
            // code, '52'.
            Assert.Equal("52", objExport.GetMappedClientType(Db.Connection, "HUF", 100, "BD12G", "3", "1"));
            // The bands exist only for exchange 1, so on BSE the type gets no code and the result
            // is empty, not null.
            Assert.Equal("", objExport.GetMappedClientType(Db.Connection, "BD12T", 100, "BD12G", "BSE", "1"));
            Assert.Equal("IND", objExport.GetExchangeCode("IND", 1).ResponseDataset.Tables[0].Rows[0]["sExchangeCode"]);
        }
        #endregion

        #region J56: the exchange's response file
        /// <summary>
        /// The four lines are: an accepted bid, a rejected bid with a remark, an application not on
        /// the bond, and a second line for the rejected bid that marks it accepted but gives no
        /// confirmation.
        /// </summary>
        [Fact]
        public void ResponseFileStoresEachBidsStatusAndLogsTheUnknownApplication()
        {
            Dictionary<string, int> dictSeries = BondFileData.AddListedBond("BD12I", 71200201);
            long nAccepted = BondFileData.AddBid("BD12I", "BD12CI1", "BDIPA1212I", dictSeries["S1"], 2);
            long nRejected = BondFileData.AddBid("BD12I", "BD12CI2", "BDIPA2212I", dictSeries["S2"], 1);
            DataTable dtFile = Db.File(21, '|', BondFileData.NseResponse("BD12IN-N1", nAccepted.ToString(), "1", "NSEB000001", ""),
                BondFileData.NseResponse("BD12IN-N2", nRejected.ToString(), "0", "", "Invalid DP"),
                BondFileData.NseResponse("BD12IN-N1", "71299999", "1", "NSEB000003", ""),
                BondFileData.NseResponse("BD12IN-N1", nRejected.ToString(), "1", "", ""));

            // Only lines that fail come back in the first table, one row each, with the
            // application and the reason.
            DataTable dtLog = new BondImportExportTransaction(Db.Connection).ImportTranstaction(dtFile, Db.Admin("ADM12I"), (int)IPOEnums.FailSuccessBid.SUCCESS, 1)
                .ResponseDataset.Tables[0];
            // The accepted and rejected lines log nothing; the line without a confirmation and the
            // unknown application are logged, in file order.
            Assert.Equal(new[] { nRejected.ToString(), "71299999" }, LookupData.Column(dtLog, "ApplicationNo"));
            Assert.Equal(new[] { "Confirmation No not provided | ", "Application No not found for the Bond" }, LookupData.Column(dtLog, "ErrorMessage"));
            DataTable dtBids = Db.Query("SELECT nApplicationNo, nBidStatus, sExchangeStatus, IFNULL(sConfirmationNo, '') AS sConfirmationNo, IFNULL(sRejectionRemarks, '') AS sRemarks"
                + " FROM tblBondTransaction WHERE sBondCode = 'BD12I' ORDER BY nApplicationNo");
            // The failed fourth line leaves the rejection from the second line in place: that bid
            // keeps its status, no confirmation and its "Invalid DP" remark.
            Assert.Equal(new[] { "2", "4" }, LookupData.Column(dtBids, "nBidStatus"));
            Assert.Equal(new[] { "NSEB000001", "" }, LookupData.Column(dtBids, "sConfirmationNo"));
            Assert.Equal(new[] { "", "Invalid DP" }, LookupData.Column(dtBids, "sRemarks"));
        }

        /// <summary>
        /// The NSE gold-bond file names the application at field 8 and the confirmation at 9. The
        /// BSE file names the client at field 1 and the confirmation at 17.
        /// </summary>
        [Fact]
        public void GoldBondResponseFilesWithoutTheirLastColumnAreImported()
        {
            Dictionary<string, int> dictSeries = BondFileData.AddListedBond("BD12J", 71200901);
            long nNse = BondFileData.AddBid("BD12J", "BD12CJ1", "BDJPA1212J", dictSeries["S1"], 2);
            BondFileData.AddBid("BD12J", "BD12CJ2", "BDJPA2212J", dictSeries["S2"], 1);
            BondImportExportTransaction objImport = new BondImportExportTransaction(Db.Connection);
            // The NSE layout has 13 fields: the codes, depository details, bonds, price, the PAN,
            // the application, the confirmation at 9, then "N" and two empty fields.
            GenericResponse objResponse = objImport.ImportTranstaction(Db.File(13, '|', "BD12JN|N1|NSDL|IN301111|11110000|2|1000|BDJPA1212J|" + nNse + "|NSEG000001|N||"),
                Db.Admin("ADM12J"), (int)IPOEnums.FailSuccessBid.SUCCESS, 1);
            Assert.True(objResponse.ResponseStatus);
            Assert.Empty(objResponse.ResponseDataset.Tables[0].Rows);
            // "BD12JB|client" followed by 16 separators leaves fields 2 to 16 empty, puts the
            // confirmation at 17 and an empty field at 18: 19 fields.
            objResponse = objImport.ImportTranstaction(Db.File(19, '|', "BD12JB|BD12CJ2" + new string('|', 16) + "BSEG000002|"), Db.Admin("ADM12J"),
                (int)IPOEnums.FailSuccessBid.SUCCESS, 3);
            Assert.Empty(objResponse.ResponseDataset.Tables[0].Rows);
            // Both bids end with status 2 and their confirmations, whether matched by application
            // number or by client id.
            Assert.Equal(new[] { "NSEG000001", "BSEG000002" }, LookupData.Column(Db.Query("SELECT sConfirmationNo FROM tblBondTransaction WHERE sBondCode = 'BD12J'"
                + " AND nBidStatus = 2 ORDER BY nApplicationNo"), "sConfirmationNo"));
        }
        #endregion

        #region J57, J58: bond allotment
        /// <summary>
        /// Allotment is given per series; a quantity above the applied bonds refuses the whole XML,
        /// and a row without a price or refund gets defaults.
        /// </summary>
        [Fact]
        public void AllotmentByHandIsSavedAndRefusedBeyondTheAppliedBonds()
        {
            Dictionary<string, int> dictSeries = BondFileData.AddListedBond("BD12M", 71200301);
            long nFirst = BondFileData.AddBid("BD12M", "BD12CM1", "BDMPA1212M", dictSeries["S1"], 4, dictSeries["S2"], 6);
            BondFileData.AddBid("BD12M", "BD12CM2", "BDMPA2212M", dictSeries["S1"], 1);

            BondAllocateTransaction objAllot = new BondAllocateTransaction(Db.Connection);
            Assert.Contains("BD12M", LookupData.Column(objAllot.BindPastBond().ResponseDataset.Tables[0], "sBondCode"));
            DataTable dtOpen = objAllot.GetTransactionForAllocation("BD12M", nFirst.ToString(), "admin", "", "").ResponseDataset.Tables[0];
            Assert.Equal(new[] { "S1", "S2" }, LookupData.Column(dtOpen, "sSeriesName"));
            string strTransNo = dtOpen.Rows[0]["nTransactionNo"].ToString();

            // S1 was applied for with 4 bonds, so allotting 5 is refused.
            Assert.False(objAllot.UpdateAllocationDetails("<Allot><Row><nTransactionNo>" + strTransNo + "</nTransactionNo><nSeriesID>" + dictSeries["S1"]
                + "</nSeriesID><nAllotedQty>5</nAllotedQty><sAllotedBy>admin</sAllotedBy></Row></Allot>").ResponseStatus);
            // The S1 row gives only a quantity and allotter; the S2 row gives an explicit price
            // and a zero refund.
            Assert.True(objAllot.UpdateAllocationDetails("<Allot><Row><nTransactionNo>" + strTransNo + "</nTransactionNo><nSeriesID>" + dictSeries["S1"]
                + "</nSeriesID><nAllotedQty>3</nAllotedQty><sAllotedBy>admin</sAllotedBy></Row><Row><nTransactionNo>" + strTransNo + "</nTransactionNo><nSeriesID>"
                + dictSeries["S2"] + "</nSeriesID><nAllotedQty>6</nAllotedQty><nAllotedPrice>990.50</nAllotedPrice><nRefundAmount>0</nRefundAmount></Row></Allot>").ResponseStatus);
            // Once allotted, the first bid drops out of the open list, leaving only the other
            // client's bid.
            Assert.Equal(new[] { "BD12CM2" }, LookupData.Column(objAllot.GetTransactionForAllocation("BD12M", "", "admin", "", "").ResponseDataset.Tables[0], "sClientId"));
            DataTable dtAllotted = Db.Query("SELECT nAllotedQty, nAllotedPrice, nRefundAmount FROM tblBondTransactionSeries WHERE nTransactionNo = " + strTransNo + " ORDER BY nSeriesID");
            Assert.Equal(new[] { "3", "6" }, LookupData.Column(dtAllotted, "nAllotedQty"));
            // S1 had no price given and gets 1000.00, the face value of the series.
            Assert.Equal(new[] { "1000.00", "990.50" }, LookupData.Column(dtAllotted, "nAllotedPrice"));
            // S1's refund defaults to the unallotted bonds at face value: (4 − 3) × 1000 =
            // 1000.00; S2's explicit 0 is kept.
            Assert.Equal(new[] { "1000.00", "0.00" }, LookupData.Column(dtAllotted, "nRefundAmount"));
        }

        /// <summary>
        /// Good rows are applied and bad ones logged; the series can be named by its system name or
        /// by its exchange series code, and the client by id or PAN.
        /// </summary>
        [Fact]
        public void AllotmentFileIsAppliedAndItsBadRowsComeBackInTheErrorLog()
        {
            Dictionary<string, int> dictSeries = BondFileData.AddListedBond("BD12U", 71200401);
            long nFirst = BondFileData.AddBid("BD12U", "BD12CU1", "BDUPA1212U", dictSeries["S1"], 4, dictSeries["S2"], 6);
            long nSecond = BondFileData.AddBid("BD12U", "BD12CU2", "BDUPA2212U", dictSeries["S1"], 1);
            // The nine fields are: exchange code, bond code, application, series, applied bonds,
            // client id or PAN, allotted bonds, price and refund.
            DataTable dtFile = Db.File(9, '|',
                "BD12UN|BD12U|" + nFirst + "|S1|4|BD12CU1|2||",
                "BD12UN|BD12U|" + nFirst + "|N2|6|BDUPA1212U|6|1000|0",
                "BD12UN|BD12U|" + nSecond + "|S1|1|BD12CU2|||",
                "BD12UN|BD12U|" + nSecond + "|S2|1|BD12CU2|1||",
                "BD12UN|BD12X|" + nSecond + "|S1|1|BD12CU2|1||");

            // Rows are checked against the selected bond "BD12U"; the last row's bond code BD12X
            // differs and is refused.
            DataTable dtLog = ImportBondTransactionAllocation.SaveUploadedData(dtFile, Db.Admin("ADM12U"), "BD12U").ResponseDataset.Tables[0];
            Assert.Equal(new[] { nSecond.ToString(), nSecond.ToString(), nSecond.ToString() }, LookupData.Column(dtLog, "ApplicationNo"));
            // The log comes in the order blank quantity, bond mismatch, unapplied series, which is
            // not the file order (third, fifth, fourth rows).
            Assert.Equal(new[] { "Alloted Qty is blank | ", "System Bond Code is not equal to the selected Bond Code | ", "Series not applied for in this application" },
                LookupData.Column(dtLog, "ErrorMessage"));
            DataTable dtAllotted = Db.Query("SELECT ts.nAllotedQty, ts.nRefundAmount, ts.sAllotedBy FROM tblBondTransactionSeries ts JOIN tblBondTransaction t"
                + " ON t.nTransactionNo = ts.nTransactionNo WHERE t.sBondCode = 'BD12U' ORDER BY t.nApplicationNo, ts.nSeriesID");
            // The first application gets 2 of 4 S1 bonds and all 6 S2 bonds; the second
            // application's S1 row had a blank quantity, so nothing is allotted there.
            Assert.Equal(new[] { "2", "6", "" }, LookupData.Column(dtAllotted, "nAllotedQty"));
            // The S1 refund is derived as (4 − 2) × 1000 = 2000.00, and the explicit 0 is kept for
            // S2.
            Assert.Equal(new[] { "2000.00", "0.00", "" }, LookupData.Column(dtAllotted, "nRefundAmount"));
            // The allotter is the admin passed in, not a value from the file.
            Assert.Equal("ADM12U", dtAllotted.Rows[0]["sAllotedBy"]);
        }

        /// <summary>
        /// Each row has a blank quantity, so each is logged; the price check adds its own message
        /// only where the whole part has seven digits.
        /// </summary>
        [Fact]
        public void AllotmentPriceHasAtMostSixDigitsBeforeItsPoint()
        {
            // 123456.50 has six digits before the point and passes; 1234567.5 and 1234567 have
            // seven and fail.
            DataTable dtFile = Db.File(9, '|', "BD12UN|BD12V|71200701|S1|1|BD12CV||123456.50|", "BD12UN|BD12V|71200702|S1|1|BD12CV||1234567.5|",
                "BD12UN|BD12V|71200703|S1|1|BD12CV||1234567|");
            DataTable dtLog = ImportBondTransactionAllocation.SaveUploadedData(dtFile, Db.Admin("ADM12V"), "BD12V").ResponseDataset.Tables[0];
            Assert.Equal(new[] { "Alloted Qty is blank | ", "Alloted Qty is blank | Allotment Price should have max 6 digit before decimal | ",
                "Alloted Qty is blank | Allotment Price should have max 6 digit before decimal | " }, LookupData.Column(dtLog, "ErrorMessage"));
        }

        /// <summary>
        /// Two uploads running at once must not mix their logs: each log must hold only its own
        /// 3000 rows.
        /// </summary>
        [Fact]
        public void AllotmentFilesUploadedAtOnceKeepTheirOwnErrorLogs()
        {
            AdminUser objAdmin = Db.Admin("ADM12W");
            // The barrier holds the first task until the second has built its file, so both
            // SaveUploadedData calls start together.
            using (Barrier objStart = new Barrier(2))
            {
                Task<DataTable>[] arrUploads = new[] { "71200801", "71200802" }.Select(strNo => Task.Run(() =>
                {
                    // Every row has a blank allotted quantity, so every row is logged, 3000 per
                    // upload.
                    DataTable dtFile = Db.File(9, '|', Enumerable.Repeat("BD12UN|BD12W|" + strNo + "|S1|1|BD12CW|||", 3000).ToArray());
                    objStart.SignalAndWait();
                    return ImportBondTransactionAllocation.SaveUploadedData(dtFile, objAdmin, "BD12W").ResponseDataset.Tables[0];
                })).ToArray();
                // Each upload's log must name only its own application number.
                Assert.Equal(new[] { "71200801", "71200802" }, arrUploads.Select(t => string.Join(",", LookupData.Column(t.Result, "ApplicationNo").Distinct())));
                Assert.All(arrUploads, t => Assert.Equal(3000, t.Result.Rows.Count));
            }
        }
        #endregion

        #region J59: bond print list
        /// <summary>
        /// Series come as "name face-value tenure" and exchanges as "exchange code", each list
        /// joined with ", ".
        /// </summary>
        [Fact]
        public void PrintListHoldsEachBondWithItsSeriesAndExchanges()
        {
            BondFileData.AddListedBond("BD12P1", 71200501);
            // This bond keeps NewBond's single exchange entry, whose code equals the bond code.
            Assert.True(BondData.NewBond("BD12P2", 71200601).AddUpdateBond().ResponseStatus);

            // global:: is needed because inside LORVETRO.IPOBL.Tests the name IPOBL would resolve
            // to LORVETRO.IPOBL.
            DataTable dtBonds = new global::IPOBL.BondPrintUtility(Db.Connection).GetBondDetails();
            DataRow[] arrRows = dtBonds.Select("sBondCode LIKE 'BD12P%'", "sBondCode");
            Assert.Equal(new[] { "BD12P1", "BD12P2" }, arrRows.Select(dr => dr["sBondCode"].ToString()));
            // From NewBond: S1 with face 1000 and tenure 10, and S2 with face 1000 and tenure 15.
            Assert.Equal("S1 1000.00 10, S2 1000.00 15", arrRows[0]["sSeriesDetails"]);
            Assert.Equal("NSE BD12P1N, BSE BD12P1B", arrRows[0]["sExchangeDetails"]);
            Assert.Equal("NSE BD12P2", arrRows[1]["sExchangeDetails"]);
            // Given a bond code and a connection string it cannot use, GetBondDetails returns null
            // instead of throwing.
            Assert.Null(new global::IPOBL.BondPrintUtility("BD12P1", "Server=127.0.0.1;Port=3306;Database=ipobl_none;User ID=nobody;Password=x").GetBondDetails());
        }
        #endregion
    }
}
