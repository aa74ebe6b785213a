/*
 * Reads IPO offer listings from a stored procedure and turns each result table into a list of
 * response objects grouped by category. FetchIPOList takes its filters from the dynamic request,
 * runs the procedure, maps each row's columns to formatted strings and flags, and stores the first
 * three tables under current, future and past keys. Exceptions are caught and logged, and the
 * caller gets a false status with a generic message.
 */
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using NetNetSL;
using System.Data.SqlClient;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Linq;
using System.Data.SqlTypes;

namespace LORVETRO.IPOBL
{
    public partial class IPODataFetcher
    {
        public static RestGenericResponse FetchIPOList(dynamic RequestData)
        {
            // The status starts false and is set true only after the result set has been fully
            // mapped.
            var _response = new RestGenericResponse();
            _response.ResponseStatus = false;
            try
            {                
                Dictionary<string, string> error = new Dictionary<string, string>();              
                string userID = RequestData.UserID;
                string groupId = RequestData.GroupID;
                string listingType = RequestData.Type;
                // If Type is missing or null, ToUpper throws here, and the catch turns that into a
                // failed response.
                listingType = listingType.ToUpper();

                // Null values become empty strings and go to the procedure as they are, so an
                // empty filter is passed rather than left out.
                string offerName = RequestData?.OfferName == null ? String.Empty : RequestData.OfferName;
                string offerType = RequestData?.OfferType == null ? String.Empty : RequestData.OfferType;
                if (offerType != String.Empty)
                    offerType = offerType.ToUpper();

                string requestStartDate = RequestData?.StartDate == null ? String.Empty : RequestData.StartDate;
                string requestEndDate = RequestData?.EndDate == null ? String.Empty : RequestData.EndDate;

                Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.IPO_CONN_STRING, true);
                // Only "FPO" in any letter case selects 2, because the value was upper-cased
                // above; "IPO" or an empty offer type selects 1.
                int nType = offerType == "FPO" ? 2 : 1;
                // The values are matched to the procedure's parameters by position, so this array
                // must follow the procedure's parameter order. The third value is always 1.
                DataSet ipoListData = db.ExecuteDataSet("stp_IPOGetCurrentPastFutureIPO", new object[] { offerName, listingType, 1, nType, requestStartDate, requestEndDate });
                // An empty DataSet still takes this branch and returns an empty dictionary with a
                // true status.
                if (ipoListData != null)
                {
                    Dictionary<string, object> ipoCategoryWiseData = new Dictionary<string, object>();
                    for (int j = 0; j < ipoListData.Tables.Count; j++)
                    {
                        DataTable dtIPOData = new DataTable();
                        dtIPOData = ipoListData.Tables[j];
                        List<IPOListResponse> ipoDataList = new List<IPOListResponse>();
                        for (int i = 0; i < dtIPOData.Rows.Count; i++)
                        {
                            IPOListResponse dataResponse = new IPOListResponse();

                            dataResponse.IPOCode = dtIPOData.Rows[i]["sIPOCode"].ToString();
                            dataResponse.OfferName = dtIPOData.Rows[i]["sIPOName"].ToString();
                            dataResponse.OfferType = dtIPOData.Rows[i]["OfferType"].ToString();
                            // DBNull converts to an empty string, so null prices come out as
                            // "0.00". A price of 120 is formatted as "120.00". MinPrice goes
                            // through decimal and MaxPrice through double.
                            dataResponse.MinPrice = !String.IsNullOrWhiteSpace(dtIPOData.Rows[i]["nMinPrice"].ToString()) ? Convert.ToDecimal(dtIPOData.Rows[i]["nMinPrice"]).ToString("0.00") : "0.00";
                            dataResponse.MaxPrice = !String.IsNullOrWhiteSpace(dtIPOData.Rows[i]["nMaxPrice"].ToString()) ? Convert.ToDouble(dtIPOData.Rows[i]["nMaxPrice"]).ToString("0.00") : "0.00";
                            // A null date becomes an empty string. Other values are turned to
                            // text, parsed under the current culture and rewritten as yyyy-MM-dd.
                            dataResponse.StartDate = dtIPOData.Rows[i]["dtFirstDate"] == DBNull.Value ? "" : DateTime.Parse(dtIPOData.Rows[i]["dtFirstDate"].ToString()).ToString("yyyy-MM-dd");
                            dataResponse.EndDate = dtIPOData.Rows[i]["dtLastDate"] == DBNull.Value ? "" : DateTime.Parse(dtIPOData.Rows[i]["dtLastDate"].ToString()).ToString("yyyy-MM-dd");
                            dataResponse.IssueSize = dtIPOData.Rows[i]["nTotalIssueQty"].ToString();
                            dataResponse.FaceValue = dtIPOData.Rows[i]["nFaceValueRs"].ToString();
                            dataResponse.LotSize = dtIPOData.Rows[i]["nMarketLotBIDQty"].ToString();
                            // Only "1" gives "Book Building"; any other value, including null,
                            // gives "Fixed".
                            dataResponse.IssueType = dtIPOData.Rows[i]["nIPOType"].ToString() == "1" ? "Book Building" : "Fixed";
                            // The minimum order in shares is the minimum lot count times the lot
                            // size, for example 2 lots × 50 = 100. If either column is null the
                            // result is 0.
                            dataResponse.MinOrderQty = dtIPOData.Rows[i]["nMinimumLotBIDQty"] == DBNull.Value || dtIPOData.Rows[i]["nMarketLotBIDQty"] == DBNull.Value ? 0 : (Convert.ToInt32(dtIPOData.Rows[i]["nMinimumLotBIDQty"]) * Convert.ToInt32(dtIPOData.Rows[i]["nMarketLotBIDQty"]));
                            // The result is false when the column is absent or null, so result
                            // sets without this column still map.
                            dataResponse.PreApplyAllow = dtIPOData.Columns.Contains("bPreApplyAllow") ? dtIPOData.Rows[i]["bPreApplyAllow"] != DBNull.Value && Convert.ToBoolean(dtIPOData.Rows[i]["bPreApplyAllow"]) : false;
                            // "SME" needs both the column and a value of "2"; every other case is
                            // reported as "Mainboard".
                            dataResponse.Type = dtIPOData.Columns.Contains("nType") && Convert.ToString(dtIPOData.Rows[i]["nType"]) == "2" ? "SME" : "Mainboard";
                            dataResponse.Exchange = dtIPOData.Rows[i]["sExchange"].ToString();

                            // nListing codes map to exchange names: 1 gives NSE, 3 gives BSE and 4
                            // gives both. A missing column, a blank value or any other code falls
                            // back to the raw sExchange text.
                            if (dtIPOData.Columns.Contains("nListing"))
                            {
                                if (!string.IsNullOrWhiteSpace(dtIPOData.Rows[i]["nListing"].ToString()))
                                {
                                    if (dtIPOData.Rows[i]["nListing"].ToString() == "1")
                                        dataResponse.ExgListing = "NSE";
                                    else if (dtIPOData.Rows[i]["nListing"].ToString() == "3")
                                        dataResponse.ExgListing = "BSE";
                                    else if (dtIPOData.Rows[i]["nListing"].ToString() == "4")
                                        dataResponse.ExgListing = "NSE,BSE";
                                    else
                                        dataResponse.ExgListing = dtIPOData.Rows[i]["sExchange"].ToString();
                                }
                                else
                                    dataResponse.ExgListing = dtIPOData.Rows[i]["sExchange"].ToString();
                            }
                            else
                                dataResponse.ExgListing = dtIPOData.Rows[i]["sExchange"].ToString();

                            ipoDataList.Add(dataResponse);
                        }
                        // The category comes only from the table's position: 0 is current, 1 is
                        // future and 2 is past. Tables after the third are mapped but not added to
                        // the response.
                        if (j == 0)
                        {
                            if (!ipoCategoryWiseData.ContainsKey("CurrentIPOList"))
                            {
                                ipoCategoryWiseData.Add("CurrentIPOList", ipoDataList);
                            }
                        }
                        else if (j == 1)
                        {
                            if (!ipoCategoryWiseData.ContainsKey("FutureIPOList"))
                            {
                                ipoCategoryWiseData.Add("FutureIPOList", ipoDataList);
                            }
                        }
                        else if (j == 2)
                        {
                            if (!ipoCategoryWiseData.ContainsKey("PastIPOList"))
                            {
                                ipoCategoryWiseData.Add("PastIPOList", ipoDataList);
                            }
                        }
                    }
                    // The response object is a dictionary of lists keyed by category, and keys
                    // appear only for tables the procedure returned.
                    _response.ResponseObject = ipoCategoryWiseData;
                    _response.ResponseStatus = true;
                }
                else
                {
                    _response.ResponseStatus = false;
                    // This failure returns its message inside ResponseObject, while the catch
                    // below uses Messages.
                    error.Add("errMsg", "No record found");
                    _response.ResponseObject = error;
                }
            }
            catch (Exception ex)
            {
                _response.ResponseStatus = false;
                _response.Messages.Add("Error occurred, kindly contact administrator");
                // The full exception text goes only to the log; the caller sees just the generic
                // message.
                ErrorLog.WriteLog("IPODataFetcher.cs", "FetchIPOList", ex.ToString());
            }
            return _response;
        }
    }
}
