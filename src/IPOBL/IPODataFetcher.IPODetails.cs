/*
 * Builds the details response for one IPO code: FetchIPODetails runs a single stored procedure,
 * reads header fields from the first returned row, and turns every returned row into a
 * per-category entry. It also adds a payment-mode label and a consent setting, both taken from
 * configuration. The result is wrapped in a RestGenericResponse whose status becomes true only
 * after the record is found and every field converts. A missing record yields an error dictionary,
 * and any exception yields a generic message plus a log entry.
 */
namespace LORVETRO.IPOBL
{
    using GenericBL;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using NetNetSL;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public partial class IPODataFetcher
    {
        public static RestGenericResponse FetchIPODetails(dynamic RequestData)
        {
            RestGenericResponse objGenericResponse = new RestGenericResponse();
            // The status starts false and is set true only at the end of the success path, so any
            // early exit through the catch block still reports failure.
            objGenericResponse.ResponseStatus = false;
         
            try
            {
                List<string> lstMessage = new List<string>();
                Dictionary<string, string> dicResponse = new Dictionary<string, string>();
                string sIPOCode = RequestData.IPOCode;
                string sMessage = string.Empty;
                // A Database is created on every call from the configured connection string, so
                // nothing is shared between requests.
                Database dbIPO = DatabaseFactory.CreateDatabase(GenericConfigManager.IPO_CONN_STRING);
                IPORestAPIValidation ipoValidation = new IPORestAPIValidation();
                // The payment-mode label depends only on configuration, not on the IPO. "1" gives
                // the single-mode label and "3" the combined label. Any other value, including
                // null or empty, falls through to the remaining label.
                if (IPOConfigManager.IPO_PAYMENT_MODES == "1")
                {
                    sMessage = "ASBA";
                }
                else if (IPOConfigManager.IPO_PAYMENT_MODES == "3")
                {
                    sMessage = "UPI Or ASBA";
                }
                else
                {
                    sMessage = "UPI";
                }
                // The code is passed as the only positional parameter value. The first table is
                // expected to hold one row per application category, with the IPO-level columns
                // repeated on each row.
                DataSet dsFetchIPO = dbIPO.ExecuteDataSet("stp_GetIPOMasterDetails", new object[]
                {
                    sIPOCode
                });
                if (dsFetchIPO != null && dsFetchIPO.Tables[0].Rows.Count > 0)
                {
                    DataTable dtFetchIPO = dsFetchIPO.Tables[0];
                    IPODetailsResponse ipo = new IPODetailsResponse()
                    {
                        CategoryWise = new ArrayList()
                    };
                    ipo.IPOCode = dtFetchIPO.Rows[0]["sIPOCode"].ToString();
                    ipo.Name = dtFetchIPO.Rows[0]["sIPOName"].ToString();
                    // Only the exact string "1" maps to the first label; every other value,
                    // including an empty one, gives the second.
                    ipo.OfferType = ((dtFetchIPO.Rows[0]["nOfferType"].ToString() == "1") ? "IPO" : "FPO");
                    ipo.Series = dtFetchIPO.Rows[0]["sSeries"].ToString();
                    // A null column converts to an empty string, which gives "0.00". Otherwise the
                    // value is formatted with two decimals, for example 123.5 becomes "123.50".
                    ipo.MinPrice = ((!string.IsNullOrWhiteSpace(dtFetchIPO.Rows[0]["nMinPrice"].ToString())) ? Convert.ToDouble(dtFetchIPO.Rows[0]["nMinPrice"]).ToString("0.00") : "0.00");
                    ipo.MaxPrice = ((!string.IsNullOrWhiteSpace(dtFetchIPO.Rows[0]["nMaxPrice"].ToString())) ? Convert.ToDouble(dtFetchIPO.Rows[0]["nMaxPrice"]).ToString("0.00") : "0.00");
                    // An empty or non-numeric value makes Convert.ToInt32 throw, and the request
                    // then ends in the catch block.
                    ipo.IPOType = Convert.ToInt32(dtFetchIPO.Rows[0]["nIPOType"].ToString());
                    ipo.IssueType = dtFetchIPO.Columns.Contains("sIssueName") ? dtFetchIPO.Rows[0]["sIssueName"].ToString() : "";
                    // The stored value is parsed from its string form and reformatted as date
                    // only, so a value of 5 March at 10:00 becomes "yyyy-MM-dd" with the time
                    // dropped.
                    ipo.StartDate = (dtFetchIPO.Rows[0]["dtFirstDate"] == DBNull.Value) ? "" : DateTime.Parse(dtFetchIPO.Rows[0]["dtFirstDate"].ToString()).ToString("yyyy-MM-dd");
                    ipo.EndDate = (dtFetchIPO.Rows[0]["dtLastDate"] == DBNull.Value) ? "" : DateTime.Parse(dtFetchIPO.Rows[0]["dtLastDate"].ToString()).ToString("yyyy-MM-dd");
                    ipo.IssueSize = dtFetchIPO.Rows[0]["nTotalIssueQty"].ToString();
                    ipo.FaceValue = dtFetchIPO.Rows[0]["nFaceValueRs"].ToString();
                    ipo.LotSize = dtFetchIPO.Rows[0]["nMarketLotBIDQty"].ToString();
                    // The minimum order equals the minimum lots times the lot size. For example, 2
                    // lots of 50 gives 100. A null in either column throws.
                    ipo.MinOrderQty = Convert.ToInt32(dtFetchIPO.Rows[0]["nMinimumLotBIDQty"]) * Convert.ToInt32(dtFetchIPO.Rows[0]["nMarketLotBIDQty"]);
                    ipo.TickSize = dtFetchIPO.Rows[0]["nTickSize"].ToString();

                    ipo.DailyBiddingStartTime = dtFetchIPO.Rows[0]["dtDailyStartTime"].ToString();
                    ipo.DailyBiddingEndTime = dtFetchIPO.Rows[0]["dtDailyEndTime"].ToString();
                    ipo.RegisterName = dtFetchIPO.Rows[0]["sRegistrarName"].ToString();
                    ipo.RatingAgency = dtFetchIPO.Rows[0]["sRatingAgency"].ToString();
                    ipo.Ratings = dtFetchIPO.Rows[0]["nIPORating"].ToString();
                    ipo.ProspectusLink = dtFetchIPO.Rows[0]["sProspecteusLink"].ToString();
                    ipo.RTALink = dtFetchIPO.Rows[0]["sRTALink"].ToString();
                    // The placeholder "SELECT", matched in any letter case, is shown as "-".
                    ipo.BrokerReco = dtFetchIPO.Rows[0]["sBrokerReco"].ToString().ToUpper() == "SELECT" ? "-" : dtFetchIPO.Rows[0]["sBrokerReco"].ToString();
                    ipo.PaymentModes = sMessage;
                    // "SME" requires both that the column exists and that its value is "2". The
                    // category loop below relies on this value.
                    ipo.Type = (dtFetchIPO.Columns.Contains("nType") && Convert.ToString(dtFetchIPO.Rows[0]["nType"]) == "2") ? "SME" : "Mainboard";
                    ipo.ExchangeName = dtFetchIPO.Columns.Contains("nExchangeName") ? dtFetchIPO.Rows[0]["nExchangeName"].ToString() : "";
                    // This is true only when the column exists, the flag is non-null and true, and
                    // the first bidding date is after today. Because of short-circuiting, the date
                    // is converted only once the flag passes.
                    ipo.PreApplyAllow = dtFetchIPO.Columns.Contains("bPreApplyAllow") && dtFetchIPO.Rows[0]["bPreApplyAllow"] != DBNull.Value && (Convert.ToBoolean(dtFetchIPO.Rows[0]["bPreApplyAllow"]) == true) && Convert.ToDateTime(dtFetchIPO.Rows[0]["dtFirstDate"]) > DateTime.Now.Date ? true : false;
                    // Listing codes "1", "3" and "4" map to fixed exchange labels. A blank code,
                    // an unknown code or a missing column falls back to the exchange name column.
                    if (dtFetchIPO.Columns.Contains("nListing"))
                    {
                        if (!string.IsNullOrWhiteSpace(dtFetchIPO.Rows[0]["nListing"].ToString()))
                        {
                            if (dtFetchIPO.Rows[0]["nListing"].ToString() == "1") ipo.ExgListing = "NSE";
                            else if (dtFetchIPO.Rows[0]["nListing"].ToString() == "3") ipo.ExgListing = "BSE";
                            else if (dtFetchIPO.Rows[0]["nListing"].ToString() == "4") ipo.ExgListing = "NSE,BSE";
                            else ipo.ExgListing = dtFetchIPO.Rows[0]["nExchangeName"].ToString();
                        }
                        else ipo.ExgListing = dtFetchIPO.Rows[0]["nExchangeName"].ToString();
                    }
                    else ipo.ExgListing = dtFetchIPO.Rows[0]["nExchangeName"].ToString();
                    // Each row becomes one anonymous entry. The ArrayList is what allows these
                    // untyped objects to be stored together.
                    foreach (DataRow dr in dtFetchIPO.Rows)
                    {

                        var category = new
                        {
                            Title = dr["sAppShortDesc"].ToString(),
                            AppCategoryDesc = (ipo.Type == "SME" && dr["sAppCategoryDesc"].ToString() == "Retail") ? "Individual Investor" : dr["sAppCategoryDesc"].ToString(),
                            MinPrice = (!string.IsNullOrWhiteSpace(dr["nMinPrice"].ToString())) ? Convert.ToDouble(dr["nMinPrice"]).ToString("0.00") : "0.00",
                            MaxPrice = (!string.IsNullOrWhiteSpace(dr["nMaxPrice"].ToString())) ? Convert.ToDouble(dr["nMaxPrice"]).ToString("0.00") : "0.00",
                            StartDate = DateTime.Parse(dr["sStartDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"),
                            EndDate = DateTime.Parse(dr["sEndDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"),
                            MaxBidQty = dr["nMaxBidQtyInLots"].ToString(),
                            MinAmount = dr["nMinAmt"].ToString(),
                            MaxBidQtyAmount = dr["nMaxAmt"].ToString(),
                            DiscountedCategory = dr["sDiscountFlag"].ToString(),
                            DiscountPercent = dr["nDiscount"].ToString(),
                            IsCutOffPriceAllowed = Convert.ToBoolean(dr["bBidCutOffFlag"]),

                        };
                        ipo.CategoryWise.Add(category);
                    }
                    ipo.ConsentRequired = ConfigManager.IPO_CONSENT_REQUIRED;
                    objGenericResponse.ResponseObject = ipo;
                    objGenericResponse.ResponseStatus = true;
                }
                else
                {
                    // In this case the error is placed in ResponseObject under "errMsg", not in
                    // Messages, so callers must check both places.
                    objGenericResponse.ResponseStatus = false;
                    dicResponse.Add("errMsg", "No record found");
                    objGenericResponse.ResponseObject = dicResponse;
                }
            }
            catch (Exception ex)
            {
                // The caller sees only the generic message, while the full exception text goes to
                // the log. ResponseObject stays unset because it is assigned only after the whole
                // object is built.
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add("Error occurred, kindly contact administrator");
                ErrorLog.WriteLog("IPODataFetcher.cs", "FetchIPODetails", ex.ToString());
            }
            return objGenericResponse;
        }

    }
}
