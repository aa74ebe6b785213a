/*
 * Validates rows of an uploaded bond allocation sheet, stages the rows that pass in a MySQL table,
 * runs a stored procedure on them, and returns a table of per-row error messages. SaveUploadedData
 * creates the per-thread error table and a transaction ID, then calls UploadAllocation.
 * UploadAllocation sends each row through ValidateDetails, which records failures in that table,
 * and copies the passing rows into the staging table. The procedure's error log is then merged
 * with the validation errors. The two ThreadStatic fields carry state between these methods on the
 * calling thread, so SaveUploadedData must create the error table before any row is validated.
 */
using System;
using System.Data;
using MySqlConnector;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using System.Text;

namespace LORVETRO.IPOBL
{
    public class ImportBondTransactionAllocation
    {
        #region data members
        /// <summary>
        /// Each thread gets its own copy, so concurrent uploads on different threads keep separate
        /// messages. ValidateErrorUploadDetails rebuilds it for every row, and ValidateDetails
        /// reads it immediately afterwards.
        /// </summary>
        [ThreadStatic]
        static StringBuilder sbErrorReport = null;
        /// <summary>
        /// Per-thread table of rejected rows. It is recreated at the start of every
        /// SaveUploadedData call, and ValidateDetails adds to it.
        /// </summary>
        [ThreadStatic]
        static DataTable dtUploadResult;
        #endregion
        /// <summary>
        /// Returns a response whose dataset always holds exactly one table with the columns
        /// ApplicationNo, ClientCode and ErrorMessage. That table collects both validation failures
        /// and rows returned by the error-log procedure. ResponseStatus is set to false only when
        /// UploadAllocation returns null.
        /// </summary>
        public static GenericResponse SaveUploadedData(DataTable dtDetails, AdminUser objUser, string strIPOCode)
        {
            GenericResponse objResponse = new GenericResponse();
            DataSet dsResultSet = new DataSet();
            string strBranchWebAdminConn = string.Empty;
            
            #region Create datatable to save errorlog if found during validation
            // This must run before UploadAllocation, because ValidateDetails adds rows to this
            // table on the same thread.
            dtUploadResult = new DataTable();
            dtUploadResult.Columns.Add(new DataColumn("ApplicationNo", typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn("ClientCode", typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn("ErrorMessage", typeof(string)));
            #endregion

            strBranchWebAdminConn = objUser.UserInfo.WEBADMINConString;
            string strEnteredBy = objUser.UserId;
            // The ID is the user ID, an underscore and a 14-digit
            // day-month-year-hour-minute-second stamp, so two uploads by one user within the same
            // second get the same ID. It tags the staged rows and is passed to both procedures to
            // select them.
            string strTransactionID = objUser.UserId + "_" + System.DateTime.Now.ToString("ddMMyyyyHHmmss");

            dsResultSet = UploadAllocation(strBranchWebAdminConn, dtDetails, strTransactionID, strEnteredBy, strIPOCode);
            if (dsResultSet != null && dsResultSet.Tables.Count > 0)
            {
                // Table index 1 of the error-log procedure's result is taken as its error rows.
                // Merge matches them to the validation rows by column name. When no row passed
                // validation, the returned DataSet has no tables and this block is skipped.
                if (dsResultSet.Tables[1].Rows.Count > 0)
                {
                    dtUploadResult.Merge(dsResultSet.Tables[1]);
                }
            }
            else if (dsResultSet == null)
            {
                // A null result comes from the catch block in UploadAllocation, where the
                // exception has already been logged.
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }

            dsResultSet = new DataSet();
            dsResultSet.Tables.Add(dtUploadResult);
            objResponse.ResponseDataset = dsResultSet;

            return objResponse;
        }
        /// <summary>
        /// Rows that pass validation are bulk-copied into tbl_BondBulkImportTranstionAllocation.
        /// stp_BondBulkUploadTransAllocation is then called to process them, and
        /// stp_BondGetAllocationErrorLogs fills the result. If no rows pass, nothing is sent to the
        /// database and an empty DataSet with no tables is returned. Exceptions thrown by the bulk
        /// copy are outside the try block and reach the caller.
        /// </summary>
        public static DataSet UploadAllocation(string strNetNetAdminConn, DataTable dtDetails, string strTransactionID, string strEnteredBy, string strIPOCode)
        {
            DataSet dsResult = new DataSet();

            DataTable dtTable = new DataTable();
            DataRow drNewRow = null, dr = null;

            #region Columns to be uploaded
            // Column order matters: the bulk copy mappings below use these ordinals, and the
            // source columns 0 to 8 are read by position.
            dtTable.Columns.Add(new DataColumn("sTransactionId", typeof(string)));
            dtTable.Columns.Add(new DataColumn("sExchIPOCode", typeof(string)));
            dtTable.Columns.Add(new DataColumn("sIPOCode", typeof(string)));
            dtTable.Columns.Add(new DataColumn("nApplicationNo", typeof(long)));
            dtTable.Columns.Add(new DataColumn("sSeriesName", typeof(string)));
            dtTable.Columns.Add(new DataColumn("nAppliedQty", typeof(int)));
            dtTable.Columns.Add(new DataColumn("sClientCode", typeof(string)));
            dtTable.Columns.Add(new DataColumn("nAllotedQty", typeof(int)));
            dtTable.Columns.Add(new DataColumn("nAllotedPrice", typeof(double)));
            dtTable.Columns.Add(new DataColumn("nRefundAmount", typeof(double)));
            dtTable.Columns.Add(new DataColumn("sEnteredBy", typeof(string)));
            #endregion

            int i = dtDetails.Rows.Count;

            for (int j = 0; j < i; j++)
            {
                dr = dtDetails.Rows[j];

                // Conversions below run only on rows that passed ValidateDetails, which has
                // already checked that the numeric fields are present and numeric.
                if (ValidateDetails(dr, strIPOCode))
                {
                    drNewRow = dtTable.NewRow();

                    drNewRow[0] = strTransactionID;
                    drNewRow[1] = dr[0].ToString().Trim();
                    drNewRow[2] = dr[1].ToString().Trim();
                    drNewRow[3] = Convert.ToInt64(dr[2].ToString().Trim());
                    drNewRow[4] = dr[3].ToString().Trim();
                    drNewRow[5] = Convert.ToInt32(dr[4].ToString().Trim());
                    drNewRow[6] = dr[5].ToString().Trim();
                    drNewRow[7] = Convert.ToInt32(dr[6].ToString().Trim());

                    // Price and refund are optional in validation, so a blank value is stored as
                    // database NULL rather than parsed.
                    if (dr[7].ToString().Trim().Length == 0)
                        drNewRow[8] = DBNull.Value;
                    else
                        drNewRow[8] = Convert.ToDouble(dr[7].ToString().Trim());

                    if (dr[8].ToString().Trim().Length == 0)
                        drNewRow[9] = DBNull.Value;
                    else
                        drNewRow[9] = Convert.ToDouble(dr[8].ToString().Trim());

                    drNewRow[10] = strEnteredBy;

                    dtTable.Rows.Add(drNewRow);
                }
            }

            if (dtTable.Rows.Count > 0)
            {
                MySqlBulkCopy objBulkCopy = new MySqlBulkCopy(new MySqlConnection(strNetNetAdminConn));
                objBulkCopy.DestinationTableName = "tbl_BondBulkImportTranstionAllocation";

                // Each ordinal maps to the destination column of the same name, so the staging
                // table's column names must match the database table.
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(0, dtTable.Columns[0].ColumnName));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(1, dtTable.Columns[1].ColumnName));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(2, dtTable.Columns[2].ColumnName));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(3, dtTable.Columns[3].ColumnName));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(4, dtTable.Columns[4].ColumnName));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(5, dtTable.Columns[5].ColumnName));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(6, dtTable.Columns[6].ColumnName));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(7, dtTable.Columns[7].ColumnName));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(8, dtTable.Columns[8].ColumnName));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(9, dtTable.Columns[9].ColumnName));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(10, dtTable.Columns[10].ColumnName));

                // Zero removes the time limit, so large uploads are not cut off. The command below
                // uses the same setting.
                objBulkCopy.BulkCopyTimeout = 0;
                objBulkCopy.WriteToServer(dtTable);
                objBulkCopy = null;

                MySqlConnection sqlCon = null;
                MySqlCommand sqlCmd = null;
                MySqlDataAdapter sqlAdp = null;

                try
                {
                    string strSqlQry = string.Empty;
                    // Both procedures take the same transaction ID and user, which select only
                    // this upload's staged rows.
                    strSqlQry = "CALL stp_BondBulkUploadTransAllocation(@TransactionId, @EnteredBy)";

                    sqlCon = new MySqlConnection(strNetNetAdminConn);
                    sqlCon.Open();

                    sqlCmd = new MySqlCommand(strSqlQry, sqlCon);
                    sqlCmd.CommandTimeout = 0;
                    sqlCmd.Parameters.AddWithValue("@TransactionId", (object)strTransactionID ?? DBNull.Value);
                    sqlCmd.Parameters.AddWithValue("@EnteredBy", (object)strEnteredBy ?? DBNull.Value);
                    sqlCmd.ExecuteNonQuery();

                    #region Get Error Log Details if any
                    // The command is reused with its parameters still bound, so only the text
                    // changes before the adapter fills dsResult.
                    strSqlQry = "CALL stp_BondGetAllocationErrorLogs(@TransactionId, @EnteredBy)";

                    sqlCmd.CommandType = CommandType.Text;
                    sqlCmd.CommandText = strSqlQry;

                    sqlAdp = new MySqlDataAdapter(sqlCmd);
                    sqlAdp.Fill(dsResult);
                    #endregion
                }
                catch (Exception objException)
                {
                    // A null result tells SaveUploadedData to report message IPO11 instead of
                    // error rows.
                    dsResult = null;
                    ErrorLog.WriteLog("ImportTransactionAllocation.cs", "UploadAllocation", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, objException);
                }
                finally
                {
                    if (sqlAdp != null)
                        sqlAdp.Dispose();
                    // The connection is closed and disposed only when it is not already closed.
                    if (sqlCon != null && sqlCon.State != ConnectionState.Closed)
                    {
                        sqlCon.Close();
                        sqlCon.Dispose();
                    }
                }
            }
            return dsResult;
        }
        /// <summary>
        /// Wraps the field checks: on failure, it adds the application number (column 2), the
        /// client code (column 5) and the collected messages to dtUploadResult. The caller then
        /// skips the row.
        /// </summary>
        private static bool ValidateDetails(DataRow drUploadDetails, string strIPOCode)
        {
            bool returnValue = true;
            returnValue = ValidateErrorUploadDetails(drUploadDetails, strIPOCode);

            if (!returnValue)
            {
                DataRow drErrorRow = dtUploadResult.NewRow();

                drErrorRow["ApplicationNo"] = drUploadDetails[2].ToString();
                drErrorRow["ClientCode"] = drUploadDetails[5].ToString();
                drErrorRow["ErrorMessage"] = sbErrorReport.ToString();

                dtUploadResult.Rows.Add(drErrorRow);
            }

            return returnValue;
        }
        /// <summary>
        /// Every check runs even after one fails, so a row can collect several messages. Each
        /// message ends with " | ". For example, a row with a blank exchange code and a blank
        /// series gets "Exchange Bond Code is blank | Series Name is blank | ". Fields are read by
        /// position 0 to 8 and checked without trimming.
        /// </summary>
        private static bool ValidateErrorUploadDetails(DataRow drUploadDetails, string strIPOCode)
        {
            sbErrorReport = new StringBuilder(string.Empty);

            bool returnValue = true;

            string strExchIPOCode = drUploadDetails[0].ToString();
            string strIPOCodeTemp = drUploadDetails[1].ToString();
            string strApplicationNo = drUploadDetails[2].ToString();
            string strSeriesName = drUploadDetails[3].ToString();
            string strAppliedQty = drUploadDetails[4].ToString();
            string strClientCode = drUploadDetails[5].ToString();
            string strAllotedQty = drUploadDetails[6].ToString();
            string strAllotedPrice = drUploadDetails[7].ToString();//It is optional
            string strRefundAmt = drUploadDetails[8].ToString();

            if (strExchIPOCode.Length == 0)
            {
                sbErrorReport.Append("Exchange Bond Code is blank | ");
                returnValue = false;
            }
            if (strIPOCodeTemp.Length == 0)
            {
                sbErrorReport.Append("System Bond Code is blank | ");
                returnValue = false;
            }
            else if (strIPOCodeTemp.Length > 0 && strIPOCodeTemp != strIPOCode)
            {
                sbErrorReport.Append("System Bond Code is not equal to the selected Bond Code | ");
                returnValue = false;
            }
            if (strApplicationNo.Length == 0)
            {
                sbErrorReport.Append("Application No is blank | ");
                returnValue = false;
            }
            else if (!GenericMethods.IsNumeric(strApplicationNo))
            {
                sbErrorReport.Append("Application No contains invalid character | ");
                returnValue = false;
            }
            if (strSeriesName.Length == 0)
            {
                sbErrorReport.Append("Series Name is blank | ");
                returnValue = false;
            }
            if (strAppliedQty.Length == 0)
            {
                sbErrorReport.Append("Quantity per series is blank | ");
                returnValue = false;
            }
            else if (!GenericMethods.IsNumeric(strAppliedQty))
            {
                sbErrorReport.Append("Quantity per series is Invalid | ");
                returnValue = false;
            }
            if (strClientCode.Length == 0)
            {
                sbErrorReport.Append("Client Code is blank | ");
                returnValue = false;
            }
            if (strAllotedQty.Length == 0)
            {
                sbErrorReport.Append("Alloted Qty is blank | ");
                returnValue = false;
            }
            else if (!GenericMethods.IsNumeric(strAllotedQty))
            {
                sbErrorReport.Append("Alloted Qty is Invalid | ");
                returnValue = false;
            }

            double dbTemp = 0;
            // Allotted price is checked only when present. Zero is accepted, and negative values
            // reach the "less than" message. The checks run in order: total length, decimal
            // places, then digits before the point.
            if (strAllotedPrice.Length > 0)
            {
                if (double.TryParse(strAllotedPrice, out dbTemp))
                {
                    if (dbTemp >= 0)
                    {
                        // Nine characters fit six integer digits, a point and two decimals, as in
                        // "123456.78".
                        if (strAllotedPrice.Length > 9)
                        {
                            sbErrorReport.Append("Allotment Price should be in 6,2 decimal format | ");
                            returnValue = false;
                        }
                        else if (!GenericMethods.IsDecimalDigits(dbTemp, 2))
                        {
                            sbErrorReport.Append("Allotment Price should have max 2 decimals | ");
                            returnValue = false;
                        }
                        else
                        {
                            // This is the number of characters before the decimal point, or the
                            // whole length if there is none. For example, "1234567.8" passes the
                            // length check at 9 characters but gives 7 here and is rejected.
                            int iDecimalPoint = (strAllotedPrice.IndexOf(".") == -1) ? strAllotedPrice.Length : strAllotedPrice.IndexOf(".");
                            if (iDecimalPoint > 6)
                            {
                                sbErrorReport.Append("Allotment Price should have max 6 digit before decimal | ");
                                returnValue = false;
                            }
                        }
                    }
                    else
                    {
                        sbErrorReport.Append("Allotment Price can not be less than or equal zero | ");
                        returnValue = false;
                    }
                }
                else
                {
                    sbErrorReport.Append("Allotment Price contains invalid characters | ");
                    returnValue = false;
                }
            }
            // Refund amount follows the same pattern as the price but allows up to 21 characters
            // and has no separate integer-digit check.
            if (strRefundAmt.Length > 0)
            {
                if (double.TryParse(strRefundAmt, out dbTemp))
                {
                    if (dbTemp >= 0)
                    {
                        if (strRefundAmt.Length > 21)
                        {
                            sbErrorReport.Append("Refund Amt should be in 18,2 decimal format | ");
                            returnValue = false;
                        }
                        else if (!GenericMethods.IsDecimalDigits(dbTemp, 2))
                        {
                            sbErrorReport.Append("Refund Amt should have max 2 decimals | ");
                            returnValue = false;
                        }
                    }
                    else
                    {
                        sbErrorReport.Append("Refund Amt can not be less than or equal zero | ");
                        returnValue = false;
                    }
                }
                else
                {
                    sbErrorReport.Append("Refund Amt contains invalid characters | ");
                    returnValue = false;
                }
            }

            return returnValue;
        }
    }
}
