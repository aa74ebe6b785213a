/*
 * Runs the IPO REST API layer against the database, using requests shaped like the ones the
 * controllers pass on. ApiData builds those envelopes, seeds offers, categories, clients and bids,
 * and reads bid columns back with raw SQL. The tests follow the API's jobs in order: request
 * validation, offer list and details, the client's order book, cancellation with and without the
 * exchange gateway, and storing pushed UPI and DP statuses. Every test that seeds data uses its
 * own offer codes and client ids, so each test's list and book queries return only its own rows.
 */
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
        /// <summary>
        /// Puts the body under Request, inside the envelope that validators and fetchers read:
        /// token, user and group ids, product code "24" and objUserInfo. strUserId goes into both
        /// the top level and objUserInfo, so passing another client id changes the caller as a
        /// whole. The result is a JObject, so a test can overwrite a field through dynamic access,
        /// as the reference-number case does with strProductCode.
        /// </summary>
        public static dynamic Request(object objRequest, string strUserId = "API14")
        {
            return JObject.FromObject(new { strOCToken = "TOKEN14", strUserId = strUserId, strGroupId = "G14", strUCCUserId = "", strUCCGroupId = "",
                strProductCode = "24", ReqProduct = "API", objUserInfo = new { UserId = strUserId, GroupId = "G14", CFT = "C" }, Request = objRequest });
        }

        /// <summary>
        /// A status that the exchange pushes, as the callback's controller hands it on (JSON read into an ExpandoObject: text stays text)
        /// </summary>
        public static dynamic Push(object objPush)
        {
            // Serializes the anonymous object and reads it back, so each property comes out as the
            // plain JSON value. For example, "9500.00" arrives as a string that the handler must
            // parse itself.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(Newtonsoft.Json.JsonConvert.SerializeObject(objPush));
        }

        /// <summary>
        /// Gives the date nDays from today as yyyy-MM-dd, the format used in list requests and
        /// compared against in responses. For example, Day(-1) is yesterday.
        /// </summary>
        public static string Day(int nDays) { return DateTime.Today.AddDays(nDays).ToString("yyyy-MM-dd"); }

        /// <summary>
        /// An offer made by the IPO master's job (application numbers from lAppBase: retail, then NIB), with the categories given
        /// (1 retail, 2 NIB) made by the offer-category job
        /// </summary>
        public static void AddOffer(string strCode, int nFirstDay, int nLastDay, long lAppBase, params int[] arrCategories)
        {
            IPO objIPO = IPOData.NewIPO(strCode, nFirstDay, nLastDay);
            // Retail numbers come first, then NIB, each block holding 500 numbers. With lAppBase
            // 961000 this gives "R,961000,961499#N,961500,961999".
            objIPO.ApplnNoDetails = $"R,{lAppBase},{lAppBase + 499}#N,{lAppBase + 500},{lAppBase + 999}";
            // The offer must be saved before its categories are added, because AddUpdateFPO is
            // keyed by the same code.
            Assert.True(objIPO.AddUpdateIPO("").ResponseStatus);
            foreach (int nCategory in arrCategories)
            {
                FPOCategory objCategory = IPOData.NewCategory(strCode, nCategory);
                // The category window runs from midnight of the first day to 17:00 of the last
                // day, so bids placed during a test day fall inside it.
                objCategory.StartDate = DateTime.Today.AddDays(nFirstDay);
                objCategory.EndDate = DateTime.Today.AddDays(nLastDay).AddHours(17);
                // Retail (1) is capped at 200000 and 40 lots and allows cut-off. Any other
                // category gets 5000000, 1000 lots and no cut-off. The details test reads these
                // back as IsCutOffPriceAllowed true/false and MaxBidQty "1000".
                objCategory.MaxAmt = nCategory == 1 ? 200000 : 5000000;
                objCategory.MaxBidQtyLots = nCategory == 1 ? 40 : 1000;
                objCategory.DiscountFlag = "0";
                objCategory.BidTypeCutOff = nCategory == 1;
                Assert.True(objCategory.AddUpdateFPO(strCode).ResponseStatus);
            }
        }

        /// <summary>
        /// A registered client of group G14 with a demat account at an NSDL DP; no job of this layer registers clients
        /// </summary>
        public static void AddClient(string strClientId, string strPAN)
        {
            // The remaining arguments go to Db.AddClient unchanged; the DP id is fixed and the
            // other account id is built from the client id.
            Db.AddClient(strClientId, "G14", "Api", strPAN, "IN300114", "1" + strClientId, 0, "sNSECode='IND'", "sBSECode='IND'");
        }

        /// <summary>
        /// Places a UPI bid of the client through Transaction.SaveTransaction: lines of (quantity, price in paise); gives the transaction number
        /// </summary>
        public static int PlaceBid(string strCode, string strClientId, int nCategory, bool bParked, params long[] arrLines)
        {
            // arrLines holds (quantity, price in paise) pairs, and the first pair fills the bid's
            // first line. For example, (2500, 9200, 3000, 9000) means 2500 shares at 92.00 and
            // 3000 at 90.00. At least two values are needed.
            Transaction objBid = IPOData.NewBid(strCode, strClientId, "G14", arrLines[0], arrLines[1], nCategory, 4);
            // Derives the UPI id from the client id, so API61C1 pays from "api61c1@upi".
            objBid.UPIId = strClientId.ToLower() + "@upi";
            // A parked bid stays local until IPOManager.SendParkedBidToExchange sends it. The
            // gateway test relies on this step to get exchange bid ids.
            objBid.ParkedOrder = bParked;
            objBid.ReqProduct = "API";
            // The code handles either two or four values. A second pair fills Quantity2/Price2
            // with cut-off off.
            if (arrLines.Length > 2)
            {
                objBid.Quantity2 = arrLines[2];
                objBid.Price2 = arrLines[3];
                objBid.BidIdCutOffFlag2 = "N";
            }
            // Counts pairs: two values give 1 bid and four give 2.
            objBid.TotalBids = arrLines.Length / 2;
            // The transaction number is the key that Bid and the cancel requests use afterwards.
            return Convert.ToInt32(IPOData.Place(objBid).TransactionNo);
        }

        /// <summary>
        /// A column of a bid, read back from the bid table
        /// </summary>
        public static string Bid(int nTransactionNo, string strColumn)
        {
            // Values come back as text, so numeric columns are compared as strings such as "3".
            return Scalar($"SELECT {strColumn} FROM tblIPOTransaction WHERE nTransactionNo = {nTransactionNo}");
        }

        public static string Scalar(string strSql)
        {
            // A null or DBNull result becomes an empty string rather than throwing.
            return Convert.ToString(Db.Scalar(strSql));
        }
    }

    /// <summary>
    /// xUnit runs classes in the same collection one at a time; the cancel test starts the shared
    /// exchange gateway.
    /// </summary>
    [Collection("Exchange gateway")]
    public class RestAPITests
    {
        #region "J60 validations"
        [Fact]
        public void ListDetailAndOrderBookRequestsAreCheckedForTypeDatesCodeAndStatus()
        {
            // One validator serves every call in this test. isValid reflects only the most recent
            // call.
            IPORestAPIValidation objValidation = new IPORestAPIValidation();
            // A lower-case type "c" and offer type "ipo" pass here, so the list check accepts
            // either case.
            Assert.Empty(objValidation.IPOFetchIPOListValidation(ApiData.Request(new { Type = "c", OfferType = "ipo", StartDate = ApiData.Day(-9), EndDate = ApiData.Day(0) })));
            Assert.True(objValidation.isValid);

            // Three separate faults come back in a fixed order: an unknown type, a start date
            // after today and a missing end date.
            List<string> lstList = objValidation.IPOFetchIPOListValidation(ApiData.Request(new { Type = "ALL", StartDate = ApiData.Day(1) }));
            Assert.False(objValidation.isValid);
            Assert.Equal(new[] { "Types of IPO list should be -1 or C or P or F", "Start Date should not be greater than Current Date ", "End Date is not provided" }, lstList);
            // Appending "0" to a date written as yyyy-M-d makes it unparsable. Only the first two
            // messages are compared.
            Assert.Equal(new[] { "Start Date is not provided", "Incorrect Date Format in End Date" },
                ((List<string>)objValidation.IPOFetchIPOListValidation(ApiData.Request(new { Type = "-1", EndDate = DateTime.Today.ToString("yyyy-M-d") + "0" }))).Take(2));
            // Both dates are in the past but reversed: start is yesterday and end is two days ago.
            Assert.Equal(new[] { "Start date should not be greater than End Date " },
                objValidation.IPOFetchIPOListValidation(ApiData.Request(new { Type = "P", StartDate = ApiData.Day(-1), EndDate = ApiData.Day(-2) })));

            Assert.Empty(objValidation.IPOFetchIPODetailsValidation(ApiData.Request(new { IPOCode = "API60" })));
            Assert.Equal(new[] { "IPO Code is not provided" }, objValidation.IPOFetchIPODetailsValidation(ApiData.Request(new { IPOCode = "" })));
            // 21 characters exceeds the 20-character limit on IPO codes.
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
            // The licence flag must be off in the test configuration. Because of that, every bid
            // entry and cancel result below starts with the licence message, followed by any other
            // faults.
            Assert.False(GenericConfigManager.IPO_ACTIVE_STATUS);
            IPORestAPIValidation objValidation = new IPORestAPIValidation();
            var objBid = new { ActivityType = "N", Qty = 50, Cutoff = true, Price = 95 };
            Assert.Equal(new[] { "Basic NetNet license not procured" }, objValidation.IPOBidEntryValidation(ApiData.Request(new
            {
                BidMode = "N", IPOCode = "API60", Series = "EQ", AppCategoryCode = "Retail", DPId = "IN300001", BeneficiaryId = "10000001",
                PaymentMode = "UPI", UpiId = "asha@upi", Bids = new[] { objBid }
            })));
            Assert.False(objValidation.isValid);

            // After the licence message come the request-level faults (category, then UPI id) and
            // then per-bid faults, numbered by 1-based position. Bid 1 is valid, so only bid 2 is
            // reported.
            Assert.Equal(new[] { "Basic NetNet license not procured", "Invalid App category code", "Enter valid UPI Id.", "Quantity should be greater than 0 of bid 2",
                "Price is not valid of bid 2" }, objValidation.IPOBidEntryValidation(ApiData.Request(new
            {
                BidMode = "N", IPOCode = "API60", Series = "EQ", AppCategoryCode = "XYZ", DPId = "IN300001", BeneficiaryId = "10000001",
                PaymentMode = "upi", UpiId = "asha-upi", Bids = new object[] { objBid, new { ActivityType = "N", Qty = 0, Cutoff = false, Price = "9x" } }
            })));

            // A numeric, positive TransactionNo adds nothing beyond the licence message.
            Assert.Equal(new[] { "Basic NetNet license not procured" }, objValidation.IPOCancelOrderValidation(ApiData.Request(new { TransactionNo = 14 })));
            Assert.Equal(new[] { "Basic NetNet license not procured", "Transaction number should be greater than 0" },
                objValidation.IPOCancelOrderValidation(ApiData.Request(new { TransactionNo = "0" })));
            Assert.Equal(new[] { "Basic NetNet license not procured", "Transaction number should be numeric" },
                objValidation.IPOCancelOrderValidation(ApiData.Request(new { TransactionNo = "-5" })));
            // 99999999999 is larger than Int32.MaxValue (2147483647). It gets the generic error
            // rather than a range or format message.
            Assert.Equal(new[] { "Basic NetNet license not procured", "Error occured. Kindly contact administrator" },
                objValidation.IPOCancelOrderValidation(ApiData.Request(new { TransactionNo = "99999999999" })));
            Assert.False(objValidation.isValid);

            dynamic objReference = ApiData.Request(new
            {
                BidMode = "N", IPOCode = "API60", Series = "EQ", AppCategoryCode = "Retail", DPId = "IN300001", BeneficiaryId = "10000001",
                PaymentMode = "UPI", UpiId = "asha@upi", ReferenceNo = "12345678901", Bids = new[] { new { ActivityType = "N", Qty = 0, Cutoff = true, Price = 95 } }
            });
            // Switching the product code and adding ReferenceNo adds no message of its own. Only
            // the zero quantity is reported.
            objReference.strProductCode = "11";
            Assert.Equal(new[] { "Basic NetNet license not procured", "Quantity should be greater than 0 of bid 1" }, objValidation.IPOBidEntryValidation(objReference));
        }
        #endregion

        #region "J61 list and details"
        [Fact]
        public void OffersAreListedAsCurrentFutureAndPastAndFilteredByType()
        {
            // Sets up three offers relative to today: current (yesterday to four days ahead),
            // future (three to eight days ahead) and past (nine to three days back). Together they
            // fill each list once.
            ApiData.AddOffer("API61LC", -1, 4, 961000, 1);
            ApiData.AddOffer("API61LF", 3, 8, 961100, 1);
            ApiData.AddOffer("API61LP", -9, -3, 961200, 1);
            // Type "-1" returns all three lists in one dictionary, keyed CurrentIPOList,
            // FutureIPOList and PastIPOList. OfferName "API61L" limits the results to this test's
            // offers.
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

            // A lower-case "f" returns only future offers. The current list is still present, but
            // empty.
            dictLists = (Dictionary<string, object>)IPODataFetcher.FetchIPOList(JObject.FromObject(new { Type = "f", OfferName = "API61L" })).ResponseObject;
            Assert.Empty((List<IPOListResponse>)dictLists["CurrentIPOList"]);
            Assert.Equal("API61LF", ((List<IPOListResponse>)dictLists["FutureIPOList"]).Single().IPOCode);
            // Filtering on FPO hides these IPO offers from the current list.
            dictLists = (Dictionary<string, object>)IPODataFetcher.FetchIPOList(JObject.FromObject(new { Type = "-1", OfferName = "API61L", OfferType = "FPO" })).ResponseObject;
            Assert.Empty((List<IPOListResponse>)dictLists["CurrentIPOList"]);
        }

        [Fact]
        public void OfferDetailsCarryTheCategoryRulesAndAnUnknownOfferIsNotFound()
        {
            // Both categories are added so that CategoryWise can be checked in category order:
            // retail first, then NIB.
            ApiData.AddOffer("API61D", -1, 4, 961300, 1, 2);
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

            // An unknown code fails with its message in the errMsg entry of a dictionary in
            // ResponseObject, not in Messages.
            RestGenericResponse objUnknown = IPODataFetcher.FetchIPODetails(JObject.FromObject(new { IPOCode = "API61X" }));
            Assert.False(objUnknown.ResponseStatus);
            Assert.Equal("No record found", ((Dictionary<string, string>)objUnknown.ResponseObject)["errMsg"]);
        }

        [Fact]
        public void OrderBookShowsTheClientsApplicationsWithTheirBids()
        {
            ApiData.AddOffer("API61O", -1, 4, 961400, 1, 2);
            ApiData.AddClient("API61C1", "APIOB6101A");
            int nRetail = ApiData.PlaceBid("API61O", "API61C1", 1, false, 100, 9500);
            // The NIB bid has two lines, 2500 at 92.00 and 3000 at 90.00, so the book must return
            // both lines.
            int nNIB = ApiData.PlaceBid("API61O", "API61C1", 2, false, 2500, 9200, 3000, 9000);

            RestGenericResponse objBook = IPODataFetcher.FetchIPOOrderBook(JObject.FromObject(new
            {
                objUserInfo = new { UserId = "API61C1", GroupId = "G14" }, StartDate = "", EndDate = "", OfferType = "IPO", IPOCode = "API61O", Status = "-1"
            }), "24");
            Assert.True(objBook.ResponseStatus);
            // The test sorts by transaction number so the assertions don't depend on the order the
            // book returns.
            List<IPOOrderBook> lstBook = ((List<IPOOrderBook>)objBook.ResponseObject).OrderBy(o => o.TransactionNo).ToList();
            Assert.Equal(new[] { nRetail, nNIB }, lstBook.Select(o => o.TransactionNo));
            Assert.Equal(new[] { "Retail", "Non Institutional Bidder" }, lstBook.Select(o => o.AppCategoryName));
            Assert.Equal(new[] { 2500, 3000 }, lstBook[1].Bids.Select(b => b.Quantity));
            Assert.Equal(new[] { 92m, 90m }, lstBook[1].Bids.Select(b => b.Price));
            // 2500 shares at 92.00 give an AmountPayble of 230000. Likewise, the retail
            // BestBidAmount 9500 is 100 shares at 95.00.
            Assert.Equal(230000m, lstBook[1].Bids[0].AmountPayble);
            Assert.Equal(9500m, lstBook[0].BestBidAmount);
            Assert.Equal("UPI", lstBook[0].PaymentMode);

            // This client has no bids, so the result fails with "No record found" in Messages.
            // Here the ids sit at the top level rather than in objUserInfo.
            RestGenericResponse objNone = IPODataFetcher.FetchIPOOrderBook(JObject.FromObject(new { UserID = "API61C9", GroupID = "G14", Status = "-1", IPOCode = "API61O" }), "11");
            Assert.False(objNone.ResponseStatus);
            Assert.Equal(new[] { "No record found" }, objNone.Messages);
        }
        #endregion

        #region "J62 cancel"
        [Fact]
        public void BidAtTheExchangeIsCancelledThroughTheGatewayAndInTheBidTable()
        {
            // The gateway must be running before parked bids are sent; otherwise the lines get no
            // exchange bid ids.
            ExchangeGateway.Gateway.Start(ConfigManager.IPO_EXCHANGE_GATEWAY_URL, null);
            ApiData.AddOffer("API62", -1, 4, 962000, 1);
            ApiData.AddClient("API62C1", "APICN6201A");
            int nTransactionNo = ApiData.PlaceBid("API62", "API62C1", 1, true, 100, 9500, 50, 9400);
            IPOManager.SendParkedBidToExchange();
            // Both lines must carry an exchange bid id, meaning neither empty nor '0', for the
            // cancel to go through the gateway.
            Assert.Equal("2", ApiData.Scalar($"SELECT COUNT(*) FROM tblIPOBidDetails WHERE nTransactionNo = {nTransactionNo} AND sBidId NOT IN ('', '0')"));

            RestGenericResponse objCancel = IPODataFetcher.CancelPOOrder(ApiData.Request(new { TransactionNo = nTransactionNo }, "API62C1"));
            Assert.True(objCancel.ResponseStatus, string.Join(";", objCancel.Messages));
            IPOCancelResponse objAnswer = (IPOCancelResponse)objCancel.ResponseObject;
            Assert.True(objAnswer.Status);
            // The answer holds one entry per bid line, with serials 1 and 2.
            Assert.Equal(new[] { 1, 2 }, objAnswer.bids.Cast<CancelResponseObject>().Select(b => b.Serial));
            // Cancelled status "3" is stored, and sModifiedFrom records the request's "API"
            // product.
            Assert.Equal("3", ApiData.Bid(nTransactionNo, "nBidStatus"));
            Assert.Equal("API", ApiData.Bid(nTransactionNo, "sModifiedFrom"));

            // Cancelling an already-cancelled bid fails with at least one message.
            RestGenericResponse objAgain = IPODataFetcher.CancelPOOrder(ApiData.Request(new { TransactionNo = nTransactionNo }, "API62C1"));
            Assert.False(objAgain.ResponseStatus);
            Assert.NotEmpty(objAgain.Messages);
        }

        [Fact]
        public void BidNotYetAtTheExchangeIsCancelledInTheBidTableOnlyAndAnotherClientsBidIsRefused()
        {
            ApiData.AddOffer("API62L", -1, 4, 962100, 1);
            ApiData.AddClient("API62C2", "APICN6202A");
            int nTransactionNo = ApiData.PlaceBid("API62L", "API62C2", 1, false, 100, 9500);

            // A client other than the bid's owner is refused, and the status stays "1".
            RestGenericResponse objOther = IPODataFetcher.CancelPOOrder(ApiData.Request(new { TransactionNo = nTransactionNo }, "API62C9"));
            Assert.False(objOther.ResponseStatus);
            Assert.Equal("1", ApiData.Bid(nTransactionNo, "nBidStatus"));

            RestGenericResponse objCancel = IPODataFetcher.CancelPOOrder(ApiData.Request(new { TransactionNo = nTransactionNo }, "API62C2"));
            Assert.True(objCancel.ResponseStatus);
            // No exchange call is made for a bid that never reached the exchange, so there is no
            // answer object.
            Assert.Null(objCancel.ResponseObject);
            Assert.Equal("3", ApiData.Bid(nTransactionNo, "nBidStatus"));
        }
        #endregion

        #region "J63 pushed statuses"
        [Fact]
        public void PushedUPIAndDPStatusesAreStoredAndAnUnknownApplicationIsRefused()
        {
            ApiData.AddOffer("API63", -1, 4, 963000, 1);
            ApiData.AddClient("API63C1", "APIPS6301A");
            int nTransactionNo = ApiData.PlaceBid("API63", "API63C1", 1, false, 100, 9500);
            // Pushes identify the bid by its application number.
            string strApplicationNo = ApiData.Bid(nTransactionNo, "nApplicationNo");

            IPOPushStatusResponse objPay = IPODataFetcher.UpdatePayStatus(ApiData.Push(new
            {
                applicationNumber = strApplicationNo, upiPaymentStatusFlag = "1", upiAmtBlocked = "9500.00", upiPayReason = "Mandate accepted", symbol = "API63"
            }));
            Assert.Equal("success", objPay.status);
            // The blocked amount "9500.00" in rupees is stored as 950000 paise.
            Assert.Equal(new[] { "1", "950000", "Mandate accepted" },
                new[] { ApiData.Bid(nTransactionNo, "sUPIPaymentStatus"), ApiData.Bid(nTransactionNo, "nUPIAmtBlocked"), ApiData.Bid(nTransactionNo, "sUPIStatusReason") });

            IPOPushStatusResponse objDP = IPODataFetcher.UpdateDpStatus(ApiData.Push(new
            {
                applicationNumber = strApplicationNo, dpVerStatusFlag = "FAILED", dpVerFailCode = "DP04", dpVerReason = "PAN and demat account do not match"
            }));
            Assert.Equal("success", objDP.status);
            // The pushed flag "FAILED" is stored as "F", along with the fail code and reason.
            Assert.Equal(new[] { "F", "DP04", "PAN and demat account do not match" },
                new[] { ApiData.Bid(nTransactionNo, "sDPVerStatus"), ApiData.Bid(nTransactionNo, "sDPVerFailCode"), ApiData.Bid(nTransactionNo, "sDPVerReason") });

            // An application number outside every range seeded here is refused with status
            // "failed". Both handlers report the same reason.
            IPOPushStatusResponse objUnknown = IPODataFetcher.UpdatePayStatus(ApiData.Push(new { applicationNumber = "969999", upiPaymentStatusFlag = "1", upiAmtBlocked = "1", upiPayReason = "", symbol = "API63" }));
            Assert.Equal("failed", objUnknown.status);
            Assert.Equal("Application no does not exist", objUnknown.reason);
            Assert.Equal("Application no does not exist", IPODataFetcher.UpdateDpStatus(ApiData.Push(new { applicationNumber = "969999", dpVerStatusFlag = "SUCCESS", dpVerFailCode = "", dpVerReason = "" })).reason);
        }
        #endregion
    }
}
