/*
 * Tests the bond master and bond bids against the database through the Bond and BondsTransaction
 * jobs. BondData builds bonds from field=value detail XML, opens their categories, writes funded
 * clients directly, and places, loads and modifies bids; BondFileTests uses the same helpers.
 * Amounts set on a new bid are in paise (100000 per bond), while the IPO balance read back is in
 * rupees, so a 30-bond bid by a 10000000-paise client leaves 70000. Settings that come only from
 * the configuration file are varied by running the call in a separate AppDomain.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using LORVETRO.GenericBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// Bonds made through the bond master's jobs; clients and their funds (which no job of this layer makes) written straight in
    /// </summary>
    internal static class BondData
    {
        /// <summary>A detail list as the bond master takes it: one element a row, "field=value" pairs</summary>
        public static string Xml(string strRoot, string strRow, params string[] arrRows)
        {
            // For example, Xml("Banks", "Bank", "sBankId=X") gives
            // "<Banks><Bank><sBankId>X</sBankId></Bank></Banks>". Fields split on ';' and names on
            // '=', so values may hold neither character, and they are inserted unescaped.
            return "<" + strRoot + ">" + string.Concat(arrRows.Select(r => "<" + strRow + ">" + string.Concat(r.Split(';')
                .Select(f => f.Split('=')).Select(f => "<" + f[0] + ">" + f[1] + "</" + f[0] + ">")) + "</" + strRow + ">")) + "</" + strRoot + ">";
        }

        /// <summary>A bond of two series (S1 without, S2 with buy-back; face value 1000), application numbers from nFrom, listed on NSE as strCode</summary>
        public static Bond NewBond(string strCode, long nFrom)
        {
            // The range runs from nFrom to nFrom + 1, so each bond takes two numbered bids. The
            // exchange code equals the bond code, and the ClientTypeList admits IND and HUF
            // clients.
            return new Bond(Db.Connection) { BondCode = strCode, BondName = strCode + " Tax Free Bonds", Status = "A", Mode = "A", RegistrarId = 1,
                LeadManager = "Lead Capital", Rating = "AAA", RatingAgency = "CRISIL", ClientTypeList = "IND,HUF", Modifiedby = "admin",
                SeriesDetails = Xml("SeriesDetails", "Series", "sSeriesName=S1;nFaceValue=1000;nTenure=10;sBuyBackFacility=N;sNSESeriesCode=N1;sBSESeriesCode=B1",
                    "sSeriesName=S2;nFaceValue=1000;nTenure=15;sBuyBackFacility=Y;sNSESeriesCode=N2;sBSESeriesCode=B2"),
                ApplnNosDetails = Xml("ApplicationNos", "Range", "nFromNo=" + nFrom + ";nToNo=" + (nFrom + 1) + ";sGroupId="),
                ExchangeDetails = Xml("Exchanges", "Exchange", "nExchangeID=NSE;sExchangeCode=" + strCode),
                BankDetails = Xml("Banks", "Bank", "sBankId=HDFC"), ChequeInFavourDetails = Xml("Favours", "Favour", "sFavouring=" + strCode + " Escrow;sBankId=HDFC") };
        }

        /// <summary>Sets up a category of a bond with the series given by name, its window from yesterday for the days given</summary>
        public static GenericResponse SetUpCategory(string strCode, int nCategory, string strMode, int nDays, params string[] arrSeries)
        {
            // Mode "A" adds a category and "E" edits one. The window runs from yesterday so bids
            // can be placed at once, and every series gets a coupon and a yield of 7.5.
            return new Bond(Db.Connection) { BondCode = strCode, AppCategry = nCategory, Mode = strMode, StartDateTime = DateTime.Now.AddDays(-1),
                EndDateTime = DateTime.Now.AddDays(nDays), MinBonds = 1, MultipleOf = 1,
                SeriesCategryDetails = Xml("SeriesCategry", "Series", arrSeries.Select(s => "sSeriesName=" + s + ";nCouponRate=7.5;nEffectiveYield=7.5").ToArray())
            }.AddUpdateSeriesCategry();
        }

        /// <summary>A bond of two series open for bids in category 1 (both series) and 2 (S1 only)</summary>
        public static Dictionary<string, int> AddOpenBond(string strCode, long nFrom)
        {
            // Category 1 covers both series and category 2 covers S1 only; each step must succeed,
            // or the test fails here rather than at a later bid.
            Assert.True(NewBond(strCode, nFrom).AddUpdateBond().ResponseStatus);
            Assert.True(SetUpCategory(strCode, 1, "A", 3, "S1", "S2").ResponseStatus);
            Assert.True(SetUpCategory(strCode, 2, "A", 3, "S1").ResponseStatus);
            // Map from series name to its id, which bids take in place of names.
            return Bond.GetSeriesList(Db.Connection, strCode).ResponseDataset.Tables[0].Rows.Cast<DataRow>()
                .ToDictionary(dr => dr["sSeriesName"].ToString(), dr => Convert.ToInt32(dr["nSeriesID"]));
        }

        /// <summary>A registered client (an ODIN client if bOdin) with a DP account and nPaise in its IPO product; its mobile number kept compressed</summary>
        public static void AddClient(string strClientId, string strPAN, long nPaise, bool bOdin = false)
        {
            // The mobile number is stored in Db.Packed form; the confirmed-orders export later
            // shows it in plain digits.
            Db.AddClient(strClientId, "BDG", "Meena", strPAN, "IN301111", "11110000", nPaise, "sLName='Iyer'", "sBrokerCode='BRK11'", "bMobileNo=" + Db.Packed("9820012345"),
                "bODINUser=" + (bOdin ? 1 : 0));
        }

        /// <summary>The client's IPO balance in rupees, or another product's in paise</summary>
        public static double Balance(string strClientId, int nProduct = 7)
        {
            // Only product 7 is read as the IPO balance in rupees; any other product is read from
            // fund allocation in paise, so 300000 there equals 3000 rupees.
            if (nProduct != 7)
                return new RMSComp.clsFundAllocation().ProductBalance(Db.Connection, strClientId, nProduct, "BDG");
            return UserDetails.GetFundDetails(strClientId, "BDG", false, Db.Connection, Db.Connection);
        }

        /// <summary>
        /// Runs the call in an application domain whose settings add strKey = strValue; objData goes in and comes back as its data "Data"
        /// </summary>
        public static object WithSetting(string strKey, string strValue, CrossAppDomainDelegate actCall, object objData)
        {
            // Starts from this domain's setup, so the new domain keeps the same base directory and
            // differs only in its configuration file.
            AppDomainSetup objSetup = AppDomain.CurrentDomain.SetupInformation;
            string strConfig = Db.TempFile(strKey + ".config");
            // The key is inserted right after the literal "<appSettings>" tag; if the config has
            // no such tag, Replace changes nothing and the setting is never added.
            File.WriteAllText(strConfig, File.ReadAllText(objSetup.ConfigurationFile).Replace("<appSettings>", "<appSettings><add key=\"" + strKey + "\" value=\"" + strValue + "\" />"));
            objSetup.ConfigurationFile = strConfig;
            // The new domain reads the copied configuration when it is created, so the setting
            // holds only for calls made inside it.
            AppDomain objDomain = AppDomain.CreateDomain(strKey, null, objSetup);
            try
            {
                // Data crossing domains must be serializable; callers pass and get back string
                // arrays.
                objDomain.SetData("Data", objData);
                // actCall runs in the new domain, so it must be a static method such as
                // PlaceValidatedBid, reading its input from the domain's "Data" slot.
                objDomain.DoCallBack(actCall);
                return objDomain.GetData("Data");
            }
            finally
            {
                // Unloading in finally discards the domain and its setting even when the call
                // throws.
                AppDomain.Unload(objDomain);
            }
        }

        /// <summary>The loaded bid made a modification by the client, its amount and PowerGate block as the previous ones</summary>
        public static void ToModification(BondsTransaction objBid, string strClientId)
        {
            // BidMode 2 makes the next SaveTransaction a modification of the loaded bid.
            objBid.BidMode = 2;
            // The previous payment, PowerGate reference and margin let the save release the old
            // block. TotalAmount loads in rupees, so ×100 gives paise: 30000 rupees becomes
            // 3000000.
            objBid.PreviousPaymentMode = objBid.PaymentMode;
            objBid.PreviousPGRefNo = objBid.PGReferenceNo;
            objBid.PreviousMarginAmt = objBid.TotalAmount * 100;
            objBid.BidEnteredByClientId = strClientId;
            objBid.BidEnteredByGroupId = "BDG";
        }

        /// <summary>A new online bid of the client in category 1: bonds of the series given (id, count), 1000 rupees a bond</summary>
        public static BondsTransaction NewBid(string strCode, string strClientId, params int[] arrSeries)
        {
            // Mode 1 is a new bid and PaymentMode 1 the online payment; the client enters the bid
            // itself, under group BDG.
            BondsTransaction objBid = new BondsTransaction(Db.Connection) { BondCode = strCode, BidMode = 1, PaymentMode = 1,
                BidEnteredByClientId = strClientId, BidEnteredByGroupId = "BDG" };
            // Loads the client's registered details; an unknown client fails the test here.
            Assert.True(objBid.User.GetRegisteredClientDetails(strClientId, "BDG", Db.Connection, Db.Connection).ResponseStatus);
            // The first beneficiary row supplies the DP id and beneficiary id that AddClient
            // wrote.
            objBid.User.DPId = objBid.User.BeneficiaryDetails.Rows[0]["sDPId"].ToString();
            objBid.User.BeneficiaryId = objBid.User.BeneficiaryDetails.Rows[0]["sClientBeneficiaryId"].ToString();
            objBid.User.IPOCategoryCode = 1;
            SetSeries(objBid, arrSeries);
            return objBid;
        }

        /// <summary>
        /// Replaces the bid's series with (id, count) pairs, each bond costing 100000 paise, and
        /// recomputes the total; the array must have even length, or arrSeries[i + 1] runs past its
        /// end.
        /// </summary>
        public static void SetSeries(BondsTransaction objBid, params int[] arrSeries)
        {
            // Clearing first lets a loaded bid be given a new series list for a modification.
            objBid.BidSeries.Clear();
            for (int i = 0; i < arrSeries.Length; i += 2)
                objBid.BidSeries.Add(new BondsBidSeries { SeriesId = arrSeries[i], NoOfBonds = arrSeries[i + 1], BuyBackFacility = "N", SeriesTotalAmount = arrSeries[i + 1] * 100000.0 });
            // For example, 10 S1 bonds and 20 S2 bonds give 1000000 + 2000000 = 3000000 paise.
            objBid.TotalAmount = objBid.BidSeries.Sum(s => s.SeriesTotalAmount);
        }

        /// <summary>
        /// The application number from the first row of a save's first result table.
        /// </summary>
        public static long ApplicationNo(GenericResponse objResponse)
        {
            return Convert.ToInt64(objResponse.ResponseDataset.Tables[0].Rows[0]["nApplicationNo"]);
        }

        /// <summary>
        /// The admin order book of a bond across clients; strStatus filters bids by status, and an
        /// empty status lists them all, including cancelled ones.
        /// </summary>
        public static DataTable OrderBook(string strCode, string strStatus = "")
        {
            return BondsTransaction.GetOrderBook(Db.Connection, strCode, strStatus, "", "", false, "admin", "BDG", 0, 0, "", "", "", "", "", false).ResponseDataset.Tables[0];
        }
    }

    /// <summary>
    /// Each test uses its own bond code and application range, so the rows of one test don't match
    /// another test's lookups.
    /// </summary>
    public class BondTests
    {
        #region J46-J49: bond master
        /// <summary>
        /// A new code is added, the same code again is refused, edit mode "E" replaces the details,
        /// and an edit of an unknown code fails.
        /// </summary>
        [Fact]
        public void BondIsAddedEditedAndRefusedAsDuplicate()
        {
            GenericResponse objResponse = BondData.NewBond("BD11A", 11100001).AddUpdateBond();
            Assert.True(objResponse.ResponseStatus);
            Assert.Equal("Bond added successfully.", objResponse.Messages[0]);

            objResponse = BondData.NewBond("BD11A", 11100001).AddUpdateBond();
            Assert.False(objResponse.ResponseStatus);
            Assert.Equal("Bond code already exists.", objResponse.Messages[0]);

            Bond objEdit = BondData.NewBond("BD11A", 11100001);
            objEdit.Mode = "E";
            objEdit.BondName = "BD11A Secured Bonds";
            // The edit sends S1 and S3, and S2 is gone afterwards, so the sent list replaces the
            // series rather than adding to them.
            objEdit.SeriesDetails = BondData.Xml("SeriesDetails", "Series", "sSeriesName=S1;nFaceValue=1000", "sSeriesName=S3;nFaceValue=5000");
            Assert.True(objEdit.AddUpdateBond().ResponseStatus);
            Bond objMissing = BondData.NewBond("BD11NONE", 1);
            objMissing.Mode = "E";
            Assert.Equal("Bond could not be updated.", objMissing.AddUpdateBond().Messages[0]);

            Bond objLoaded = new Bond(Db.Connection);
            Assert.True(objLoaded.GetBondSeriesDetails("BD11A").ResponseStatus);
            Assert.Equal("BD11A", objLoaded.BondCode);
            Assert.Equal("BD11A Secured Bonds", objLoaded.BondName);
            Assert.Equal(new[] { "S1", "S3" }, LookupData.Column(objLoaded.Series, "sSeriesName"));
            // The range end is nFrom + 1 = 11100002.
            Assert.Equal("11100002", objLoaded.ApplicationNo.Rows[0]["nToApplicationNo"].ToString());
            Assert.Equal("BD11A", objLoaded.ExchangeMapper.Rows[0]["sExchangeCode"]);
            // The bank id from NewBond comes back with its name from the bank master.
            Assert.Equal("HDFC BANK", objLoaded.CollectionBank.Rows[0]["sBankName"]);
            Assert.Equal("BD11A Escrow", objLoaded.ChequeInFav.Rows[0]["sFavouring"]);
            Assert.False(new Bond(Db.Connection).GetBondSeriesDetails("BD11NONE").ResponseStatus);
        }

        [Fact]
        public void BondsAreListedAsCurrentForthcomingOrPast()
        {
            BondData.AddOpenBond("BD11L", 11200001);
            Assert.True(BondData.NewBond("BD11F", 11210001).AddUpdateBond().ResponseStatus);

            // The first table holds the bond whose category window is open now; the second holds
            // the bond that has no category set up, and not the open one.
            DataSet dsLists = Bond.GetPastPrFutureBond(Db.Connection, "BD11", 0).ResponseDataset;
            Assert.Contains("BD11L", LookupData.Column(dsLists.Tables[0], "sBondCode"));
            Assert.Contains("BD11F", LookupData.Column(dsLists.Tables[1], "sBondCode"));
            Assert.DoesNotContain("BD11L", LookupData.Column(dsLists.Tables[1], "sBondCode"));
            Assert.Empty(Bond.GetPastPrFutureBond(Db.Connection, "P", 1).ResponseDataset.Tables[0].Rows);

            // Lists the bond by code for today's date, which falls inside its window.
            Assert.Equal(new[] { "BD11L" }, LookupData.Column(Bond.ListBonds(Db.Connection, "", "BD11L", DateTime.Today.ToString("dd-MMM-yyyy"), "").ResponseDataset.Tables[0], "sBondCode"));
            Assert.Contains("BD11F", LookupData.Column(Bond.GetBondCodes(Db.Connection).ResponseDataset.Tables[0], "sBondCode"));
            Assert.Equal(new[] { "S1", "S2" }, LookupData.Column(Bond.GetSeriesList(Db.Connection, "BD11L").ResponseDataset.Tables[0], "sSeriesName"));
            // The client types come back as HUF then IND, not in the stored "IND,HUF" order.
            Assert.Equal(new[] { "HUF", "IND" }, LookupData.Column(Bond.GetClientTypeforBond(Db.Connection, "BD11L").ResponseDataset.Tables[0], "sClientTypeCode"));
        }

        [Fact]
        public void BondMasterValidationsReadTheBondsAndTheirBids()
        {
            BondData.AddOpenBond("BD11V", 11300001);
            BondData.AddClient("BD11CV", "BDVPA1111V", 10000000);
            BondData.AddOpenBond("BD11V2", 11310001);

            Assert.True(Bond.IsBondExists(Db.Connection, "BD11V").ResponseStatus);
            Assert.False(Bond.IsBondExists(Db.Connection, "BD11NONE").ResponseStatus);
            // These take only a date: one in the past counts as expired and one in the future as
            // forthcoming.
            Assert.True(Bond.IsBondExpired(Db.Connection, DateTime.Now.AddDays(-1).ToString("dd-MMM-yyyy HH:mm:ss")).ResponseStatus);
            Assert.False(Bond.IsBondExpired(Db.Connection, DateTime.Now.AddDays(1).ToString("dd-MMM-yyyy HH:mm:ss")).ResponseStatus);
            Assert.True(Bond.IsBondForthComing(Db.Connection, DateTime.Now.AddDays(2).ToString("dd-MMM-yyyy HH:mm:ss")).ResponseStatus);
            Assert.False(Bond.IsBondForthComing(Db.Connection, DateTime.Now.AddDays(-2).ToString("dd-MMM-yyyy HH:mm:ss")).ResponseStatus);
            // Only BD11V comes back and not BD11V2, so the code is matched whole.
            Assert.Equal(new[] { "BD11V" }, LookupData.Column(Bond.ValidateExchangeCodes(Db.Connection, "BD11V", "", "").ResponseDataset.Tables[0], "sBondCode"));

            // BD11V owns 11300001 to 11300002, so a range starting at 11300002 overlaps it and is
            // refused with "0"; starting at 11300003 it is allowed.
            GenericResponse objRange = Bond.IsEditionAllowed(Db.Connection, "BD11V", "G9", "11300002", "11300009", "A");
            Assert.False(objRange.ResponseStatus);
            Assert.Equal("0", objRange.ResponseString);
            Assert.True(Bond.IsEditionAllowed(Db.Connection, "BD11V", "G9", "11300003", "11300009", "A").ResponseStatus);
            // A range whose start exceeds its end gives "-1".
            Assert.Equal("-1", Bond.IsEditionAllowed(Db.Connection, "BD11V", "G9", "9", "1", "A").ResponseString);

            BondsTransaction objBid = BondData.NewBid("BD11V", "BD11CV");
            BondData.SetSeries(objBid, Convert.ToInt32(Bond.GetSeriesList(Db.Connection, "BD11V").ResponseDataset.Tables[0].Rows[0]["nSeriesID"]), 2);
            // The first bid takes 11300001, the start of the range.
            Assert.True(objBid.SaveTransaction(false, false).ResponseStatus);
            // A range that contains the issued 11300001 fails; one starting past it passes, and so
            // does BD11V2's range, which has no bids.
            Assert.False(Bond.CheckApplicationNo("BD11V", "11300001", "11300005", Db.Connection, 0));
            Assert.True(Bond.CheckApplicationNo("BD11V", "11300002", "11300005", Db.Connection, 0));
            Assert.True(Bond.CheckApplicationNo("BD11V2", "11310001", "11310002", Db.Connection, 0));

            string strLater = DateTime.Now.AddDays(1).ToString("dd-MMM-yyyy HH:mm:ss");
            // The only bid is in category 1, so each form returns one row for category 1 and none
            // for category 2.
            Assert.Single(Bond.ValidateBondDatesWithTransaction("BD11V", "", strLater, 1, Db.Connection).ResponseDataset.Tables[0].Rows);
            Assert.Empty(Bond.ValidateBondDatesWithTransaction("BD11V", strLater, "", 2, Db.Connection).ResponseDataset.Tables[0].Rows);
            Assert.Single(Bond.ValidateBondDatesWithTransaction("BD11V", 1, "", strLater, 0, Db.Connection).ResponseDataset.Tables[0].Rows);
            Assert.Empty(Bond.ValidateBondDatesWithTransaction("BD11V", 2, "", strLater, 0, Db.Connection).ResponseDataset.Tables[0].Rows);
        }

        /// <summary>
        /// A category that exists can't be added again, and one that doesn't can't be edited; a
        /// category holding a bid can't be removed.
        /// </summary>
        [Fact]
        public void SeriesCategoriesAreSetUpRefusedAndRemoved()
        {
            Dictionary<string, int> dictSeries = BondData.AddOpenBond("BD11S", 11400001);
            GenericResponse objResponse = BondData.SetUpCategory("BD11S", 1, "A", 3, "S1");
            Assert.False(objResponse.ResponseStatus);
            Assert.Equal("Series category already exists.", objResponse.Messages[0]);
            // Edit mode "E" widens the existing category 2 from S1 to S1 and S2.
            Assert.True(BondData.SetUpCategory("BD11S", 2, "E", 5, "S1", "S2").ResponseStatus);
            // Category 4 was never set up, so editing it fails.
            Assert.False(BondData.SetUpCategory("BD11S", 4, "E", 5, "S1").ResponseStatus);

            Bond objBond = new Bond(Db.Connection);
            // After the edit, S2 sits in categories 1 and 2; an unknown series returns no rows.
            Assert.Equal(new[] { "1", "2" }, LookupData.Column(objBond.ValidateSeriesCategry("BD11S", "S2", Db.Connection).ResponseDataset.Tables[0], "nAppCategoryCode"));
            Assert.Empty(objBond.ValidateSeriesCategry("BD11S", "S9", Db.Connection).ResponseDataset.Tables[0].Rows);

            BondData.AddClient("BD11CS", "BDSPA1111S", 10000000);
            Assert.True(BondData.NewBid("BD11S", "BD11CS", dictSeries["S2"], 3).SaveTransaction(false, false).ResponseStatus);
            // Only series that have bids are listed, here S2 with its 3 bonds.
            DataTable dtSeries = objBond.GetTransactionSeries("BD11S", Db.Connection).ResponseDataset.Tables[0];
            Assert.Equal(new[] { "S2" }, LookupData.Column(dtSeries, "sSeriesName"));
            Assert.Equal("3", dtSeries.Rows[0]["nNoOfBonds"].ToString());
            Assert.Equal(new[] { "1" }, LookupData.Column(objBond.GetTransactionSeriesCategry("BD11S", Db.Connection).ResponseDataset.Tables[0], "nAppCategoryCode"));

            // Category 1 holds the bid, so removing it is refused.
            objResponse = new Bond(Db.Connection) { BondCode = "BD11S", AppCategry = 1 }.RemoveBondCategory();
            Assert.False(objResponse.ResponseStatus);
            Assert.Equal("Record could not be updated.", objResponse.Messages[0]);
            Assert.True(new Bond(Db.Connection) { BondCode = "BD11S", AppCategry = 2 }.RemoveBondCategory().ResponseStatus);
            // Only category 1 remains after category 2 is removed.
            Assert.Equal(new[] { "1" }, LookupData.Column(BondsTransaction.GetIPOApplicationCategory(Db.Connection, "BD11S").ResponseDataset.Tables[0], "nAppCategoryCode"));
        }
        #endregion

        #region J50-J53: bond bids
        [Fact]
        public void LookupsForTheBondBidReadTheBondsCategoriesAndSeries()
        {
            Dictionary<string, int> dictSeries = BondData.AddOpenBond("BD11K", 11500001);
            Assert.Equal(new[] { "1", "2" }, LookupData.Column(BondsTransaction.GetIPOApplicationCategory(Db.Connection, "BD11K").ResponseDataset.Tables[0], "nAppCategoryCode"));
            // An empty filter lists both series of category 1, while "Y" keeps only the buy-back
            // series, S2.
            Assert.Equal(new[] { "S1", "S2" }, LookupData.Column(BondsTransaction.GetSeriesIntDetails(Db.Connection, "BD11K", 1, "", "A").ResponseDataset.Tables[0], "sSeriesName"));
            Assert.Equal(new[] { "S2" }, LookupData.Column(BondsTransaction.GetSeriesIntDetails(Db.Connection, "BD11K", 1, "Y", "A").ResponseDataset.Tables[0], "sSeriesName"));
            // Category 2 was opened with S1 only and a minimum of 1 bond.
            DataSet dsCategory = BondsTransaction.GetCategorySeriesDetails(Db.Connection, "BD11K", 2).ResponseDataset;
            Assert.Equal("1", dsCategory.Tables[0].Rows[0]["nMinBonds"].ToString());
            Assert.Equal(new[] { "S1" }, LookupData.Column(dsCategory.Tables[1], "sSeriesName"));
            // S2 belongs to category 1 only.
            Assert.Equal(new[] { "1" }, LookupData.Column(BondsTransaction.GetAllowedCategory(Db.Connection, "BD11K", dictSeries["S2"]).ResponseDataset.Tables[0], "nAppCategoryCode"));

            // Maps IND and HUF clients of this bond to category 1, so IND finds category 1 and CO
            // finds nothing.
            Assert.True(new ClientType(Db.Connection).SaveInstrTypeClientType("BD11K", "BOND", "IND,HUF", "", 1, "Retail Individual", "RII", "A").ResponseStatus);
            BondsTransaction objBid = new BondsTransaction(Db.Connection);
            Assert.Equal(new[] { "1" }, LookupData.Column(objBid.CheckCategory(Db.Connection, "IND", "", "BD11K").ResponseDataset.Tables[0], "nAppCategoryCode"));
            Assert.Empty(objBid.CheckCategory(Db.Connection, "CO", "", "BD11K").ResponseDataset.Tables[0].Rows);

            Assert.Equal("BD11K Tax Free Bonds", BondsTransaction.GetBondName("BD11K", Db.Connection));
            // With no setting for product 7, the default comes back as -1.
            Assert.Equal(-1, BondsTransaction.GetAutoAllocationDefault(Db.Connection, 7));
            // Two product rows for the client; GetProducts lists their source products, 1 and 8.
            Db.Execute("INSERT INTO tblFundAllocConfig VALUES ('BD11CK', 1, 7), ('BD11CK', 8, 7)");
            Assert.Equal(new[] { "1", "8" }, LookupData.Column(BondsTransaction.GetProducts(Db.Connection, "BD11CK"), "nFromProductId"));
        }

        [Fact]
        public void OnlineBidOverTwoSeriesIsPlacedModifiedAndCancelledWithItsFunds()
        {
            // 10000000 paise gives an IPO balance of 100000 rupees.
            Dictionary<string, int> dictSeries = BondData.AddOpenBond("BD11B", 11600001);
            BondData.AddClient("BD11CB", "BDBPA1111B", 10000000);

            GenericResponse objResponse = BondData.NewBid("BD11B", "BD11CB", dictSeries["S1"], 10, dictSeries["S2"], 20).SaveTransaction(false, false);
            Assert.True(objResponse.ResponseStatus, string.Join(" ", objResponse.Messages));
            // The first bid takes the start of the bond's range.
            Assert.Equal(11600001, BondData.ApplicationNo(objResponse));
            // 30 bonds × 1000 = 30000 rupees are blocked, leaving 70000.
            Assert.Equal(70000, BondData.Balance("BD11CB"));

            BondsTransaction objLoaded = new BondsTransaction(Db.Connection);
            Assert.True(objLoaded.GetTransactionDetails("11600001", "BD11B", Db.Connection, Db.Connection).ResponseStatus);
            Assert.Equal("BD11B", objLoaded.BondCode);
            Assert.Equal(30000, objLoaded.TotalAmount);
            Assert.Equal("CF", objLoaded.BidStatus);
            Assert.Equal(new[] { 10, 20 }, objLoaded.BidSeries.Select(s => s.NoOfBonds));
            Assert.Equal(70000, objLoaded.User.IPOBalance);

            // The modification swaps the 30-bond bid for 50 S2 bonds, 50000 rupees: the old 30000
            // block is released and 50000 blocked, leaving 50000.
            BondData.ToModification(objLoaded, "BD11CB");
            BondData.SetSeries(objLoaded, dictSeries["S2"], 50);
            objResponse = objLoaded.SaveTransaction(false, false);
            Assert.True(objResponse.ResponseStatus, string.Join(" ", objResponse.Messages));
            Assert.Equal(50000, BondData.Balance("BD11CB"));
            DataTable dtBook = BondData.OrderBook("BD11B");
            Assert.Equal(new[] { "S2" }, LookupData.Column(dtBook, "sSeriesName"));
            Assert.Equal("50000.00", dtBook.Rows[0]["nAmountToPay"].ToString());
            // The modification raises the revision number to 1.
            Assert.Equal("1", dtBook.Rows[0]["nRevisionNo"].ToString());

            // One nSuccess row comes back per "bond|application" pair, in order; 11600099 is not a
            // bid, so its row is 0.
            objResponse = BondsTransaction.CancelTransaction(false, "BD11B|11600001,BD11B|11600099", Db.Connection, "BD11CB", "BDG");
            Assert.Equal(new[] { "1", "0" }, LookupData.Column(objResponse.ResponseDataset.Tables[0], "nSuccess"));
            Assert.Equal(100000, BondData.Balance("BD11CB"));
            Assert.Equal("C", BondData.OrderBook("BD11B").Rows[0]["sBidStatus"]);
            // A second cancel of the cancelled bid gives 0, and the balance shows the block was
            // not released twice.
            Assert.Equal("0", BondsTransaction.CancelTransaction(false, "BD11B|11600001", Db.Connection, "BD11CB", "BDG").ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());
            Assert.Equal(100000, BondData.Balance("BD11CB"));
        }

        [Fact]
        public void OdinBidTakesTheShortfallFromItsPriorityProductsLessTheirReserve()
        {
            Dictionary<string, int> dictSeries = BondData.AddOpenBond("BD11O", 12100001);
            BondData.AddClient("BD11CO", "BDOPA1111O", 100000, true);
            // With no priority products, 3 bonds (3000 rupees) against 1000 rupees are refused,
            // and no order is left behind.
            GenericResponse objResponse = BondData.NewBid("BD11O", "BD11CO", dictSeries["S1"], 3).SaveTransaction(false, false, true);
            Assert.False(objResponse.ResponseStatus);
            Assert.Equal("Insufficient funds.", objResponse.Messages[0]);
            Assert.Empty(BondData.OrderBook("BD11O").Rows);

            // 3000 rupees in product 1, 1500 of them kept back: short of the 2000 needed, and nothing moves
            Db.Deposit("BD11CO", "BDG", 1, 300000);
            // Priority settings for the client name products 7 and 1, so a shortfall can be taken
            // from product 1.
            Db.Execute("INSERT INTO tblPGPrioritySettings VALUES ('BD11CO', 'BDG', 7, 1, 'Y'), ('BD11CO', 'BDG', 1, 2, 'Y')");
            // Runs PlaceValidatedBid in a domain with an absolute reserve of 1500 and compares the
            // messages it returns.
            Assert.Equal(new[] { "Insufficient funds." }, BondData.WithSetting("RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE", "1500", PlaceValidatedBid,
                new[] { "BD11O", "BD11CO", dictSeries["S1"].ToString(), "3" }));
            Assert.Equal(new double[] { 1000, 300000 }, new[] { BondData.Balance("BD11CO"), BondData.Balance("BD11CO", 1) });
            Assert.Empty(BondData.OrderBook("BD11O").Rows);

            // Outside that domain no reserve applies: 2000 rupees are needed, 1000 come from the
            // IPO balance, and 1000 (100000 paise) come from product 1.
            objResponse = BondData.NewBid("BD11O", "BD11CO", dictSeries["S1"], 2).SaveTransaction(false, false, true);
            Assert.True(objResponse.ResponseStatus, string.Join(" ", objResponse.Messages));
            Assert.Equal(new double[] { 0, 200000 }, new[] { BondData.Balance("BD11CO"), BondData.Balance("BD11CO", 1) });

            // raised beyond the IPO balance and the old block: the old block is released and the bid funded again from product 1
            BondsTransaction objLoaded = new BondsTransaction(Db.Connection);
            Assert.True(objLoaded.GetTransactionDetails(BondData.ApplicationNo(objResponse).ToString(), "BD11O", Db.Connection, Db.Connection).ResponseStatus);
            BondData.ToModification(objLoaded, "BD11CO");
            BondData.SetSeries(objLoaded, dictSeries["S1"], 3);
            // Raised to 3 bonds (3000 rupees), the old 2000 block is released and a further 100000
            // paise are taken from product 1, leaving 100000.
            objResponse = objLoaded.SaveTransaction(false, false);
            Assert.True(objResponse.ResponseStatus, string.Join(" ", objResponse.Messages));
            Assert.Equal(new double[] { 0, 100000 }, new[] { BondData.Balance("BD11CO"), BondData.Balance("BD11CO", 1) });
            Assert.Equal("3000.00", BondData.OrderBook("BD11O").Rows[0]["nAmountToPay"].ToString());
        }

        /// <summary>Places the validated bid of the AppDomain data (bond, client, series, bonds); its messages as the data</summary>
        private static void PlaceValidatedBid()
        {
            // WithSetting put the bid's bond, client, series id and bond count here as strings.
            string[] arrBid = (string[])AppDomain.CurrentDomain.GetData("Data");
            GenericResponse objResponse = BondData.NewBid(arrBid[0], arrBid[1], Convert.ToInt32(arrBid[2]), Convert.ToInt32(arrBid[3])).SaveTransaction(false, false, true);
            // Returning the messages as an array lets them cross back to the calling domain.
            AppDomain.CurrentDomain.SetData("Data", objResponse.Messages.ToArray());
        }

        [Fact]
        public void BidIsRefusedForAShortBalanceASecondBidAndAnotherClientsCancel()
        {
            Dictionary<string, int> dictSeries = BondData.AddOpenBond("BD11R", 11700001);
            BondData.AddClient("BD11CR", "BDRPA1111R", 1000000);

            // 11 bonds need 11000 rupees against 10000, so the bid is refused and nothing is
            // blocked.
            GenericResponse objResponse = BondData.NewBid("BD11R", "BD11CR", dictSeries["S1"], 5, dictSeries["S2"], 6).SaveTransaction(false, false);
            Assert.False(objResponse.ResponseStatus);
            Assert.Equal("Insufficient funds.", objResponse.Messages[0]);
            Assert.Equal(10000, BondData.Balance("BD11CR"));
            Assert.Empty(BondData.OrderBook("BD11R").Rows);

            Assert.True(BondData.NewBid("BD11R", "BD11CR", dictSeries["S1"], 4).SaveTransaction(false, false).ResponseStatus);
            // The client already has a bid on this bond, so a second one is refused and the 6000
            // balance stays.
            objResponse = BondData.NewBid("BD11R", "BD11CR", dictSeries["S2"], 1).SaveTransaction(false, false);
            Assert.False(objResponse.ResponseStatus);
            Assert.Equal("Only 1 Transaction allowed for a Bond", objResponse.Messages[0]);
            Assert.Equal(6000, BondData.Balance("BD11CR"));

            // A cancel by a different client id succeeds for nothing; the admin cancel (first
            // argument true) frees the 4000.
            Assert.Equal("0", BondsTransaction.CancelTransaction(false, "BD11R|11700001", Db.Connection, "BD11OTHER", "BDG").ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());
            Assert.Equal(6000, BondData.Balance("BD11CR"));
            Assert.Equal("1", BondsTransaction.CancelTransaction(true, "BD11R|11700001", Db.Connection, "admin", "").ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());
            Assert.Equal(10000, BondData.Balance("BD11CR"));
        }

        [Fact]
        public void WalkInChequeBidKeepsItsFormNumberAndStaysPending()
        {
            Dictionary<string, int> dictSeries = BondData.AddOpenBond("BD11W", 11800001);
            // A cheque bid with its own form number for a client not registered in the system; the
            // client's name, PAN and category are set directly on User.
            BondsTransaction objBid = new BondsTransaction(Db.Connection) { BondCode = "BD11W", BidMode = 1, PaymentMode = 2, ApplicationNo = 11800001,
                ExternalApplication = true, ManualClient = true, ChequeNo = "445566", ChequeBranch = "SBI", MICRCode = "400002001", ChequeDate = DateTime.Today,
                BidEnteredByClientId = "admin", BidEnteredByGroupId = "BDG" };
            objBid.User.FirstName = "Walk In";
            objBid.User.PAN = "BDWPA1111W";
            objBid.User.IPOCategoryCode = 2;
            BondData.SetSeries(objBid, dictSeries["S1"], 3);
            GenericResponse objResponse = objBid.SaveTransaction(true, true);
            Assert.False(objResponse.ResponseStatus);
            // 11800001 lies in the bond's own range (11800001 to 11800002), so it is refused as an
            // external number.
            Assert.Equal("External Application Number cannot be in the range of internally assigned application number.", objResponse.Messages[0]);

            objBid.ApplicationNo = 99110001;
            Assert.True(objBid.SaveTransaction(true, true).ResponseStatus);
            // Saving the same object again repeats its number and is refused.
            Assert.Equal("Application No 99110001 already exists for this Bond", objBid.SaveTransaction(true, true).Messages[0]);
            // The bid is listed under status "P" with its form number, manual-client flag and
            // cheque.
            DataTable dtBook = BondData.OrderBook("BD11W", "P");
            Assert.Equal("99110001", dtBook.Rows[0]["nApplicationNo"].ToString());
            Assert.Equal("True", dtBook.Rows[0]["bManualClient"].ToString());
            Assert.Equal("445566", dtBook.Rows[0]["sChequeNo"]);

            BondData.SetSeries(objBid, dictSeries["S2"], 3);
            objBid.BidMode = 2;
            // A modification of this cheque bid is refused.
            Assert.False(objBid.SaveTransaction(true, true).ResponseStatus);
        }

        [Fact]
        public void ConfirmedOrdersAreExportedAndMarkedSoTheyCanNoLongerChange()
        {
            Dictionary<string, int> dictSeries = BondData.AddOpenBond("BD11E", 11900001);
            BondData.AddClient("BD11CE", "BDEPA1111E", 100000000);
            BondData.AddClient("BD11CE2", "BDEPA2222E", 100000000);
            // 200 + 400 = 600 bonds, 600000 rupees, within the client's 1000000 rupees.
            Assert.True(BondData.NewBid("BD11E", "BD11CE", dictSeries["S1"], 200, dictSeries["S2"], 400).SaveTransaction(false, false).ResponseStatus);
            Assert.True(BondData.NewBid("BD11E", "BD11CE2", dictSeries["S1"], 1).SaveTransaction(false, false).ResponseStatus);

            DataTable dtConfirmed = BondsTransaction.GetConfirmedOrders(Db.Connection, "BD11E", "", "", false, "admin", "BDG", false, "", "", "", false).ResponseDataset.Tables[0];
            // There is one row per series, so the first application appears twice.
            Assert.Equal(new[] { "11900001", "11900001", "11900002" }, LookupData.Column(dtConfirmed, "ApplicationNo"));
            string strFile = Db.TempFile("BD11E_confirmed.csv");
            Assert.True(new BondsTransaction(Db.Connection).ExportConfirmedBidsCSVFile(dtConfirmed, strFile).ResponseStatus);
            string[] arrLines = File.ReadAllLines(strFile);
            // A header line plus three order rows.
            Assert.Equal(4, arrLines.Length);
            string[] arrFields = arrLines[1].Split(',');
            // Broker code, an empty field, the application and the first and last names joined.
            Assert.Equal(new[] { "BRK11", "", "11900001", "Meena Iyer" }, arrFields.Take(4));
            // Field 8 carries the mobile number in plain digits, not in its packed stored form.
            Assert.Equal("9820012345", arrFields[8]);
            // Fields 26 to 31 give buy-back N, face 1000.00, the 200 S1 bonds at 200000.00, then
            // the whole bid: 600 bonds, 600000.00.
            Assert.Equal(new[] { "N", "1000.00", "200", "200000.00", "600", "600000.00" }, arrFields.Skip(26).Take(6));
            // Field 32 spells the 600000 total in words.
            Assert.Equal(new[] { "Six Lakh", "ONLINE", "N" }, new[] { arrFields[32], arrFields[33], arrFields[42] });

            string strAllotFile = Db.TempFile("BD11E_book.csv");
            BondsTransaction.ExportCSVFile(BondData.OrderBook("BD11E"), strAllotFile);
            // The eighth field is 31 for this 600000 bid and 41 for the other client's 1000 bid
            // (line index 3).
            Assert.Equal(new[] { "BD11E", "S1", "BD11E Tax Free Bonds", "11900001", "BDG", "BD11CE", "Meena Iyer", "31" },
                File.ReadAllLines(strAllotFile)[1].Split(',').Take(8));
            Assert.Equal("41", File.ReadAllLines(strAllotFile)[3].Split(',')[7]);

            // Marks every row of the transaction, so both rows of the first application show Y and
            // the other bid stays N.
            BondsTransaction.UpdateConfirmedOrdersStatus(Db.Connection, dtConfirmed.Rows[0]["nTransactionNo"].ToString());
            Assert.Equal(new[] { "Y", "Y", "N" }, LookupData.Column(BondsTransaction.GetConfirmedOrders(Db.Connection, "BD11E", "", "", false, "admin", "BDG", false, "", "", "", false)
                .ResponseDataset.Tables[0], "ExportStatus"));
            // An exported bid can't be cancelled even by the admin.
            Assert.Equal("0", BondsTransaction.CancelTransaction(true, "BD11E|11900001", Db.Connection, "admin", "").ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());
            Assert.Single(BondData.OrderBook("BD11E", "CF").Rows.Cast<DataRow>().Where(dr => dr["ClientId"].ToString() == "BD11CE2"));
            // With the client flag true, only that client's bids are listed.
            Assert.Equal(new[] { "BD11CE2" }, LookupData.Column(BondsTransaction.GetOrderBook(Db.Connection, "BD11E", "", "", "", true, "BD11CE2", "BDG", 0, 0, "", "", "", "", "", false)
                .ResponseDataset.Tables[0], "ClientId"));
        }

        [Fact]
        public void ExportedNameAndAddressWithACommaAreQuoted()
        {
            Dictionary<string, int> dictSeries = BondData.AddOpenBond("BD11Q", 12200001);
            BondData.AddClient("BD11CQ", "BDQPA1111Q", 10000000);
            // Gives the last name and the address each a comma, which must not split fields in the
            // CSV output.
            Db.Execute("UPDATE tblWAClientMaster SET sLName = 'Iyer, Jr', sAddress1 = '12, Marine Drive' WHERE sLoginUserId = 'BD11CQ'");
            Assert.True(BondData.NewBid("BD11Q", "BD11CQ", dictSeries["S1"], 2).SaveTransaction(false, false).ResponseStatus);

            string strFile = Db.TempFile("BD11Q_confirmed.csv");
            new BondsTransaction(Db.Connection).ExportConfirmedBidsCSVFile(BondsTransaction.GetConfirmedOrders(Db.Connection, "BD11Q", "", "", false, "admin", "BDG", false,
                "", "", "", false).ResponseDataset.Tables[0], strFile);
            // Values holding a comma are wrapped in double quotes, and the first and last names
            // are joined inside the quotes.
            Assert.StartsWith("BRK11,,12200001,\"Meena Iyer, Jr\",,,\"12, Marine Drive\",", File.ReadAllLines(strFile)[1]);
            BondsTransaction.ExportCSVFile(BondData.OrderBook("BD11Q"), strFile);
            Assert.StartsWith("BD11Q,S1,BD11Q Tax Free Bonds,12200001,BDG,BD11CQ,\"Meena Iyer, Jr\",41,", File.ReadAllLines(strFile)[1]);
        }
        #endregion

        #region J54: bond PG bids' cheque details
        [Fact]
        public void BondPGBidsAreListedAndGetChequesFromTheSeries()
        {
            Dictionary<string, int> dictSeries = BondData.AddOpenBond("BD11P", 12000001);
            BondData.AddClient("BD11CP", "BDPPA1111P", 10000000);
            BondData.AddClient("BD11CP2", "BDPPA2222P", 10000000);
            Assert.True(BondData.NewBid("BD11P", "BD11CP", dictSeries["S1"], 2).SaveTransaction(false, false).ResponseStatus);
            Assert.True(BondData.NewBid("BD11P", "BD11CP2", dictSeries["S2"], 3).SaveTransaction(false, false).ResponseStatus);

            // Both online bids of the bond are listed; the client view with its id and group lists
            // only that client's bid.
            BondPGChequeUpdation objUpdation = new BondPGChequeUpdation(Db.Connection) { BondCode = "BD11P" };
            Assert.Equal(new[] { "12000001", "12000002" }, LookupData.Column(objUpdation.GetPGChequeList().ResponseDataset.Tables[0], "nApplicationNo"));
            Assert.Single(new BondPGChequeUpdation(Db.Connection) { BondCode = "BD11P", IsClient = true, ClientId = "BD11CP2", GroupId = "BDG" }.GetPGChequeList().ResponseDataset.Tables[0].Rows);

            // Empty cheque numbers are filled in row order from the start of the range, giving
            // 500101 and 500102.
            DataTable dtBids = Db.File(new[] { "sBondCode", "nApplicationNo", "sChequeNo" }, ',', "BD11P,12000001,", "BD11P,12000002,");
            GenericResponse objResponse = objUpdation.UpdatePGChequeDetails(BondPGChequeUpdation.CreateElementXML("PGCheque", dtBids), "ICIC", "500101", "500110",
                "400229002", new DateTime(2026, 12, 10), "0001234", "Nariman Point");
            Assert.True(objResponse.ResponseStatus);
            DataTable dtList = objUpdation.GetPGChequeList().ResponseDataset.Tables[0];
            Assert.Equal(new[] { "500101", "500102" }, LookupData.Column(dtList, "sChequeNo"));
            // The branch given is stored as sChequeBankBranch1 on each bid.
            Assert.Equal("Nariman Point", dtList.Rows[1]["sChequeBankBranch1"]);

            dtBids.Rows.RemoveAt(1);
            dtBids.Rows[0]["sChequeNo"] = "500102";
            // 500102 is already on the second bid, so this update is refused; the reason comes in
            // the first table's sMessage, not in Messages.
            objResponse = objUpdation.UpdatePGChequeDetails(BondPGChequeUpdation.CreateElementXML("PGCheque", dtBids), "ICIC", "500101", "500110", "", DateTime.Today, "", "");
            Assert.False(objResponse.ResponseStatus);
            Assert.Equal("Cheque number already used", objResponse.ResponseDataset.Tables[0].Rows[0]["sMessage"]);
        }
        #endregion
    }
}
