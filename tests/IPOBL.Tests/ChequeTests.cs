/*
 * Runs the PG cheque screens against the test database. Bids are inserted straight into
 * tblIPOTransaction. PGChequeUpdation then lists them and fills in cheque details, either typed
 * per application or drawn from a number series, and PGChequeUpload does the same from a
 * comma-separated file. Updates take their applications as XML built by Applications, and results
 * are read back through ChequeList. Each test uses IPO codes of its own, so rows from other tests
 * stay out of its lists.
 */
using System;
using System.Data;
using System.Linq;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    public class ChequeTests
    {
        /// <summary>
        /// The caller's text is appended as the VALUES list, so each tuple must give the seven
        /// columns in the order named here.
        /// </summary>
        private static void AddBids(string strValues)
        {
            Db.Execute("INSERT INTO tblIPOTransaction (sIPOCode, nApplicationNo, sClientId, sGroupId, nPaymentMode, nBidStatus, nBidAmount) VALUES " + strValues);
        }

        /// <summary>
        /// Takes flat triples of IPO code, application number and cheque number, so the argument
        /// count must be a multiple of three. An empty cheque number leaves the number to be drawn
        /// from the series given to the update.
        /// </summary>
        private static string Applications(params object[] arrRows)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("sIPOCode");
            dt.Columns.Add("nApplicationNo");
            dt.Columns.Add("sChequeNo");
            for (int i = 0; i < arrRows.Length; i += 3)
                dt.Rows.Add(arrRows[i], arrRows[i + 1], arrRows[i + 2]);
            return PGChequeUpdation.CreateElementXML("PGCheque", dt);
        }

        private static DataTable ChequeList(string strIPOCode)
        {
            // Lists the bids of one IPO with no client filter and returns the first table.
            return new PGChequeUpdation(Db.Connection) { IPOCode = strIPOCode }.GetPGChequeList().ResponseDataset.Tables[0];
        }

        [Fact]
        public void PGBidsAreListedAndGetChequesFromTheSeries()
        {
            // 7003 differs from 7001 only in payment mode 2, and 7004 differs from 7005 only in
            // bid status 3. Both are expected to be missing from the list, which comes back in
            // application-number order.
            AddBids("('PGC7', 7001, 'C7', 'G7', 1, 1, 1500000), ('PGC7', 7002, 'C7', 'G7', 1, 1, 900000),"
                + " ('PGC7', 7003, 'C7', 'G7', 2, 1, 100), ('PGC7', 7004, 'C8', 'G7', 1, 3, 100), ('PGC7', 7005, 'C8', 'G7', 1, 1, 100)");
            Assert.Equal(new long[] { 7001, 7002, 7005 }, ChequeList("PGC7").Rows.Cast<DataRow>().Select(dr => (long)dr["nApplicationNo"]));
            // With the client filter on C7, only 7001 and 7002 remain, because 7003 is already
            // left out.
            Assert.Equal(2, new PGChequeUpdation(Db.Connection) { IPOCode = "PGC7", IsClient = true, ClientId = "C7", GroupId = "G7" }.GetPGChequeList().ResponseDataset.Tables[0].Rows.Count);

            // Both cheque numbers are blank, so they are drawn in row order from the series 100201
            // to 100210.
            GenericResponse objResponse = new PGChequeUpdation(Db.Connection).UpdatePGChequeDetails(Applications("PGC7", 7001, "", "PGC7", 7002, ""),
                "HDFC BANK", "100201", "100210", "400240002", new DateTime(2025, 3, 15), "5010001", "Fort");
            Assert.True(objResponse.ResponseStatus);
            // Row 1 is 7002, the second blank row. 7001 takes 100201, so 7002 gets 100202, and the
            // bank name is stored in sChequeBankBranch.
            DataRow drBid = ChequeList("PGC7").Rows[1];
            Assert.Equal("100202", drBid["sChequeNo"]);
            Assert.Equal("HDFC BANK", drBid["sChequeBankBranch"]);
            Assert.Equal(new DateTime(2025, 3, 15), drBid["dtChequeDate"]);
        }

        [Fact]
        public void ChequeNumberInUseOrOutsideTheSeriesIsRefused()
        {
            AddBids("('PGC7R', 7101, 'C7', 'G7', 1, 1, 100), ('PGC7R', 7102, 'C7', 'G7', 1, 1, 100), ('PGC7R', 7103, 'C7', 'G7', 2, 1, 100)");
            PGChequeUpdation objUpdation = new PGChequeUpdation(Db.Connection);
            // A typed cheque number is accepted even when no series is given.
            Assert.True(objUpdation.UpdatePGChequeDetails(Applications("PGC7R", 7101, "300001"), "SBI", "", "", "", DateTime.Today, "", "").ResponseStatus);

            // A returned row marks the number as taken. The check is per IPO and bank, so the same
            // number under another bank is free.
            Assert.Single(objUpdation.IsChequeNoValid("PGC7R", "SBI", "300001").ResponseDataset.Tables[0].Rows);
            Assert.Empty(objUpdation.IsChequeNoValid("PGC7R", "SBI", "300002").ResponseDataset.Tables[0].Rows);
            Assert.Empty(objUpdation.IsChequeNoValid("PGC7R", "AXIS", "300001").ResponseDataset.Tables[0].Rows);

            // Reusing a taken number, or typing one outside the series 300001 to 300010, makes the
            // whole update fail.
            Assert.False(objUpdation.UpdatePGChequeDetails(Applications("PGC7R", 7102, "300001"), "SBI", "", "", "", DateTime.Today, "", "").ResponseStatus);
            Assert.False(objUpdation.UpdatePGChequeDetails(Applications("PGC7R", 7102, "300050"), "SBI", "300001", "300010", "", DateTime.Today, "", "").ResponseStatus);
            // With a series starting at 300002, 7102 gets a number and an empty message. 7103 is a
            // payment mode 2 bid, so its row in the result table carries a refusal instead.
            DataTable dtResult = objUpdation.UpdatePGChequeDetails(Applications("PGC7R", 7102, "", "PGC7R", 7103, ""), "SBI", "300002", "300010", "", DateTime.Today, "", "")
                .ResponseDataset.Tables[0];
            Assert.Equal(new[] { "", "No PG bid of this application number" }, dtResult.Rows.Cast<DataRow>().Select(dr => dr["sMessage"].ToString()));
        }

        /// <summary>
        /// Each row runs group, client, IPO, application, bank, branch, cheque date as
        /// day/month/year, cheque number and sChequeMICRNo value.
        /// </summary>
        private static DataTable UploadFile(params string[] arrRows)
        {
            return Db.File(PGChequeUpload.TotalColumn, ',', arrRows);
        }

        [Fact]
        public void UploadTakesTheChequesAndReturnsTheRefusedRowsAndNumbersUsedTwice()
        {
            AddBids("('PGC8', 8001, 'C8', 'G8', 1, 1, 100), ('PGC8', 8002, 'C8', 'G8', 1, 1, 100), ('PGC8', 8003, 'X8', 'G8', 1, 1, 100)");
            // The last row repeats 8002 with an impossible date and a letter in the cheque number.
            // 8003 belongs to client X8, and 8999 has no bid.
            DataTable dtFile = UploadFile("G8,C8,PGC8,8001,Icici Bank,Andheri,15/03/2025,400101,400229001", "G8,C8,PGC8,8002,Icici Bank,Andheri,16/03/2025,400102,",
                "G8,C8,PGC8,8003,Icici Bank,Andheri,15/03/2025,400103,", "G8,C8,PGC8,8999,Icici Bank,Andheri,15/03/2025,400104,",
                "G8,C8,PGC8,8002,Icici Bank,Andheri,31/02/2025,40A105,");

            DataTable dtLog = new PGChequeUpload(Db.Connection).UploadDetails(dtFile, Db.Admin("ADM8")).ResponseDataset.Tables[0];
            // The log holds only refused rows, and several faults on one row join into one
            // message. The earlier valid 8002 row still stands.
            Assert.Equal(new[] { "8002|Cheque Date is not Valid | Cheque No contains invalid character |", "8003|Application does not belong to the client",
                "8999|Application number not found for the IPO" }, dtLog.Rows.Cast<DataRow>().Select(dr => dr["ApplicationNo"] + "|" + dr["ErrorMessage"]));
            DataTable dtBids = ChequeList("PGC8");
            // The bank name is stored upper-cased and the branch goes into sChequeBankBranch1.
            Assert.Equal(new object[] { "400101", "ICICI BANK", "Andheri", new DateTime(2025, 3, 15), "400229001" },
                new[] { "sChequeNo", "sChequeBankBranch", "sChequeBankBranch1", "dtChequeDate", "sChequeMICRNo" }.Select(c => dtBids.Rows[0][c]));
            Assert.Equal("400102", dtBids.Rows[1]["sChequeNo"]);

            AddBids("('PGC9', 9001, 'C9', 'G9', 1, 1, 100), ('PGC9', 9002, 'C9', 'G9', 1, 1, 100), ('PGC9', 9003, 'C9', 'G9', 1, 1, 100)");
            AdminUser objAdmin = Db.Admin("ADM9");
            // 9001 takes 500001 here, so the next upload meets that number as already used.
            new PGChequeUpload(Db.Connection).UploadDetails(UploadFile("G9,C9,PGC9,9001,UCO,Fort,15/03/2025,500001,"), objAdmin);

            // Within this file, 9003 and 9001 share 500007, so both are refused as repeats, while
            // 9002 clashes with the stored 500001. The messages are sorted before comparing, so
            // log order does not matter.
            dtLog = new PGChequeUpload(Db.Connection).UploadDetails(UploadFile("G9,C9,PGC9,9002,UCO,Fort,15/03/2025,500001,",
                "G9,C9,PGC9,9003,UCO,Fort,15/03/2025,500007,", "G9,C9,PGC9,9001,UCO,Fort,15/03/2025,500007,"), objAdmin).ResponseDataset.Tables[0];
            Assert.Equal(new[] { "9001|Cheque number repeated in the file", "9002|Cheque number already used", "9003|Cheque number repeated in the file" },
                dtLog.Rows.Cast<DataRow>().Select(dr => dr["ApplicationNo"] + "|" + dr["ErrorMessage"]).OrderBy(s => s));
        }
    }
}
