/*
 * Exercises the IPO master's business layer against a live database. Offers are added, edited,
 * loaded, listed, deleted and validated through the IPO class's jobs, and each answer is checked.
 * IPOData builds the objects the screens would fill: an offer, a category and a bid. The order
 * tests reuse it as well. Bids go in one of two ways: through Transaction.SaveTransaction (NewBid,
 * then Place, then optionally ToModification and another save), or as raw rows through AddBid
 * where a test only needs a bid to exist. Each test uses its own offer codes, and list answers are
 * filtered to those codes, because the database is shared with the other tests.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using LORVETRO.GenericBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// Offers made through the IPO master's and the offer category's jobs, bids placed through Transaction.SaveTransaction, and bids
    /// written straight in where a test needs one that no job makes
    /// </summary>
    internal static class IPOData
    {
        /// <summary>
        /// Formats with the invariant culture, so the month is always the English abbreviation and
        /// the hour is 24-hour on any machine. The IPO jobs in these tests take their dates as such
        /// strings.
        /// </summary>
        public static string Date(DateTime dt) { return dt.ToString("dd-MMM-yyyy HH:mm", CultureInfo.InvariantCulture); }

        /// <summary>
        /// Builds, without saving, an offer as the master screen fills it: lot 50, band 90-95, bid
        /// window from nFirstDay days from today to 17:00 of nLastDay days from today. Detail
        /// strings use '#' between entries and ',' between fields, so ApplnNoDetails carries two
        /// ranges, 1000-1999 and 2000-2999. The defaults (-1, 5) give an offer open now; tests pass
        /// other offsets for a past or forthcoming one.
        /// </summary>
        public static IPO NewIPO(string strCode, int nFirstDay = -1, int nLastDay = 5)
        {
            return new IPO(Db.Connection)
            {
                IPOCode = strCode, IPOName = strCode + " Industries", IPOType = 1, Status = "A", Series = "EQ", OfferType = 1, FaceValue = 10,
                TickSize = 1, MarketLotQty = 50, MinLotQty = 1, TotIssueQty = 1000000, TotPublicIssue = 95000000, MinPrice = 90, MaxPrice = 95,
                FirstDate = DateTime.Today.AddDays(nFirstDay), LastDate = DateTime.Today.AddDays(nLastDay).AddHours(17), DailyStartTime = "10:00",
                DailyEndTime = "17:00", IPORating = "4", RatingAgency = "CARE", LeadManager = "Axis Capital", Mode = "A", Modifiedby = "admin",
                PayableAmtFlag = "F", ExternalApplnAllowed = "1", WalkinBidAllowed = "0", ISINName = "INE" + strCode, PrefBidExchange = 1, Listing = 4,
                ExchangeDetails = "1," + strCode + "#BSE," + strCode, BankDetails = "HDFC#ICIC",
                ApplnNoDetails = "R,1000,1999,G1#N,2000,2999", CheqInFavDetails = Date(DateTime.Today) + "," + Date(DateTime.Today.AddDays(9)) + ",IPO ESCROW,B01",
                CheqNoDetails = "HDFC BANK,500100,500199"
            };
        }

        /// <summary>A category of an offer open since yesterday for four days (Rs 90-95; retail at most 4 lots and Rs 2 lakh), as the category screen fills it</summary>
        public static FPOCategory NewCategory(string strCode, int nCategory)
        {
            return new FPOCategory(Db.Connection)
            {
                OfferCode = strCode, OfferCategory = nCategory, StartDate = DateTime.Today.AddDays(-1), EndDate = DateTime.Today.AddDays(3).AddHours(17),
                FloorPrice = 90, CapPrice = 95, MaxAmt = nCategory == 1 ? 200000 : 0, MaxBidQtyLots = nCategory == 1 ? 4 : 0,
                BidModification = 1, BidPriceModification = 1, BidQtyModification = 1, BidTypeManual = true, BidTypeCutOff = true,
                BidCancellation = 1, WalkinRevisionAllowed = 1, Mode = "A", Modifiedby = "admin"
            };
        }

        /// <summary>An offer (lot 50) with the application ranges and the categories (NewCategory) given, made through the IPO master's jobs</summary>
        public static void AddOffer(string strCode, string strRanges, int nOfferType, params int[] arrCategories)
        {
            IPO objIPO = NewIPO(strCode);
            // Only the ranges and offer type are overridden; every other field keeps NewIPO's
            // defaults, including the window open since yesterday.
            objIPO.ApplnNoDetails = strRanges;
            objIPO.OfferType = nOfferType;
            // Asserting here makes a refused master or category fail the calling test at once, not
            // later on a missing offer.
            Assert.True(objIPO.AddUpdateIPO("").ResponseStatus);
            foreach (int nCategory in arrCategories)
                Assert.True(NewCategory(strCode, nCategory).AddUpdateFPO(strCode).ResponseStatus);
        }

        /// <summary>Moves the offer's bid window (days from today) through the IPO master's edit, e.g. into the past to close it</summary>
        public static void MoveDates(string strCode, int nFirstDay, int nLastDay)
        {
            // The edit resubmits the whole master, so the offer is rebuilt from NewIPO's defaults
            // with the new window.
            IPO objIPO = NewIPO(strCode, nFirstDay, nLastDay);
            objIPO.ApplnNoDetails = "R,1000,1999";
            // Mode "E" makes AddUpdateIPO update the existing code instead of adding it; the edit
            // carries only the one range 1000-1999.
            objIPO.Mode = "E";
            Assert.True(objIPO.AddUpdateIPO("").ResponseStatus);
        }

        /// <summary>The client changes the demat account of a bid (J32), as the DP modification screen does</summary>
        public static GenericResponse ModifyDP(string strCode, string strApplicationNo, string strClientId, string strGroupId, string strDPId, string strBeneficiaryId)
        {
            // Convert.ToInt64 throws a FormatException for a non-numeric application number before
            // any save is tried. The response is returned unasserted so a test can check a
            // refusal.
            Transaction objBid = new Transaction(Db.Connection) { IPOCode = strCode, ApplicationNo = Convert.ToInt64(strApplicationNo) };
            objBid.User.DPId = strDPId;
            objBid.User.BeneficiaryId = strBeneficiaryId;
            return objBid.SaveDPModification(strCode, strApplicationNo, 0, "P", strClientId, strGroupId, Db.Connection, 1);
        }

        /// <summary>A new bid of one line (price in paise) of a registered client, as the bid screen fills it</summary>
        public static Transaction NewBid(string strCode, string strClientId, string strGroupId, long lQuantity, double dblPrice, int nCategory = 1,
            int nPaymentMode = (int)IPOEnums.IPOPaymentMode.Online, int nExchange = 1)
        {
            Transaction objBid = new Transaction(Db.Connection) { IPOCode = strCode, BidMode = (int)IPOEnums.BidAction.Add, BidType = 1, PaymentMode = nPaymentMode,
                Exchange = nExchange, BidEnteredByClientId = strClientId, BidEnteredByGroupId = strGroupId };
            // Loads the client's registered details, including its demat accounts, into
            // objBid.User. An unknown client or group fails the test here.
            Assert.True(objBid.User.GetRegisteredClientDetails(strClientId, strGroupId, Db.Connection, Db.Connection).ResponseStatus);
            objBid.User.IPOCategoryCode = nCategory;
            // Takes the first listed demat account; for a client with none, Rows[0] throws.
            objBid.User.DPId = objBid.User.BeneficiaryDetails.Rows[0]["sDPId"].ToString();
            objBid.User.BeneficiaryId = objBid.User.BeneficiaryDetails.Rows[0]["sClientBeneficiaryId"].ToString();
            SetLine(objBid, lQuantity, dblPrice);
            return objBid;
        }

        /// <summary>Makes the bid one line of the quantity and price (paise) given, its amounts that line's</summary>
        public static void SetLine(Transaction objBid, long lQuantity, double dblPrice)
        {
            objBid.Quantity1 = lQuantity;
            objBid.Price1 = dblPrice;
            objBid.BidIdCutOffFlag1 = "N";
            objBid.TotalBids = 1;
            objBid.BestBid = 1;
            // Every amount is quantity × price in paise, e.g. 100 shares at 9500 give 950000. The
            // bid goes as one line, which is also its best line.
            objBid.BestBidAmount = objBid.MarginAmount = objBid.PayableAmount = objBid.BidAmount = lQuantity * dblPrice;
        }

        /// <summary>Places the bid through Transaction.SaveTransaction; the bid comes back with its application and transaction numbers</summary>
        public static Transaction Place(Transaction objBid, string strOfferType = "1", bool bAdminUser = false)
        {
            GenericResponse objPlaced = objBid.SaveTransaction(false, bAdminUser, strOfferType);
            // The messages are joined into the failure text, so a refused bid shows why.
            Assert.True(objPlaced.ResponseStatus, string.Join(";", objPlaced.Messages));
            // Picks the first 'digits|digits' in the first message: application number, then
            // transaction number, e.g. "1000|57" gives ApplicationNo 1000 and TransactionNo "57".
            // Without such a pair, Split yields one element and arrNos[1] throws.
            string[] arrNos = System.Text.RegularExpressions.Regex.Match(objPlaced.Messages[0], @"\d+\|\d+").Value.Split('|');
            objBid.ApplicationNo = Convert.ToInt64(arrNos[0]);
            objBid.TransactionNo = arrNos[1];
            return objBid;
        }

        /// <summary>Turns a placed bid into its modification to the line given, as the modification screen does after loading it</summary>
        public static void ToModification(Transaction objBid, long lQuantity, double dblPrice)
        {
            // The previous payment mode, gateway reference and margin must be read before SetLine,
            // which overwrites MarginAmount. Read afterwards, the new amounts would be sent as the
            // previous ones.
            objBid.PreviousPaymentMode = objBid.PaymentMode;
            // The reference is read from the stored bid by its transaction number, so the bid must
            // first have gone through Place.
            objBid.PreviousPGRefNo = Convert.ToString(Db.Scalar("SELECT sPGRefNo FROM tblIPOTransaction WHERE nTransactionNo = " + objBid.TransactionNo));
            objBid.PreviousMarginAmt = objBid.MarginAmount;
            objBid.BidStatus = "P";
            objBid.Revision = "N";
            objBid.BidMode = (int)IPOEnums.BidAction.Update;
            SetLine(objBid, lQuantity, dblPrice);
        }

        /// <summary>
        /// Inserts a bid straight into tblIPOTransaction: 50 shares at 9500 paise, cut-off flag 1,
        /// group G1, with the user id and the client id 'C' + number both taken from the
        /// application number. strChequeNo enters the SQL as written, so it must be an SQL literal
        /// such as "'500150'" or the default NULL. nDay shifts the bid date from now by that many
        /// days; a negative value dates it in the past.
        /// </summary>
        public static void AddBid(string strCode, long lApplicationNo, int nCategory, int nStatus = 1, string strChequeNo = "NULL", int nDay = 0)
        {
            Db.Execute("INSERT INTO tblIPOTransaction (sIPOCode, nApplicationNo, nWAUserId, sClientId, sGroupId, nCategoryCode, nBidStatus, dtBidDate,"
                + " nQuantity, nPrice, bCutOffFlag, sChequeNo, sChequeBankBranch) VALUES ('" + strCode + "', " + lApplicationNo + ", " + lApplicationNo
                + ", 'C" + lApplicationNo + "', 'G1', " + nCategory + ", " + nStatus + ", NOW() + INTERVAL " + nDay + " DAY, 50, 9500, 1, " + strChequeNo + ", 'HDFC BANK')");
        }
    }

    public class IPOTests
    {
        [Fact]
        public void IPOIsAddedWithItsDetailsAndEdited()
        {
            IPO objIPO = IPOData.NewIPO("ADD1");
            GenericResponse objAdded = objIPO.AddUpdateIPO("");
            Assert.True(objAdded.ResponseStatus);
            Assert.Equal("Record added successfully.", objAdded.Messages[0]);
            // Table 1 of the answer lists refused detail entries; it is empty because every NewIPO
            // detail is accepted.
            Assert.Equal(0, objAdded.ResponseDataset.Tables[1].Rows.Count);

            // The same object is resubmitted in edit mode with a new name and a single bank. The
            // ranges are unchanged, so both still load afterwards.
            objIPO.Mode = "E";
            objIPO.IPOName = "Add One Industries";
            objIPO.BankDetails = "SBIN";
            Assert.Equal("Record updated successfully.", objIPO.AddUpdateIPO("").Messages[0]);
            IPO objLoaded = new IPO(Db.Connection);
            objLoaded.GetIPOCommonDetails("ADD1");
            Assert.Equal("Add One Industries", objLoaded.IPOName);
            Assert.Equal("SBIN", objLoaded.Bank.Rows.Cast<DataRow>().Single()["sBankId"]);
            Assert.Equal(2, objLoaded.ApplicationRange.Rows.Count);
        }

        [Fact]
        public void IPORefusesADuplicateCodeAnUnknownEditAndReportsBadDetails()
        {
            IPOData.NewIPO("DUP2").AddUpdateIPO("");
            // A second add under an existing code is refused rather than overwriting the first.
            GenericResponse objDuplicate = IPOData.NewIPO("DUP2").AddUpdateIPO("");
            Assert.False(objDuplicate.ResponseStatus);
            Assert.Equal("IPO code already exists.", objDuplicate.Messages[0]);

            // Editing a code that was never added reports failure.
            IPO objUnknown = IPOData.NewIPO("NONE2");
            objUnknown.Mode = "E";
            Assert.Equal("Record could not be updated.", objUnknown.AddUpdateIPO("").Messages[0]);

            IPO objBad = IPOData.NewIPO("BAD2");
            // Only the exchange entry "9,XYZ" and the range "Q,150,250" come back in Table 1, as
            // raw text and in input order. The accepted entries beside them are not listed.
            objBad.ExchangeDetails = "9,XYZ#1,BAD2";
            objBad.ApplnNoDetails = "R,100,199#Q,150,250";
            DataTable dtErrors = objBad.AddUpdateIPO("").ResponseDataset.Tables[1];
            Assert.Equal(new[] { "9,XYZ", "Q,150,250" }, dtErrors.Rows.Cast<DataRow>().Select(dr => dr["sDetail"].ToString()));
        }

        [Fact]
        public void IPOIsLoadedWithItsTablesAndCategoryDetails()
        {
            IPOData.NewIPO("LOAD3").AddUpdateIPO("");
            // The category is added straight through its job with only a band and amounts, for the
            // broker-specific load below.
            new FPOCategory(Db.Connection) { OfferCategory = 1, FloorPrice = 90, CapPrice = 95, MinAmt = 4500, MaxAmt = 200000, Mode = "A" }.AddUpdateFPO("LOAD3");
            IPO objIPO = new IPO(Db.Connection);

            Assert.True(objIPO.GetIPOCommonDetails("LOAD3").ResponseStatus);
            Assert.Equal("LOAD3 Industries", objIPO.IPOName);
            Assert.Equal(95, objIPO.MaxPrice);
            Assert.Equal(1, objIPO.PrefExchange);
            // IPOType 1 loads with the type name "Mainboard", and exchange 1 becomes the preferred
            // exchange and is listed first.
            Assert.Equal("Mainboard", objIPO.Type);
            Assert.Equal(new[] { "NSE", "BSE" }, objIPO.Exchange.Rows.Cast<DataRow>().Select(dr => dr["sExchangeName"].ToString()));
            Assert.Equal(2, objIPO.Bank.Rows.Count);
            Assert.Equal("IPO ESCROW", objIPO.ChequeInFav.Rows[0]["sFavouring"]);
            Assert.Equal(500199, Convert.ToInt32(objIPO.ChequeRange.Rows[0]["nToChequeNo"]));
            // Loading an unknown code reports failure.
            Assert.False(new IPO(Db.Connection).GetIPOCommonDetails("NONE3").ResponseStatus);

            Assert.True(objIPO.GetIPOBrokerSpecificDetails("LOAD3").ResponseStatus);
            // The retail maximum comes from category 1's MaxAmt.
            Assert.Equal(200000, objIPO.IPODetails.MaxRetailAmount);
        }

        [Fact]
        public void IPOsAreListedSearchedAndTyped()
        {
            // Three offers: one open now, one opening in 10 days, one closed 15 days ago.
            IPOData.NewIPO("LSTC4").AddUpdateIPO("");
            IPOData.NewIPO("LSTF4", 10, 15).AddUpdateIPO("");
            IPOData.NewIPO("LSTP4", -20, -15).AddUpdateIPO("");
            // Filters every answer to this test's three offers, since the shared database can hold
            // other offers in the same lists.
            const string strMine = "sIPOCode IN ('LSTC4', 'LSTF4', 'LSTP4')";

            DataTable dtList = IPO.ListIPOs(Db.Connection, "", "LST", "1", "", "", 1).ResponseDataset.Tables[0];
            Assert.Equal(3, dtList.Select(strMine).Length);
            // A listed offer's exchanges come as one comma-joined string.
            Assert.Equal("NSE,BSE", dtList.Rows[0]["sExchange"]);
            // With "-1" and a date eight days ahead, exactly one of the three remains.
            Assert.Single(IPO.ListIPOs(Db.Connection, "", "LST", "-1", IPOData.Date(DateTime.Today.AddDays(8)), "", 0).ResponseDataset.Tables[0].Select(strMine));

            // With "ALL" the answer has one table per period, each holding one of the offers, in
            // the order current, future, past.
            DataSet dsLists = IPO.GetPastPrFutureIPO(Db.Connection, "LST", "ALL", 1, 1, "", "").ResponseDataset;
            Assert.Equal(new[] { "LSTC4", "LSTF4", "LSTP4" }, dsLists.Tables.Cast<DataTable>().Select(dt => dt.Select(strMine).Single()["sIPOCode"].ToString()));
            // With "F", the first table holds none of them.
            Assert.Empty(IPO.GetPastPrFutureIPO(Db.Connection, "LST", "F", 1, 1, "", "").ResponseDataset.Tables[0].Select(strMine));
            Assert.Equal("IPO", IPO.GetOfferType(Db.Connection, "LSTC4").ResponseDataset.Tables[0].Rows[0]["sOfferTypeName"]);
        }

        [Fact]
        public void IPOIsDeletedUnlessItHasBids()
        {
            IPOData.NewIPO("DEL5").AddUpdateIPO("");
            // DeleteIPO answers nSuccess 0 when the offer is removed and -1 when a bid refers to
            // it; IsIPOExists confirms each outcome.
            Assert.Equal(0, Convert.ToInt32(IPO.DeleteIPO(Db.Connection, "DEL5").ResponseDataset.Tables[0].Rows[0]["nSuccess"]));
            Assert.False(IPO.IsIPOExists(Db.Connection, "DEL5").ResponseStatus);

            IPOData.NewIPO("DELB5").AddUpdateIPO("");
            IPOData.AddBid("DELB5", 1001, 1);
            Assert.Equal(-1, Convert.ToInt32(IPO.DeleteIPO(Db.Connection, "DELB5").ResponseDataset.Tables[0].Rows[0]["nSuccess"]));
            Assert.True(IPO.IsIPOExists(Db.Connection, "DELB5").ResponseStatus);
        }

        [Fact]
        public void IPOValidationsRunOnTheOfferAndItsBids()
        {
            IPOData.NewIPO("VAL6").AddUpdateIPO("");
            // One bid, application 1500 in range 1000-1999 with cheque 500150, dated two days ago.
            IPOData.AddBid("VAL6", 1500, 1, 1, "'500150'", -2);

            // ValidateDate fails when the first date is later than the second.
            Assert.False(IPO.ValidateDate("10-May-2024", "01-May-2024").ResponseStatus);
            Assert.True(IPO.ValidateDate("01-May-2024", "10-May-2024").ResponseStatus);
            Assert.Equal("VAL6", IPO.ValidateExchangeCodes(Db.Connection, "VAL6", "", "").ResponseDataset.Tables[0].Rows[0]["sIPOCode"]);
            Assert.Single(IPO.ValidateIPOCodeWithTransaction("VAL6", Db.Connection).ResponseDataset.Tables[0].Rows);
            // Today given as the third argument returns the earlier bid; given as the second, it
            // returns none.
            Assert.Single(IPO.ValidateIPODatesWithTransaction("VAL6", "", IPOData.Date(DateTime.Today), 0, Db.Connection).ResponseDataset.Tables[0].Rows);
            Assert.Empty(IPO.ValidateIPODatesWithTransaction("VAL6", IPOData.Date(DateTime.Today), "", 0, Db.Connection).ResponseDataset.Tables[0].Rows);
            // Application numbers 1900 to 2100 under category 4 give two rows.
            Assert.Equal(2, Convert.ToInt32(IPO.ValidateApplicationNumberCategoryWise("VAL6", "1900", "2100", 4, Db.Connection).ResponseDataset.Tables[0].Rows.Count));
            Assert.Contains("G1", IPO.TestGroupID(Db.Connection).ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sGroupId"].ToString()));
        }

        [Fact]
        public void ExpiredAndForthcomingFollowTheDates()
        {
            // An offer whose end passed five minutes ago counts as expired; one ending tomorrow
            // does not.
            Assert.True(IPO.IsIPOExpired(Db.Connection, IPOData.Date(DateTime.Now.AddMinutes(-5))).ResponseStatus);
            Assert.False(IPO.IsIPOExpired(Db.Connection, IPOData.Date(DateTime.Now.AddDays(1))).ResponseStatus);
            // The forthcoming check is given an ISO date: two days ahead counts as forthcoming,
            // today does not.
            Assert.True(IPO.IsIPOForthComing(Db.Connection, DateTime.Today.AddDays(2).ToString("yyyy-MM-dd")).ResponseStatus);
            Assert.False(IPO.IsIPOForthComing(Db.Connection, IPOData.Date(DateTime.Today)).ResponseStatus);
        }

        [Fact]
        public void RangesMayChangeWhileNoBidUsesThemAndNoOtherRangeOverlaps()
        {
            IPOData.NewIPO("RNG7").AddUpdateIPO("");
            // Bid 1200 with cheque 500120 lies inside range 1000-1999 and inside the cheque range
            // 500100-500199.
            IPOData.AddBid("RNG7", 1200, 1, 1, "'500120'");

            // The range holding the bid can't be deleted; the unused range 2000-2999 can.
            Assert.False(IPO.IsDeletionAllowed(Db.Connection, "RNG7", "G1", "1000", "1999", "R").ResponseStatus);
            Assert.True(IPO.IsDeletionAllowed(Db.Connection, "RNG7", "", "2000", "2999", "N").ResponseStatus);
            // Shrinking the range to 1000-1998 still covers 1200, so the edit is allowed.
            Assert.True(IPO.IsEditionAllowed(Db.Connection, "RNG7", "G1", "1000", "1998", "R").ResponseStatus);
            // Widening to 2100 runs into range 2000-2999 and is refused with ResponseString "0"; a
            // reversed range, below, gives "-1".
            GenericResponse objOverlap = IPO.IsEditionAllowed(Db.Connection, "RNG7", "G1", "1000", "2100", "R");
            Assert.False(objOverlap.ResponseStatus);
            Assert.Equal("0", objOverlap.ResponseString);
            Assert.Equal("-1", IPO.IsEditionAllowed(Db.Connection, "RNG7", "G1", "1999", "1000", "R").ResponseString);
            // A cheque range covering the used cheque 500120 is refused; one starting after it is
            // accepted.
            Assert.False(IPO.IsChequeEditionAllowed(Db.Connection, "RNG7", "500100", "500199", "HDFC BANK").ResponseStatus);
            Assert.True(IPO.IsChequeEditionAllowed(Db.Connection, "RNG7", "500121", "500199", "HDFC BANK").ResponseStatus);
        }
    }
}
