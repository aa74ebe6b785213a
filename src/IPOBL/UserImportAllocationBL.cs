/*
 * Takes a table of uploaded allotment rows for one offer and checks each row field by field. Rows
 * that pass are bulk-written into a MySQL staging table, and stored procedures then process the
 * batch and return its error log. There are two parallel paths: SaveUploadedData feeds
 * UploadAllocation for application-based rows, and SaveOFSUploadedData feeds UploadOFSAllocation
 * for rows keyed by UCC code, bid ID and order number. The thread-static dtUploadResult and
 * sbErrorReport carry state between methods, so a Save method must build dtUploadResult before its
 * Upload method runs, and each ValidateError method must fill sbErrorReport before its caller
 * reads it. The caller gets one DataSet holding the local validation failures plus any error rows
 * returned by the database.
 */
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Data;
using MySqlConnector;
using System.Text;

namespace LORVETRO.IPOBL
{
    /// <summary>
    /// Holds no instance state: every member is static, and per-call data lives in the two
    /// thread-static fields below.
    /// </summary>
    public class ImportExportAllocation
    {

        // each thread has its own, so that two users uploading at the same time keep their own error rows and messages
        [ThreadStatic]
        private static DataTable dtUploadResult;
        /// <summary>
        /// Collects the messages for the row being validated. Each ValidateError method replaces it
        /// with a fresh builder, so it only ever describes the most recent row.
        /// </summary>
        [ThreadStatic]
        private static StringBuilder sbErrorReport = null;

        /// <summary>
        /// Entry point for the application-based upload. It builds a fresh three-column result
        /// table, stamps the batch with a transaction ID and runs UploadAllocation. It returns a
        /// DataSet whose only table holds validation failures followed by any database error rows.
        /// Replacing dtUploadResult here is what clears rows left from an earlier upload on the
        /// same thread.
        /// </summary>
        public static GenericResponse SaveUploadedData(DataTable dtDetails, AdminUser objUser, string strIPOCode)
        {
            GenericResponse objResponse = new GenericResponse();


            DataSet dsTemp = new DataSet();

            // Must exist before UploadAllocation runs, because ValidateDetails and the catch block
            // there add rows to this table. Its column names match the ones ValidateDetails
            // writes.
            dtUploadResult = new DataTable();
            dtUploadResult.Columns.Add(new DataColumn("ApplicationNo", typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn("ClientCode", typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn("ErrorMessage", typeof(string)));

            string strNetNetAdminConn = objUser.UserInfo.WEBADMINConString;
            string strEnteredBy = objUser.UserId;
            // The ID is the user ID, an underscore, then the current local time as day, month,
            // four-digit year, hours, minutes and seconds with no separators. A user "u1"
            // therefore gets "u1_" followed by 14 digits. The ID tags every staged row and is
            // passed to both stored procedures.
            string strTransactionID = strEnteredBy + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss");

            dsTemp = UploadAllocation(strNetNetAdminConn, dtDetails, strTransactionID, strEnteredBy, strIPOCode);
            // When no row passes validation, UploadAllocation returns an empty DataSet,
            // Tables.Count is 0, and only the local failures are returned.
            if (dsTemp != null && dsTemp.Tables.Count > 0)
            {
                // Table 1 is the second result set filled from the error-log procedure. Merge
                // matches its columns by name onto the result table and adds any columns the table
                // lacks, so database errors follow the local validation failures.
                if (dsTemp.Tables[1].Rows.Count > 0)
                {
                    dtUploadResult.Merge(dsTemp.Tables[1]);
                }
            }

            // A new DataSet is built so the response carries only the combined result table, not
            // the procedure's other result sets.
            dsTemp = new DataSet();
            dsTemp.Tables.Add(dtUploadResult);


            objResponse.ResponseDataset = dsTemp;

            return objResponse;
        }

        /// <summary>
        /// Same flow as SaveUploadedData for offer-for-sale rows. The result table has four
        /// columns, keyed by UCC code, bid ID and order number, to match what ValidateOFSDetails
        /// and the catch block in UploadOFSAllocation write.
        /// </summary>
        public static GenericResponse SaveOFSUploadedData(DataTable dtDetails, AdminUser objUser, string strIPOCode)
        {
            GenericResponse objResponse = new GenericResponse();


            DataSet dsTemp = new DataSet();

            dtUploadResult = new DataTable();
            dtUploadResult.Columns.Add(new DataColumn("UCCCode", typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn("BidId", typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn("OrderNo", typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn("ErrorMessage", typeof(string)));

            string strNetNetAdminConn = objUser.UserInfo.WEBADMINConString;
            string strEnteredBy = objUser.UserId;
            string strTransactionID = strEnteredBy + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss");

            dsTemp = UploadOFSAllocation(strNetNetAdminConn, dtDetails, strTransactionID, strEnteredBy, strIPOCode);
            if (dsTemp != null && dsTemp.Tables.Count > 0)
            {
                if (dsTemp.Tables[1].Rows.Count > 0)
                {
                    dtUploadResult.Merge(dsTemp.Tables[1]);
                }
            }

            dsTemp = new DataSet();
            dsTemp.Tables.Add(dtUploadResult);


            objResponse.ResponseDataset = dsTemp;

            return objResponse;
        }

        /// <summary>
        /// Copies each row that passes ValidateDetails into an eleven-column staging table and
        /// bulk-writes it. It then runs the processing procedure and the error-log procedure on one
        /// connection and returns what the error-log procedure fills. If no row passes, nothing
        /// touches the database and an empty DataSet comes back. Expects dtUploadResult to exist
        /// already, as SaveUploadedData arranges.
        /// </summary>
        public static DataSet UploadAllocation(string strNetNetAdminConn, DataTable dtDetails, string strTransactionID, string strEnteredBy, string strIPOCode)
        {
            DataSet dsResult = new DataSet();
            DataTable dtTemp = new DataTable();
            DataRow objDR = null,
                    drUploadDetails;

            // Column order is positional. The copy loop writes by index, and the bulk-copy
            // mappings below map the same indexes 0 to 10 onto destination columns, so adding or
            // moving a column means changing all three places together.
            dtTemp.Columns.Add(new DataColumn("sTransactionId", typeof(string)));
            dtTemp.Columns.Add(new DataColumn("sExchIPOCode", typeof(string)));
            dtTemp.Columns.Add(new DataColumn("sIPOCode", typeof(string)));
            dtTemp.Columns.Add(new DataColumn("nApplicationNo", typeof(long)));
            dtTemp.Columns.Add(new DataColumn("nAppliedQty", typeof(int)));
            dtTemp.Columns.Add(new DataColumn("sClientCode", typeof(string)));
            dtTemp.Columns.Add(new DataColumn("nAppliedPrice", typeof(double)));
            dtTemp.Columns.Add(new DataColumn("nAllotedQty", typeof(int)));
            dtTemp.Columns.Add(new DataColumn("nAllotedPrice", typeof(double)));
            dtTemp.Columns.Add(new DataColumn("nRefundAmount", typeof(double)));
            dtTemp.Columns.Add(new DataColumn("sEnteredBy", typeof(string)));

            int intNoOfRows = dtDetails.Rows.Count;
            for (int intCnt = 0; intCnt < intNoOfRows; intCnt++)
            {
                drUploadDetails = dtDetails.Rows[intCnt];
                // Invalid rows are skipped here but not lost, since ValidateDetails has already
                // added them to dtUploadResult with their messages. Input positions are 0 and 1
                // the two offer codes, 2 application number, 3 applied quantity, 4 client code, 5
                // applied price, 6 allotted quantity, 7 allotted price and 8 refund amount.
                if (ValidateDetails(drUploadDetails, strIPOCode))
                {
                    objDR = dtTemp.NewRow();
                    objDR[0] = strTransactionID;
                    objDR[1] = drUploadDetails[0].ToString().Trim();
                    objDR[2] = drUploadDetails[1].ToString().Trim();
                    objDR[3] = Convert.ToInt64(drUploadDetails[2].ToString().Trim());

                    // A blank applied quantity is stored as a database null instead of being
                    // converted, since Convert.ToInt32 throws on an empty string.
                    if (drUploadDetails[3].ToString().Trim().Length == 0)
                    {
                        objDR[4] = DBNull.Value;
                    }
                    else
                    {
                        objDR[4] = Convert.ToInt32(drUploadDetails[3].ToString().Trim());
                    }

                    objDR[5] = drUploadDetails[4].ToString().Trim();

                    if (drUploadDetails[5].ToString().Trim().Length == 0)
                    {
                        objDR[6] = DBNull.Value;
                    }
                    else
                    {
                        // Prices are stored in hundredths, so an applied price of "125.50" becomes
                        // 12550. Validation has already limited them to two decimals.
                        objDR[6] = Convert.ToDouble(drUploadDetails[5].ToString().Trim()) * 100;
                    }

                    objDR[7] = Convert.ToInt32(drUploadDetails[6].ToString().Trim());
                    // Allotted quantity and price have no blank branch because validation rejects
                    // blank values for both, so every row that reaches here has them.
                    objDR[8] = Convert.ToDouble(drUploadDetails[7].ToString().Trim()) * 100;

                    // Refund amount is optional: validation accepts a blank value, which is stored
                    // as null. Otherwise it is scaled by 100 like the prices, so "10.5" becomes
                    // 1050.
                    if (drUploadDetails[8].ToString().Trim().Length == 0)
                    {
                        objDR[9] = DBNull.Value;
                    }
                    else
                    {
                        objDR[9] = Convert.ToDouble(drUploadDetails[8].ToString().Trim()) * 100;
                    }

                    objDR[10] = strEnteredBy;
                    dtTemp.Rows.Add(objDR);
                }

            }


            if (dtTemp.Rows.Count > 0)
            {
                // The bulk copy runs outside the try block, so an exception from it leaves this
                // method without being logged or turned into a result row.
                MySqlBulkCopy objSBC = new MySqlBulkCopy(new MySqlConnection(strNetNetAdminConn));
                objSBC.DestinationTableName = "tbl_IPOBulkImportTranstionAllocation";
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(0, "sTransactionId"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(1, "sExchIPOCode"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(2, "sIPOCode"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(3, "nApplicationNo"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(4, "nAppliedQty"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(5, "sClientCode"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(6, "nAppliedPrice"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(7, "nAllotedQty"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(8, "nAllotedPrice"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(9, "nRefundAmount"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(10, "sEnteredBy"));
                // A timeout of 0 means no time limit, both for this bulk copy and for the commands
                // below.
                objSBC.BulkCopyTimeout = 0;
                objSBC.WriteToServer(dtTemp);
                objSBC = null;

                MySqlConnection objSqlConn = null;
                MySqlCommand objSqlCmd = null;
                MySqlDataAdapter objSqlAdapter = null;

                try
                {
                    string strStoredProc = string.Empty;
                    strStoredProc = "CALL stp_IPOBulkUploadTransAllocation(@TransactionID, @EnteredBy)";

                    objSqlConn = new MySqlConnection(strNetNetAdminConn);
                    objSqlConn.Open();

                    objSqlCmd = new MySqlCommand(strStoredProc, objSqlConn);
                    // The second CALL reuses this command and therefore these same two parameter
                    // values. Both procedures thus see the transaction ID and user that were
                    // written into every staged row.
                    objSqlCmd.Parameters.AddWithValue("@TransactionID", strTransactionID ?? string.Empty);
                    objSqlCmd.Parameters.AddWithValue("@EnteredBy", strEnteredBy ?? string.Empty);
                    objSqlCmd.CommandTimeout = 0;
                    objSqlCmd.ExecuteNonQuery();

                    strStoredProc = "CALL stp_IPOGetAllocationErrorLogs(@TransactionID, @EnteredBy)";

                    objSqlCmd.CommandType = CommandType.Text;
                    objSqlCmd.CommandText = strStoredProc;

                    objSqlAdapter = new MySqlDataAdapter(objSqlCmd);
                    // The error-log procedure's result sets fill dsResult, and SaveUploadedData
                    // reads the second of them.
                    objSqlAdapter.Fill(dsResult);
                }
                catch (Exception Ex)
                {
                    // On failure the exception is logged and one row is added to dtUploadResult,
                    // with blank application and client columns and the message for code IPO11, so
                    // the caller sees the failure in the returned table. dsResult is returned as
                    // it stands.
                    ErrorLog.WriteLog("ImportTransactionAllocation.cs", "UploadAllocation", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
                    dtUploadResult.Rows.Add(string.Empty, string.Empty, MsgManager.GetMsgCodeValue("IPO11"));
                }
                finally
                {
                    if (objSqlAdapter != null)
                    {
                        objSqlAdapter.Dispose();
                    }
                    // The connection is closed and disposed only when it is not already closed. A
                    // connection that never opened is left as it is.
                    if (objSqlConn != null && objSqlConn.State != ConnectionState.Closed)
                    {
                        objSqlConn.Close();
                        objSqlConn.Dispose();
                    }
                }

            }

            return dsResult;
        }

        /// <summary>
        /// Offer-for-sale counterpart of UploadAllocation: nine staging columns, no optional
        /// fields, a different staging table and a different pair of procedures. It keeps the same
        /// order of bulk write, processing call, then error-log fill on one connection.
        /// </summary>
        public static DataSet UploadOFSAllocation(string strNetNetAdminConn, DataTable dtDetails, string strTransactionID, string strEnteredBy, string strIPOCode)
        {
            DataSet dsResult = new DataSet();
            DataTable dtTemp = new DataTable();
            DataRow objDR = null,
                    drUploadDetails;

            // As in UploadAllocation, these positions must line up with the copy loop and with the
            // mappings 0 to 8 below.
            dtTemp.Columns.Add(new DataColumn("sTransactionId", typeof(string)));
            dtTemp.Columns.Add(new DataColumn("sExchIPOCode", typeof(string)));
            dtTemp.Columns.Add(new DataColumn("sIPOCode", typeof(string)));
            dtTemp.Columns.Add(new DataColumn("sUCCCode", typeof(string)));
            dtTemp.Columns.Add(new DataColumn("sBidId", typeof(string)));
            dtTemp.Columns.Add(new DataColumn("sOrderNo", typeof(string)));
            dtTemp.Columns.Add(new DataColumn("nAllotedQty", typeof(int)));
            dtTemp.Columns.Add(new DataColumn("nAllotedPrice", typeof(double)));
            dtTemp.Columns.Add(new DataColumn("sEnteredBy", typeof(string)));

            int intNoOfRows = dtDetails.Rows.Count;
            for (int intCnt = 0; intCnt < intNoOfRows; intCnt++)
            {
                drUploadDetails = dtDetails.Rows[intCnt];
                // Input positions are 0 exchange (staged as sExchIPOCode), 1 offer code, 2 UCC
                // code, 3 bid ID, 4 order number, 5 allotted quantity and 6 allotted price.
                // Failing rows are already in dtUploadResult.
                if (ValidateOFSDetails(drUploadDetails, strIPOCode))
                {
                    objDR = dtTemp.NewRow();
                    objDR[0] = strTransactionID;
                    objDR[1] = drUploadDetails[0].ToString().Trim();
                    objDR[2] = drUploadDetails[1].ToString().Trim();
                    objDR[3] = drUploadDetails[2].ToString().Trim();
                    objDR[4] = drUploadDetails[3].ToString().Trim();
                    objDR[5] = drUploadDetails[4].ToString().Trim();
                    objDR[6] = Convert.ToInt32(drUploadDetails[5].ToString().Trim());
                    // Allotted price is scaled to hundredths, so "99.5" becomes 9950, while bid ID
                    // and order number stay strings.
                    objDR[7] = Convert.ToDouble(drUploadDetails[6].ToString().Trim()) * 100;
                    objDR[8] = strEnteredBy;
                    dtTemp.Rows.Add(objDR);
                }
            }


            if (dtTemp.Rows.Count > 0)
            {
                MySqlBulkCopy objSBC = new MySqlBulkCopy(new MySqlConnection(strNetNetAdminConn));
                objSBC.DestinationTableName = "tbl_OFSBulkImportTranstionAllocation";
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(0, "sTransactionId"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(1, "sExchIPOCode"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(2, "sIPOCode"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(3, "sUCCCode"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(4, "sBidId"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(5, "sOrderNo"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(6, "nAllotedQty"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(7, "nAllotedPrice"));
                objSBC.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(8, "sEnteredBy"));
                objSBC.BulkCopyTimeout = 0;

                objSBC.WriteToServer(dtTemp);
                objSBC = null;

                MySqlConnection objSqlConn = null;
                MySqlCommand objSqlCmd = null;
                MySqlDataAdapter objSqlAdapter = null;

                try
                {
                    string strStoredProc = string.Empty;
                    strStoredProc = "CALL stp_OFSBulkUploadTransAllocation(@TransactionID, @EnteredBy)";

                    objSqlConn = new MySqlConnection(strNetNetAdminConn);
                    objSqlConn.Open();

                    objSqlCmd = new MySqlCommand(strStoredProc, objSqlConn);
                    objSqlCmd.Parameters.AddWithValue("@TransactionID", strTransactionID ?? string.Empty);
                    objSqlCmd.Parameters.AddWithValue("@EnteredBy", strEnteredBy ?? string.Empty);
                    objSqlCmd.CommandTimeout = 0;
                    objSqlCmd.ExecuteNonQuery();

                    strStoredProc = "CALL stp_OFSGetAllocationErrorLogs(@TransactionID, @EnteredBy)";

                    objSqlCmd.CommandType = CommandType.Text;
                    objSqlCmd.CommandText = strStoredProc;

                    objSqlAdapter = new MySqlDataAdapter(objSqlCmd);
                    objSqlAdapter.Fill(dsResult);
                }
                catch (Exception Ex)
                {
                    ErrorLog.WriteLog("ImportTransactionAllocation.cs", "UploadOFSAllocation", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
                    // The failure row has four values to match the OFS result table built by
                    // SaveOFSUploadedData.
                    dtUploadResult.Rows.Add(string.Empty, string.Empty, string.Empty, MsgManager.GetMsgCodeValue("IPO11"));
                }
                finally
                {
                    if (objSqlAdapter != null)
                    {
                        objSqlAdapter.Dispose();
                    }
                    if (objSqlConn != null && objSqlConn.State != ConnectionState.Closed)
                    {
                        objSqlConn.Close();
                        objSqlConn.Dispose();
                    }
                }

            }

            return dsResult;
        }


        /// <summary>
        /// Runs the field checks for one application row and returns the result so UploadAllocation
        /// can skip the row. On failure it records the untrimmed application number (column 2), the
        /// client code (column 4) and the accumulated message in dtUploadResult.
        /// </summary>
        private static bool ValidateDetails(DataRow drUploadDetails, string strIPOCode)
        {
            bool bReturn = true;

            bReturn = ValidateErrorUploadDetails(drUploadDetails, strIPOCode);

            if (!bReturn)
            {
                DataRow drErrorDetails = dtUploadResult.NewRow();
                drErrorDetails["ApplicationNo"] = drUploadDetails[2].ToString();
                drErrorDetails["ClientCode"] = drUploadDetails[4].ToString();
                // sbErrorReport is read only after ValidateErrorUploadDetails has rebuilt it for
                // this row, so the message belongs to this row alone.
                drErrorDetails["ErrorMessage"] = sbErrorReport.ToString();

                dtUploadResult.Rows.Add(drErrorDetails);
            }
            return bReturn;
        }

        /// <summary>
        /// OFS counterpart of ValidateDetails: a failing row is recorded by UCC code, bid ID and
        /// order number (columns 2 to 4) together with its message.
        /// </summary>
        private static bool ValidateOFSDetails(DataRow drUploadDetails, string strIPOCode)
        {
            bool bReturn = true;

            bReturn = ValidateErrorUploadOFSDetails(drUploadDetails, strIPOCode);

            if (!bReturn)
            {
                DataRow drErrorDetails = dtUploadResult.NewRow();
                drErrorDetails["UCCCode"] = drUploadDetails[2].ToString();
                drErrorDetails["BidId"] = drUploadDetails[3].ToString();
                drErrorDetails["OrderNo"] = drUploadDetails[4].ToString();
                drErrorDetails["ErrorMessage"] = sbErrorReport.ToString();

                dtUploadResult.Rows.Add(drErrorDetails);
            }
            return bReturn;
        }

        /// <summary>
        /// Checks every field and keeps going after a failure, so one row can collect several
        /// messages, each ending in " | ". A row with a blank offer code and a blank application
        /// number reports "System Offer Code is blank | Application No is blank | ". Values are
        /// read untrimmed, so spaces count toward the lengths and comparisons. Column 0 and the
        /// client code are read but not checked.
        /// </summary>
        private static bool ValidateErrorUploadDetails(DataRow drUploadDetails, string strIPOCode)
        {
            sbErrorReport = new StringBuilder(string.Empty);
            bool bReturn = true;

            string strExchange = drUploadDetails[0].ToString();
            string code = drUploadDetails[1].ToString();
            string strApplicationNo = drUploadDetails[2].ToString();
            string strAppliedQty = drUploadDetails[3].ToString();
            string strClientCode = drUploadDetails[4].ToString();
            string strPrice = drUploadDetails[5].ToString();
            string strAllottedQty = drUploadDetails[6].ToString();
            string AllottedPrice = drUploadDetails[7].ToString();
            string strRefundAmt = drUploadDetails[8].ToString();

            if (code.Length == 0)
            {
                sbErrorReport.Append("System Offer Code is blank | ");
                bReturn = false;
            }

            // The offer code must equal the selected code exactly, with case and spaces included.
            if (code.Length > 0 && code != strIPOCode)
            {
                sbErrorReport.Append("System Offer Code is not equal to the selected Offer Code | ");
                bReturn = false;
            }

            if (strApplicationNo.Length == 0)
            {
                sbErrorReport.Append("Application No is blank | ");
                bReturn = false;
            }
            else if (!GenericMethods.IsNumeric(strApplicationNo))
            {
                sbErrorReport.Append("Application No contains invalid character | ");
                bReturn = false;
            }

            // Applied quantity has no blank branch, so whether an empty value passes depends on
            // GenericMethods.IsNumeric. A blank value that passes is staged as null.
            if (!GenericMethods.IsNumeric(strAppliedQty))
            {
                sbErrorReport.Append("Application Lot Qty is Invalid | ");
                bReturn = false;
            }


            if (strAllottedQty.Length == 0)
            {
                sbErrorReport.Append("Alloted Qty is blank | ");
                bReturn = false;
            }
            else if (!GenericMethods.IsNumeric(strAllottedQty))
            {
                sbErrorReport.Append("Alloted Qty is Invalid | ");
                bReturn = false;
            }

            double dPrice = 0;

            // Allotted price must be present, parse as a double, be zero or more, be at most 9
            // characters, have at most two decimals, and have at most 6 characters before any dot.
            // "123456.78" is exactly 9 characters and passes the length check. "1234567.8" is also
            // 9 characters but is rejected, because its dot sits at index 7.
            if (AllottedPrice.Length == 0)
            {
                sbErrorReport.Append("Allotment Price is blank | ");
                bReturn = false;
            }
            else if (Double.TryParse(AllottedPrice, out dPrice))
            {
                if (dPrice >= 0)
                {
                    // The 9-character limit counts the whole string, including the dot and any
                    // sign or spaces.
                    if (AllottedPrice.Length > 9)
                    {
                        sbErrorReport.Append("Allotment Price should be in 6,2 decimal format | ");
                        bReturn = false;
                    }
                    else if (!GenericMethods.IsDecimalDigits(dPrice, 2))
                    {
                        sbErrorReport.Append("Allotment Price should have max 2 decimals | ");
                        bReturn = false;
                    }
                    else
                    {
                        if (AllottedPrice.IndexOf(".") != -1)
                        {
                            int iBeforeDecimal = AllottedPrice.IndexOf(".");
                            if (iBeforeDecimal > 6)
                            {
                                sbErrorReport.Append("Allotment Price should have max 6 digit before decimal | ");
                                bReturn = false;
                            }
                        }
                    }
                }
                else
                {
                    sbErrorReport.Append("Allotment Price can not be less than or equal zero | ");
                    bReturn = false;
                }
            }
            else
            {
                sbErrorReport.Append("Allotment Price contains invalid characters | ");
                bReturn = false;
            }

            // Price per share follows the same steps as allotted price, with two differences. A
            // blank value is an error with its own message. The check on digits before the dot
            // rejects only when the dot is at index 7, so "1234567.5" is rejected.
            if (strPrice.Length > 0)
            {
                if (Double.TryParse(strPrice, out dPrice))
                {
                    if (dPrice >= 0)
                    {
                        if (strPrice.Length > 9)
                        {
                            sbErrorReport.Append("Price per share should be in 6,2 decimal format | ");
                            bReturn = false;
                        }
                        else if (!GenericMethods.IsDecimalDigits(dPrice, 2))
                        {
                            sbErrorReport.Append("Price per share should have max 2 decimals | ");
                            bReturn = false;
                        }
                        else
                        {
                            if (strPrice.IndexOf(".") != -1)
                            {
                                int iBeforeDecimal = strPrice.IndexOf(".");
                                if (iBeforeDecimal == 7)
                                {
                                    sbErrorReport.Append("Price per share should have max 6 digit before decimal | ");
                                    bReturn = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        sbErrorReport.Append("Price per share can not be less than or equal zero | ");
                        bReturn = false;
                    }
                }
                else
                {
                    sbErrorReport.Append("Price per share contains invalid characters | ");
                    bReturn = false;
                }
            }
            else
            {
                sbErrorReport.Append("Price per share can not be blank or less than equal to zero | ");
                bReturn = false;
            }

            // Refund amount is optional, and a blank value adds no message. A value that is
            // present must parse, be zero or more, be at most 21 characters and have at most two
            // decimals. Unlike the prices, there is no check on the digits before the dot.
            if (strRefundAmt.Length > 0)
            {
                if (Double.TryParse(strRefundAmt, out dPrice))
                {
                    if (dPrice >= 0)
                    {
                        if (strRefundAmt.Length > 21)
                        {
                            sbErrorReport.Append("Refund Amt should be in 18,2 decimal format | ");
                            bReturn = false;
                        }
                        else if (!GenericMethods.IsDecimalDigits(dPrice, 2))
                        {
                            sbErrorReport.Append("Refund Amt should have max 2 decimals | ");
                            bReturn = false;
                        }
                       
                    }
                    else
                    {
                        sbErrorReport.Append("Refund Amt can not be less than or equal zero | ");
                        bReturn = false;
                    }
                }
                else
                {
                    sbErrorReport.Append("Refund Amt contains invalid characters | ");
                    bReturn = false;
                }
            }

            return bReturn;
        }

        /// <summary>
        /// Uses the same accumulate-all-messages approach for offer-for-sale rows. Besides the
        /// offer code and quantity checks shared with the application path, it limits the exchange
        /// to 1 to 3 characters. It then checks the bid ID or the order number depending on the
        /// exchange.
        /// </summary>
        private static bool ValidateErrorUploadOFSDetails(DataRow drUploadDetails, string strIPOCode)
        {
            sbErrorReport = new StringBuilder(string.Empty);
            bool bReturn = true;

            string exch = drUploadDetails[0].ToString();
            string code = drUploadDetails[1].ToString();
            string ucc = drUploadDetails[2].ToString();
            string bid = drUploadDetails[3].ToString();
            string orderno = drUploadDetails[4].ToString();
            string quantity = drUploadDetails[5].ToString();
            string aprice = drUploadDetails[6].ToString();


            if (code.Length == 0)
            {
                sbErrorReport.Append("System Offer Code is blank | ");
                bReturn = false;
            }

            if (code.Length > 0 && code != strIPOCode)
            {
                sbErrorReport.Append("System Offer Code is not equal to the selected Offer Code | ");
                bReturn = false;
            }

            if (exch.Length == 0)
            {
                sbErrorReport.Append("Exchange cannot be blank | ");
                bReturn = false;
            }
            else if (exch.Length > 3)
            {
                sbErrorReport.Append("Exchange cannot be greater than 3 characters | ");
                bReturn = false;
            }

            if (ucc.Length == 0)
            {
                sbErrorReport.Append("UCCCode  is blank | ");
                bReturn = false;
            }

            // Exchange matching is exact and case-sensitive: only "NSE" triggers the order number
            // checks and only "BSE" the bid ID checks. Any other value of up to 3 characters skips
            // both, and a blank value skips both and also gets its blank message.
            if (exch == "NSE")
            {
                if (!GenericMethods.IsNumeric(orderno))
                {
                    sbErrorReport.Append("OrderNo is Invalid | ");
                    bReturn = false;
                }

                // The numeric check and the 17-character check both run, so a long non-numeric
                // order number gets two messages.
                if (orderno.Length > 17)
                {
                    sbErrorReport.Append("Order No cannot be greater than 17 characters | ");
                    bReturn = false;
                }
            }

            // For BSE the bid ID may be at most 16 characters and must pass
            // GenericMethods.IsNumeric, and the order number is not checked.
            if (exch == "BSE")
            {
                if (bid.Length > 16)
                {
                    sbErrorReport.Append("Bid Id cannot be greater than 16 characters | ");
                    bReturn = false;
                }


                if (!GenericMethods.IsNumeric(bid))
                {
                    sbErrorReport.Append("Bid Id is Invalid | ");
                    bReturn = false;
                }
            }

            if (quantity.Length == 0)
            {
                sbErrorReport.Append("Alloted Qty is blank | ");
                bReturn = false;
            }
            else if (!GenericMethods.IsNumeric(quantity))
            {
                sbErrorReport.Append("Alloted Qty is Invalid | ");
                bReturn = false;
            }

            double dPrice = 0;

            // Allotted price here allows a wider range than the application path: at most 14
            // characters in total and at most 12 before the dot. "123456789012.50" (15 characters)
            // fails the length check, while "123456789012.5" passes both the length and the dot
            // checks.
            if (aprice.Length == 0)
            {
                sbErrorReport.Append("Allotment Price is blank | ");
                bReturn = false;
            }
            else if (Double.TryParse(aprice, out dPrice))
            {
                if (dPrice >= 0)
                {
                    if (aprice.Length > 14)
                    {
                        sbErrorReport.Append("Allotment Price should be in 12,2 decimal format | ");
                        bReturn = false;
                    }
                    else if (!GenericMethods.IsDecimalDigits(dPrice, 2))
                    {
                        sbErrorReport.Append("Allotment Price should have max 2 decimals | ");
                        bReturn = false;
                    }
                    else
                    {
                        if (aprice.IndexOf(".") != -1)
                        {
                            int iBeforeDecimal = aprice.IndexOf(".");
                            if (iBeforeDecimal > 12)
                            {
                                sbErrorReport.Append("Allotment Price should have max 12 digit before decimal | ");
                                bReturn = false;
                            }
                        }
                    }
                }
                else
                {
                    sbErrorReport.Append("Allotment Price can not be less than or equal zero | ");
                    bReturn = false;
                }
            }
            else
            {
                sbErrorReport.Append("Allotment Price contains invalid characters | ");
                bReturn = false;
            }
            return bReturn;
        }
    }
}
