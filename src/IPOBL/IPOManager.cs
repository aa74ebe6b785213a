/*
 * Loads IPO master data and application payment status from a Node REST service into MySQL, keeps
 * scheduler rows, and sends parked bids to the exchanges. Each method that talks to the Node
 * service first calls "authenticate" and passes the returned text as the token for its later
 * calls. Master data moves from GetIPOMaster to OfferMasterSchedularNSE or
 * OfferMasterSchedularBSE, which reshape the JSON into a DataTable and bulk copy it into a
 * temporary table. GetIPOMaster calls the exchange's stored procedure only after that load reports
 * success. Status refresh moves from GetDPAndUPIStatus to CallNodeServiceForUPIAndDPStatus one
 * page at a time, with a final stored procedure after all pages. The class has no fields, and most
 * public methods catch and log their own exceptions instead of rethrowing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MySqlConnector;
using System.Web;
using System.Web.Security;
using System.Security.Cryptography;
using System.Web.UI;
using System.Net.Mail;
using System.ComponentModel;
using LORVETRO.GenericBL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.IPOBL
{
    /// <summary>
    /// Stateless holder of static methods. Apart from the scheduler methods, which take a
    /// connection string from the caller, every database call uses
    /// GenericConfigManager.IPO_CONN_STRING.
    /// </summary>
    public class IPOManager
    {
        #region Schedular
        /// <summary>
        /// Runs stp_IPOInsertUpdateScheduleJobs once and turns its scalar return code into a
        /// GenericResponse for the mode given in strMode. For "A" the mapped codes are 0, -1, -3
        /// and -4; for "E" they are 0, -3 and -4; for "D" they are 0 and -1. Any other code, or any
        /// other mode, leaves ResponseStatus at its default and adds no message.
        /// </summary>
        public static GenericResponse InsertUpdateIPOScheduleJobs(int nSchedularId, string strScheduleType, string strScheduleMode, int nOperationType, string dtScheduleTime, string strMode, string strIPOConnString, bool bActive = true, int nInterval = 0, String strStartTime = "00:00:00", String strEndTime = "00:00:00")
        {
            GenericResponse objGenericResponse = new GenericResponse();
            try
            {
                // The list is created before any database work, so callers get a non-null Messages
                // list even when the call below throws.
                objGenericResponse.Messages = new List<string>();
                // Uses the caller's connection string rather than the configured IPO one, so the
                // caller chooses which database holds the schedule.
                Database objDBProc = DatabaseFactory.CreateDatabase(strIPOConnString, true);
                // The arguments are passed by position, so their order must match the stored
                // procedure's parameter list exactly. Adding or reordering a parameter here
                // without changing the procedure shifts every value after it.
                Object objExecutionResult = objDBProc.ExecuteScalar("stp_IPOInsertUpdateScheduleJobs", nSchedularId, strScheduleType, strScheduleMode, nOperationType, dtScheduleTime, strMode, bActive, nInterval, strStartTime, strEndTime);
                // The same return code means different things per mode. For example, -1 gives
                // message "MF80" when adding but "WAMF287" when deleting, and -1 in edit mode is
                // not handled at all.
                if (strMode == "A")
                {
                    // Convert.ToInt32 on a null or DBNull result yields 0, so a procedure that
                    // returns no row is treated as success here.
                    if (Convert.ToInt32(objExecutionResult) == 0)
                    {
                        objGenericResponse.ResponseStatus = true;
                        objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO1"));
                    }
                    else if (Convert.ToInt32(objExecutionResult) == -1)
                    {
                        objGenericResponse.ResponseStatus = false;
                        objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF80"));
                    }
                    else if (Convert.ToInt32(objExecutionResult) == -3)
                    {
                        objGenericResponse.ResponseStatus = false;
                        objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("WAMF415"));
                    }
                    else if (Convert.ToInt32(objExecutionResult) == -4)
                    {
                        objGenericResponse.ResponseStatus = false;
                        // The text is written inline rather than looked up through MsgManager like
                        // the other messages.
                        objGenericResponse.Messages.Add("Active schedule already exist");
                    }
                }
                else if (strMode == "E")
                {
                    if (Convert.ToInt32(objExecutionResult) == 0)
                    {
                        objGenericResponse.ResponseStatus = true;
                        objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO3"));
                    }
                    else if (Convert.ToInt32(objExecutionResult) == -3)
                    {
                        objGenericResponse.ResponseStatus = false;
                        objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("WAMF415"));
                    }
                    else if (Convert.ToInt32(objExecutionResult) == -4)
                    {
                        objGenericResponse.ResponseStatus = false;
                        objGenericResponse.Messages.Add("Active schedule already exist");
                    }
                }
                else if (strMode == "D")
                {
                    if (Convert.ToInt32(objExecutionResult) == 0)
                    {
                        objGenericResponse.ResponseStatus = true;
                        objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF7"));
                    }
                    else if (Convert.ToInt32(objExecutionResult) == -1)
                    {
                        objGenericResponse.ResponseStatus = false;
                        objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("WAMF287"));
                    }
                }
            }
            catch (Exception objException)
            {
                // After an exception the response keeps its defaults and an empty message list.
                // The caller can tell failure only from ResponseStatus not being true.
                ErrorLog.WriteLog("IPOManager.cs", "InsertUpdateIPOScheduleJobs", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, objException);
            }
            return objGenericResponse;
        }

        /// <summary>
        /// Reads schedule rows through stp_IPOGetScheduledJobs for one scheduler id and returns the
        /// whole DataSet in ResponseDataset.
        /// </summary>
        public static GenericResponse GetScheduledJobs(int nSchedularId, string strIPOConnString)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            try
            {
                Database objDBProc = DatabaseFactory.CreateDatabase(strIPOConnString, true);
                objGenericResponse.ResponseDataset = objDBProc.ExecuteDataSet("stp_IPOGetScheduledJobs", nSchedularId);
                // Success means only that a DataSet came back. An empty table still sets
                // ResponseStatus to true.
                if (objGenericResponse.ResponseDataset != null)
                    objGenericResponse.ResponseStatus = true;
                else
                    objGenericResponse.ResponseStatus = false;
            }
            catch (Exception objException)
            {
                ErrorLog.WriteLog("IPOManager.cs", "GetScheduledJobs", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, objException);
            }
            return objGenericResponse;
        }
        #endregion

        /// <summary>
        /// Returns the master DataSet that stp_IPOGetMasters gives for one cache item id. It
        /// returns null when the call throws, so callers must check for null before using the
        /// result.
        /// </summary>
        public static DataSet CreateIPOMasterCache(int iCacheItemId)
        {
            DataSet dsresult = null;
            try
            {
                Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.IPO_CONN_STRING, true);
                dsresult = db.ExecuteDataSet("stp_IPOGetMasters", iCacheItemId);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOManager.cs", "CreateIPOMasterCache", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return dsresult;
        }

        /// <summary>
        /// Pulls the IPO master list for one exchange ("NSE" or "BSE") from the Node service and
        /// stages it into MySQL. It then runs the exchange's merge procedure. ResponseStatus
        /// becomes true only when staging succeeded and the procedure ran without throwing. An
        /// empty response, a false "status" field or any other exchange name returns false.
        /// </summary>
        public static GenericResponse GetIPOMaster(string exchName)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            // Set to false up front so every early exit below, including the return from inside
            // the inner try, reports failure.
            objGenericResponse.ResponseStatus = false;
            try
            {
                string strResponse = string.Empty;
                bool status = false;

                bool isNSETrue = false;
                bool isBSETrue = false;

                bool bcastTransactionRespStatus = false;
                string cmdinsert = "";

                IPOResponse objResponse = new IPOResponse();
                // The token call's status is overwritten at once. The raw response text is used as
                // the token whether or not authentication succeeded.
                status = IPOCommonMethods.SendRequestToNodeRestAPI("authenticate", "", 0, out objResponse, out strResponse);
                String xAuthenticationToken = strResponse;
                // The exchange name is appended to the path as given, so its casing must be what
                // the Node route expects.
                status = IPOCommonMethods.SendRequestToNodeRestAPI("getipomaster/" + exchName, "", 0, out objResponse, out strResponse, xAuthenticationToken);

                ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "strResponse " + strResponse);
                // An empty body skips all parsing and staging, and the response stays false with
                // no log line beyond the one above.
                if (!string.IsNullOrEmpty(strResponse))
                {
                    JObject jsonParseResp = JObject.Parse(strResponse);
                    ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "jsonParseResp " + jsonParseResp);
                    ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "Step 1 : parse str Response  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    JToken isSuccessJsonToken = jsonParseResp["status"];
                    // Convert.ToBoolean on the JToken reads a JSON boolean or a "true"/"false"
                    // string. A missing "status" key yields false and goes to the else branch.
                    Boolean isSucess = Convert.ToBoolean(isSuccessJsonToken);
                    if (isSucess)
                    {
                        // JArray.FromObject copies the "result" value into a new array, so the
                        // filters in the staging methods work on their own copy.
                        JArray jsonRespResult = JArray.FromObject(jsonParseResp["result"]);
                        ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "Step 1 : parse str Response  " + jsonRespResult);
                        ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "Step 2 : Get the jsonRespResult  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                        MySqlConnection sqlCon = null;
                        MySqlCommand sqlcmd = null;

                        try
                        {
                            // Only the exact strings "NSE" and "BSE" pick a staging method. Each
                            // method returns true only when it bulk copied at least one master
                            // row.
                            if (exchName == "NSE")
                            {
                                isNSETrue = OfferMasterSchedularNSE(jsonRespResult);
                                if (isNSETrue)
                                {
                                    cmdinsert = "CALL stp_IPOMasterNSE()";
                                }
                            }
                            else if (exchName == "BSE")
                            {
                                isBSETrue = OfferMasterSchedularBSE(jsonRespResult);
                                if (isBSETrue)
                                {
                                    cmdinsert = "CALL stp_IPOMasterBSE()";
                                }
                            }
                            // No command means staging failed or loaded nothing, so the merge
                            // procedure never runs against a stale or empty temporary table.
                            if (string.IsNullOrEmpty(cmdinsert))
                                return objGenericResponse;

                            sqlCon = new MySqlConnection(GenericConfigManager.IPO_CONN_STRING);
                            sqlCon.Open();
                            sqlcmd = new MySqlCommand(cmdinsert, sqlCon);
                            // A CommandTimeout of 0 removes the client-side limit, so a long merge
                            // procedure is waited on indefinitely instead of timing out.
                            sqlcmd.CommandTimeout = 0;
                            sqlcmd.ExecuteNonQuery();
                            objGenericResponse.ResponseStatus = true;
                            ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "Successfully excute Command of sql  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "Step 5 : Execute final stp  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "Successfully excute Command of sql  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            sqlCon.Close();
                        }
                        catch (Exception objException)
                        {
                            ErrorLog.WriteLog("IPOManager.cs", "GetIPOMaster", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, objException);
                        }
                        finally
                        {
                            // Closing again in finally covers the exception path. Close on an
                            // already closed MySqlConnection does nothing.
                            if (sqlCon != null)
                                sqlCon.Close();
                        }
                    }
                    else
                    {
                        // Reached when the Node body parsed but its "status" was false. The
                        // response stays false.
                        ErrorLog.WriteLog("IPOManager.cs", "GetIPOMaster", "Not Getting Response from Node service for " + exchName);

                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOManager.cs", "GetIPOMaster", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objGenericResponse;
        }

        /// <summary>
        /// Filters the NSE master JSON by allowed issue types and maps each offer to a fixed
        /// DataTable schema. It collects category rows for UPI-enabled categories, then bulk copies
        /// both tables into their temporary tables. It returns true only when the master rows were
        /// written, so zero matching offers also returns false.
        /// </summary>
        public static bool OfferMasterSchedularNSE(JArray jsonRespResult)
        {
            bool isNSETrue = false;

            DataTable dtUploadData = new DataTable();
            // With no issue types configured, dtUploadData stays an empty table, the loop below
            // never runs, and the method returns false.
            if (GenericConfigManager.allowedIssueTypesForNSE.Count() > 0)
            {
                ErrorLog.WriteLog("IPOManager", "OfferMasterSchedularNSE", "Issue types for NSE: " + string.Join(",", GenericConfigManager.allowedIssueTypesForNSE));
                var allowedissueTypes = GenericConfigManager.allowedIssueTypesForNSE;
                // The JSON issueType is upper-cased before the Contains check, so the configured
                // list must hold upper-case values. An element without an issueType key throws
                // here, outside the try block below.
                JArray jsonRespResultFilter = JArray.FromObject(jsonRespResult.Where(ho => allowedissueTypes.Contains(ho["issueType"].ToString().ToUpper())));

                // Column names of dtUploadData come from the JSON keys. The row mapping below
                // depends on keys such as "symbol", "lotSize" and "subCategorySettings" being
                // present.
                dtUploadData = IPOCommonMethods.toDataTable(jsonRespResultFilter);
                ErrorLog.WriteLog("IPOManager", "OfferMasterSchedularNSE", "Step 3 NSE : parse str jsonBBFilter  " + jsonRespResultFilter);
            }
            else
            {
                ErrorLog.WriteLog("IPOManager", "OfferMasterSchedularNSE", "Kindly configure IssueType_NSE key in App.config");

            }
            ErrorLog.WriteLog("IPOManager", "OfferMasterSchedularNSE", "Step 3 : Filter with issue type Equity  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            DataSet dsData = new DataSet();
            DataTable dt = new DataTable();
            DataTable dtCategoryUploadData = new DataTable();

            try
            {
                // Typed schema for tbl_TempIPOMasterNSE. Values assigned as strings are converted
                // to these column types when set, so a text that cannot be converted throws and
                // fails the whole load.
                dt.Columns.Add(new DataColumn("dtBiddingStartDate", typeof(DateTime)));
                dt.Columns.Add(new DataColumn("sSymbol", typeof(string)));
                dt.Columns.Add(new DataColumn("nMinBidQuantity", typeof(Int64)));
                dt.Columns.Add(new DataColumn("sRegistrar", typeof(string)));
                dt.Columns.Add(new DataColumn("nLotSize", typeof(Int64)));
                dt.Columns.Add(new DataColumn("dtT1ModEndDate", typeof(DateTime)));
                dt.Columns.Add(new DataColumn("dtDailyStartTime", typeof(DateTime)));
                dt.Columns.Add(new DataColumn("dtT1ModStartTime", typeof(DateTime)));
                dt.Columns.Add(new DataColumn("dtBiddingEndDate", typeof(DateTime)));
                dt.Columns.Add(new DataColumn("dtT1ModEndTime", typeof(DateTime)));
                dt.Columns.Add(new DataColumn("dtDailyEndTime", typeof(DateTime)));
                dt.Columns.Add(new DataColumn("nTickSize", typeof(double)));
                dt.Columns.Add(new DataColumn("sIssueType", typeof(string)));
                dt.Columns.Add(new DataColumn("nFaceValueRs", typeof(double)));
                dt.Columns.Add(new DataColumn("nMinPrice", typeof(double)));
                dt.Columns.Add(new DataColumn("dtT1ModStartDate", typeof(DateTime)));
                dt.Columns.Add(new DataColumn("sName", typeof(string)));
                dt.Columns.Add(new DataColumn("nIssueSize", typeof(Int64)));
                dt.Columns.Add(new DataColumn("nMaxPrice", typeof(double)));
                dt.Columns.Add(new DataColumn("nCuttOffPrice", typeof(double)));
                dt.Columns.Add(new DataColumn("sIsin", typeof(string)));
                dt.Columns.Add(new DataColumn("nIPOType", typeof(string)));
                dt.Columns.Add(new DataColumn("nType", typeof(int)));

                dt.Columns.Add(new DataColumn("nOfferType", typeof(int)));

                // Category rows are kept as plain strings and link back to the master row only
                // through sSymbol.
                dtCategoryUploadData.Columns.Add(new DataColumn("sSymbol", typeof(string)));
                dtCategoryUploadData.Columns.Add(new DataColumn("sCode", typeof(string)));
                dtCategoryUploadData.Columns.Add(new DataColumn("dtStartTime", typeof(string)));
                dtCategoryUploadData.Columns.Add(new DataColumn("dtEndTime", typeof(string)));
                // The count is read once. Rows are only changed in place and never added to or
                // removed from dtUploadData.
                int iRowCount = dtUploadData.Rows.Count;
                for (int i = 0; i < iRowCount; i++)
                {


                    // Each of the four date fields arrives as "dd-MM-yyyy" and is rewritten in
                    // place as "yyyy-MM-dd" before mapping. An empty value is left as is so it
                    // becomes DBNull below, and any other format makes ParseExact throw and fails
                    // the whole batch.
                    if (dtUploadData.Columns.Contains("t1ModEndDate"))
                    {
                        if (!string.IsNullOrEmpty(dtUploadData.Rows[i]["t1ModEndDate"].ToString()))
                        {
                            dtUploadData.Rows[i]["t1ModEndDate"] = DateTime.ParseExact(dtUploadData.Rows[i]["t1ModEndDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                        }
                    }
                    if (dtUploadData.Columns.Contains("biddingStartDate"))
                    {
                        if (!string.IsNullOrEmpty(dtUploadData.Rows[i]["biddingStartDate"].ToString()))
                        {
                            dtUploadData.Rows[i]["biddingStartDate"] = DateTime.ParseExact(dtUploadData.Rows[i]["biddingStartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                        }
                    }
                    if (dtUploadData.Columns.Contains("biddingEndDate"))
                    {
                        if (!string.IsNullOrEmpty(dtUploadData.Rows[i]["biddingEndDate"].ToString()))
                        {
                            dtUploadData.Rows[i]["biddingEndDate"] = DateTime.ParseExact(dtUploadData.Rows[i]["biddingEndDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                        }
                    }
                    if (dtUploadData.Columns.Contains("t1ModStartDate"))
                    {
                        if (!string.IsNullOrEmpty(dtUploadData.Rows[i]["t1ModStartDate"].ToString()))
                        {
                            dtUploadData.Rows[i]["t1ModStartDate"] = DateTime.ParseExact(dtUploadData.Rows[i]["t1ModStartDate"].ToString(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                        }
                    }

                    // Commits the in-place date rewrites of this row before its values are copied
                    // into the typed row.
                    dtUploadData.AcceptChanges();

                    DataRow dr = dt.NewRow();
                    // An empty string becomes DBNull so the typed DateTime and numeric columns
                    // accept it. A non-empty value is copied as it is and converted by the column
                    // type.
                    dr["dtBiddingStartDate"] = dtUploadData.Rows[i]["biddingStartDate"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["biddingStartDate"];
                    dr["sSymbol"] = dtUploadData.Rows[i]["symbol"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["symbol"];
                    dr["nMinBidQuantity"] = dtUploadData.Rows[i]["minBidQuantity"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["minBidQuantity"];
                    dr["sRegistrar"] = dtUploadData.Rows[i]["registrar"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["registrar"];
                    dr["nLotSize"] = dtUploadData.Rows[i]["lotSize"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["lotSize"];
                    dr["dtT1ModEndDate"] = dtUploadData.Rows[i]["t1ModEndDate"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["t1ModEndDate"];
                    dr["dtDailyStartTime"] = dtUploadData.Rows[i]["dailyStartTime"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["dailyStartTime"];
                    dr["dtT1ModStartTime"] = dtUploadData.Rows[i]["t1ModStartTime"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["t1ModStartTime"];
                    dr["dtBiddingEndDate"] = dtUploadData.Rows[i]["biddingEndDate"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["biddingEndDate"];
                    dr["dtT1ModEndTime"] = dtUploadData.Rows[i]["t1ModEndTime"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["t1ModEndTime"];
                    dr["dtDailyEndTime"] = dtUploadData.Rows[i]["dailyEndTime"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["dailyEndTime"];
                    dr["nTickSize"] = dtUploadData.Rows[i]["tickSize"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["tickSize"];
                    dr["sIssueType"] = dtUploadData.Rows[i]["issueType"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["issueType"];
                    dr["nFaceValueRs"] = dtUploadData.Rows[i]["faceValue"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["faceValue"];
                    dr["nMinPrice"] = dtUploadData.Rows[i]["minPrice"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["minPrice"];
                    dr["dtT1ModStartDate"] = dtUploadData.Rows[i]["t1ModStartDate"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["t1ModStartDate"];
                    dr["sName"] = dtUploadData.Rows[i]["name"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["name"];
                    dr["nIssueSize"] = dtUploadData.Rows[i]["issueSize"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["issueSize"];
                    dr["nMaxPrice"] = dtUploadData.Rows[i]["maxPrice"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["maxPrice"];
                    dr["nCuttOffPrice"] = dtUploadData.Rows[i]["cutOffPrice"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["cutOffPrice"];
                    dr["sIsin"] = dtUploadData.Rows[i]["isin"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["isin"];

                    // Defaults give nIPOType 1 and nType 1 for any combination the checks below do
                    // not match, such as an empty subType with equal prices.
                    int nFaceValue = 1;
                    int nType = 1;
                    double minPrice = 0;
                    double maxPrice = 0;
                    string issueType = "";
                    string subType = "";
                    if (!dtUploadData.Rows[i]["issuetype"].Equals(string.Empty)) issueType = dtUploadData.Rows[i]["issuetype"].ToString();
                    if (!dtUploadData.Rows[i]["minPrice"].Equals(string.Empty)) minPrice = double.Parse(dtUploadData.Rows[i]["minPrice"].ToString());
                    if (!dtUploadData.Rows[i]["maxPrice"].Equals(string.Empty)) maxPrice = double.Parse(dtUploadData.Rows[i]["maxPrice"].ToString());
                    if (!dtUploadData.Rows[i]["subType"].Equals(string.Empty)) subType = dtUploadData.Rows[i]["subType"].ToString();

                    // For example, subType "SME" with minPrice 50 and maxPrice 50 gives nIPOType 2
                    // and nType 2. "SME" with 48 and 50 gives nIPOType 1 and nType 2. An empty
                    // subType with 48 and 50 gives 1 and 1.
                    if (subType == "SME" && minPrice == maxPrice)
                    {
                        nFaceValue = 2;
                        nType = 2;
                    }
                    else if (subType == "SME" && minPrice != maxPrice)
                    {
                        nFaceValue = 1;
                        nType = 2;
                    }
                    else if ((subType.Equals(string.Empty)) && (minPrice != maxPrice))
                    {
                        nFaceValue = 1;
                        nType = 1;
                    }

                    dr["nType"] = nType;
                    dr["nIPOType"] = nFaceValue.ToString();

                    // The comparisons are case-insensitive because of ToUpper. Any issue type not
                    // listed keeps offer type 1.
                    int nOfferType = 1;

                    if (issueType.ToUpper() == "EQUITY")
                    {
                        nOfferType = 1;
                    }
                    else if (issueType.ToUpper() == "INVIT")
                    {
                        nOfferType = 4;
                    }
                    else if (issueType.ToUpper() == "REITS")
                    {
                        nOfferType = 5;
                    }
                    else if (issueType.ToUpper() == "RIGHTS")
                    {
                        nOfferType = 6;
                    }

                    // The string is stored into an int column and converted on assignment, so the
                    // bulk copy writes a number.
                    dr["nOfferType"] = nOfferType.ToString();

                    // All issue types except INVIT take categories from CategoryDetails, filtered
                    // by UPI settings in subCategorySettings. The INVIT branch below uses
                    // subCategorySettings alone.
                    if (dtUploadData.Rows[i]["issueType"].ToString() != "INVIT")
                    {
                        // A DBNull CategoryDetails skips category rows for this offer. A present
                        // CategoryDetails still requires subCategorySettings to hold parseable
                        // JSON.
                        if (dtUploadData.Columns.Contains("CategoryDetails") && !(dtUploadData.Rows[i]["CategoryDetails"] == DBNull.Value))
                        {
                            int rowCountCat = JArray.Parse(dtUploadData.Rows[i]["CategoryDetails"].ToString()).Count;
                            JArray catDetailsArr = JArray.Parse(dtUploadData.Rows[i]["CategoryDetails"].ToString());
                            JArray subCatArr = JArray.Parse(dtUploadData.Rows[i]["subCategorySettings"].ToString());

                            // Builds a lookup of caCode values whose allowUpi reads "TRUE" in any
                            // casing. When a caCode repeats, GroupBy with First keeps the first
                            // entry, so duplicates do not make ToDictionary throw.
                            var dic = subCatArr.Where(ho => ho["allowUpi"].ToString().ToUpper() == "TRUE").Select(b => new { caCode = b["caCode"].ToString(), allowCutOff = b["allowCutOff"] }).GroupBy(c => c.caCode).ToDictionary(d => d.Key, d => d.First());

                            ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "Step 5 : " + dic.Count);
                            foreach (JObject catCode in catDetailsArr.Children<JObject>())
                            {
                                // With no UPI-enabled sub-category, no category rows are written
                                // for this offer.
                                if (dic.Count > 0)
                                {
                                    // For example, CategoryDetails codes A, B and C with
                                    // UPI-enabled caCodes A and C produce two rows, for A and C,
                                    // each copying this offer's symbol.
                                    if (dic.ContainsKey(catCode["code"].ToString()))
                                    {
                                        DataRow drc = dtCategoryUploadData.NewRow();

                                        drc["sSymbol"] = dr["sSymbol"];
                                        // Comparing a JToken with string.Empty does not match a
                                        // string token holding "", so the token value is normally
                                        // stored as given.
                                        drc["sCode"] = catCode["code"].Equals(string.Empty) ? null : catCode["code"];
                                        drc["dtStartTime"] = catCode["startTime"].Equals(string.Empty) ? null : catCode["startTime"];
                                        drc["dtEndTime"] = catCode["endTime"].Equals(string.Empty) ? null : catCode["endTime"];
                                        dtCategoryUploadData.Rows.Add(drc);
                                    }
                                }
                            }
                        }
                    }

                    // INVIT offers take category codes from subCategorySettings itself. A
                    // subCatCode is kept only if some entry lists it as a caCode with allowUpi
                    // true, and start and end times stay empty.
                    if (dtUploadData.Rows[i]["issueType"].ToString() == "INVIT")
                    {

                        int rowSubCatCount = JArray.Parse(dtUploadData.Rows[i]["subCategorySettings"].ToString()).Count;
                        JArray subCatArr = JArray.Parse(dtUploadData.Rows[i]["subCategorySettings"].ToString());
                        JArray subCatArrClosure = JArray.Parse(dtUploadData.Rows[i]["subCategorySettings"].ToString());

                        // The array is parsed again only to build this list. The list search is
                        // linear, which is enough for the short arrays handled here.
                        List<string> lstSubCatArrClosure =
                            (from hoc in subCatArrClosure
                             where hoc["allowUpi"].ToString().ToUpper() == "TRUE"
                             select hoc["caCode"].ToString()).ToList();

                        ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "Step 5 : " + lstSubCatArrClosure.Count);
                        foreach (JObject catCode in subCatArr.Children<JObject>())
                        {
                            if (lstSubCatArrClosure.Count > 0)
                            {
                                if (lstSubCatArrClosure.Contains(catCode["subCatCode"].ToString()))
                                {
                                    DataRow drc = dtCategoryUploadData.NewRow();

                                    drc["sSymbol"] = dr["sSymbol"];
                                    drc["sCode"] = catCode["subCatCode"].Equals(string.Empty) ? null : catCode["subCatCode"];
                                    dtCategoryUploadData.Rows.Add(drc);
                                }
                            }
                        }
                    }
                    // The master row is added after its category rows are built, but both tables
                    // are filled in memory and are not written until the loop ends.
                    dt.Rows.Add(dr);
                }
                ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "ouside for loop row adding done" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ",count :" + dt.Rows.Count);
                // Nothing is written when no offer passed the filter, so isNSETrue stays false and
                // the merge procedure is skipped.
                if (dt.Rows.Count > 0)
                {
                    // MySqlBulkCopy loads rows through LOAD DATA LOCAL INFILE. The IPO connection
                    // string must therefore allow local infile for WriteToServer to succeed.
                    MySqlBulkCopy dtbulk = new MySqlBulkCopy(new MySqlConnection(GenericConfigManager.IPO_CONN_STRING));
                    dtbulk.DestinationTableName = "tbl_TempIPOMasterNSE";

                    // Each mapping pairs a source column index with a destination column name. A
                    // column missing from this list is not sent to the server.
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sSymbol"), "sSymbol"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sName"), "sName"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nLotSize"), "nLotSize"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nMinBidQuantity"), "nMinBidQuantity"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nFaceValueRs"), "nFaceValueRs"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nMinPrice"), "nMinPrice"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nMaxPrice"), "nMaxPrice"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nTickSize"), "nTickSize"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nCuttOffPrice"), "nCuttOffPrice"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("dtBiddingStartDate"), "dtBiddingStartDate"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("dtBiddingEndDate"), "dtBiddingEndDate"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("dtDailyStartTime"), "dtDailyStartTime"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("dtDailyEndTime"), "dtDailyEndTime"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sIsin"), "sIsin"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nIssueSize"), "nIssueSize"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sRegistrar"), "sRegistrar"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("dtT1ModStartDate"), "dtT1ModStartDate"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("dtT1ModEndDate"), "dtT1ModEndDate"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("dtT1ModStartTime"), "dtT1ModStartTime"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("dtT1ModEndTime"), "dtT1ModEndTime"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sIssueType"), "sIssueType"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nIPOType"), "nIPOType"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nType"), "nType"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nOfferType"), "nOfferType"));

                    // A timeout of 0 lets the bulk copy run without a time limit. isNSETrue is set
                    // only after WriteToServer returns, so a throw here leaves it false.
                    dtbulk.BulkCopyTimeout = 0;
                    //Set Timeout to Max.
                    //Set Batch Size. Adjust as per you machine configuration. 

                    dtbulk.WriteToServer(dt);
                    //Push down the dataTable.

                    isNSETrue = true;
                    dtbulk = null;

                    ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "  Inside OfferMasterSchedularNSE dtUploadData sqlbulk copy " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "Step 4 : Upload data into tbl_TempIPOMasterNSE  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                // Categories are written only after the master load. A failure here throws to the
                // catch below, which resets the result to false even though master rows were
                // already written.
                if (dtCategoryUploadData.Rows.Count > 0)
                {
                    MySqlBulkCopy dtCategorybulk = new MySqlBulkCopy(new MySqlConnection(GenericConfigManager.IPO_CONN_STRING));
                    dtCategorybulk.DestinationTableName = "tbl_TempIPOMasterNSECategoryDetails";

                    dtCategorybulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtCategoryUploadData.Columns.IndexOf("sSymbol"), "sSymbol"));
                    dtCategorybulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtCategoryUploadData.Columns.IndexOf("sCode"), "sCode"));
                    dtCategorybulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtCategoryUploadData.Columns.IndexOf("dtStartTime"), "dtStartTime"));
                    dtCategorybulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtCategoryUploadData.Columns.IndexOf("dtEndTime"), "dtEndTime"));

                    dtCategorybulk.BulkCopyTimeout = 0;
                    //Set Timeout to Max.
                    //Set Batch Size. Adjust as per you machine configuration. 

                    dtCategorybulk.WriteToServer(dtCategoryUploadData);
                    //Push down the dataTable.


                    dtCategorybulk = null;
                    ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "Inside OfferMasterSchedularNSE  dtCategoryUploadData " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    ErrorLog.WriteLog("IPOManager", "GetIPOMaster", "Step 5 : Upload data into tbl_TempIPOMasterNSECategoryDetails  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                }
            }
            catch (Exception ex)
            {
                // Any exception during mapping or either bulk copy reports failure, and
                // GetIPOMaster then skips the merge procedure.
                isNSETrue = false;
                ErrorLog.WriteLog("IPOManager", "OfferMasterSchedularNSE", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return isNSETrue;
        }
        /// <summary>
        /// Works like the NSE version for BSE JSON with lower-case keys, but writes no category
        /// table. Empty numeric fields become zeros rather than DBNull. It returns true only when
        /// at least one master row was bulk copied into tbl_TempIPOMasterBSE.
        /// </summary>
        public static bool OfferMasterSchedularBSE(JArray jsonRespResult)
        {
            bool isBSETrue = false;

            DataTable dtUploadData = new DataTable();
            // As in the NSE method, an empty configIssueType list leaves no rows to load and the
            // method returns false.
            if (GenericConfigManager.configIssueType.Count() > 0)
            {
                ErrorLog.WriteLog("IPOManager", "OfferMasterSchedularBSE", string.Join(",", GenericConfigManager.configIssueType));
                var issuetype = GenericConfigManager.configIssueType;

                // BSE keys are all lower case, so "issuetype" is read here. The value is
                // upper-cased before the check.
                JArray jsonRespResultFilter = JArray.FromObject(jsonRespResult.Where(ho => issuetype.Contains(ho["issuetype"].ToString().ToUpper())));

                dtUploadData = IPOCommonMethods.toDataTable(jsonRespResultFilter);
                ErrorLog.WriteLog("IPOManager", "OfferMasterSchedularBSE", "Step 3 bse : parse str jsonBBFilter  " + jsonRespResultFilter);
            }
            else
            {
                ErrorLog.WriteLog("IPOManager", "OfferMasterSchedularBSE", "Kindly Fill IssueType key in Appconfig");
            }
            DataSet dsData = new DataSet();
            DataTable dt = new DataTable();
            DataRow dr = null;

            try
            {
                // The trailing comments name the JSON key each column is filled from.
                dt.Columns.Add(new DataColumn("sSymbol", typeof(string)));  // Symbol
                dt.Columns.Add(new DataColumn("sName", typeof(string)));  // Name
                dt.Columns.Add(new DataColumn("sIsin", typeof(string)));  // ISIN
                dt.Columns.Add(new DataColumn("sCategory", typeof(string)));  // Category
                dt.Columns.Add(new DataColumn("sIssueType", typeof(string)));  // IssueType
                dt.Columns.Add(new DataColumn("dtOpenDateTime", typeof(DateTime)));  // Opendatetime
                dt.Columns.Add(new DataColumn("dtCloseDateTime", typeof(DateTime)));  // Closedatetime
                dt.Columns.Add(new DataColumn("nFloorPrice", typeof(double)));  // Floorprice
                dt.Columns.Add(new DataColumn("nCeilingPrice", typeof(double)));  // Ceilingprice
                dt.Columns.Add(new DataColumn("nCuttOff", typeof(double)));  // Cuttoff
                dt.Columns.Add(new DataColumn("nTickPrice", typeof(double)));  // Tickprice
                dt.Columns.Add(new DataColumn("nMinBidQty", typeof(Int64)));  // Minbidqty
                dt.Columns.Add(new DataColumn("nMaxBidQty", typeof(Int64))); // Maxbidqty
                dt.Columns.Add(new DataColumn("nTradingLot", typeof(Int64)));  // Tradinglot
                dt.Columns.Add(new DataColumn("nMinValue", typeof(double)));  // Minvalue
                dt.Columns.Add(new DataColumn("nMaxValue", typeof(double)));  // Maxvalue
                dt.Columns.Add(new DataColumn("nDiscountType", typeof(int)));  // Discount Type
                dt.Columns.Add(new DataColumn("nDiscountValue", typeof(double)));  // Discount Value 
                dt.Columns.Add(new DataColumn("nAsbaNonAsba", typeof(int))); // Asbanonasba
                dt.Columns.Add(new DataColumn("tPlusModificationFrom", typeof(DateTime)));  // Tplusmodificationfrom
                dt.Columns.Add(new DataColumn("tPlusModificationTo", typeof(DateTime)));  // Tplusmodificationto
                dt.Columns.Add(new DataColumn("nErrorCode", typeof(int)));  // Errorcode
                dt.Columns.Add(new DataColumn("sMessage", typeof(string)));  // Message
                dt.Columns.Add(new DataColumn("nIssueSize", typeof(Int64)));  // Issuesize
                dt.Columns.Add(new DataColumn("nFaceValueRs", typeof(double)));  // Facevalue
                dt.Columns.Add(new DataColumn("nIPOType", typeof(int)));
                dt.Columns.Add(new DataColumn("nType", typeof(int)));
                dt.Columns.Add(new DataColumn("nOfferType", typeof(int)));



                // Logged before the loop so the number of filtered offers can be compared with the
                // row count logged after it.
                int iRowCount = dtUploadData.Rows.Count;
                ErrorLog.WriteLog("IPOManager", "OfferMasterSchedularBSE", "Step 4 bse : parse str iRowCount  " + iRowCount);

                for (int i = 0; i < iRowCount; i++)
                {


                    if (dtUploadData.Columns.Contains("opendatetime"))
                    {
                        if (!string.IsNullOrEmpty(dtUploadData.Rows[i]["opendatetime"].ToString()))
                        {
                            // A 16-character value such as "dd-MM-yyyy HH:mm" lacks seconds.
                            // Appending ":00" makes it 19 characters, matching the "dd-MM-yyyy
                            // HH:mm:ss" pattern that ParseExact needs.
                            if (dtUploadData.Rows[i]["opendatetime"].ToString().Length == 16)
                            {
                                dtUploadData.Rows[i]["opendatetime"] = dtUploadData.Rows[i]["opendatetime"].ToString() + ":00";
                            }
                            // Open and close times keep their time of day and are rewritten as
                            // "yyyy-MM-dd HH:mm:ss".
                            dtUploadData.Rows[i]["opendatetime"] = DateTime.ParseExact(dtUploadData.Rows[i]["opendatetime"].ToString(), "dd-MM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                    }
                    if (dtUploadData.Columns.Contains("closedatetime"))
                    {
                        if (!string.IsNullOrEmpty(dtUploadData.Rows[i]["closedatetime"].ToString()))
                        {
                            if (dtUploadData.Rows[i]["closedatetime"].ToString().Length == 16)
                            {
                                dtUploadData.Rows[i]["closedatetime"] = dtUploadData.Rows[i]["closedatetime"].ToString() + ":00";
                            }
                            dtUploadData.Rows[i]["closedatetime"] = DateTime.ParseExact(dtUploadData.Rows[i]["closedatetime"].ToString(), "dd-MM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                    }
                    if (dtUploadData.Columns.Contains("tplusmodificationfrom"))
                    {
                        if (!string.IsNullOrEmpty(dtUploadData.Rows[i]["tplusmodificationfrom"].ToString()))
                        {
                            if (dtUploadData.Rows[i]["tplusmodificationfrom"].ToString().Length == 16)
                            {
                                dtUploadData.Rows[i]["tplusmodificationfrom"] = dtUploadData.Rows[i]["tplusmodificationfrom"].ToString() + ":00";
                            }
                            // The modification window values need the same input pattern but are
                            // stored as a date only ("yyyy-MM-dd"), dropping the time.
                            dtUploadData.Rows[i]["tplusmodificationfrom"] = DateTime.ParseExact(dtUploadData.Rows[i]["tplusmodificationfrom"].ToString(), "dd-MM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                        }
                    }
                    if (dtUploadData.Columns.Contains("tplusmodificationto"))
                    {
                        if (!string.IsNullOrEmpty(dtUploadData.Rows[i]["tplusmodificationto"].ToString()))
                        {
                            if (dtUploadData.Rows[i]["tplusmodificationto"].ToString().Length == 16)
                            {
                                dtUploadData.Rows[i]["tplusmodificationto"] = dtUploadData.Rows[i]["tplusmodificationto"].ToString() + ":00";
                            }
                            dtUploadData.Rows[i]["tplusmodificationto"] = DateTime.ParseExact(dtUploadData.Rows[i]["tplusmodificationto"].ToString(), "dd-MM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                        }
                    }

                    // Commits the date rewrites of this row before its values are read into the
                    // typed row.
                    dtUploadData.AcceptChanges();

                    dr = dt.NewRow();
                    dr["sSymbol"] = dtUploadData.Rows[i]["symbol"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["symbol"];
                    dr["sName"] = dtUploadData.Rows[i]["name"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["name"];
                    dr["sIsin"] = dtUploadData.Rows[i]["isin"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["isin"];
                    dr["sCategory"] = dtUploadData.Rows[i]["category"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["category"];
                    dr["sIssueType"] = dtUploadData.Rows[i]["issuetype"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["issuetype"];
                    dr["dtOpenDateTime"] = dtUploadData.Rows[i]["opendatetime"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["opendatetime"];
                    dr["dtCloseDateTime"] = dtUploadData.Rows[i]["closedatetime"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["closedatetime"];
                    // Empty price, quantity and value fields become 0 instead of DBNull, so the
                    // BSE temporary table always receives a number for these columns.
                    dr["nFloorPrice"] = dtUploadData.Rows[i]["floorprice"].Equals(string.Empty) ? 0.00 : dtUploadData.Rows[i]["floorprice"];
                    dr["nCeilingPrice"] = dtUploadData.Rows[i]["ceilingprice"].Equals(string.Empty) ? 0.00 : dtUploadData.Rows[i]["ceilingprice"];
                    dr["nCuttOff"] = dtUploadData.Rows[i]["cuttoff"].Equals(string.Empty) ? 0.00 : dtUploadData.Rows[i]["cuttoff"];
                    dr["nTickPrice"] = dtUploadData.Rows[i]["tickprice"].Equals(string.Empty) ? 0.00 : dtUploadData.Rows[i]["tickprice"];
                    dr["nMinBidQty"] = dtUploadData.Rows[i]["minbidqty"].Equals(string.Empty) ? 0 : dtUploadData.Rows[i]["minbidqty"];
                    dr["nMaxBidQty"] = dtUploadData.Rows[i]["maxbidqty"].Equals(string.Empty) ? 0 : dtUploadData.Rows[i]["maxbidqty"];
                    dr["nTradingLot"] = dtUploadData.Rows[i]["tradinglot"].Equals(string.Empty) ? 0 : dtUploadData.Rows[i]["tradinglot"];
                    dr["nMinValue"] = dtUploadData.Rows[i]["minvalue"].Equals(string.Empty) ? 0 : dtUploadData.Rows[i]["minvalue"];
                    dr["nMaxValue"] = dtUploadData.Rows[i]["maxvalue"].Equals(string.Empty) ? 0 : dtUploadData.Rows[i]["maxvalue"];
                    dr["nDiscountType"] = dtUploadData.Rows[i]["discounttype"].Equals(string.Empty) ? 0 : dtUploadData.Rows[i]["discounttype"];
                    dr["nDiscountValue"] = dtUploadData.Rows[i]["discountvalue"].Equals(string.Empty) ? 0 : dtUploadData.Rows[i]["discountvalue"];
                    dr["nAsbaNonAsba"] = dtUploadData.Rows[i]["asbanonasba"].Equals(string.Empty) ? 0 : dtUploadData.Rows[i]["asbanonasba"];
                    dr["tPlusModificationFrom"] = dtUploadData.Rows[i]["tplusmodificationfrom"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["tplusmodificationfrom"];
                    dr["tPlusModificationTo"] = dtUploadData.Rows[i]["tplusmodificationto"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["tplusmodificationto"];
                    dr["nErrorCode"] = dtUploadData.Rows[i]["errorcode"].Equals(string.Empty) ? 0 : dtUploadData.Rows[i]["errorcode"];
                    dr["sMessage"] = dtUploadData.Rows[i]["message"].Equals(string.Empty) ? (object)System.DBNull.Value : dtUploadData.Rows[i]["message"];
                    try
                    {
                        // Going through double first accepts decimal text. For example,
                        // "1250000.0" becomes 1250000, which a direct Int64 conversion would
                        // reject.
                        dr["nIssueSize"] = dtUploadData.Rows[i]["issuesize"].Equals(string.Empty) ? 0 : Convert.ToInt64(Convert.ToDouble(dtUploadData.Rows[i]["issuesize"]));
                    }
                    catch (Exception)
                    {
                        // A failing issue size does not drop the offer: it stores 0 and logs the
                        // symbol.
                        dr["nIssueSize"] = 0;
                        ErrorLog.WriteLog("IPOManager", "OfferMasterSchedularBSE", "Error while reading issuesize for Symbol: " + dtUploadData.Rows[i]["symbol"]);

                    }
                    try 
                    {
                        // The face value is also truncated to a whole number, so "2.5" is stored
                        // as 2.
                        dr["nFaceValueRs"] = dtUploadData.Rows[i]["facevalue"].Equals(string.Empty) ? 0 : Convert.ToInt64(Convert.ToDouble(dtUploadData.Rows[i]["facevalue"]));
                    }

                    catch (Exception)
                    {
                        // An unreadable face value falls back to 10, while an empty one gives 0 in
                        // the line above.
                        dr["nFaceValueRs"] = 10;
                        ErrorLog.WriteLog("IPOManager", "OfferMasterSchedularBSE", "Error while reading Face Value for Symbol: " + dtUploadData.Rows[i]["symbol"]);

                    }
                    int nFaceValue = 1;
                    int nType = 1;
                    double floorPrice = 0;
                    double ceilingPrice = 0;
                    string issueType = "";
                    if (!dtUploadData.Rows[i]["issuetype"].Equals(string.Empty)) issueType = dtUploadData.Rows[i]["issuetype"].ToString();
                    // double.Parse uses the current culture. Floor and ceiling here only decide
                    // the type fields, while the stored prices were copied above.
                    if (!dtUploadData.Rows[i]["floorprice"].Equals(string.Empty)) floorPrice = double.Parse(dtUploadData.Rows[i]["floorprice"].ToString());
                    if (!dtUploadData.Rows[i]["ceilingprice"].Equals(string.Empty)) ceilingPrice = double.Parse(dtUploadData.Rows[i]["ceilingprice"].ToString());
                    // "BB" and any unlisted issue type give nIPOType 1 and nType 1. For "FP", a
                    // floor of 100 and ceiling of 100 gives 2 and 2, and a floor of 95 with
                    // ceiling 100 gives 1 and 2.
                    if (issueType == "BB")
                    {
                        nFaceValue = 1;
                        nType = 1;
                    }
                    else if (issueType == "FP")
                    {
                        if (floorPrice == ceilingPrice)
                        {
                            nFaceValue = 2;
                            nType = 2;
                        }
                        else
                        {
                            nFaceValue = 1;
                            nType = 2;
                        }
                    }
                    else
                    {
                        nFaceValue = 1;
                        nType = 1;
                    }

                    dr["nType"] = nType;
                    dr["nIPOType"] = nFaceValue.ToString();

                    int nOfferType = 1;

                    // "FP" is compared after ToUpper but "BB" only in exact case. Unlisted types
                    // keep offer type 1.
                    if (issueType.ToUpper() == "FP" || issueType == "BB")
                    {
                        nOfferType = 1;
                    }
                    else if (issueType.ToUpper() == "INVITS")
                    {
                        nOfferType = 4;
                    }
                    else if (issueType.ToUpper() == "REIT")
                    {
                        nOfferType = 5;
                    }
                    else if (issueType.ToUpper() == "FXD")
                    {
                        nOfferType = 6;
                    }

                    dr["nOfferType"] = nOfferType.ToString();

                    dt.Rows.Add(dr);
                }
                ErrorLog.WriteLog("IPOManager", "OfferMasterSchedularBSE", "Step 4 bse : parse str dtUploadData.Rows.Count  " + dt.Rows.Count);
                // An empty filter result writes nothing and leaves isBSETrue false, so
                // GetIPOMaster does not call stp_IPOMasterBSE.
                if (dt.Rows.Count > 0)
                {
                    // A new, unopened connection is handed to the bulk copier, as in the NSE
                    // method, and the same local infile requirement applies.
                    MySqlBulkCopy dtbulk = new MySqlBulkCopy(new MySqlConnection(GenericConfigManager.IPO_CONN_STRING));
                    dtbulk.DestinationTableName = "tbl_TempIPOMasterBSE";

                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sSymbol"), "sSymbol"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sName"), "sName"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sIsin"), "sIsin"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sCategory"), "sCategory"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sIssueType"), "sIssueType"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("dtOpenDateTime"), "dtOpenDateTime"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("dtCloseDateTime"), "dtCloseDateTime"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nFloorPrice"), "nFloorPrice"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nCeilingPrice"), "nCeilingPrice"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nCuttOff"), "nCuttOff"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nTickPrice"), "nTickPrice"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nMinBidQty"), "nMinBidQty"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nMaxBidQty"), "nMaxBidQty"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nTradingLot"), "nTradingLot"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nMinValue"), "nMinValue"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nMaxValue"), "nMaxValue"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nDiscountType"), "nDiscountType"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nDiscountValue"), "nDiscountValue"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nAsbaNonAsba"), "nAsbaNonAsba"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("tPlusModificationFrom"), "tPlusModificationFrom"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("tPlusModificationTo"), "tPlusModificationTo"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nErrorCode"), "nErrorCode"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sMessage"), "sMessage"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nIssueSize"), "nIssueSize"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nFaceValueRs"), "nFaceValueRs"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nIPOType"), "nIPOType"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nType"), "nType"));
                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nOfferType"), "nOfferType"));

                    // No time limit on the load. The success flag below is set only after
                    // WriteToServer returns without throwing.
                    dtbulk.BulkCopyTimeout = 0;
                    //Set Timeout to Max.
                    //Set Batch Size. Adjust as per you machine configuration. 

                    dtbulk.WriteToServer(dt);
                    //Push down the dataTable.
                    ErrorLog.WriteLog("IPOManager", "OfferMasterSchedularBSE", " bulk copy completed");
                    dtbulk = null;

                    isBSETrue = true;

                }
            }
            catch (Exception ex)
            {
                // Any mapping or bulk copy exception reports failure to GetIPOMaster.
                isBSETrue = false;
                ErrorLog.WriteLog("IPOManager.cs", "OfferMasterSchedularBSE", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);

            }
            return isBSETrue;

        }

        #region FetchDPAndUPIStatus
        /// <summary>
        /// Refreshes DP and UPI status for applications listed by stp_IPOFetchUPIStatus. It groups
        /// application numbers by sExchangeCode and sends them to the Node service in pages through
        /// CallNodeServiceForUPIAndDPStatus. It then runs stp_IPOUpdateDPPayStatusUsingScheduler
        /// once for the exchange code. Node results reach the database only through the bulk copies
        /// in the helper.
        /// </summary>
        public static GenericResponse GetDPAndUPIStatus(int exchCode)
        {
            GenericResponse objGenericResponse = new GenericResponse();

            try
            {
                string strResponse = string.Empty;
                bool status = false;
                bool bcastTransactionRespStatus = false;
                string strBCastValue = string.Empty;
                List<string> lstRequest = new List<string>();

                IPOResponse objResponse = new IPOResponse();
                Database objDBProc = DatabaseFactory.CreateDatabase(GenericConfigManager.IPO_CONN_STRING, true);
                // The procedure takes no arguments, so the set of applications to refresh is
                // decided entirely in the database.
                DataSet dsData = objDBProc.ExecuteDataSet("stp_IPOFetchUPIStatus");
                DataTable dataTableToLookInAccNo = dsData.Tables[0];

                // With no rows, neither the Node calls nor the final update procedure run.
                if (dsData != null && dsData.Tables[0].Rows.Count > 0)
                {
                    ErrorLog.WriteLog("IPOManager.cs", "GetDPAndUPIStatus", "stp_IPOFetchUPIStatus Rows Count: " + dsData.Tables[0].Rows.Count);

                    // Distinct on an anonymous type compares the property values, so each exchange
                    // code appears once however many applications share it.
                    var uniqueScripIds = dataTableToLookInAccNo.AsEnumerable()
                        .Select(row => new
                        {
                            scripId = row.Field<string>("sExchangeCode")
                        })
                        .Distinct();

                    var lstDistinctValues = uniqueScripIds.ToList();
                    ErrorLog.WriteLog("IPOManager.cs", "GetDPAndUPIStatus", "lstDistinctValues Count: " + lstDistinctValues.Count);

                    DataTable dataTable1Resp = new DataTable();
                    DataTable dataTable2 = new DataTable();
                    string cmdinsert = string.Empty;

                    for (int idistinctScripId = 0; idistinctScripId < lstDistinctValues.Count; idistinctScripId++)
                    {
                        string scripid = lstDistinctValues[idistinctScripId].scripId;


                        // Reads nApplicationNo as decimal and converts it to int. The column must
                        // come back as a decimal type, or Field<decimal> throws.
                        List<int> lst = dsData.Tables[0].AsEnumerable()
                          .Where(row => row.Field<string>("sExchangeCode") == Convert.ToString(scripid).Trim())
                          .Select(row => Convert.ToInt32(row.Field<decimal>("nApplicationNo"))).ToList();

                        decimal totalcount = lst.Select(p => p.ToString()).Count();
                        ErrorLog.WriteLog("IPOManager.cs", "GetDPAndUPIStatus", "total Count: " + totalcount);

                        // The page size defaults to 50 and can be overridden by the AppNoCount app
                        // setting. A non-numeric setting throws and ends the whole refresh in the
                        // catch below.
                        int pageSize = 50;
                        if (ConfigurationManager.AppSettings["AppNoCount"] != null)
                        {
                            pageSize = Convert.ToInt32(ConfigurationManager.AppSettings["AppNoCount"].ToString());
                        }
                        ErrorLog.WriteLog("IPOManager.cs", "GetDPAndUPIStatus", "Page Size: " + pageSize);
                        int CurrentPage = 1;

                        // For example, 120 applications with a page size of 50 gives
                        // Math.Ceiling(2.4) = 3 pages, sending 50, 50 and 20 numbers.
                        int loopcount = Convert.ToInt32(Math.Ceiling((totalcount / Convert.ToDecimal(pageSize))));
                        ErrorLog.WriteLog("IPOManager.cs", "GetDPAndUPIStatus", "Loop Count: " + loopcount);
                        // At or below one page a single call is made. Above it, each pass of the
                        // loop moves CurrentPage forward so Skip starts at 0, then 50, then 100.
                        if (totalcount > pageSize)
                        {
                            for (int i = 1; i <= loopcount; i++)
                            {
                                string[] filterdata = lst.Select(p => p.ToString()).Skip(pageSize * (CurrentPage - 1)).Take(pageSize).ToArray();
                                // Each page is sent as a separate authenticated request. A failure
                                // in one page is logged inside the helper and does not stop the
                                // later pages.
                                CallNodeServiceForUPIAndDPStatus(filterdata, scripid, exchCode);
                                CurrentPage++;
                            }
                        }
                        else
                        {
                            string[] filterdata = lst.Select(p => p.ToString()).Skip(pageSize * (CurrentPage - 1)).Take(pageSize).ToArray();
                            CallNodeServiceForUPIAndDPStatus(filterdata, scripid, exchCode);
                        }

                    }


                    // Runs once after every exchange code has been paged, whatever the individual
                    // pages returned, and its DataSet is not read.
                    DataSet dataTableResp = objDBProc.ExecuteDataSet("stp_IPOUpdateDPPayStatusUsingScheduler", exchCode);
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, not the stack trace as in the other
                // methods.
                ErrorLog.WriteLog("IPOManager.cs", "GetDPAndUPIStatus", ex.Message);
            }
            return objGenericResponse;
        }

        /// <summary>
        /// Sends one page of application numbers for one exchange code to the Node "upidpstatus"
        /// endpoint. It keeps the returned rows whose sErrorcode is "0" or empty and bulk copies
        /// them into tbl_TempDPUPIStatusBSE, which the final procedure in GetDPAndUPIStatus then
        /// processes. Nothing is returned; failures are only logged.
        /// </summary>
        private static void CallNodeServiceForUPIAndDPStatus(Object query, string scripid, int nExchCode = 0)
        {
            try
            {
                IPOResponse objResponse = new IPOResponse();
                string strResponse = string.Empty;
                string strRequest = string.Empty;
                DataSet dsData = new DataSet();
                DataTable dt = new DataTable();
                DataRow dr = null;
                bool bcastTransactionRespStatus = false;
                bool status = false;
                string p_strnScripwisePayStatus = scripid;
                string p_strnDPStatus = "";
                string p_strnUPIStatus = "";
                string p_strLocalModeOfPayment = "";
                string p_strLocalRemarks = "";
                object p_arrnUserAccounts = query;
                var exchangeCode = "";
                // A code matching neither enum value leaves the exchange field as an empty string
                // in the request.
                switch (nExchCode)
                {
                    case (int)GenericConfigManager.etxExchange.BSE:
                        exchangeCode = "BSE";
                        break;
                    case (int)GenericConfigManager.etxExchange.NSE:
                        exchangeCode = "NSE";
                        break;
                }
                // The anonymous type's property names become the JSON keys. The scrip id goes in
                // pstrnScripwisePayStatus and the application number array in parrnUserAccounts,
                // while the status, payment mode and remarks filters are sent empty.
                var request = new
                {

                    pstrnScripwisePayStatus = p_strnScripwisePayStatus,
                    pstrnDPStatus = p_strnDPStatus,
                    pstrnUPIStatus = p_strnUPIStatus,
                    plocalModeOfPayment = p_strLocalModeOfPayment,
                    plocalRemarks = p_strLocalRemarks,
                    parrnUserAccounts = p_arrnUserAccounts,
                    exchange = exchangeCode
                };
                strRequest = JsonConvert.SerializeObject(request);

                #region Login

                // A new token is requested for every page rather than shared across pages.
                status = IPOCommonMethods.SendRequestToNodeRestAPI("authenticate", "", 0, out objResponse, out strResponse);
                String xAuthenticationToken = strResponse;

                #endregion Login

                status = IPOCommonMethods.SendRequestToNodeRestAPI("upidpstatus", strRequest, 0, out objResponse, out strResponse, xAuthenticationToken);
                if (!string.IsNullOrEmpty(strResponse))
                {
                    // Rows are processed only when both the transport call and the IPOResponse
                    // status report success.
                    if (status && objResponse.Status)
                    {

                        DataSet objDataSet = new DataSet();
                        // The body must be a JSON array here. An object or plain text makes Parse
                        // throw, which the outer catch logs.
                        JArray jsonRespResult = JArray.Parse(strResponse);
                        DataTable dtOutput = new DataTable();
                        dtOutput = IPOCommonMethods.toDataTable(jsonRespResult);
                        DataView dataView = dtOutput.DefaultView;
                        // The RowFilter keeps rows with error code "0" or an empty code, so
                        // applications the service reported an error for are not staged. A missing
                        // sErrorcode column makes the filter throw.
                        dataView.RowFilter = "sErrorcode = '0' or sErrorcode = ''";
                        DataTable filteredTable = dataView.ToTable();
                        try
                        {
                            if (filteredTable.Rows.Count > 0)
                            {
                                // The columns are added only when rows survive the filter, so an
                                // empty page creates no schema and writes nothing.
                                dt.Columns.Add(new DataColumn("sScripid", typeof(string)));
                                dt.Columns.Add(new DataColumn("nApplicationNo", typeof(decimal)));
                                dt.Columns.Add(new DataColumn("sPanNo", typeof(string)));
                                dt.Columns.Add(new DataColumn("SDepository", typeof(string)));
                                dt.Columns.Add(new DataColumn("sDpid", typeof(string)));
                                dt.Columns.Add(new DataColumn("sClientbenfid", typeof(string)));
                                dt.Columns.Add(new DataColumn("sAccountnumber_upiid", typeof(string)));
                                dt.Columns.Add(new DataColumn("sDpstatus", typeof(string)));
                                dt.Columns.Add(new DataColumn("sDpremarks", typeof(string)));
                                // The sponsor bank pay status and blocked amount columns are
                                // explicitly nullable so a row can be staged when those values are
                                // absent or not numeric.
                                DataColumn dtSponosorpaystatus = new DataColumn("nSponsorbankpaystatus", typeof(int));
                                dtSponosorpaystatus.AllowDBNull = true;
                                dt.Columns.Add(dtSponosorpaystatus);
                                dt.Columns.Add(new DataColumn("sSonsorbankactiontime", typeof(string)));
                                DataColumn dtSponosorbankamtblocked = new DataColumn("nSponsorbankamtblocked", typeof(decimal));
                                dtSponosorbankamtblocked.AllowDBNull = true;
                                dt.Columns.Add(dtSponosorbankamtblocked);
                                dt.Columns.Add(new DataColumn("sRejectreason", typeof(string)));
                                dt.Columns.Add(new DataColumn("sErrorcode", typeof(string)));
                                dt.Columns.Add(new DataColumn("sMessage", typeof(string)));

                                int iRowCount = filteredTable.Rows.Count;
                                for (int i = 0; i < iRowCount; i++)
                                {
                                    if (filteredTable.Columns.Contains("nApplicationNo"))
                                    {
                                        if (!string.IsNullOrEmpty(filteredTable.Rows[i]["nApplicationNo"].ToString()))
                                        {
                                            // Parsed as Int32, so an application number that is
                                            // not an integer throws. The inner catch then drops
                                            // the whole page.
                                            filteredTable.Rows[i]["nApplicationNo"] = Convert.ToInt32(filteredTable.Rows[i]["nApplicationNo"].ToString());
                                        }
                                    }
                                    DataRow drI = dt.NewRow();
                                    drI["sScripid"] = filteredTable.Rows[i]["sScripid"];
                                    drI["nApplicationNo"] = filteredTable.Rows[i]["nApplicationNo"];
                                    drI["sPanNo"] = filteredTable.Rows[i]["sPanNo"];
                                    drI["SDepository"] = filteredTable.Rows[i]["SDepository"];
                                    drI["sDpid"] = filteredTable.Rows[i]["sDpid"];
                                    drI["sClientbenfid"] = filteredTable.Rows[i]["sClientbenfid"];
                                    drI["sAccountnumber_upiid"] = filteredTable.Rows[i]["sAccountnumber_upiid"];
                                    drI["sDpstatus"] = filteredTable.Rows[i]["sDpstatus"];
                                    drI["sDpremarks"] = filteredTable.Rows[i]["sDpremarks"];
                                    int payStatus = 0;
                                    // When TryParse fails, the cell stays DBNull instead of
                                    // becoming 0, so a missing status is not mistaken for a status
                                    // value of 0.
                                    if (int.TryParse(filteredTable.Rows[i]["nSponsorbankpaystatus"].ToString(), out payStatus)) drI["nSponsorbankpaystatus"] = payStatus;
                                    drI["sSonsorbankactiontime"] = filteredTable.Rows[i]["sSonsorbankactiontime"];
                                    decimal numApplied = 0;
                                    // The same rule holds for the blocked amount: unparseable text
                                    // leaves DBNull.
                                    if (decimal.TryParse(filteredTable.Rows[i]["nSponsorbankamtblocked"].ToString(), out numApplied)) drI["nSponsorbankamtblocked"] = numApplied;
                                    drI["sRejectreason"] = filteredTable.Rows[i]["sRejectreason"];
                                    drI["sErrorcode"] = filteredTable.Rows[i]["sErrorcode"];
                                    drI["sMessage"] = filteredTable.Rows[i]["sMessage"];
                                    dt.Rows.Add(drI);
                                }
                                if (dt.Rows.Count > 0)
                                {
                                    MySqlBulkCopy dtbulk = new MySqlBulkCopy(new MySqlConnection(GenericConfigManager.IPO_CONN_STRING));
                                    // The destination table is the same whichever exchange code
                                    // was passed in, so rows from both exchanges land in one
                                    // temporary table.
                                    dtbulk.DestinationTableName = "tbl_TempDPUPIStatusBSE";

                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sScripid"), "sScripid"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nApplicationNo"), "nApplicationNo"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sPanNo"), "sPanNo"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("SDepository"), "SDepository"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sDpid"), "sDpid"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sClientbenfid"), "sClientbenfid"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sAccountnumber_upiid"), "sAccountnumber_upiid"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sDpstatus"), "sDpstatus"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sDpremarks"), "sDpremarks"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nSponsorbankpaystatus"), "nSponsorbankpaystatus"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sSonsorbankactiontime"), "sSonsorbankactiontime"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("nSponsorbankamtblocked"), "nSponsorbankamtblocked"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sRejectreason"), "sRejectreason"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sErrorcode"), "sErrorcode"));
                                    dtbulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf("sMessage"), "sMessage"));

                                    dtbulk.BulkCopyTimeout = 0;
                                    //Set Timeout to Max.
                                    //Set Batch Size. Adjust as per you machine configuration. 

                                    dtbulk.WriteToServer(dt);
                                    //Push down the dataTable.

                                    bcastTransactionRespStatus = true;
                                    dtbulk = null;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            bcastTransactionRespStatus = false;
                            // A mapping or bulk copy failure affects only this page. The caller
                            // continues with the next page.
                            ErrorLog.WriteLog("IPOCommonMethods.cs", "CallNodeService", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);

                        }
                    }
                    else
                    {
                        // Reached when the Node call or its reported status failed while a body
                        // was still returned.
                        ErrorLog.WriteLog("IPOManager.cs", "GetDPAndUPIStatus", "Not Getting Response from Node service");
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOManager.cs", "CallNodeServiceForUPIAndDPStatus", ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Checks the exchange status through the Node service, then reads parked orders from
        /// stp_GetParkedOrders. For each distinct transaction allowed by that status, it builds one
        /// bid request holding all of that transaction's rows. It obtains an application number
        /// when needed and posts the request to "bidEntry". The returned response reflects only the
        /// last transaction processed.
        /// </summary>
        public static GenericResponse SendParkedBidToExchange()
        {
            GenericResponse objGenericResponse = new GenericResponse();
            try
            {
                string s_Request = string.Empty, s_Response = string.Empty, s_AToken = string.Empty;
                IPOResponse objResponse = new IPOResponse();
                bool bRequestStatus = false;
                string s_ApplicationNo = string.Empty;

                // The token is read from the out parameter, and the status of the authenticate
                // call is overwritten by the next call.
                bRequestStatus = IPOCommonMethods.SendRequestToNodeRestAPI("authenticate", "", 0, out objResponse, out s_AToken);
                bRequestStatus = IPOCommonMethods.SendRequestToNodeRestAPI("getexchangestatus", "", 0, out objResponse, out s_Response, s_AToken);
                // The status is kept as the raw response text and compared as a string below.
                var s_Status = s_Response;

                // A failed status call ends the method with the default response and no log entry.
                if (bRequestStatus)
                {
                    // "0" stops everything with a log line. Any other value reads the parked
                    // orders, and the per-transaction check below decides which ones are sent.
                    if (s_Status != "0")
                    {
                        Database objDBProc = DatabaseFactory.CreateDatabase(GenericConfigManager.IPO_CONN_STRING, true);
                        DataSet dsData = objDBProc.ExecuteDataSet("stp_GetParkedOrders");

                        // Checking Tables.Count before indexing keeps an empty DataSet from
                        // throwing.
                        if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                        {
                            DataTable dtOrders = dsData.Tables[0];
                            string parkOrders = JsonConvert.SerializeObject(dtOrders);
                            ErrorLog.WriteLog("IPOManager", "SendParkedBidToExchange()", "ParkOrderList: " + parkOrders);

                            // Distinct compares both properties, so each pair of transaction
                            // number and preferred exchange becomes one send.
                            var lstBidTransbycount = dtOrders.AsEnumerable().Select(row => new
                            {
                                nTransactionNo = row.Field<int>("nTransactionNo"),
                                nBidPrefExchange = row.Field<int>("nBidPrefExchange")
                            }).Distinct();

                            //Convert the IEnumarable object to List
                            var lstDistinctBidTransAndExch = lstBidTransbycount.ToList();

                            for (int i = 0; i < lstDistinctBidTransAndExch.Count; i++)
                            {
                                // CopyToDataTable throws on an empty sequence, but each
                                // transaction number here came from dtOrders itself, so at least
                                // one row always matches.
                                DataTable dt = dtOrders.AsEnumerable().Where(r => r.Field<int>("nTransactionNo") == lstDistinctBidTransAndExch[i].nTransactionNo).CopyToDataTable();
                                // Status "3" sends only transactions preferring BSE, "1" only
                                // those preferring NSE, and "4" sends all of them. Other non-zero
                                // values send none.
                                if ((s_Status == "3" && lstDistinctBidTransAndExch[i].nBidPrefExchange == (int)GenericConfigManager.etxExchange.BSE) ||
                                    (s_Status == "1" && lstDistinctBidTransAndExch[i].nBidPrefExchange == (int)GenericConfigManager.etxExchange.NSE) || s_Status == "4")
                                {
                                    #region sendBid
                                    IPOExchangeRequestParametersJSON exchangeExeOrderRequest = new IPOExchangeRequestParametersJSON();

                                    // New bids ("N") are routed by the preferred exchange. Other
                                    // actions are routed by the exchange the order already sits
                                    // on.
                                    if (dt.Rows[0]["Action"].ToString() == "N")
                                    {
                                        exchangeExeOrderRequest.exchange = Convert.ToInt32(dt.Rows[0]["nBidPrefExchange"]) == (int)GenericConfigManager.etxExchange.NSE ? "NSE" : "BSE";
                                    }
                                    else
                                    {
                                        exchangeExeOrderRequest.exchange = Convert.ToInt32(dt.Rows[0]["nExchange"]) == (int)GenericConfigManager.etxExchange.NSE ? "NSE" : "BSE";
                                    }

                                    // The symbol is assigned only when the preferred exchange
                                    // equals nExchangeID. Otherwise this request's symbol is not
                                    // set here.
                                    if (Convert.ToInt32(dt.Rows[0]["nBidPrefExchange"]) == Convert.ToInt32(dt.Rows[0]["nExchangeID"]))
                                        exchangeExeOrderRequest.symbol = Convert.ToString(dt.Rows[0]["sExchangeCode"]);

                                    string clientName = (dt.Rows[0]["sFName"] + " " + dt.Rows[0]["sLName"]).Trim();

                                    // For example, an empty first and last name join to " ", which
                                    // trims to "", so the login id is sent instead.
                                    exchangeExeOrderRequest.clientName = clientName.Length > 0 ? clientName : dt.Rows[0]["sLoginUserId"].ToString();

                                    // Payment mode "1" maps to "ASBA", "3" maps to "UPI OrASBA",
                                    // and any other value maps to "UPI".
                                    string paymentMode = dt.Rows[0]["nPaymentMode"].ToString() == "1" ? "ASBA" : dt.Rows[0]["nPaymentMode"].ToString() == "3" ? "UPI OrASBA" : "UPI";

                                    exchangeExeOrderRequest.category = dt.Rows[0]["sClientTypeCode"].ToString();

                                    exchangeExeOrderRequest.action = dt.Rows[0]["Action"].ToString();
                                    // A DP id that contains "IN" in any case selects the first
                                    // depository constant, and any other id selects the second.
                                    exchangeExeOrderRequest.depository = dt.Rows[0]["sDPId"].ToString().ToUpper().Contains("IN") ? FT.Constant.Constants.C_S_NSDL : FT.Constant.Constants.C_S_CDSL;
                                    exchangeExeOrderRequest.dpId = dt.Rows[0]["sDPId"].ToString().ToUpper();
                                    exchangeExeOrderRequest.clientBenId = dt.Rows[0]["sBeneficiaryId"].ToString();
                                    exchangeExeOrderRequest.pan = dt.Rows[0]["sPAN"].ToString();
                                    exchangeExeOrderRequest.paymentmode = paymentMode;

                                    // The UPI id is sent only when the mode is exactly "UPI". The
                                    // combined "UPI OrASBA" mode sends it empty.
                                    exchangeExeOrderRequest.upi = paymentMode.ToUpper() == "UPI" ? dt.Rows[0]["sUPIId"].ToString() : "";
                                    exchangeExeOrderRequest.bankcode = dt.Rows[0]["sASBABankCode"].ToString();
                                    exchangeExeOrderRequest.locationCode = dt.Rows[0]["sASBALocationCode"].ToString();
                                    exchangeExeOrderRequest.accountNo = dt.Rows[0]["sASBAAccountNumber"].ToString();

                                    exchangeExeOrderRequest.ifsccode = "";
                                    // DateTime.Now.ToString uses the server's current culture, so
                                    // the timestamp format depends on machine settings.
                                    exchangeExeOrderRequest.timestamp = DateTime.Now.ToString();
                                    exchangeExeOrderRequest.subBrokerCode = "";
                                    exchangeExeOrderRequest.bids = new ArrayList();

                                    // Every row of the transaction becomes one entry in bids,
                                    // while the header fields above come from the first row only.
                                    for (int bidCount = 0; bidCount < dt.Rows.Count; bidCount++)
                                    {
                                        string bidReferenceNo = exchangeExeOrderRequest.exchange == "NSE" ? "0" : "";

                                        // A modify action ("M") resends the stored sBidId, and
                                        // other actions send "0" for NSE or "" for BSE. nPrice is
                                        // divided by 100, so 12550 becomes 125.50. Any flag other
                                        // than "N" marks the bid as cut-off. BSE bids are numbered
                                        // 1, 2, 3 in row order.
                                        var exchangeExeOrderParameters = new
                                        {
                                            bidId = dt.Rows[bidCount]["Action"].ToString().ToUpper() == "M" ? dt.Rows[bidCount]["sBidId"].ToString() : bidReferenceNo,
                                            quantity = Convert.ToInt32(dt.Rows[bidCount]["nQuantity"]),
                                            rate = Convert.ToDecimal(dt.Rows[bidCount]["nPrice"]) / 100,
                                            cuttoffFlag = dt.Rows[bidCount]["sBidCutOffFlag"].ToString() != "N",
                                            orderNo = exchangeExeOrderRequest.exchange == "NSE" ? "" : Convert.ToString(bidCount + 1),
                                            actionCode = Convert.ToString(dt.Rows[bidCount]["Action"]).ToUpper(),
                                            series = dt.Rows[bidCount]["sSeries"].ToString()
                                        };

                                        exchangeExeOrderRequest.bids.Add(exchangeExeOrderParameters);
                                        
                                    }

                                    string AppResponse = "";

                                    // A new order asks the service for an application number
                                    // unless nGenerateManualAppNo is "1". In that case, and for
                                    // modify or cancel, the stored nApplicationNo is used.
                                    if (dt.Rows[0]["Action"].ToString().ToUpper() == "N" && dt.Rows[0]["nGenerateManualAppNo"].ToString() != "1")
                                    {
                                        var exchangeappnoRequestParam = JsonConvert.SerializeObject(exchangeExeOrderRequest);
                                        IPOResponse IPOAppResponse = new IPOResponse();
                                        ErrorLog.WriteLog("IPOManager", "SendParkedBidToExchange()", "getApplicationNo call ready, to get the application number for parked order.");
                                        // The request sent is the order itself, before the
                                        // application number and reference fields are filled in.
                                        bool isGetAppNo = IPOCommonMethods.SendRequestToNodeRestAPI("getApplicationNo", exchangeappnoRequestParam, 0, out IPOAppResponse, out AppResponse, s_AToken);

                                        // On success the new number is written back to the parked
                                        // order first, so a later retry of the same transaction
                                        // reuses it. On failure the stored number is used.
                                        if (IPOAppResponse.Status && !string.IsNullOrEmpty(AppResponse))
                                        {
                                            // Convert.ToInt32 throws if the service returns text
                                            // that is not an integer. The outer catch then ends
                                            // the whole run, and later transactions are not sent.
                                            objDBProc.ExecuteNonQuery("stp_UpdatePrkOrdAplication", Convert.ToInt32(AppResponse), lstDistinctBidTransAndExch[i].nTransactionNo);
                                            s_ApplicationNo = AppResponse;
                                        }
                                        else
                                            s_ApplicationNo = dt.Rows[0]["nApplicationNo"].ToString();

                                    }
                                    else
                                    {
                                        s_ApplicationNo = dt.Rows[0]["nApplicationNo"].ToString();
                                    }

                                    // s_ApplicationNo is declared outside the loop and set on
                                    // every path above, so an empty value here means the stored
                                    // number itself was empty.
                                    if (bRequestStatus && s_ApplicationNo != string.Empty && s_ApplicationNo != "")
                                    {
                                        exchangeExeOrderRequest.applicationno = s_ApplicationNo;
                                        exchangeExeOrderRequest.allotmentMode = "demat";
                                        // The transaction number is sent as the reference so the
                                        // exchange response can be matched back to the parked
                                        // order.
                                        exchangeExeOrderRequest.referenceno = Convert.ToString(lstDistinctBidTransAndExch[i].nTransactionNo);
                                        s_Request = JsonConvert.SerializeObject(exchangeExeOrderRequest);

                                        // New orders send revision 0, and other actions send the
                                        // row's nRevisionNo to the Node call.
                                        var etxRevisionCount = dt.Rows[0]["Action"].ToString().ToUpper() == "N" ? 0 : Convert.ToInt32(dt.Rows[0]["nRevisionNo"]);

                                        ErrorLog.WriteLog("IPOManager", "SendParkedBidToExchange()", "bidEntry call ready for Parked order.");

                                        bool bidEntryStatus = IPOCommonMethods.SendRequestToNodeRestAPI("bidEntry", s_Request, etxRevisionCount, out objResponse, out s_Response, s_AToken);

                                        // Overwritten for every transaction sent, so after the
                                        // loop the response shows the last bidEntry result only.
                                        objGenericResponse.ResponseStatus = bidEntryStatus;
                                        objGenericResponse.ResponseObject = objResponse;
                                    }
                                    else
                                    {
                                        // Marks a transaction with no application number. Later
                                        // transactions can still overwrite these values.
                                        objGenericResponse.ResponseCode = -1;
                                        objGenericResponse.ResponseObject = null;
                                        objGenericResponse.ResponseStatus = false;
                                    }
                                    #endregion sendBid
                                }
                            }

                        }
                        else
                        {
                            // No parked orders is reported as failure with code -1 as well as
                            // logged.
                            objGenericResponse.ResponseCode = -1;
                            objGenericResponse.ResponseObject = null;
                            objGenericResponse.ResponseStatus = false;
                            ErrorLog.WriteLog("IPOManager", "SendParkedBidToExchange()", "There are no park orders.");
                        }
                    }
                    else
                    {
                        ErrorLog.WriteLog("IPOManager", "SendParkedBidToExchange()", "IPO exchages are not logged in.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs only the message. The response returned keeps whatever the last completed
                // transaction had set.
                ErrorLog.WriteLog("IPOManager.cs", "SendParkedbidToExchange", ex.Message);
            }
            // The status call failing or returning "0" gives back the default response, which has
            // no status or code set by this method.
            return objGenericResponse;
        }



    }
}
