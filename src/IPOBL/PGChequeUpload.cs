/*
 * Imports cheque detail rows from an uploaded table into the database and returns a table of
 * per-row errors. UploadDetails first builds the error table. It then checks each input row with
 * ValidateImportDetails, which writes a failing row's messages into that table and lets valid rows
 * through to a staging table. Valid rows are bulk-copied to tbl_IPOBulkPGChequeDetails, all tagged
 * with one import id, and stp_IPOUploadPGChequeDetails is then called with that id. Rows the
 * procedure returns are merged into the same error table. That table is returned as the only table
 * in the response dataset and is recreated at the start of each call.
 */
using System;
using System.Text;
using System.Data;
using MySqlConnector;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using LORVETRO.RMSComp;

namespace LORVETRO.IPOBL
{
    public class PGChequeUpload
    {
        #region "Member Variables"

        /// <summary>
        /// Input rows are read by position, so the nine fields must appear in the order given by
        /// the idxCSVCol constants below.
        /// </summary>
        public const int TotalColumn = 9; //Total Columns to be uploaded in file

        //DataTable Column Constants
        private const string DBColImportId              = "sImportTransId";
        private const string DBColMemberId              = "sLoginGroupId";
        private const string DBColClientId              = "sLoginUserId";
        private const string DBColIPOCode               = "sIPOCode";
        private const string DBColApplicationNo         = "nApplicationNo";
        private const string DBColBankName              = "sChequeBankBranch";
        private const string DBColChequeBranch          = "sChequeBankBranch1";
        private const string DBColChequeDate            = "dtChequeDate";
        private const string DBColChequeNo              = "sChequeNo";
        private const string DBColMICRCode              = "sChequeMICRNo";
        private const string DBColEnteredBy             = "sEnteredBy";
        private const string DBColErrorText             = "sErrorText";

        /// <summary>
        /// Collects rows rejected by validation and rows returned by the procedure.
        /// CreateErrorLogTable replaces it at the start of each UploadDetails call, and it is what
        /// the caller receives.
        /// </summary>
        protected DataTable dtUploadResult;

        /// <summary>
        /// Column names of the returned error table. ErrorMessage is also read from the procedure's
        /// first result table, and Merge lines that table's columns up with these by name.
        /// </summary>
        public const string ErrorColApplicationNo       = "ApplicationNo";
        public const string ErrorColIPOCode             = "IPOCode";
        public const string ErrorColLoginGroupId        = "sLoginGroupId";
        public const string ErrorColLoginUserId         = "sLoginUserId";
        public const string ErrorColMessage             = "ErrorMessage";


        /// <summary>
        /// Positions of the fields in each input row, 0 to 8.
        /// </summary>
        private const int idxCSVColMemberId = 0; //Group Id
        private const int idxCSVColClientId = 1; //User Id
        private const int idxCSVColIPOCode  = 2;
        private const int idxCSVColApplicationNo = 3;
        private const int idxCSVColBankName  = 4;
        private const int idxCSVColChequeBranch = 5;
        private const int idxCSVColChequeDate  = 6;
        private const int idxCSVColChequeNo  = 7;
        private const int idxCSVColMICRCode  = 8;

        /// <summary>
        /// Maximum lengths enforced by ValidateImportDetails. For example, an 11-character group id
        /// exceeds iDBColMemberId of 10, so the row is rejected.
        /// </summary>
        private const int iDBColMemberId  = 10;
        private const int iDBColClientId  = 10;
        private const int iDBColIPOCode  = 15;
        private const int iDBColApplicationNo  = 10;
        private const int iDBColBankName  = 100;
        private const int iDBColChequeBranch  = 40;
        private const int iDBColChequeDate  = 10;
        private const int iDBColChequeNo  = 6;
        private const int iDBColMICRCode  = 15;

        private string strConnection         = string.Empty;

        /// <summary>
        /// Holds the messages for the row being validated; replaced at the start of each
        /// ValidateImportDetails call.
        /// </summary>
        protected StringBuilder             sbErrorReport               = null;

        #endregion "Member Variables"

        public PGChequeUpload(string strConnString)
        {
            strConnection = strConnString;
        }

        #region "Public Methods"

        public GenericResponse UploadDetails(DataTable dtDetails, AdminUser objUser)
        {
            GenericResponse objGResp = new GenericResponse();
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            DataRow drNew = null;

            // One import id for the whole batch: the user's unique id, an underscore, and a
            // 14-digit timestamp to the second. It tags every staged row and is passed to the
            // procedure to identify the batch.
            string strRandomNumber = objUser.UserUniqueId + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss");

            // The column order here differs from the input order (user id comes before group id).
            // This does not matter, because the bulk copy mappings below look each column up by
            // name.
            dt.Columns.Add(new DataColumn(DBColImportId, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColClientId, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColMemberId, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColIPOCode, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColApplicationNo, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColBankName, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColChequeBranch, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColChequeDate, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColChequeNo, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColMICRCode, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));

            // Must run before the loop, because ValidateImportDetails adds rejected rows to
            // dtUploadResult.
            CreateErrorLogTable();

            int iCount = dtDetails.Rows.Count;
            DataRow dr = null;
            for (int i = 0; i < iCount; i++)
            {
                dr = dtDetails.Rows[i];
                // Invalid rows are left out of the staging table; their errors are already in
                // dtUploadResult.
                if (ValidateImportDetails(dr))
                {
                    drNew = dt.NewRow();
                    drNew[DBColImportId] = strRandomNumber;
                    drNew[DBColMemberId] = dr[idxCSVColMemberId];
                    drNew[DBColClientId] = dr[idxCSVColClientId];
                    drNew[DBColIPOCode] = dr[idxCSVColIPOCode];
                    drNew[DBColApplicationNo] = dr[idxCSVColApplicationNo];
                    // The bank name is stored upper-cased, and the cheque date, already accepted
                    // by IsDate during validation, is reformatted by DateConvForSQL with "/" as
                    // the separator.
                    drNew[DBColBankName] = dr[idxCSVColBankName].ToString().ToUpper();
                    drNew[DBColChequeBranch] = dr[idxCSVColChequeBranch];
                    drNew[DBColChequeDate] = IPOCommonMethods.DateConvForSQL(dr[idxCSVColChequeDate].ToString(), "/");
                    drNew[DBColChequeNo] = dr[idxCSVColChequeNo];
                    drNew[DBColMICRCode] = dr[idxCSVColMICRCode];
                    drNew[DBColEnteredBy] = objUser.UserUniqueId;
                    dt.Rows.Add(drNew);
                }
            }
            // With no valid rows, nothing is staged and the procedure is not called, so only
            // validation errors are returned.
            if (dt.Rows.Count > 0)
            {
                // The bulk copy runs outside the try below, so an exception here reaches the
                // caller instead of producing message IPO11.
                MySqlBulkCopy sbc = new MySqlBulkCopy(new MySqlConnection(strConnection));
                sbc.DestinationTableName = "tbl_IPOBulkPGChequeDetails";
                sbc.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf(DBColImportId), DBColImportId));
                sbc.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf(DBColMemberId), DBColMemberId));
                sbc.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf(DBColClientId), DBColClientId));
                sbc.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf(DBColIPOCode), DBColIPOCode));
                sbc.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf(DBColApplicationNo), DBColApplicationNo));
                sbc.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf(DBColBankName), DBColBankName));
                sbc.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf(DBColChequeBranch), DBColChequeBranch));
                sbc.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf(DBColChequeDate), DBColChequeDate));
                sbc.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf(DBColChequeNo), DBColChequeNo));
                sbc.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf(DBColMICRCode), DBColMICRCode));
                sbc.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dt.Columns.IndexOf(DBColEnteredBy), DBColEnteredBy));
                // A timeout of 0 lets the bulk copy, and the procedure call below, run without a
                // time limit.
                sbc.BulkCopyTimeout = 0;
                sbc.WriteToServer(dt);
                sbc = null;
                MySqlConnection objConn = null;
                MySqlCommand cmdInsertTemp = null;
                MySqlDataAdapter adp = null;
                try
                {
                    // The procedure's result sets are loaded into ds; its first table is then read
                    // below as rows to report back to the caller.
                    string strProc = "CALL stp_IPOUploadPGChequeDetails(@ImportTransId, @EnteredBy)";
                    objConn = new MySqlConnection(strConnection);
                    objConn.Open();
                    cmdInsertTemp = new MySqlCommand(strProc, objConn);
                    cmdInsertTemp.Parameters.AddWithValue("@ImportTransId", (object)strRandomNumber ?? DBNull.Value);
                    cmdInsertTemp.Parameters.AddWithValue("@EnteredBy", (object)objUser.UserUniqueId ?? DBNull.Value);
                    cmdInsertTemp.CommandTimeout = 0;
                    adp = new MySqlDataAdapter(cmdInsertTemp);
                    adp.Fill(ds);
                }
                catch (Exception objE)
                {
                    // On any exception the response is marked failed with IPO11 and the exception
                    // is logged. The method then goes on to return whatever dtUploadResult holds.
                    objGResp.ResponseStatus = false;
                    objGResp.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
                    ErrorLog.WriteLog("PGChequeUpload.cs", "UploadDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, objE);
                }
                finally
                {
                    if (adp != null)
                        adp.Dispose();

                    // The adapter is disposed whenever it was created; the connection is closed
                    // and disposed only if it is not already closed.
                    if (objConn != null && objConn.State != ConnectionState.Closed)
                    {
                        objConn.Close();
                        objConn.Dispose();
                    }
                }
            }
            // A single-row result whose ErrorMessage is "NO RECORDS FOUND TO IMPORT" (ignoring
            // case and surrounding spaces) is dropped. Any other non-empty first table is merged,
            // with columns matched by name.
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count == 1)
                        {
                            if (ds.Tables[0].Rows[0][ErrorColMessage].ToString().Trim().ToUpper() != "NO RECORDS FOUND TO IMPORT")
                            {
                                dtUploadResult.Merge(ds.Tables[0]);
                            }
                        }
                        else
                        {
                            dtUploadResult.Merge(ds.Tables[0]);
                        }
                    }
                }
            }
            // A fresh DataSet receives dtUploadResult, which is created on each call and so
            // belongs to no other dataset yet.
            ds = new DataSet();
            ds.Tables.Add(dtUploadResult);
            objGResp.ResponseDataset = ds;
            return objGResp;
        }
        #endregion "Public Methods"

        #region "Methods"

        /// <summary>
        /// Builds the five-column error table. ValidateImportDetails fills only ApplicationNo,
        /// IPOCode and ErrorMessage, while the login id columns can be filled by merged procedure
        /// rows.
        /// </summary>
        private void CreateErrorLogTable()
        {
            dtUploadResult = new DataTable();
            dtUploadResult.Columns.Add(new DataColumn(ErrorColApplicationNo, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColIPOCode, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColLoginGroupId, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColLoginUserId, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColMessage, typeof(string)));
        }

        /// <summary>
        /// Runs every check on the row without stopping at the first failure, so one row can
        /// collect several messages, each ending in "|". For example, an empty application no and
        /// an empty cheque no give "Application No not provided | Cheque No not provided | ". A
        /// failing row is added to dtUploadResult and false is returned.
        /// </summary>
        protected bool ValidateImportDetails(DataRow drImportDetails)
        {
            sbErrorReport = new StringBuilder(string.Empty);
            bool flg = true;
            DateTime dt= new DateTime();

            
            // Length checks come first, then required-field checks. A value can fail at most one
            // of the two, since an empty value is never too long.
            if (drImportDetails[idxCSVColMemberId].ToString().Length > iDBColMemberId)
            {
                sbErrorReport.Append("Group Id should not be more than " + iDBColMemberId + " characters  | ");
                flg = false;
            }
            if (drImportDetails[idxCSVColClientId].ToString().Length > iDBColClientId)
            {
                sbErrorReport.Append("User Id should not be more than " + iDBColClientId + " characters  | ");
                flg = false;
            }           
            if (drImportDetails[idxCSVColIPOCode].ToString().Length > iDBColIPOCode)
            {
                sbErrorReport.Append("IPO Code should not be more than " + iDBColIPOCode + " characters  | ");
                flg = false;
            }
            if (drImportDetails[idxCSVColApplicationNo].ToString().Length > iDBColApplicationNo)
            {
                sbErrorReport.Append("Application No should not be more than " + iDBColApplicationNo + " characters  | ");
                flg = false;
            }            
            if (drImportDetails[idxCSVColBankName].ToString().Length > iDBColBankName)
            {
                sbErrorReport.Append("Bank Name should not be more than " + iDBColBankName + " characters  | ");
                flg = false;
            }
            if (drImportDetails[idxCSVColChequeBranch].ToString().Length > iDBColChequeBranch)
            {
                sbErrorReport.Append("Cheque Branch should not be more than " + iDBColChequeBranch  + " characters  | ");
                flg = false;
            }          
            if (drImportDetails[idxCSVColChequeDate].ToString().Length > iDBColChequeDate)
            {
                sbErrorReport.Append("Cheque Date should not be more than " + iDBColChequeDate + " characters  | ");
                flg = false;
            }
            if (drImportDetails[idxCSVColChequeNo].ToString().Length > iDBColChequeNo)
            {
                sbErrorReport.Append("Cheque No should not be more than " + iDBColChequeNo + " characters  | ");
                flg = false;
            }
            if (drImportDetails[idxCSVColMICRCode].ToString().Length > iDBColMICRCode)
            {
                sbErrorReport.Append("MICR Code should not be more than " + iDBColMICRCode + " characters  | ");
                flg = false;
            }       
            if (drImportDetails[idxCSVColMemberId].ToString().Length == 0)
            {
                sbErrorReport.Append("Group Id not provided | ");
                flg = false;
            }
            if (drImportDetails[idxCSVColClientId].ToString().Length == 0)
            {
                sbErrorReport.Append("User Id not provided | ");
                flg = false;
            }
            if (drImportDetails[idxCSVColIPOCode].ToString().Length == 0)
            {
                sbErrorReport.Append("IPO Code not provided | ");
                flg = false;
            }
            // Format checks run only when the value is present, so an empty field yields only its
            // "not provided" message.
            if (drImportDetails[idxCSVColApplicationNo].ToString().Length == 0)
            {
                sbErrorReport.Append("Application No not provided | ");
                flg = false;
            }
            else if (!GenericMethods.IsNumeric(drImportDetails[idxCSVColApplicationNo].ToString()))
            {
                sbErrorReport.Append("ApplicationNo contains invalid character | ");
                flg = false;
            }
            if (drImportDetails[idxCSVColBankName].ToString().Length == 0)
            {
                sbErrorReport.Append("Bank Name not provided  | ");
                flg = false;
            }
            if (drImportDetails[idxCSVColChequeBranch].ToString().Length == 0)
            {
                sbErrorReport.Append("Cheque Branch not provided | ");
                flg = false;
            }

            if (drImportDetails[idxCSVColChequeDate].ToString().Length == 0)
            {
                sbErrorReport.Append("Cheque Date not provided | ");
                flg = false;
            }
            else if (!GenericMethods.IsDate(drImportDetails[idxCSVColChequeDate].ToString()))
            {
                sbErrorReport.Append("Cheque Date is not Valid | ");
                flg = false;
            }
            if (drImportDetails[idxCSVColChequeNo].ToString().Length == 0)
            {
                sbErrorReport.Append("Cheque No not provided | ");
                flg = false;
            }
            else if (!GenericMethods.IsNumeric(drImportDetails[idxCSVColChequeNo].ToString()))
            {
                sbErrorReport.Append("Cheque No contains invalid character |");
                flg = false;
            }
            // MICR code is optional: an empty value passes, and a present value must pass
            // IsNumeric.
            if (drImportDetails[idxCSVColMICRCode].ToString().Length > 0 && !GenericMethods.IsNumeric(drImportDetails[idxCSVColMICRCode].ToString()))
            {
                sbErrorReport.Append("MICR Code contains invalid character |");
                flg = false;
            }
           // The group and user id columns of the error row are left unset; only the application
           // no, IPO code and joined messages are recorded.
           if (!flg)
            {
                DataRow drErrorLog = dtUploadResult.NewRow();
                drErrorLog[ErrorColApplicationNo] = drImportDetails[idxCSVColApplicationNo].ToString();
                drErrorLog[ErrorColIPOCode] = drImportDetails[idxCSVColIPOCode].ToString();
                drErrorLog[ErrorColMessage] = sbErrorReport.ToString();
                dtUploadResult.Rows.Add(drErrorLog);
            }
            return flg;
        }
        #endregion  "Methods"
    }
}
