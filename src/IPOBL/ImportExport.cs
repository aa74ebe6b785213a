/*
 * Takes the rows of an uploaded sheet, validates each one, and loads the valid rows into a staging
 * table with MySqlBulkCopy. It then calls stored procedures that process the staged batch and
 * return its error logs. SaveUploadedData is the entry point: it picks exchange error codes or
 * city-bank mappings from the upload identifier, tags the batch with a transaction ID built from
 * the user ID and the current time, and joins the validation messages with the database error rows
 * into one table. Validation messages collect in thread-static fields, so SaveUploadedData must
 * create the result table on the same thread before any upload or validation method runs. Invalid
 * rows are reported and skipped, not staged.
 */
using System;
using System.Data;
using MySqlConnector;
using System.Text;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;

namespace LORVETRO.IPOBL
{
    /// <summary>
    /// Holds no instance state; every member is static and shares per-thread results through
    /// dtUploadResult and sbErrorReport.
    /// </summary>
    public class ImportExport
    {


        #region Declarations

        /// <summary>
        /// Table collecting the validation messages of the uploaded records (one for each thread, so that users uploading at once keep their own).
        /// </summary>
        /// <remarks></remarks>
        [ThreadStatic]
        private static DataTable dtUploadResult;

        /// <summary>
        /// This variable is used store the error/ success message for one record (one for each thread, as the table above).
        /// </summary>
        /// <remarks></remarks>
        [ThreadStatic]
        private static StringBuilder sbErrorReport = null;

        /// <summary>
        /// This is the column constant of the DB for the City Code column of the mapping
        /// </summary>
        /// <remarks></remarks>
        private const string DBColsLocationCode = "sCityCode";

        /// <summary>
        /// This is the column constant of the DB for Bank Code column of the mapping
        /// </summary>
        /// <remarks></remarks>
        private const string DBColsLocationBankCode = "sBankId";

        /// <summary>
        /// This is the column constant of the DB for Staus column of the mapping
        /// </summary>
        /// <remarks></remarks>
        private const string DBColsLocationBankStatus = "nStatus";

        /// <summary>
        /// This is the column constant of the DB for Mapping Type column of the mapping
        /// </summary>
        /// <remarks></remarks>
        private const string DBColsLocationBankMapping = "nMappingType";

        /// <summary>
        /// DB column containing data entered user's name
        /// </summary>
        private const string DBColEnteredBy = "sEnteredBy";

        /// <summary>
        /// This is the column constant of the DB for the Transaction Id column
        /// </summary>
        /// <remarks></remarks>
        private const string DBColTransactionId = "sTransactionId";        

        /// <summary>
        /// Header names of the uploaded location-bank sheet. Those rows are read by these names,
        /// while error-code uploads are read by column position.
        /// </summary>
        private const string CSVColsLocationBankCode = "Bank Code";

        private const string CSVColsLocationCode = "City Code";

        private const string CSVColsLocationBankStatus = "Status";

        private const string CSVColsLocationBankMapping = "Mapping Type";
       
        #endregion


        /// <summary>
        /// This method calls the other methods to process data on the basis of the identifiler passed.
        /// </summary>
        /// <param name="strUploadIdentifier"></param>
        /// <param name="dtDetails"></param>
        /// <param name="objUser"></param>
        /// <returns></returns>
        public static GenericResponse SaveUploadedData(string strUploadIdentifier, DataTable dtDetails, AdminUser objUser)
        {
            GenericResponse objResponse = new GenericResponse();
            DataSet dsResult = new DataSet();
            // Recreated on every call so the thread-static table never carries messages from an
            // earlier upload on the same thread.
            dtUploadResult = new System.Data.DataTable();
            dtUploadResult.Columns.Add(new DataColumn("ErrorMessage", typeof(string)));

            // The identifier is compared with the integer value of the UploadType member written
            // as a string, so it must be those digits exactly, with no padding. An identifier that
            // matches neither type skips both uploads and returns only the empty message table.
            if (strUploadIdentifier.Equals(((Convert.ToInt32(UploadType.UploadErrorCode)).ToString())))
            {
                string strNetNetAdminConn = objUser.UserInfo.WEBADMINConString;
                string strEnteredBy = objUser.UserId;
                // The transaction ID is the user ID, an underscore and 14 digits of day, month,
                // year, hour, minute and second. It is written with every staged row and passed to
                // the procedures along with the user.
                string strTransactionID = strEnteredBy + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss");
                dsResult = UploadExchErrorCode(strNetNetAdminConn, dtDetails, strUploadIdentifier, strTransactionID, strEnteredBy);
            }
            else if (strUploadIdentifier.Equals(((Convert.ToInt32(UploadType.UploadLocationBankMapping)).ToString())))
            {
                string strWAConnString = objUser.UserInfo.WEBADMINConString;
                string strEnteredBy = objUser.UserId;
                string strTransactionID = strEnteredBy + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss");
                // Only mapping uploads get a BankCode column, which ValidateDetails fills for
                // rejected rows.
                dtUploadResult.Columns.Add(new DataColumn("BankCode", typeof(string)));
                dsResult = UploadLocationBankMapping(objUser, strWAConnString, dtDetails, strUploadIdentifier, strTransactionID, strEnteredBy);
            }



            // Tables[1] is the second result set that the error-log procedure returned. Its rows
            // are appended after the validation messages, and Merge adds any columns the message
            // table lacks.
            if ((dsResult != null) && (dsResult.Tables.Count > 0))
            {
                if (dsResult.Tables[1].Rows.Count > 0)
                {
                    dtUploadResult.Merge(dsResult.Tables[1]);
                }
            }
            // Callers receive a dataset with exactly one table, the combined messages; the
            // procedure's own tables are not passed on.
            dsResult = new DataSet();
            dsResult.Tables.Add(dtUploadResult);
            objResponse.ResponseDataset = dsResult;

            return objResponse;

        }

        /// <summary>
        /// This method saves the "Exchange, Error Code" combinations to the DB
        /// </summary>
        /// <param name="strNetNetAdminConn"></param>
        /// <param name="dtDetails"></param>
        /// <param name="strUploadIdentifier"></param>
        /// <param name="strTransactionID"></param>
        /// <param name="strEnteredBy"></param>
        /// <returns></returns>
        public static DataSet UploadExchErrorCode(string strNetNetAdminConn, DataTable dtDetails, string strUploadIdentifier,
                                                    string strTransactionID, string strEnteredBy)
        {
            DataSet ds = new DataSet();
            DataTable dtErrorData = new DataTable();
            DataRow drErrorData = null;
            DataRow drUploadDetails = null;
            Int32 iCounter = 0;
            Int32 iRowCount = 0;

            // The column order matters, because the bulk-copy mappings below address these columns
            // by index 0 to 4.
            dtErrorData.Columns.Add(new DataColumn("sErrorCode", typeof(string)));
            dtErrorData.Columns.Add(new DataColumn("sErrorDescp", typeof(string)));
            dtErrorData.Columns.Add(new DataColumn("nExchangeID", typeof(int)));
            dtErrorData.Columns.Add(new DataColumn(DBColTransactionId, typeof(string)));
            dtErrorData.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));

            iRowCount = dtDetails.Rows.Count;

            for (iCounter = 0; iCounter < iRowCount; iCounter++)
            {
                drUploadDetails = dtDetails.Rows[iCounter];

                // ValidateDetails records rejected rows in dtUploadResult, and those rows are left
                // out of the staging table.
                if (ValidateDetails(drUploadDetails, strUploadIdentifier))
                {
                    drErrorData = dtErrorData.NewRow();
                   
                    // Source columns are positional: 0 is the exchange ID, 1 the error code and 2
                    // the description. The code and exchange are trimmed, but the description is
                    // copied as it is.
                    drErrorData[0] = drUploadDetails[1].ToString().Trim();//errorcode
                    drErrorData[1] = drUploadDetails[2];//descp
                    // The int conversion relies on the exchange text having passed the IsNumeric
                    // check in ValidateErrorUploadDetails.
                    drErrorData[2] = Convert.ToInt32(drUploadDetails[0].ToString().Trim());//exchangeid
                    drErrorData[3] = strTransactionID;
                    drErrorData[4] = strEnteredBy;

                    dtErrorData.Rows.Add(drErrorData);
                }
            }

            // With no valid rows nothing is written and an empty dataset is returned, which
            // SaveUploadedData treats as having no database messages.
            if (dtErrorData.Rows.Count > 0)
            {

                // The bulk copy sits outside the try block, so a failure while writing the staging
                // table propagates to the caller instead of producing the IPO11 message.
                MySqlConnection connBulkCopy = new MySqlConnection(strNetNetAdminConn);
                MySqlBulkCopy objBulkCopy = new MySqlBulkCopy(connBulkCopy);
                objBulkCopy.DestinationTableName = "tbl_IPOBulkErrorCode";

                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(0, "sErrorCode"));   // Error Code
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(1, "sErrorDescp"));   // Description
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(2, "nExchangeID"));   // ExchangeID
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(3, "sTransactionId"));   // TransactionID
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(4, "sEnteredBy"));   // Entered By

                // Transfer a batch of rows to the destination database
                objBulkCopy.BulkCopyTimeout = 0;
                // A timeout of 0 removes the time limit on the write, and the using block disposes
                // the bulk-copy connection once the write finishes.
                using (connBulkCopy)
                    objBulkCopy.WriteToServer(dtErrorData);

                objBulkCopy = null;

                MySqlConnection getConnection = null;
                MySqlCommand getCommand = null;
                MySqlDataAdapter getAdapter = null;
                try
                {
                    string sql_cmd = string.Empty;
                    // Runs only after the staging write and receives the same transaction ID and
                    // user that were written with the staged rows.
                    sql_cmd = "CALL stp_IPOBulkUploadErrorCode(@TransactionId, @EnteredBy)";
                    getConnection = new MySqlConnection(strNetNetAdminConn);
                    getConnection.Open();
                    getCommand = new MySqlCommand(sql_cmd, getConnection);
                    getCommand.Parameters.AddWithValue("@TransactionId", strTransactionID ?? string.Empty);
                    getCommand.Parameters.AddWithValue("@EnteredBy", strEnteredBy ?? string.Empty);
                    getCommand.CommandTimeout = 0;
                    getCommand.ExecuteNonQuery();

                    // Reuses the command and its two parameters, because the log procedure takes
                    // the same @TransactionId and @EnteredBy values. Fill adds each result set it
                    // returns as a table of ds.
                    sql_cmd = "CALL stp_IPOGetErrorLogs(@TransactionId, @EnteredBy)";                   
                    getCommand.CommandType = CommandType.Text;
                    getCommand.CommandText = sql_cmd;
                    getAdapter = new MySqlDataAdapter(getCommand);
                    getAdapter.Fill(ds);
                }
                catch (Exception e)
                {
                    LORVETRO.GenericBL.ErrorLog.WriteLog("ImportExport.cs", "UploadExchErrorCode", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, e);
                    // Rows.Add with a single value fills the first column, ErrorMessage, so IPO11
                    // appears alongside the validation messages. ds keeps whatever was filled
                    // before the failure.
                    dtUploadResult.Rows.Add(MsgManager.GetMsgCodeValue("IPO11"));
                }
                finally
                {
                    if (getAdapter != null)
                        getAdapter.Dispose();
                    // The connection is closed only if it got as far as opening; the adapter is
                    // disposed separately.
                    if (getConnection != null && getConnection.State != ConnectionState.Closed)
                    {
                        getConnection.Close();
                        getConnection.Dispose();
                    }
                }
            }

            return ds;
        }
      

        /// <summary>
        /// Upload City Bank Mapping
        /// </summary>
        /// <param name="objUser"></param>
        /// <param name="strWAConnection"></param>
        /// <param name="dtDetails"></param>
        /// <param name="strUploadIdentifier"></param>
        /// <param name="strTransactionId"></param>
        /// <param name="strEnteredBy"></param>
        /// <returns></returns>
        private static DataSet UploadLocationBankMapping(AdminUser objUser, string strWAConnection, DataTable dtDetails, string strUploadIdentifier, string strTransactionId, string strEnteredBy)
        {
            DataSet ds = new DataSet();
            DataTable dtLocationBankDetails = new DataTable();
            DataRow drLocationBankDetails = null;
            DataRow drUploadDetails = null;
            Int32 iCounter = 0;
            Int32 iRowCount = 0;

            // Columns here are matched by name, so the order of these Add calls does not affect
            // the bulk copy; IndexOf below resolves each position.
            dtLocationBankDetails.Columns.Add(new DataColumn(DBColTransactionId, typeof(string)));

            dtLocationBankDetails.Columns.Add(new DataColumn(DBColsLocationBankCode, typeof(string)));
            dtLocationBankDetails.Columns.Add(new DataColumn(DBColsLocationCode, typeof(string)));
            dtLocationBankDetails.Columns.Add(new DataColumn(DBColsLocationBankMapping, typeof(string)));
            dtLocationBankDetails.Columns.Add(new DataColumn(DBColsLocationBankStatus, typeof(string)));
            dtLocationBankDetails.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));
            iRowCount = dtDetails.Rows.Count;

            for (iCounter = 0; iCounter < iRowCount; iCounter++)
            {
                drUploadDetails = dtDetails.Rows[iCounter];

                // A rejected row gets a message row with its bank code in dtUploadResult and is
                // not staged.
                if (ValidateDetails(drUploadDetails, strUploadIdentifier))
                {
                    drLocationBankDetails = dtLocationBankDetails.NewRow();
                    drLocationBankDetails[DBColTransactionId] = strTransactionId;
                    // Values are copied untrimmed. Validation compared the trimmed mapping type
                    // and status, but the staged values keep any surrounding spaces.
                    drLocationBankDetails[DBColsLocationBankCode] = drUploadDetails[CSVColsLocationBankCode];
                    drLocationBankDetails[DBColsLocationCode] = drUploadDetails[CSVColsLocationCode];
                    drLocationBankDetails[DBColsLocationBankMapping] = drUploadDetails[CSVColsLocationBankMapping];
                    drLocationBankDetails[DBColsLocationBankStatus] = drUploadDetails[CSVColsLocationBankStatus];
                    drLocationBankDetails[DBColEnteredBy] = strEnteredBy;
                    dtLocationBankDetails.Rows.Add(drLocationBankDetails);
                }
            }

            // If every row is invalid, nothing is written and an empty dataset is returned.
            if (dtLocationBankDetails.Rows.Count > 0)
            {
                MySqlConnection connBulkCopy = new MySqlConnection(strWAConnection);
                MySqlBulkCopy objBulkCopy = new MySqlBulkCopy(connBulkCopy);
                objBulkCopy.DestinationTableName = "tbl_WABulkLocationBankMapping";

                // Each mapping finds the staging column's index by name and writes it to the
                // destination column of the same name.
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtLocationBankDetails.Columns.IndexOf(DBColTransactionId), DBColTransactionId));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtLocationBankDetails.Columns.IndexOf(DBColsLocationBankCode), DBColsLocationBankCode));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtLocationBankDetails.Columns.IndexOf(DBColsLocationCode), DBColsLocationCode));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtLocationBankDetails.Columns.IndexOf(DBColsLocationBankMapping), DBColsLocationBankMapping));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtLocationBankDetails.Columns.IndexOf(DBColsLocationBankStatus), DBColsLocationBankStatus));
                objBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtLocationBankDetails.Columns.IndexOf(DBColEnteredBy), DBColEnteredBy));

                // Transfer a batch of rows to the destination database
                objBulkCopy.BulkCopyTimeout = 0;
                // The write has no time limit, the connection is disposed when it completes, and
                // errors here are not caught by the block below.
                using (connBulkCopy)
                    objBulkCopy.WriteToServer(dtLocationBankDetails);

                objBulkCopy = null;

                MySqlConnection getConnection = null;
                MySqlCommand getCommand = null;
                MySqlDataAdapter getAdapter = null;

                try
                {
                    // This procedure receives objUser.UserId, which SaveUploadedData also passes
                    // in as strEnteredBy.
                    string sql_cmd = "CALL stp_WAUploadLocationBankMapping(@TransactionId, @UserId)";
                    getConnection = new MySqlConnection(strWAConnection);
                    getConnection.Open();
                    getCommand = new MySqlCommand(sql_cmd, getConnection);
                    getCommand.Parameters.AddWithValue("@TransactionId", strTransactionId ?? string.Empty);
                    getCommand.Parameters.AddWithValue("@UserId", objUser.UserId ?? string.Empty);
                    getCommand.CommandTimeout = 0;
                    getCommand.ExecuteNonQuery();

                    sql_cmd = "CALL stp_WAGetMasterBankUploadErrorLogs(@TransactionId, @EnteredBy)";
                    getCommand.CommandType = CommandType.Text;
                    getCommand.CommandText = sql_cmd;
                    // The parameters are cleared and rebuilt because the log procedure names its
                    // user parameter @EnteredBy instead of @UserId.
                    getCommand.Parameters.Clear();
                    getCommand.Parameters.AddWithValue("@TransactionId", strTransactionId ?? string.Empty);
                    getCommand.Parameters.AddWithValue("@EnteredBy", strEnteredBy ?? string.Empty);
                    getAdapter = new MySqlDataAdapter(getCommand);
                    getAdapter.Fill(ds);
                }
                catch (Exception e)
                {
                    LORVETRO.GenericBL.ErrorLog.WriteLog("Upload.cs", "UploadLocationBankMapping", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, e);
                    // Relies on the dtUploadResult that SaveUploadedData set up. The message goes
                    // into the ErrorMessage column, and BankCode is left empty.
                    dtUploadResult.Rows.Add(MsgManager.GetMsgCodeValue("IPO11"));
                }
                finally
                {
                    if (getAdapter != null)
                        getAdapter.Dispose();
                    if (getConnection != null && getConnection.State != ConnectionState.Closed)
                    {
                        getConnection.Close();
                        getConnection.Dispose();
                    }
                }
            }

            return ds;
        }

        #region "Validation"

        /// <summary>
        /// This method is used to validate the details of an uploaded record
        /// </summary>
        /// <param name="drUploadDetails"></param>
        /// <param name="strUploadIdentifier"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        private static bool ValidateDetails(DataRow drUploadDetails, string strUploadIdentifier)
        {
            // Identifiers that match neither type leave this true, so every row passes.
            bool validateDetails = true;
            string strValidationMessage = string.Empty;
            if (strUploadIdentifier.Equals(((Convert.ToInt32(UploadType.UploadErrorCode)).ToString())))
            {
                // ValidateErrorUploadDetails rebuilds sbErrorReport for this row, and that builder
                // is read just below, so the two steps must stay in this order.
                validateDetails = ValidateErrorUploadDetails(drUploadDetails);

                if (!(validateDetails))
                {
                    // The error-code message row carries only ErrorMessage, because the table has
                    // no BankCode column for this upload type.
                    DataRow drResult = dtUploadResult.NewRow();
                    drResult["ErrorMessage"] = sbErrorReport.ToString();
                    dtUploadResult.Rows.Add(drResult);
                }
            }
            else if (strUploadIdentifier.Equals(((Convert.ToInt32(UploadType.UploadLocationBankMapping)).ToString())))
            {
                strValidationMessage = ValidateLocationBankMapping(drUploadDetails);
                // Any non-empty message rejects the row; the validator returns an empty string
                // when every check passes.
                if (strValidationMessage.Trim().Length > 0)
                {
                    validateDetails = false;

                    DataRow drResult = dtUploadResult.NewRow();
                    // BankCode is taken from the row's second column by position, while the
                    // validator reads the bank code by header name.
                    drResult["BankCode"] = drUploadDetails[1];
                    drResult["ErrorMessage"] = strValidationMessage;
                    dtUploadResult.Rows.Add(drResult);
                }
            }

            return validateDetails;
        }

        /// <summary>
        /// This method is used to validate the details for LocationBank Mapping
        /// </summary>
        /// <param name="drUploadDetails"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        private static string ValidateLocationBankMapping(DataRow drUploadDetails)
        {
            StringBuilder sbDetailsError = new StringBuilder(string.Empty);

            // City and bank codes are length-checked without trimming, so spaces count toward the
            // limits of 1 to 10 and 1 to 20 characters. Mapping type and status are trimmed before
            // they are compared.
            string strBankCode = drUploadDetails[CSVColsLocationBankCode].ToString();
            string strCode = drUploadDetails[CSVColsLocationCode].ToString();
            string strMappingType = Convert.ToString(drUploadDetails[CSVColsLocationBankMapping]);
            string strStatus = Convert.ToString(drUploadDetails[CSVColsLocationBankStatus]);

            //Validate City Code
            if (strCode.Length == 0)
                sbDetailsError.Append("City Code is not provided" + " | ");
            else if (strCode.Length > 10)
                sbDetailsError.Append("City Code" + " cannot be of more than " + 10 + " characters" + " | ");

            //Validate Bank ID
            if (strBankCode.Length == 0)
                sbDetailsError.Append("Bank Code is not provided" + " | ");
            else if (strBankCode.Length > 20)
                sbDetailsError.Append("Bank Code" + " cannot be of more than " + 20 + " characters" + " | ");

            // After trimming, the mapping type must be exactly 0, 1 or 2. For example, " 2 "
            // passes but "02" fails.
            if((!strMappingType.Trim().Equals("0"))
                && (!strMappingType.Trim().Equals("1")) && (!strMappingType.Trim().Equals("2")) )
            {
                sbDetailsError.Append("Mapping Type should be 0 or 1 or 2" + " | ");
            }

            // Status accepts only 0 or 1 after trimming.
            if ((!strStatus.Trim().Equals("0")) && (!strStatus.Trim().Equals("1")) )
            {
                sbDetailsError.Append("Status should be 0 or 1" + " | ");
            }

            // Every message ends with " | ". For example, a blank city code with status 3 gives
            // "City Code is not provided | Status should be 0 or 1 | ".
            return sbDetailsError.ToString();
        }

        /// <summary>
        /// This method is used to validate the details for Exchange Error Code Uploads
        /// </summary>
        /// <param name="drUploadDetails"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        private static bool ValidateErrorUploadDetails(DataRow drUploadDetails)
        {// 0 Exchange
            // 1 Error Code
            // 2 Error Description
            sbErrorReport = new StringBuilder(string.Empty);
            // sbErrorReport was replaced with a fresh builder just above, so only this row's
            // messages reach ValidateDetails.
            bool validateDetails = true;
            
            // Fields are read by position, 0 for the exchange and 1 for the error code; the
            // description in column 2 is not checked.
            string strExchange = drUploadDetails[0].ToString();
            string strErrorCode = drUploadDetails[1].ToString();

            //Validate Exchange ID
            if (!GenericMethods.IsNumeric(strExchange.Trim()))
            {
                // Messages are appended with no separator, so a row failing both checks reports
                // "Exchange ID invalidError Code is blank".
                sbErrorReport.Append("Exchange ID invalid");
                validateDetails = false;
            }
            // The length check uses the untrimmed code, while the exchange is trimmed before the
            // numeric test.
            if (strErrorCode.Length == 0)
            {
                sbErrorReport.Append("Error Code is blank");
                validateDetails = false;
            }
       
            // Both checks always run, so one row can carry both messages.
            return validateDetails;
        }

        #endregion

    }
}
