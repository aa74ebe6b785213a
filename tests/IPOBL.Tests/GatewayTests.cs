/*
 * Drives the exchange gateway, the scheduled-job store and the IPO master through IPOManager and
 * IPOCommonMethods. GatewayData starts the gateway on the configured URL with a per-process offers
 * file, writes the offer lists it serves, registers clients and parks UPI bids, and reads bids
 * back from the transaction and bid-line tables. Each test starts the gateway before using it,
 * calls the manager method that downloads offers, sends parked bids or pulls statuses, and then
 * checks the stored rows.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using LORVETRO.GenericBL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// The exchange gateway stand-in started on the configured URL, the offers it lists, clients and their parked bids, and the bids as stored
    /// </summary>
    internal static class GatewayData
    {
        /// <summary>
        /// The process id in the name keeps separate test processes from writing the same offers
        /// file.
        /// </summary>
        public static readonly string OffersFile = Path.Combine(Path.GetTempPath(), "ipobl_gw13_offers_" + System.Diagnostics.Process.GetCurrentProcess().Id + ".json");

        public static void Start()
        {
            // The gateway serves its offer lists from OffersFile, so WriteOffers changes what a
            // later download sees.
            ExchangeGateway.Gateway.Start(ConfigManager.IPO_EXCHANGE_GATEWAY_URL, OffersFile);
        }

        /// <summary>
        /// Dates are written day first with the invariant culture, so the text does not depend on
        /// the machine's culture.
        /// </summary>
        private static string Day(int nDays) { return DateTime.Today.AddDays(nDays).ToString("dd-MM-yyyy", CultureInfo.InvariantCulture); }

        /// <summary>
        /// Two NSE offers (a main-board book building GW13A and an SME fixed price GW13B), an NSE debt issue that the download leaves
        /// out, and GW13A listed on BSE under another symbol (same ISIN)
        /// </summary>
        public static void WriteOffers(int nMinPrice, int nMaxPrice)
        {
            // The first list holds three offers; the test expects the debt issue to be left out of
            // the IPO master.
            JArray arrNSE = new JArray(
                NSEOffer("GW13A", "GW13 Alpha Ltd", "EQUITY", "", nMinPrice, nMaxPrice, "INE13A000001"),
                NSEOffer("GW13B", "GW13 Beta Ltd", "EQUITY", "SME", 50, 50, "INE13B000001"),
                NSEOffer("GW13D", "GW13 Debt Ltd", "DEBT", "", 100, 100, "INE13D000001"));
            // The second list carries the alpha offer under another symbol with the same ISIN,
            // which the download merges into one master row with two exchange codes; its prices
            // follow the same arguments so both lists agree.
            JArray arrBSE = new JArray(JObject.FromObject(new
            {
                symbol = "GWALPHA", name = "GW13 Alpha Ltd", isin = "INE13A000001", category = "IND", issuetype = "BB",
                opendatetime = Day(-1) + " 10:00", closedatetime = Day(3) + " 17:00", floorprice = nMinPrice.ToString(), ceilingprice = nMaxPrice.ToString(),
                cuttoff = nMaxPrice.ToString(), tickprice = "1", minbidqty = "50", maxbidqty = "2000", tradinglot = "50", minvalue = "", maxvalue = "",
                discounttype = "0", discountvalue = "0", asbanonasba = "1", tplusmodificationfrom = Day(4) + " 10:00", tplusmodificationto = Day(4) + " 17:00",
                errorcode = "0", message = "", issuesize = "1000000", facevalue = "10"
            }));
            // The whole file is rewritten on each call, so a second call replaces the prices the
            // gateway serves.
            File.WriteAllText(OffersFile, new JObject(new JProperty("NSE", arrNSE), new JProperty("BSE", arrBSE)).ToString());
        }

        private static JObject NSEOffer(string strSymbol, string strName, string strIssueType, string strSubType, int nMin, int nMax, string strIsin)
        {
            // Each offer gets two categories: IND allows UPI and cut-off bids and closes at 17:00,
            // NOH allows neither and closes at 16:00.
            return JObject.FromObject(new
            {
                symbol = strSymbol, name = strName, issueType = strIssueType, subType = strSubType, biddingStartDate = Day(-1), biddingEndDate = Day(3),
                t1ModStartDate = Day(4), t1ModEndDate = Day(4), t1ModStartTime = "10:00:00", t1ModEndTime = "17:00:00", dailyStartTime = "10:00:00",
                dailyEndTime = "17:00:00", minBidQuantity = "50", lotSize = "50", registrar = "KFin Technologies", tickSize = "1", faceValue = "10",
                minPrice = nMin.ToString(), maxPrice = nMax.ToString(), cutOffPrice = nMax.ToString(), isin = strIsin, issueSize = "1000000",
                CategoryDetails = new[] { new { code = "IND", startTime = "10:00", endTime = "17:00" }, new { code = "NOH", startTime = "10:00", endTime = "16:00" } },
                subCategorySettings = new[] { new { caCode = "IND", subCatCode = "IND", allowUpi = "true", allowCutOff = "true" },
                                              new { caCode = "NOH", subCatCode = "NOH", allowUpi = "false", allowCutOff = "false" } }
            });
        }

        /// <summary>
        /// A registered client of group GW13G with a valid PAN and a demat account; no job of this layer registers clients
        /// </summary>
        public static void NewClient(string strClientId, string strPAN, string strBeneficiaryId)
        {
            Db.AddClient(strClientId, "GW13G", "Gateway", strPAN, "IN300100", strBeneficiaryId, 0);
        }

        /// <summary>
        /// Parks a UPI bid of 50 shares at Rs 95 through Transaction.SaveTransaction; gives its transaction number
        /// </summary>
        public static int ParkUPIBid(string strCode, string strClientId, string strUPIId)
        {
            Transaction objBid = IPOData.NewBid(strCode, strClientId, "GW13G", 50, 9500, nPaymentMode: 4);
            objBid.UPIId = strUPIId;
            // Setting ParkedOrder keeps the bid stored locally until SendParkedBidToExchange picks
            // it up.
            objBid.ParkedOrder = true;
            return Convert.ToInt32(IPOData.Place(objBid).TransactionNo);
        }

        /// <summary>
        /// The bid row with its first bid line
        /// </summary>
        public static DataRow Bid(int nTransactionNo)
        {
            return Db.Query("SELECT t.*, d.sBidId, d.sErrorText FROM tblIPOTransaction t JOIN tblIPOBidDetails d ON d.nTransactionNo = t.nTransactionNo AND d.nBidLineNo = 1"
                + " WHERE t.nTransactionNo = " + nTransactionNo).Rows[0];
        }
    }

    /// <summary>
    /// xUnit runs the tests of one collection one after another, so the shared gateway and its
    /// connected state are not changed by two tests at once.
    /// </summary>
    [Collection("Exchange gateway")]
    public class GatewayTests
    {
        [Fact]
        public void GatewayGivesATokenAndAnswersACallWithIt()
        {
            GatewayData.Start();
            IPOResponse objResponse;
            string strToken, strStatus;
            // Authentication returns a token through the out value; the second call passes that
            // token and gets the exchange status "4".
            Assert.True(IPOCommonMethods.SendRequestToNodeRestAPI("authenticate", "", 0, out objResponse, out strToken));
            Assert.NotEmpty(strToken);
            Assert.True(IPOCommonMethods.SendRequestToNodeRestAPI("getexchangestatus", "", 0, out objResponse, out strStatus, strToken));
            Assert.Equal("4", strStatus);
        }

        [Fact]
        public void ScheduledJobsAreAddedEditedAndDeletedAndClashesRefused()
        {
            string strConnection = Db.Connection;
            GenericResponse objAdded = IPOManager.InsertUpdateIPOScheduleJobs(0, "DAILY", "TIME", 1, "09:00", "A", strConnection);
            Assert.True(objAdded.ResponseStatus);
            Assert.Equal("Record added successfully.", objAdded.Messages[0]);
            // Repeating the same job is refused as a duplicate, and another time for operation
            // type 1 is refused because an active one exists.
            Assert.Equal("Schedule already exists.", IPOManager.InsertUpdateIPOScheduleJobs(0, "DAILY", "TIME", 1, "09:00", "A", strConnection).Messages[0]);
            Assert.Equal("Active schedule already exist", IPOManager.InsertUpdateIPOScheduleJobs(0, "DAILY", "TIME", 1, "11:00", "A", strConnection).Messages[0]);
            // A 15-minute interval from 08:30 to 09:30 covers the 09:00 job of the same type and
            // is refused.
            GenericResponse objOverlap = IPOManager.InsertUpdateIPOScheduleJobs(0, "DAILY", "INTERVAL", 1, "", "A", strConnection, false, 15, "08:30:00", "09:30:00");
            Assert.False(objOverlap.ResponseStatus);
            Assert.Equal("Schedule time overlaps an existing schedule.", objOverlap.Messages[0]);
            Assert.True(IPOManager.InsertUpdateIPOScheduleJobs(0, "DAILY", "INTERVAL", 2, "", "A", strConnection, true, 10, "09:15:00", "15:30:00").ResponseStatus);

            DataTable dtJobs = IPOManager.GetScheduledJobs(0, strConnection).ResponseDataset.Tables[0];
            // With an id of 0 the lookup returns a table in which exactly one job has operation
            // type 1.
            int nMasterJob = Convert.ToInt32(dtJobs.Rows.Cast<DataRow>().Single(dr => Convert.ToInt32(dr["nOperationType"]) == 1)["nSchedularId"]);
            Assert.Equal("Record updated successfully.", IPOManager.InsertUpdateIPOScheduleJobs(nMasterJob, "DAILY", "TIME", 1, "18:30", "E", strConnection).Messages[0]);
            Assert.Equal("18:30:00", IPOManager.GetScheduledJobs(nMasterJob, strConnection).ResponseDataset.Tables[0].Rows[0]["dtScheduleTime"]);
            Assert.Equal("Record deleted successfully.", IPOManager.InsertUpdateIPOScheduleJobs(nMasterJob, "", "", 1, "", "D", strConnection).Messages[0]);
            // Deleting the same id again fails, so a delete reports whether a row was removed.
            Assert.Equal("Record could not be deleted.", IPOManager.InsertUpdateIPOScheduleJobs(nMasterJob, "", "", 1, "", "D", strConnection).Messages[0]);
        }

        [Fact]
        public void OffersAreDownloadedAndMergedIntoTheIPOMasterAndASecondRunUpdatesThem()
        {
            GatewayData.Start();
            GatewayData.WriteOffers(95, 100);
            // Both lists are downloaded before reading back, which puts both exchange codes on the
            // alpha offer.
            IPOManager.GetIPOMaster("NSE");
            IPOManager.GetIPOMaster("BSE");

            IPO objAlpha = new IPO(Db.Connection);
            objAlpha.GetIPOCommonDetails("GW13A");
            Assert.Equal("GW13 Alpha Ltd", objAlpha.IPOName);
            Assert.Equal(100, objAlpha.MaxPrice);
            Assert.Equal(4, objAlpha.Listing);
            Assert.Equal(new[] { "GW13A", "GWALPHA" }, objAlpha.Exchange.Rows.Cast<DataRow>().Select(dr => dr["sExchangeCode"].ToString()).OrderBy(s => s));
            IPO objBeta = new IPO(Db.Connection);
            objBeta.GetIPOCommonDetails("GW13B");
            Assert.Equal(1, objBeta.Listing);
            Assert.Equal("2 2", Db.Scalar("SELECT CONCAT(nIPOType, ' ', nType) FROM tblIPOMaster WHERE sIPOCode = 'GW13B'"));
            // The debt issue never reaches tblIPOMaster.
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM tblIPOMaster WHERE sIPOCode = 'GW13D'"));

            // A second run with raised prices must update the two rows matched by ISIN rather than
            // add rows, moving the maximum to 104.
            GatewayData.WriteOffers(98, 104);
            IPOManager.GetIPOMaster("NSE");
            IPOManager.GetIPOMaster("BSE");
            Assert.Equal(2L, Db.Scalar("SELECT COUNT(*) FROM tblIPOMaster WHERE sISINName IN ('INE13A000001', 'INE13B000001')"));
            objAlpha.GetIPOCommonDetails("GW13A");
            Assert.Equal(104, objAlpha.MaxPrice);

            // The cache carries the new minimum of 98, and its third table lists only IND for the
            // alpha offer although the gateway sent IND and NOH.
            DataSet dsCache = IPOManager.CreateIPOMasterCache(1);
            Assert.Contains(dsCache.Tables[0].Rows.Cast<DataRow>(), dr => dr["sIPOCode"].ToString() == "GW13A" && Convert.ToDecimal(dr["nMinPrice"]) == 98);
            Assert.Equal(new[] { "IND" }, dsCache.Tables[2].Rows.Cast<DataRow>().Where(dr => dr["sIPOCode"].ToString() == "GW13A").Select(dr => dr["sCategoryCode"].ToString()));
        }

        [Fact]
        public void ParkedBidsAreSentToTheExchangeWithTheirApplicationNumbersAndBidReferencesStored()
        {
            GatewayData.Start();
            // The offer's range is 1000 to 1999; lRangeNo keeps the number the first parked bid
            // took from it before sending.
            IPOData.AddOffer("GW13P", "R,1000,1999", 1, 1);
            GatewayData.NewClient("GW13C1", "GWCPA1301A", "10013001");
            GatewayData.NewClient("GW13C2", "GWCPA1302B", "10013002");
            GatewayData.NewClient("GW13C3", "GWCPA1303C", "10013003");
            int nFirst = GatewayData.ParkUPIBid("GW13P", "GW13C1", "gw13c1@okbank");
            int nSecond = GatewayData.ParkUPIBid("GW13P", "GW13C2", "gw13c2@okbank");
            int nBadUPI = GatewayData.ParkUPIBid("GW13P", "GW13C3", "gw13c3-no-handle");
            long lRangeNo = Convert.ToInt64(GatewayData.Bid(nFirst)["nApplicationNo"]);

            // While the gateway is logged out of the exchanges, the bids stay parked
            ExchangeGateway.Gateway.SetConnected("NSE", false);
            ExchangeGateway.Gateway.SetConnected("BSE", false);
            try
            {
                IPOManager.SendParkedBidToExchange();
            }
            finally
            {
                ExchangeGateway.Gateway.SetConnected("NSE", true);
                ExchangeGateway.Gateway.SetConnected("BSE", true);
            }
            Assert.Equal(3L, Db.Scalar("SELECT COUNT(*) FROM tblIPOTransaction WHERE sIPOCode = 'GW13P' AND bParkedOrder = 1"));

            IPOManager.SendParkedBidToExchange();

            // The bids with a valid UPI id leave the parked state with status 1, a positive bid id
            // and DP status "P".
            foreach (int nTransactionNo in new[] { nFirst, nSecond })
            {
                DataRow drBid = GatewayData.Bid(nTransactionNo);
                Assert.Equal(0, Convert.ToInt32(drBid["bParkedOrder"]));
                Assert.Equal(1, Convert.ToInt32(drBid["nBidStatus"]));
                Assert.True(Convert.ToInt64(drBid["sBidId"]) > 0);
                Assert.Equal("P", drBid["sDPVerStatus"]);
            }
            // Sending replaces the number taken from the offer's range, and each bid gets its own
            // bid id.
            Assert.NotEqual(lRangeNo, Convert.ToInt64(GatewayData.Bid(nFirst)["nApplicationNo"]));
            Assert.NotEqual(GatewayData.Bid(nFirst)["sBidId"], GatewayData.Bid(nSecond)["sBidId"]);
            DataRow drRejected = GatewayData.Bid(nBadUPI);
            // The UPI id without an '@' handle is rejected with status 4 and the gateway's error
            // text; it too stops being parked, so no parked bid remains.
            Assert.Equal(4, Convert.ToInt32(drRejected["nBidStatus"]));
            Assert.Equal("Invalid UPI id", drRejected["sErrorText"]);
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM tblIPOTransaction WHERE sIPOCode = 'GW13P' AND bParkedOrder = 1"));
        }

        [Fact]
        public void DPAndUPIStatusesArePulledForTheBidsAtTheExchangeAndStored()
        {
            GatewayData.Start();
            IPOData.AddOffer("GW13Q", "R,1000,1999", 1, 1);
            GatewayData.NewClient("GW13C4", "GWCPA1304D", "10013004");
            // This client's beneficiary id has five digits instead of eight, and the test expects
            // its demat account to be reported as not found.
            GatewayData.NewClient("GW13C5", "GWCPA1305E", "13005");
            int nVerified = GatewayData.ParkUPIBid("GW13Q", "GW13C4", "gw13c4@okbank");
            int nUnknownAccount = GatewayData.ParkUPIBid("GW13Q", "GW13C5", "gw13c5@okbank");
            IPOManager.SendParkedBidToExchange();

            // Statuses are pulled for the exchange given by the etxExchange value cast to int.
            IPOManager.GetDPAndUPIStatus((int)GenericConfigManager.etxExchange.NSE);

            DataRow drVerified = GatewayData.Bid(nVerified);
            Assert.Equal("S", drVerified["sDPVerStatus"]);
            Assert.Equal("1", drVerified["sUPIPaymentStatus"]);
            // The blocked amount is quantity times price in hundredths: 50 × 9500 = 475000.
            Assert.Equal(50 * 9500L, Convert.ToInt64(drVerified["nUPIAmtBlocked"]));
            DataRow drUnknown = GatewayData.Bid(nUnknownAccount);
            Assert.Equal("F", drUnknown["sDPVerStatus"]);
            Assert.Equal("Demat account not found", drUnknown["sDPVerReason"]);
        }
    }
}
