/*
 * Exercises FPOCategory and FPOAppCategory against the database reached through Db.Connection.
 * Each test first creates its own offer code with IPOData.NewIPO, so tests do not read each
 * other's rows. Categories are built by NewCategory and saved with AddUpdateFPO, where Mode
 * decides between adding and editing. The saved values are read back through IPODetails, IPO or
 * the static lookups, so within a test the order matters: bids, ranges and caps saved first are
 * what the later checks and price updates read.
 */
using System;
using System.Data;
using System.Linq;
using LORVETRO.GenericBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    public class FPOCategoryTests
    {
        /// <summary>
        /// Builds an unsaved category in add mode with fixed limits; only the offer code, category
        /// number and cap vary. The floor of 90 is what UpdateIPOType later reports as the offer's
        /// minimum.
        /// </summary>
        private static FPOCategory NewCategory(string strCode, int nCategory, double dblCap = 95)
        {
            return new FPOCategory(Db.Connection)
            {
                OfferCode = strCode, OfferCategory = nCategory, StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(3).AddHours(17),
                FloorPrice = 90, CapPrice = dblCap, MinAmt = 13500, MaxAmt = 200000, MaxBidQtyLots = 40, DiscountFlag = "1", Discount = 5,
                BidModification = 1, BidPriceModification = 3, BidQtyModification = 3, BidTypeManual = true, BidTypeCutOff = true,
                PartPriceFlag = true, PartialPrice = 45, BidCancellation = 2, DiscCapPrice = 1, Mode = "A", Modifiedby = "admin"
            };
        }

        [Fact]
        public void CategoryIsAddedEditedAndRemoved()
        {
            // The offer must exist before a category is saved for it, since saving for a
            // never-created offer code is refused.
            IPOData.NewIPO("CAT1").AddUpdateIPO("");
            FPOCategory objRetail = NewCategory("CAT1", 1);
            // The test expects this string to yield two ranges for category 1, starting at 1000
            // and 1500.
            objRetail.ApplnNoDetails = "1000,1499#1500,1999";
            GenericResponse objAdded = objRetail.AddUpdateFPO("CAT1");
            Assert.True(objAdded.ResponseStatus);
            Assert.Equal("Record added successfully.", objAdded.Messages[0]);
            Assert.True(NewCategory("CAT1", 99).AddUpdateFPO("CAT1").ResponseStatus);
            // With Mode set to "E" the same call edits the saved category, and the new maximum of
            // 190000 must come back as MaxRetailAmount.
            objRetail.Mode = "E";
            objRetail.MaxAmt = 190000;
            Assert.Equal("Record updated successfully.", objRetail.AddUpdateFPO("CAT1").Messages[0]);

            IPODetails objDetails = new IPODetails(Db.Connection);
            Assert.True(objDetails.GetIPODetails("CAT1").ResponseStatus);
            Assert.Equal(190000, objDetails.MaxRetailAmount);
            Assert.Equal(40, objDetails.RetailMaxBidQty);
            Assert.True(objDetails.RETManual && objDetails.RETPartial);
            Assert.Equal(3, objDetails.RetModifyPriceFlag);
            Assert.Equal(2, objDetails.NonCustBidCancelFlag);
            Assert.Equal(1, objDetails.NonCustDisclosedCapFlag);
            Assert.Equal(new[] { 1000L, 1500L }, objDetails.ApplicationRange.Rows.Cast<DataRow>().Where(dr => (int)dr["nAppCategoryCode"] == 1).Select(dr => Convert.ToInt64(dr["nFromApplicationNo"])));

            // Removal runs with Mode still "E"; afterwards the offer's first table holds no
            // category 1 row.
            objRetail.Mode = "E";
            Assert.True(objRetail.RemoveFPOCategory().ResponseStatus);
            Assert.False(new IPODetails(Db.Connection).GetIPODetails("CAT1").ResponseDataset.Tables[0].Select("nAppCategoryCode = 1").Any());
        }

        [Fact]
        public void CategoryIsRefusedForAnUnknownOfferADuplicateAnUnknownEditAndAnOverlappingRange()
        {
            IPOData.NewIPO("REF2").AddUpdateIPO("");
            // NONE2 was never created, so the save fails with this message.
            Assert.Equal("Offer category could not be saved.", NewCategory("NONE2", 1).AddUpdateFPO("NONE2").Messages[0]);
            NewCategory("REF2", 1).AddUpdateFPO("REF2");
            Assert.False(NewCategory("REF2", 1).AddUpdateFPO("REF2").ResponseStatus);
            FPOCategory objUnknown = NewCategory("REF2", 3);
            // Editing category 3, which was never added, fails instead of adding it.
            objUnknown.Mode = "E";
            Assert.Equal("Record could not be updated.", objUnknown.AddUpdateFPO("REF2").Messages[0]);
            FPOCategory objOverlap = NewCategory("REF2", 2);
            // The test expects this range on category 2 to be refused.
            objOverlap.ApplnNoDetails = "1500,2500";
            Assert.False(objOverlap.AddUpdateFPO("REF2").ResponseStatus);
        }

        [Fact]
        public void CategoryWithBidsIsNotRemoved()
        {
            IPOData.NewIPO("REM3").AddUpdateIPO("");
            FPOCategory objRetail = NewCategory("REM3", 1);
            objRetail.AddUpdateFPO("REM3");
            // The second argument comes back as nApplicationNo and the third as the category; one
            // bid on category 1 blocks its removal, reported with the update message.
            IPOData.AddBid("REM3", 1003, 1);
            GenericResponse objRemoved = objRetail.RemoveFPOCategory();
            Assert.False(objRemoved.ResponseStatus);
            Assert.Equal("Record could not be updated.", objRemoved.Messages[0]);
        }

        [Fact]
        public void ClientAndBidsOfAnOfferAreLookedUp()
        {
            IPOData.NewIPO("LOOK4").AddUpdateIPO("");
            IPOData.AddBid("LOOK4", 1004, 1);
            IPOData.AddBid("LOOK4", 1005, 1);
            IPOData.AddBid("LOOK4", 2004, 2);
            Db.Execute("INSERT INTO tblWAClientMaster (nWAUserId, sLoginUserId, sLoginGroupId) VALUES (1005, 'C1005', 'G1')");
            FPOCategory objCategory = new FPOCategory(Db.Connection) { OfferCode = "LOOK4", OfferCategory = 1 };

            DataRow drClient = objCategory.GetClientDetails("1005").ResponseDataset.Tables[0].Rows[0];
            Assert.Equal("C1005", drClient["sLoginUserId"]);
            Assert.Equal("G1", drClient["sLoginGroupId"]);
            Assert.Equal(new[] { 1004L, 1005L }, objCategory.GetTransBidDetails().ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => Convert.ToInt64(dr["nApplicationNo"])));
            DataTable dtCounts = objCategory.GetFPOTransaction("LOOK4", Db.Connection).ResponseDataset.Tables[0];
            // Two bids on category 1 and one on category 2 give the counts 2 then 1.
            Assert.Equal(new[] { "2", "1" }, dtCounts.Rows.Cast<DataRow>().Select(dr => dr["nBidCount"].ToString()));
        }

        [Fact]
        public void PendingCutOffBidsAndTheOfferTakeTheNewPrices()
        {
            IPOData.NewIPO("PRC5").AddUpdateIPO("");
            NewCategory("PRC5", 1, 95).AddUpdateFPO("PRC5");
            NewCategory("PRC5", 2, 98).AddUpdateFPO("PRC5");
            IPOData.AddBid("PRC5", 1006, 1);
            // This bid takes an extra argument of 2, and the test expects it to keep 9500 while
            // the other bid is repriced.
            IPOData.AddBid("PRC5", 1007, 1, 2);
            FPOCategory objCategory = new FPOCategory(Db.Connection);

            // The price "97.50" is stored in hundredths, so the first bid goes from 9500 to 9750.
            objCategory.UpdatePendingOrdersBidPrice("PRC5", "97.50");
            DataTable dtBids = new FPOCategory(Db.Connection) { OfferCode = "PRC5", OfferCategory = 1 }.GetTransBidDetails().ResponseDataset.Tables[0];
            Assert.Equal(new[] { 9750L, 9500L }, dtBids.Rows.Cast<DataRow>().Select(dr => Convert.ToInt64(dr["nPrice"])));

            // The offer's range is rebuilt from its categories: the floor 90 becomes the minimum,
            // and the highest cap, 98 over 95, the maximum.
            objCategory.UpdateIPOType(Db.Connection, "PRC5");
            IPO objIPO = new IPO(Db.Connection);
            objIPO.GetIPOCommonDetails("PRC5");
            Assert.Equal(90, objIPO.MinPrice);
            Assert.Equal(98, objIPO.MaxPrice);

            NewCategory("PRC5", 3, 99).AddUpdateFPO("PRC5");
            // The instance gets another connection string, yet the test expects the passed
            // connection to be used, raising the maximum to the new cap of 99.
            new FPOCategory(Db.Connection.Replace("Database=", "Database=other_")).UpdateIPOType(Db.Connection, "PRC5");
            objIPO.GetIPOCommonDetails("PRC5");
            Assert.Equal(99, objIPO.MaxPrice);
        }

        [Fact]
        public void CategoryChecksReadTheBidsRangesAndRules()
        {
            IPOData.NewIPO("CHK6").AddUpdateIPO("");
            NewCategory("CHK6", 1).AddUpdateFPO("CHK6");
            // The test expects this bid to hold application 1250 on category 1 and cheque 500130;
            // the quotes are part of the value passed.
            IPOData.AddBid("CHK6", 1250, 1, 1, "'500130'", -1);

            Assert.Single(FPOCategory.ValidateFPODatesWithTransaction("CHK6", 1, "", IPOData.Date(DateTime.Today), 1, Db.Connection).ResponseDataset.Tables[0].Rows);
            Assert.Empty(FPOCategory.ValidateFPODatesWithTransaction("CHK6", 2, "", IPOData.Date(DateTime.Today), 1, Db.Connection).ResponseDataset.Tables[0].Rows);
            Assert.False(FPOCategory.CheckApplicationNo("CHK6", "1000", "1999", Db.Connection, 1));
            Assert.True(FPOCategory.CheckApplicationNo("CHK6", "2000", "2999", Db.Connection, 2));
            // The range 500100 to 500199 contains 500130 and is refused, while one starting at
            // 500131 is accepted.
            Assert.False(FPOCategory.CheckCheqNo("CHK6", "500100", "500199", "HDFC BANK", Db.Connection));
            Assert.True(FPOCategory.CheckCheqNo("CHK6", "500131", "500199", "HDFC BANK", Db.Connection));
            Assert.Equal("C1250", FPOCategory.GetAssignedBankDetails("CHK6", "500100", "500199", "HDFC BANK", Db.Connection).ResponseDataset.Tables[0].Rows[0]["sClientId"]);
            Assert.Equal(1, Convert.ToInt32(FPOCategory.GetSelectedBankDetails("CHK6", "HDFC BANK", Db.Connection).ResponseDataset.Tables[0].Rows[0]["nIssuedCount"]));
            Assert.False(FPOCategory.EnableModifyLink("CHK6", "1", Db.Connection));
            Assert.True(FPOCategory.EnableModifyLink("CHK6", "2", Db.Connection));
            Assert.Equal("1", FPOCategory.GetMinLot("CHK6", Db.Connection));
            // An unknown offer code gives null.
            Assert.Null(FPOCategory.GetMinLot("NONE6", Db.Connection));
        }

        [Fact]
        public void ApplicationCategoriesOfAnOfferAndTheWalkinFlagAreRead()
        {
            IPOData.NewIPO("APC19").AddUpdateIPO("");
            NewCategory("APC19", 1).AddUpdateFPO("APC19");
            // Category 4 differs from category 1 only by starting two days later, which is what
            // separates the two mode "A" lookups.
            FPOCategory objLater = NewCategory("APC19", 4);
            objLater.StartDate = DateTime.Today.AddDays(2);
            objLater.AddUpdateFPO("APC19");

            DataTable dtCategories = FPOAppCategory.GetFPOApplicationCategory(Db.Connection, "APC19").ResponseDataset.Tables[0];
            Assert.Equal(new[] { "RETAIL", "EMP" }, dtCategories.Rows.Cast<DataRow>().Select(dr => dr["sAppShortDesc"].ToString()));
            Assert.Equal(200000m, FPOAppCategory.GetOfferCategoryDetails(Db.Connection, "APC19", 1, "").ResponseDataset.Tables[0].Rows[0]["nMaxAmt"]);
            Assert.Single(FPOAppCategory.GetOfferCategoryDetails(Db.Connection, "APC19", 1, "A").ResponseDataset.Tables[0].Rows);
            Assert.Empty(FPOAppCategory.GetOfferCategoryDetails(Db.Connection, "APC19", 4, "A").ResponseDataset.Tables[0].Rows);
            // The walk-in flag is looked up by an offer name, not by the offer code.
            Assert.Equal(0, Convert.ToInt32(FPOAppCategory.GetWalkinBidAllowedFlag(Db.Connection, "APC19 Industries").ResponseDataset.Tables[0].Rows[0]["nWalkinBidAllowedFlag"]));
        }
    }
}
