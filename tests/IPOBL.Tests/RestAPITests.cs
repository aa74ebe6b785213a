using System;
using System.Collections.Generic;
using System.Linq;
using LORVETRO.GenericBL;
using NetNetSL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// Requests of the REST API as its controllers hand them on (parsed JSON), and offers with their category rules
    /// </summary>
    internal static class ApiData
    {
        public static dynamic Request(object objRequest)
        {
            return JObject.FromObject(new { strOCToken = "TOKEN14", strUserId = "API14", strGroupId = "G14", strUCCUserId = "", strUCCGroupId = "",
                strProductCode = "24", objUserInfo = new { UserId = "API14", GroupId = "G14", CFT = "C" }, Request = objRequest });
        }

        public static string Day(int nDays) { return DateTime.Today.AddDays(nDays).ToString("yyyy-MM-dd"); }

        /// <summary>
        /// An offer made by the IPO master's job, with the categories given (1 retail, 2 NIB) made by the offer-category job
        /// </summary>
        public static void AddOffer(string strCode, int nFirstDay, int nLastDay, params int[] arrCategories)
        {
            Assert.True(IPOData.NewIPO(strCode, nFirstDay, nLastDay).AddUpdateIPO("").ResponseStatus);
            foreach (int nCategory in arrCategories)
            {
                FPOCategory objCategory = new FPOCategory(Db.Connection)
                {
                    OfferCode = strCode, OfferCategory = nCategory, StartDate = DateTime.Today.AddDays(nFirstDay), EndDate = DateTime.Today.AddDays(nLastDay).AddHours(17),
                    FloorPrice = 90, CapPrice = 95, MinAmt = 13500, MaxAmt = nCategory == 1 ? 200000 : 5000000, MaxBidQtyLots = nCategory == 1 ? 40 : 1000,
                    DiscountFlag = "0", Discount = 0, BidModification = 1, BidPriceModification = 1, BidQtyModification = 1, BidTypeManual = true,
                    BidTypeCutOff = nCategory == 1, BidCancellation = 1, Mode = "A", Modifiedby = "admin",
                    ApplnNoDetails = nCategory == 1 ? "1000,1999" : "2000,2999"
                };
                Assert.True(objCategory.AddUpdateFPO(strCode).ResponseStatus);
            }
        }
    }

    public class RestAPITests
    {
        #region "J60 validations"
        [Fact]
        public void ListDetailAndOrderBookRequestsAreCheckedForTypeDatesCodeAndStatus()
        {
            IPORestAPIValidation objValidation = new IPORestAPIValidation();
            Assert.Empty(objValidation.IPOFetchIPOListValidation(ApiData.Request(new { Type = "c", OfferType = "ipo", StartDate = ApiData.Day(-9), EndDate = ApiData.Day(0) })));
            Assert.True(objValidation.isValid);

            List<string> lstList = objValidation.IPOFetchIPOListValidation(ApiData.Request(new { Type = "ALL", StartDate = ApiData.Day(1) }));
            Assert.False(objValidation.isValid);
            Assert.Equal(new[] { "Types of IPO list should be -1 or C or P or F", "Start Date should not be greater than Current Date ", "End Date is not provided" }, lstList);
            Assert.Equal(new[] { "Start Date is not provided", "Incorrect Date Format in End Date" },
                ((List<string>)objValidation.IPOFetchIPOListValidation(ApiData.Request(new { Type = "-1", EndDate = DateTime.Today.ToString("yyyy-M-d") + "0" }))).Take(2));
            Assert.Equal(new[] { "Start date should not be greater than End Date " },
                objValidation.IPOFetchIPOListValidation(ApiData.Request(new { Type = "P", StartDate = ApiData.Day(-1), EndDate = ApiData.Day(-2) })));

            Assert.Empty(objValidation.IPOFetchIPODetailsValidation(ApiData.Request(new { IPOCode = "API60" })));
            Assert.Equal(new[] { "IPO Code is not provided" }, objValidation.IPOFetchIPODetailsValidation(ApiData.Request(new { IPOCode = "" })));
            Assert.Equal(new[] { "IPO Code contains more than 20 characters. " }, objValidation.IPOFetchIPODetailsValidation(ApiData.Request(new { IPOCode = new string('A', 21) })));
            Assert.False(objValidation.isValid);

            Assert.Empty(objValidation.IPOFetchOrderBookValidation(ApiData.Request(new { Status = "-1", OfferType = "IPO" })));
            Assert.Equal(new[] { "Offer Type should be IPO or FPO", "Status is not provided" }, objValidation.IPOFetchOrderBookValidation(ApiData.Request(new { OfferType = "ipo" })));
            Assert.Equal(new[] { "Satus should be -1 or P or A or C or M or CF or REJ or PRK" }, objValidation.IPOFetchOrderBookValidation(ApiData.Request(new { Status = "X" })));
            Assert.False(objValidation.isValid);
        }

        [Fact]
        public void BidEntryAndCancelRequestsAreRefusedForTheLicenceNextToTheirOwnFaults()
        {
            Assert.False(GenericConfigManager.IPO_ACTIVE_STATUS);
            IPORestAPIValidation objValidation = new IPORestAPIValidation();
            var objBid = new { ActivityType = "N", Qty = 50, Cutoff = true, Price = 95 };
            Assert.Equal(new[] { "Basic NetNet license not procured" }, objValidation.IPOBidEntryValidation(ApiData.Request(new
            {
                BidMode = "N", IPOCode = "API60", Series = "EQ", AppCategoryCode = "Retail", DPId = "IN300001", BeneficiaryId = "10000001",
                PaymentMode = "UPI", UpiId = "asha@upi", Bids = new[] { objBid }
            })));
            Assert.False(objValidation.isValid);

            Assert.Equal(new[] { "Basic NetNet license not procured", "Invalid App category code", "Enter valid UPI Id.", "Quantity should be greater than 0 of bid 2",
                "Price is not valid of bid 2" }, objValidation.IPOBidEntryValidation(ApiData.Request(new
            {
                BidMode = "N", IPOCode = "API60", Series = "EQ", AppCategoryCode = "XYZ", DPId = "IN300001", BeneficiaryId = "10000001",
                PaymentMode = "upi", UpiId = "asha-upi", Bids = new object[] { objBid, new { ActivityType = "N", Qty = 0, Cutoff = false, Price = "9x" } }
            })));

            Assert.Equal(new[] { "Basic NetNet license not procured" }, objValidation.IPOCancelOrderValidation(ApiData.Request(new { TransactionNo = 14 })));
            Assert.Equal(new[] { "Basic NetNet license not procured", "Transaction number should be greater than 0" },
                objValidation.IPOCancelOrderValidation(ApiData.Request(new { TransactionNo = "0" })));
            Assert.Equal(new[] { "Basic NetNet license not procured", "Transaction number should be numeric" },
                objValidation.IPOCancelOrderValidation(ApiData.Request(new { TransactionNo = "-5" })));
            Assert.False(objValidation.isValid);
        }
        #endregion

        #region "J61 list and details"
        [Fact]
        public void OffersAreListedAsCurrentFutureAndPastAndFilteredByType()
        {
            ApiData.AddOffer("API61LC", -1, 4, 1);
            ApiData.AddOffer("API61LF", 3, 8, 1);
            ApiData.AddOffer("API61LP", -9, -3, 1);
            RestGenericResponse objAll = IPODataFetcher.FetchIPOList(JObject.FromObject(new { UserID = "API14", GroupID = "G14", Type = "-1", OfferName = "API61L", OfferType = "IPO" }));
            Assert.True(objAll.ResponseStatus);
            Dictionary<string, object> dictLists = (Dictionary<string, object>)objAll.ResponseObject;
            IPOListResponse objCurrent = ((List<IPOListResponse>)dictLists["CurrentIPOList"]).Single();
            Assert.Equal("API61LC", objCurrent.IPOCode);
            Assert.Equal("90.00", objCurrent.MinPrice);
            Assert.Equal(50, objCurrent.MinOrderQty);
            Assert.Equal("NSE,BSE", objCurrent.ExgListing);
            Assert.Equal("Book Building", objCurrent.IssueType);
            Assert.Equal(ApiData.Day(3), ((List<IPOListResponse>)dictLists["FutureIPOList"]).Single().StartDate);
            Assert.Equal("API61LP", ((List<IPOListResponse>)dictLists["PastIPOList"]).Single().IPOCode);

            dictLists = (Dictionary<string, object>)IPODataFetcher.FetchIPOList(JObject.FromObject(new { Type = "f", OfferName = "API61L" })).ResponseObject;
            Assert.Empty((List<IPOListResponse>)dictLists["CurrentIPOList"]);
            Assert.Equal("API61LF", ((List<IPOListResponse>)dictLists["FutureIPOList"]).Single().IPOCode);
            dictLists = (Dictionary<string, object>)IPODataFetcher.FetchIPOList(JObject.FromObject(new { Type = "-1", OfferName = "API61L", OfferType = "FPO" })).ResponseObject;
            Assert.Empty((List<IPOListResponse>)dictLists["CurrentIPOList"]);
        }

        [Fact]
        public void OfferDetailsCarryTheCategoryRulesAndAnUnknownOfferIsNotFound()
        {
            ApiData.AddOffer("API61D", -1, 4, 1, 2);
            RestGenericResponse objDetails = IPODataFetcher.FetchIPODetails(JObject.FromObject(new { IPOCode = "API61D" }));
            Assert.True(objDetails.ResponseStatus);
            IPODetailsResponse objIPO = (IPODetailsResponse)objDetails.ResponseObject;
            Assert.Equal("API61D Industries", objIPO.Name);
            Assert.Equal("IPO", objIPO.OfferType);
            Assert.Equal("95.00", objIPO.MaxPrice);
            Assert.Equal(ApiData.Day(-1), objIPO.StartDate);
            Assert.Equal("ASBA", objIPO.PaymentModes);
            Assert.Equal("NSE,BSE", objIPO.ExgListing);
            Assert.Equal("Mainboard", objIPO.Type);
            Assert.Equal(2, objIPO.CategoryWise.Count);
            JArray arrCategories = JArray.FromObject(objIPO.CategoryWise);
            Assert.Equal(new[] { "Retail", "Non Institutional Bidder" }, arrCategories.Select(c => (string)c["AppCategoryDesc"]));
            Assert.Equal(new[] { true, false }, arrCategories.Select(c => (bool)c["IsCutOffPriceAllowed"]));
            Assert.Equal("1000", (string)arrCategories[1]["MaxBidQty"]);

            RestGenericResponse objUnknown = IPODataFetcher.FetchIPODetails(JObject.FromObject(new { IPOCode = "API61X" }));
            Assert.False(objUnknown.ResponseStatus);
            Assert.Equal("No record found", ((Dictionary<string, string>)objUnknown.ResponseObject)["errMsg"]);
        }
        #endregion
    }
}
