/*
 * Takes rows already split from a delimited upload, checks each against length, presence and
 * number rules, and loads the accepted rows into a staging table for one of three layouts: PI,
 * regular bid, or OFS. For each call, one generated import id is stamped on every accepted row.
 * Those rows are bulk-copied in one batch, and then two stored procedures run with that id and the
 * user: the first processes the batch and the second returns its error rows. The validators write
 * rejected rows into the inherited dtUploadResult, and the import methods merge the procedure
 * errors into the same table. That one table is returned to the caller in a fresh DataSet, so
 * error table setup, validation, bulk copy, procedures and merge must run in that order.
 */
using System;
using System.IO;
using System.Data;
using MySqlConnector;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using LORVETRO.GenericBL;
using LORVETRO.UserBL;

namespace LORVETRO.IPOBL
{
    /// <summary>
    /// Exchange-specific implementation of the import and export overrides. It reads and writes
    /// inherited members not declared here: strConnection, the two delimiter fields, sbErrorReport,
    /// dtUploadResult and the ErrorCol* column names. Because sbErrorReport and dtUploadResult live
    /// on the instance, one object carries state across the rows of a call. Two imports running at
    /// once on the same instance would mix their error rows.
    /// </summary>
    public class BSE : Exchange
    {
        #region Constructor

        /// <summary>
        /// Only stores settings. No connection is opened here; each import method creates its own
        /// connections from strConnection when it reaches the database step.
        /// </summary>
        public BSE(string strConnString)
        {
            // Kept on the instance and used to build a new MySqlConnection for the bulk copy and
            // another for the stored procedure calls, each time an import method runs.
            strConnection = strConnString;

            // Convert.ToChar must turn the configured value into a single character, so the
            // setting has to hold exactly one character or construction throws.
            strImportDelimiter = Convert.ToChar(IPOConfigManager.IPO_BSE_FILESEPERATOR);
            // The OFS delimiter is read from a separate setting, so the OFS layout can be split on
            // a different character from the PI and regular layouts.
            strImportOFSDelimiter = Convert.ToChar(IPOConfigManager.OFS_BSE_EXPORTSEPERATOR);
        }

        #endregion Constructor

        #region Public Variables

        // BSE Import excel constant variables
        public const int TotalColumnS = 19;

        //Receipt File
        public const int TotalColumnF = 20;
        /// <summary>
        /// The PI layout has 20 columns, positions 0 to 19. Position 19 is the error text that the
        /// PI validator reads when iFailSuBid is 1 or 4.
        /// </summary>
        public const int TotalColumnPIF = 20;

        /// <summary>
        /// The OFS layout without error text has 10 columns, positions 0 to 9, running from
        /// idxCSVColOFSSymbol to idxCSVColOFSActionCode.
        /// </summary>
        public const int TotalColumnOFS_S = 10;
        /// <summary>
        /// The OFS layout with error text has one more column, at idxCSVColOFSErrorText = 10,
        /// giving 11 columns.
        /// </summary>
        public const int TotalColumnOFS_F = 11;
        #endregion Public Variables

        #region BSE Import

        #region Indexes
        
        private const string DBColImportTransId = "sImportTransId";
        /// <summary>
        /// Each name does two jobs: it is the column name in the in-memory DataTable and also the
        /// destination column in the bulk copy mappings. Renaming one therefore changes both sides,
        /// and the staging table must have a column with the same name.
        /// </summary>
        private const string DBColSymbol = "sSymbol";
        private const string DBColApplicationNo = "sApplicationNo";
        private const string DBColClientType = "sClientType";
        private const string DBColClientName = "sClientName";
        private const string DBColDepositoryName = "sDepositoryName";
        private const string DBColDPID = "sDPID";
        private const string DBColBeneficiaryId = "sBeneficiaryId";
        private const string DBColQty = "sQty";
        private const string DBColCutOffFlag = "sCutOffFlag";
        private const string DBColPrice = "sPrice";
        private const string DBColCheqRecFlag = "sCheqRecFlag";
        private const string DBColMarginAmount = "sMarginAmount";
        private const string DBColChequeNum = "sChequeNumber";
        private const string DBColPANNO = "sPANNO";
        private const string DBColBankName = "sBankName";
        private const string DBColLocation = "sLocation";
        private const string DBColAccountNo = "sAccountNo";
        private const string DBColBidId = "sBidId";
        private const string DBColActionCode = "sActionCode";        
        /// <summary>
        /// Despite the n prefix, this column is created as a string column in every import
        /// DataTable and holds objUser.UserUniqueId.
        /// </summary>
        private const string DBColEnteredBy = "nEnteredBy";
        /// <summary>
        /// Filled from the file only in the modes noted at each import method. Otherwise it is set
        /// to an empty string, so the column is never left DBNull for accepted rows.
        /// </summary>
        private const string DBColErrorText = "sErrorText";

        /// <summary>
        /// Used only by ImportTranstactionOFS. The PI and regular imports never add these columns
        /// to their DataTables.
        /// </summary>
        private const string DBColUCC = "sUCCCode";
        private const string DBColClientCPCode = "sClientCPCode";
        private const string DBColCustodianClearingCode = "sCustodianClearingCode";
        private const string DBColMargin = "sMargin";
        /// <summary>
        /// Unlike the string columns of the other layouts, these two are typed long and double in
        /// the OFS DataTable. The OFS import therefore converts quantity and price before assigning
        /// them.
        /// </summary>
        private const string DBColOFSQty = "nQty";
        private const string DBColOFSPrice = "nPrice";  

        // BSE Import CSV reference variables for Type S
        private const int idxCSVColSymbol = 0;
        /// <summary>
        /// These are zero-based positions in each input DataRow, shared by both
        /// ValidateImportDetails overloads and both non-OFS import methods. If the file's column
        /// order changes, these values must change with it, and validation and copying move
        /// together.
        /// </summary>
        private const int idxCSVColApplicationNo = 1;
        private const int idxCSVColClientType = 2;
        private const int idxCSVColClientName = 3;
        private const int idxCSVColDepositoryName = 4;
        private const int idxCSVColDPID = 5;
        private const int idxCSVColBeneficiaryId = 6;
        private const int idxCSVColQty = 7;
        private const int idxCSVColCutOffFlag = 8;
        private const int idxCSVColPrice = 9;
        private const int idxCSVColCheqRecFlag = 10;
        private const int idxCSVColMarginAmount = 11;
        private const int idxCSVColChequeNum = 12;
        private const int idxCSVColPANNO = 13;
        private const int idxCSVColBankName = 14;
        private const int idxCSVColLocation = 15;
        private const int idxCSVColAccountNo = 16;        
        private const int idxCSVColBidId = 17;
        private const int idxCSVColActionCode = 18;
        /// <summary>
        /// Read only when iFailSuBid selects error text: mode 4 for the regular import, and mode 1
        /// or 4 for the PI import. In other modes nothing reads position 19.
        /// </summary>
        private const int idxCSVColErrorText = 19;

        // DB column variables for Type S
        private const int iDBColSymbol = 10;
        /// <summary>
        /// These are the maximum character lengths enforced by the length checks, compared with
        /// ToString().Length using greater-than. A value exactly at the limit passes: a 12-digit
        /// application number is accepted and a 13-digit one is rejected.
        /// </summary>
        private const int iDBColApplicationNo = 12;
        private const int iDBColClientType = 5;
        private const int iDBColClientName = 50;
        private const int iDBColDepositoryName = 4;
        private const int iDBColDPID = 10;
        private const int iDBColBeneficiaryId = 16;
        private const int iDBColQty = 11;
        private const int iDBColCutOffFlag = 1;
        /// <summary>
        /// The length check allows 10 characters, but the later format check rejects any price
        /// longer than 9. In practice, 9 characters is the most a valid price can have.
        /// </summary>
        private const int iDBColPrice = 10;
        private const int iDBColCheqRecFlag = 1;
        /// <summary>
        /// The length-check message for this field calls it "Cheque Amount", not margin amount.
        /// </summary>
        private const int iDBColMarginAmount = 15;
        private const int iDBColChequeNum = 9;
        private const int iDBColPANNO = 10;
        private const int iDBColBankName = 4;
        private const int iDBColLocation = 6;
        private const int iDBColAccountNo = 16;        
        private const int iDBColBidId = 16;
        private const int iDBColActionCode = 1;
        /// <summary>
        /// Applies only when error text is validated. Both non-OFS validators and the OFS validator
        /// use this same limit of 40.
        /// </summary>
        private const int iDBColErrorText = 40;
               
        // BSE OFS Import CSV reference variables
        private const int idxCSVColOFSSymbol = 0;
        /// <summary>
        /// Positions in the OFS input row. Symbol is again at 0, but every other field sits in a
        /// different place from the PI and regular layout, so these indexes must not be mixed with
        /// the idxCSVCol* set above.
        /// </summary>
        private const int idxCSVColOFSClientType = 1;
        private const int idxCSVColClientCPCode = 2;
        private const int idxCSVColUCC = 3;
        private const int idxCSVColCustClearingCode = 4;
        private const int idxCSVColOFSQty = 5;
        private const int idxCSVColOFSPrice = 6;
        private const int idxCSVColMargin = 7;
        private const int idxCSVColOFSBidID = 8;
        private const int idxCSVColOFSActionCode = 9;
        /// <summary>
        /// Read only when iFailSuBid is 4, both by ValidateOFSImportDetails and by
        /// ImportTranstactionOFS.
        /// </summary>
        private const int idxCSVColOFSErrorText = 10;
    

        // DB column variables for OFS
        private const int iDBColOFSSymbol = 10;
        /// <summary>
        /// OFS length limits. Bid id, action code and error text have no OFS-specific constant; the
        /// OFS validator reuses iDBColBidId (16), iDBColActionCode (1) and iDBColErrorText (40).
        /// </summary>
        private const int iDBColOFSClientType = 5;        
        private const int iDBColClientCPCode = 16;
        private const int iDBColUCC = 12;
        private const int iDBColCustClearingCode = 12;
        private const int iDBColOFSQty = 11;
        /// <summary>
        /// Matches the later check that rejects prices longer than 9 characters, so for OFS both
        /// checks fire together on a 10-character price.
        /// </summary>
        private const int iDBColOFSPrice = 9;
        /// <summary>
        /// With a limit of 1 and a later IsNumeric check, a valid margin is a single character that
        /// GenericMethods.IsNumeric accepts.
        /// </summary>
        private const int iDBColMargin = 1;   
        #endregion Indexes

        #region BSE PI Import

        /// <summary>
        /// This function is for importing csv and saving data into tbl_IPOBulkPIBSEImportTranstions of BSE
        /// </summary>
        /// <param name="dtDetails">dtDetails</param>
        /// <param name="objUser">AdminUser</param>
        /// <returns>GenericResponse</returns>
        /// 
        public override GenericResponse PIImportTranstaction(DataTable dtDetails, AdminUser objUser, int iFailSuBid)
        {

            // Builds a string-typed staging DataTable, validates each input row with the
            // two-argument validator, and copies accepted rows into it. It bulk-inserts them into
            // tbl_IPOBulkPIBSEImportTranstions, calls the PI import and PI error-log procedures,
            // and merges their error rows into dtUploadResult. The response dataset then contains
            // dtUploadResult alone, holding both validation errors and procedure errors.
            GenericResponse gnrResp = new GenericResponse();
            DataSet dsResult = new DataSet();
            // Column order in this table does not matter to the database, because every bulk copy
            // mapping looks up the source index by name with IndexOf.
            DataTable dtDetInsert = new DataTable();
            DataRow drInsert = null;
            DataRow drImportDetails = null;

            // Add All the columns in the temp table that will be requird for Bulk Copy Insert

            dtDetInsert.Columns.Add(new DataColumn(DBColImportTransId, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColSymbol, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColApplicationNo, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColClientType, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColClientName, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColDepositoryName, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColDPID, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColBeneficiaryId, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColQty, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColCutOffFlag, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColPrice, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColCheqRecFlag, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColMarginAmount, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColChequeNum, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColPANNO, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColBankName, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColLocation, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColAccountNo, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColBidId, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColActionCode, typeof(string)));            
            dtDetInsert.Columns.Add(new DataColumn(DBColErrorText, typeof(string)));     
            dtDetInsert.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));


            // One id per call. Every accepted row of this upload gets the same id, and both stored
            // procedures receive it.
            string strImportTransId = GenerateImportTransactionId(objUser);

            // Runs before the loop, so whatever it prepares is in place before the validator
            // starts adding error rows to dtUploadResult.
            CreateErrorLogTable();

            
            // Rows that fail validation are simply not copied; their messages already sit in
            // dtUploadResult. A file with no valid rows therefore never reaches the database.
            for (int i = 0, iCount = dtDetails.Rows.Count; i < iCount; i++)
            {
                drImportDetails = dtDetails.Rows[i];


                // The two-argument overload is used here, not the bNewBid overload. It accepts
                // error text when iFailSuBid is 1 or 4.
                if (ValidateImportDetails(drImportDetails, iFailSuBid))
                {
                    drInsert = dtDetInsert.NewRow();
                    drInsert[DBColImportTransId] = strImportTransId;
                    // Values are copied as they came in, with no trimming or type conversion. The
                    // checks above only tested their ToString() lengths and formats.
                    drInsert[DBColSymbol] = drImportDetails[idxCSVColSymbol];
                    drInsert[DBColApplicationNo] = drImportDetails[idxCSVColApplicationNo];
                    drInsert[DBColClientType] = drImportDetails[idxCSVColClientType];
                    drInsert[DBColClientName] = drImportDetails[idxCSVColClientName];
                    drInsert[DBColDepositoryName] = drImportDetails[idxCSVColDepositoryName];
                    drInsert[DBColDPID] = drImportDetails[idxCSVColDPID];
                    drInsert[DBColBeneficiaryId] = drImportDetails[idxCSVColBeneficiaryId];
                    drInsert[DBColQty] = drImportDetails[idxCSVColQty];
                    drInsert[DBColCutOffFlag] = drImportDetails[idxCSVColCutOffFlag];
                    drInsert[DBColPrice] = drImportDetails[idxCSVColPrice];
                    drInsert[DBColCheqRecFlag] = drImportDetails[idxCSVColCheqRecFlag];
                    drInsert[DBColMarginAmount] = drImportDetails[idxCSVColMarginAmount];
                    drInsert[DBColChequeNum] = drImportDetails[idxCSVColChequeNum];
                    drInsert[DBColPANNO] = drImportDetails[idxCSVColPANNO];
                    drInsert[DBColBankName] = drImportDetails[idxCSVColBankName];
                    drInsert[DBColLocation] = drImportDetails[idxCSVColLocation];
                    drInsert[DBColAccountNo] = drImportDetails[idxCSVColAccountNo];
                    drInsert[DBColBidId] = drImportDetails[idxCSVColBidId];
                    drInsert[DBColActionCode] = drImportDetails[idxCSVColActionCode];
                    // This must match the validator: modes 1 and 4 are the ones where error text
                    // was length-checked and required. In other modes an empty string is stored
                    // instead.
                    if (iFailSuBid == 1 || iFailSuBid == 4)
                        drInsert[DBColErrorText] = drImportDetails[idxCSVColErrorText];
                    else
                        drInsert[DBColErrorText] = "";
                    // Stored on every staging row. The same UserUniqueId is also passed to the
                    // procedures as @nUserId.
                    drInsert[DBColEnteredBy] = objUser.UserUniqueId;
                    dtDetInsert.Rows.Add(drInsert);
                }
            }

            // When no row passed validation, the bulk copy and both procedures are skipped.
            // dsResult stays empty with no tables, and only validation errors are returned.
            if (dtDetInsert.Rows.Count > 0)
            {
                // MySqlConnector's bulk copy loads data with LOAD DATA LOCAL INFILE, so the
                // connection string must allow local infile for WriteToServer to succeed.
                MySqlConnection connBulkCopy = new MySqlConnection(strConnection);
                MySqlBulkCopy objSqlBulkCopy = new MySqlBulkCopy(connBulkCopy);
                objSqlBulkCopy.DestinationTableName = "tbl_IPOBulkPIBSEImportTranstions";
                // Each mapping pairs a source column position in dtDetInsert with the destination
                // column of the same name. Columns without a mapping are not sent.
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColImportTransId), DBColImportTransId));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColSymbol), DBColSymbol));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColApplicationNo), DBColApplicationNo));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColClientType), DBColClientType));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColClientName), DBColClientName));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColDepositoryName), DBColDepositoryName));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColDPID), DBColDPID));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColBeneficiaryId), DBColBeneficiaryId));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColQty), DBColQty));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColCutOffFlag), DBColCutOffFlag));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColPrice), DBColPrice));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColCheqRecFlag), DBColCheqRecFlag));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColMarginAmount), DBColMarginAmount));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColChequeNum), DBColChequeNum));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColPANNO), DBColPANNO));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColBankName), DBColBankName));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColLocation), DBColLocation));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColAccountNo), DBColAccountNo));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColBidId), DBColBidId));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColActionCode), DBColActionCode));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColErrorText), DBColErrorText));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColEnteredBy), DBColEnteredBy));
                // With MySqlConnector, a timeout of 0 lets a large upload run without a time
                // limit.
                objSqlBulkCopy.BulkCopyTimeout = 0;
                // The using block disposes the connection once WriteToServer returns or throws.
                // The bulk copy sits outside the try below, so an exception here leaves the method
                // without the IPO11 message.
                using (connBulkCopy)
                    objSqlBulkCopy.WriteToServer(dtDetInsert);
                objSqlBulkCopy = null;

                MySqlConnection cnTran = null;
                MySqlCommand cmdImport = null;

                MySqlDataAdapter dApPIImport = null;
                
                // The import procedure runs first and the error-log procedure second. Both receive
                // the same import id and user, so the second can report on what the first
                // processed.
                string strQuery0 = "CALL stp_IPOImportPIBSETranstions(@sImportTransId, @nUserId)";

                string strQuery = "CALL stp_IPOGetPIImportTransErrorLogs(@sImportTransId, @nUserId)";

                try
                {
                    cnTran = new MySqlConnection(strConnection);
                    cnTran.Open();

                    // A separate connection from the bulk copy one. It is opened explicitly
                    // because ExecuteNonQuery and the adapter below both run on it.
                    cmdImport = new MySqlCommand(strQuery0, cnTran);
                    cmdImport.Parameters.AddWithValue("@sImportTransId", strImportTransId);
                    cmdImport.Parameters.AddWithValue("@nUserId", objUser.UserUniqueId);
                    // 0 removes the command time limit, so a long-running import procedure is not
                    // cut off.
                    cmdImport.CommandTimeout = 0;
                    cmdImport.ExecuteNonQuery();

                    // The same command object is reused. Only the text changes, and the two
                    // parameters added above stay bound for the error-log call.
                    cmdImport.CommandType = CommandType.Text;
                    cmdImport.CommandText = strQuery;
                    dApPIImport = new MySqlDataAdapter(cmdImport);
                    // Fill adds one DataTable per result set the procedure returns. The code below
                    // reads the second one, Tables[1], as the error rows.
                    dApPIImport.Fill(dsResult);

                }
                catch (Exception ex)
                {
                    // On any exception from opening, importing or fetching errors, the method logs
                    // the exception, marks the response failed and adds the IPO11 message. It then
                    // still returns dtUploadResult with whatever validation errors were already
                    // collected.
                    ErrorLog.WriteLog("BSE.cs", "ImportTranstaction",
                            GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    gnrResp.ResponseStatus = false;
                    gnrResp.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));

                }
                finally
                {
                    // Runs on success and failure. The connection is closed and disposed only when
                    // it is not already closed.
                    if (dApPIImport != null)
                        dApPIImport.Dispose();
                    if (cnTran != null && cnTran.State != ConnectionState.Closed)
                    {
                        cnTran.Close();
                        cnTran.Dispose();
                    }
                }
            }

            // Ignored when the database step was skipped or failed before Fill, because dsResult
            // then has no tables.
            if (dsResult != null && dsResult.Tables.Count > 0)
            {
                if (dsResult.Tables[1].Rows.Count > 0)
                {
                    if (dsResult.Tables[1].Rows.Count == 1)
                    {
                        // A single row whose message, trimmed and upper-cased, reads NO RECORDS
                        // FOUND TO IMPORT is dropped, so " No records found to import" adds
                        // nothing. Two or more rows are merged even if one of them carries that
                        // text.
                        if (dsResult.Tables[1].Rows[0][ErrorColMessage].ToString().Trim().ToUpper() != "NO RECORDS FOUND TO IMPORT")
                        {
                            // Merge appends the procedure's rows to the validation errors. With
                            // its default schema action it adds any columns that dtUploadResult
                            // lacks.
                            dtUploadResult.Merge(dsResult.Tables[1]);
                        }
                    }
                    else
                    {
                        dtUploadResult.Merge(dsResult.Tables[1]);
                    }
                }
            }

            // The procedure result sets are discarded at this point. Only the combined error table
            // reaches the caller.
            dsResult = new DataSet();

            dsResult.Tables.Add(dtUploadResult);

            // ResponseStatus is set only in the catch above, so on success it keeps whatever value
            // a new GenericResponse starts with.
            gnrResp.ResponseDataset = dsResult;

            return gnrResp;

           
        }
        #endregion

        #region BSE Import

        /// <summary>
        /// This function is for importing csv and saving data into tbl_IPOBulkBSEImportTranstions of BSE
        /// </summary>
        /// <param name="dtDetails">dtDetails</param>
        /// <param name="objUser">AdminUser</param>
        /// <returns>GenericResponse</returns>
        /// 
        public override GenericResponse ImportTranstaction(DataTable dtDetails, AdminUser objUser, bool bNewBid, int iFailSuBid)
        {

            // Follows the same flow as PIImportTranstaction, with three differences. It validates
            // through the overload that takes bNewBid, stores error text only in mode 4, and
            // targets tbl_IPOBulkBSEImportTranstions with the stp_IPOImportBSETranstions and
            // stp_IPOGetImportTransErrorLogs procedures.
            GenericResponse gnrResp = new GenericResponse();
            DataSet dsResult = new DataSet();
            DataTable dtDetInsert = new DataTable();
            DataRow drInsert = null;
            DataRow drImportDetails = null;

            // Add All the columns in the temp table that will be requird for Bulk Copy Insert

            dtDetInsert.Columns.Add(new DataColumn(DBColImportTransId, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColSymbol, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColApplicationNo, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColClientType, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColClientName, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColDepositoryName, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColDPID, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColBeneficiaryId, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColQty, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColCutOffFlag, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColPrice, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColCheqRecFlag, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColMarginAmount, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColChequeNum, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColPANNO, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColBankName, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColLocation, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColAccountNo, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColBidId, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColActionCode, typeof(string)));            
            dtDetInsert.Columns.Add(new DataColumn(DBColErrorText, typeof(string)));     
            dtDetInsert.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));


            // A single id covers the whole upload. It is written to each accepted row and passed
            // to both procedures.
            string strImportTransId = GenerateImportTransactionId(objUser);

            // Prepares before validation begins, since the validator appends error rows to
            // dtUploadResult for each rejected input row.
            CreateErrorLogTable();

            
            for (int i = 0, iCount = dtDetails.Rows.Count; i < iCount; i++)
            {
                drImportDetails = dtDetails.Rows[i];


                // In this overload only iFailSuBid changes which checks apply. Mode 3 requires a
                // bid id, and mode 4 requires error text.
                if (ValidateImportDetails(drImportDetails, bNewBid, iFailSuBid))
                {
                    drInsert = dtDetInsert.NewRow();
                    drInsert[DBColImportTransId] = strImportTransId;
                    drInsert[DBColSymbol] = drImportDetails[idxCSVColSymbol];
                    drInsert[DBColApplicationNo] = drImportDetails[idxCSVColApplicationNo];
                    drInsert[DBColClientType] = drImportDetails[idxCSVColClientType];
                    drInsert[DBColClientName] = drImportDetails[idxCSVColClientName];
                    drInsert[DBColDepositoryName] = drImportDetails[idxCSVColDepositoryName];
                    drInsert[DBColDPID] = drImportDetails[idxCSVColDPID];
                    drInsert[DBColBeneficiaryId] = drImportDetails[idxCSVColBeneficiaryId];
                    drInsert[DBColQty] = drImportDetails[idxCSVColQty];
                    drInsert[DBColCutOffFlag] = drImportDetails[idxCSVColCutOffFlag];
                    drInsert[DBColPrice] = drImportDetails[idxCSVColPrice];
                    drInsert[DBColCheqRecFlag] = drImportDetails[idxCSVColCheqRecFlag];
                    drInsert[DBColMarginAmount] = drImportDetails[idxCSVColMarginAmount];
                    drInsert[DBColChequeNum] = drImportDetails[idxCSVColChequeNum];
                    drInsert[DBColPANNO] = drImportDetails[idxCSVColPANNO];
                    drInsert[DBColBankName] = drImportDetails[idxCSVColBankName];
                    drInsert[DBColLocation] = drImportDetails[idxCSVColLocation];
                    drInsert[DBColAccountNo] = drImportDetails[idxCSVColAccountNo];
                    drInsert[DBColBidId] = drImportDetails[idxCSVColBidId];
                    drInsert[DBColActionCode] = drImportDetails[idxCSVColActionCode];                    
                    // Error text is taken from the file only in mode 4. Mode 1 here stores an
                    // empty string, unlike the PI import, which also accepts mode 1.
                    if (iFailSuBid == 4)
                        drInsert[DBColErrorText] = drImportDetails[idxCSVColErrorText];
                    else
                        drInsert[DBColErrorText] = "";
                    drInsert[DBColEnteredBy] = objUser.UserUniqueId;
                    dtDetInsert.Rows.Add(drInsert);
                }
            }

            // No accepted rows means no database work. The response then carries only the
            // validation errors in dtUploadResult.
            if (dtDetInsert.Rows.Count > 0)
            {
                MySqlConnection connBulkCopy = new MySqlConnection(strConnection);
                MySqlBulkCopy objSqlBulkCopy = new MySqlBulkCopy(connBulkCopy);
                // The layout is the same as the PI staging rows, but the rows go to the regular
                // bid staging table.
                objSqlBulkCopy.DestinationTableName = "tbl_IPOBulkBSEImportTranstions";
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColImportTransId), DBColImportTransId));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColSymbol), DBColSymbol));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColApplicationNo), DBColApplicationNo));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColClientType), DBColClientType));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColClientName), DBColClientName));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColDepositoryName), DBColDepositoryName));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColDPID), DBColDPID));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColBeneficiaryId), DBColBeneficiaryId));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColQty), DBColQty));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColCutOffFlag), DBColCutOffFlag));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColPrice), DBColPrice));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColCheqRecFlag), DBColCheqRecFlag));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColMarginAmount), DBColMarginAmount));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColChequeNum), DBColChequeNum));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColPANNO), DBColPANNO));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColBankName), DBColBankName));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColLocation), DBColLocation));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColAccountNo), DBColAccountNo));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColBidId), DBColBidId));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColActionCode), DBColActionCode));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColErrorText), DBColErrorText));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColEnteredBy), DBColEnteredBy));
                // Zero removes the bulk copy time limit for large files.
                objSqlBulkCopy.BulkCopyTimeout = 0;
                // The connection is disposed after the write. Errors thrown here are not caught by
                // the try below and propagate to the caller.
                using (connBulkCopy)
                    objSqlBulkCopy.WriteToServer(dtDetInsert);
                objSqlBulkCopy = null;

                MySqlConnection cnTran = null;
                MySqlCommand cmdImport = null;

                MySqlDataAdapter dApPIImport = null;
                
                // Same call sequence and parameters as the PI path, but with the regular-bid
                // procedures.
                string strQuery0 = "CALL stp_IPOImportBSETranstions(@sImportTransId, @nUserId)";

                string strQuery = "CALL stp_IPOGetImportTransErrorLogs(@sImportTransId, @nUserId)";

                try
                {
                    cnTran = new MySqlConnection(strConnection);
                    cnTran.Open();

                    cmdImport = new MySqlCommand(strQuery0, cnTran);
                    cmdImport.Parameters.AddWithValue("@sImportTransId", strImportTransId);
                    cmdImport.Parameters.AddWithValue("@nUserId", objUser.UserUniqueId);
                    // 0 means the procedure may run as long as it needs.
                    cmdImport.CommandTimeout = 0;
                    cmdImport.ExecuteNonQuery();

                    // The parameters from the first call stay on the reused command, so the
                    // error-log call gets the same id and user.
                    cmdImport.CommandType = CommandType.Text;
                    cmdImport.CommandText = strQuery;
                    dApPIImport = new MySqlDataAdapter(cmdImport);
                    dApPIImport.Fill(dsResult);

                }
                catch (Exception ex)
                {
                    // Logs the exception with the configured stack trace setting and reports
                    // failure with message IPO11. Any validation errors already in dtUploadResult
                    // are still returned.
                    ErrorLog.WriteLog("BSE.cs", "ImportTranstaction",
                            GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    gnrResp.ResponseStatus = false;
                    gnrResp.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));

                }
                finally
                {
                    // Cleanup runs whether or not the procedures succeeded. The connection is
                    // closed only if it is not already closed.
                    if (dApPIImport != null)
                        dApPIImport.Dispose();
                    if (cnTran != null && cnTran.State != ConnectionState.Closed)
                    {
                        cnTran.Close();
                        cnTran.Dispose();
                    }
                }
            }

            // The second result set holds the error rows. A lone NO RECORDS FOUND TO IMPORT row is
            // skipped; any other rows are merged into dtUploadResult.
            if (dsResult != null && dsResult.Tables.Count > 0)
            {
                if (dsResult.Tables[1].Rows.Count > 0)
                {
                    if (dsResult.Tables[1].Rows.Count == 1)
                    {
                        if (dsResult.Tables[1].Rows[0][ErrorColMessage].ToString().Trim().ToUpper() != "NO RECORDS FOUND TO IMPORT")
                        {
                            dtUploadResult.Merge(dsResult.Tables[1]);
                        }
                    }
                    else
                    {
                        dtUploadResult.Merge(dsResult.Tables[1]);
                    }
                }
            }

            // The returned DataSet holds only dtUploadResult.
            dsResult = new DataSet();

            dsResult.Tables.Add(dtUploadResult);

            gnrResp.ResponseDataset = dsResult;

            return gnrResp;

           
        }
        #endregion

        #region BSE OFS Import

        /// <summary>
        /// This function is for importing csv and saving data into tbl_OFSBulkBSEImportTranstions of BSE
        /// </summary>
        /// <param name="dtDetails">dtDetails</param>
        /// <param name="objUser">AdminUser</param>
        /// <returns>GenericResponse</returns>
        /// 
        public override GenericResponse ImportTranstactionOFS(DataTable dtDetails, AdminUser objUser, bool bNewBid, int iFailSuBid)
        {

            // The OFS variant of the import flow. It uses its own input positions, a smaller
            // staging DataTable with typed quantity and price, ValidateOFSImportDetails,
            // CreateErrorLogTableOFS, the table tbl_OFSBulkBSEImportTranstions, and the OFS
            // procedures. Error text is copied only in mode 4.
            GenericResponse gnrResp = new GenericResponse();
            DataSet dsResult = new DataSet();
            DataTable dtDetInsert = new DataTable();
            DataRow drInsert = null;
            DataRow drImportDetails = null;

            // Add All the columns in the temp table that will be requird for Bulk Copy Insert

            dtDetInsert.Columns.Add(new DataColumn(DBColImportTransId, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColSymbol, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColClientType, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColClientCPCode, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColUCC, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColCustodianClearingCode, typeof(string)));
            // Typed long and double, unlike the string columns of the other layouts. Values must
            // be converted before assignment, or the DataRow would reject text that is not
            // numeric.
            dtDetInsert.Columns.Add(new DataColumn(DBColOFSQty, typeof(long)));
            dtDetInsert.Columns.Add(new DataColumn(DBColOFSPrice, typeof(double)));
            dtDetInsert.Columns.Add(new DataColumn(DBColMargin, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColBidId, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColActionCode, typeof(string)));
            dtDetInsert.Columns.Add(new DataColumn(DBColErrorText, typeof(string)));            
            dtDetInsert.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));

            
            string strImportTransId = GenerateImportTransactionId(objUser);

            // The OFS setup step, run before any row is validated. ValidateOFSImportDetails then
            // fills dtUploadResult's Symbol, UCC, quantity, price and order columns for rejected
            // rows.
            CreateErrorLogTableOFS();                       

            for (int i = 0, iCount = dtDetails.Rows.Count; i < iCount; i++)
            {
                drImportDetails = dtDetails.Rows[i];

                // Only rows accepted here reach the conversions below, so the quantity has passed
                // IsNumeric and the price has passed double.TryParse and the format checks.
                if (ValidateOFSImportDetails(drImportDetails, bNewBid, iFailSuBid))
                {
                    drInsert = dtDetInsert.NewRow();
                    drInsert[DBColImportTransId] = strImportTransId;
                    drInsert[DBColSymbol] = drImportDetails[idxCSVColOFSSymbol];
                    drInsert[DBColClientType] = drImportDetails[idxCSVColOFSClientType];
                    drInsert[DBColClientCPCode] = drImportDetails[idxCSVColClientCPCode];
                    drInsert[DBColUCC] = drImportDetails[idxCSVColUCC];
                    drInsert[DBColCustodianClearingCode] = drImportDetails[idxCSVColCustClearingCode];
                    // Convert.ToInt64 throws on text it cannot parse as a whole number. The loop
                    // has no try, so such a row stops the whole import.
                    drInsert[DBColOFSQty] = Convert.ToInt64(drImportDetails[idxCSVColOFSQty].ToString());
                    // Uses the same current-culture parsing as the double.TryParse check in the
                    // validator, so accepted price text converts the same way here. For example,
                    // "250.50" becomes 250.5.
                    drInsert[DBColOFSPrice] = Convert.ToDouble(drImportDetails[idxCSVColOFSPrice].ToString());
                    drInsert[DBColMargin] = drImportDetails[idxCSVColMargin];
                    drInsert[DBColBidId] = drImportDetails[idxCSVColOFSBidID];
                    drInsert[DBColActionCode] = drImportDetails[idxCSVColOFSActionCode];
                    // Mode 4 is the only mode where the OFS validator required error text and
                    // checked it against the 40-character limit.
                    if (iFailSuBid == 4)
                        drInsert[DBColErrorText] = drImportDetails[idxCSVColOFSErrorText];
                    else
                        drInsert[DBColErrorText] = "";
                    drInsert[DBColEnteredBy] = objUser.UserUniqueId;
                    dtDetInsert.Rows.Add(drInsert);
                }
            }

            if (dtDetInsert.Rows.Count > 0)
            {
                MySqlConnection connBulkCopy = new MySqlConnection(strConnection);
                MySqlBulkCopy objSqlBulkCopy = new MySqlBulkCopy(connBulkCopy);
                // The OFS staging table has no application number, client name, depository or bank
                // columns. Only the 13 columns mapped below are sent.
                objSqlBulkCopy.DestinationTableName = "tbl_OFSBulkBSEImportTranstions";
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColImportTransId), DBColImportTransId));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColSymbol), DBColSymbol));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColClientType), DBColClientType));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColClientCPCode), DBColClientCPCode));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColUCC), DBColUCC));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColCustodianClearingCode), DBColCustodianClearingCode));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColOFSQty), DBColOFSQty));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColOFSPrice), DBColOFSPrice));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColMargin), DBColMargin));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColBidId), DBColBidId));
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColActionCode), DBColActionCode));                
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColErrorText), DBColErrorText));                
                objSqlBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtDetInsert.Columns.IndexOf(DBColEnteredBy), DBColEnteredBy));
                // A value of 0 lets the bulk copy run without a time limit.
                objSqlBulkCopy.BulkCopyTimeout = 0;
                // The using block disposes the bulk copy connection. Exceptions from WriteToServer
                // are outside the try and reach the caller.
                using (connBulkCopy)
                    objSqlBulkCopy.WriteToServer(dtDetInsert);
                objSqlBulkCopy = null;

                MySqlConnection cnTran = null;
                MySqlCommand cmdImport = null;
                MySqlDataAdapter dApNSEOFSImport = null;
                // Runs the OFS import procedure and then the OFS error-log procedure, passing both
                // the same import id and user.
                string strQuery0 = "CALL stp_IPOImportOFSBSETranstions(@sImportTransId, @nUserId)";

                string strQuery = "CALL stp_OFSGetBSEImportTransErrorLogs(@sImportTransId, @nUserId)";

                try
                {
                    cnTran = new MySqlConnection(strConnection);
                    cnTran.Open();

                    cmdImport = new MySqlCommand(strQuery0, cnTran);
                    cmdImport.Parameters.AddWithValue("@sImportTransId", strImportTransId);
                    cmdImport.Parameters.AddWithValue("@nUserId", objUser.UserUniqueId);
                    // No time limit for the OFS import procedure.
                    cmdImport.CommandTimeout = 0;
                    cmdImport.ExecuteNonQuery();

                    // Reuses the command with its two bound parameters for the error-log call.
                    cmdImport.CommandType = CommandType.Text;
                    cmdImport.CommandText = strQuery;
                    dApNSEOFSImport = new MySqlDataAdapter(cmdImport);
                    // The procedure's result sets become tables in dsResult, and Tables[1] is read
                    // as the error rows.
                    dApNSEOFSImport.Fill(dsResult);
                }
                catch (Exception ex)
                {
                    // Logged under the name ImportTranstactionOFS. The response is marked failed
                    // with IPO11, while validation errors already collected are still returned.
                    ErrorLog.WriteLog("BSE.cs", "ImportTranstactionOFS",
                            GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    gnrResp.ResponseStatus = false;
                    gnrResp.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));

                }
                finally
                {
                    // Disposes the adapter, and closes the connection only when it is not already
                    // closed.
                    if (dApNSEOFSImport != null)
                        dApNSEOFSImport.Dispose();
                    if (cnTran != null && cnTran.State != ConnectionState.Closed)
                    {
                        cnTran.Close();
                        cnTran.Dispose();
                    }
                }
            }

            // Merges the second result set into dtUploadResult unless it is a single NO RECORDS
            // FOUND TO IMPORT row, compared after trimming and upper-casing.
            if (dsResult != null && dsResult.Tables.Count > 0)
            {
                if (dsResult.Tables[1].Rows.Count > 0)
                {
                    if (dsResult.Tables[1].Rows.Count == 1)
                    {
                        if (dsResult.Tables[1].Rows[0][ErrorColMessage].ToString().Trim().ToUpper() != "NO RECORDS FOUND TO IMPORT")
                        {
                            dtUploadResult.Merge(dsResult.Tables[1]);
                        }
                    }
                    else
                    {
                        dtUploadResult.Merge(dsResult.Tables[1]);
                    }
                }
            }

            // Hands back only dtUploadResult, inside a new DataSet.
            dsResult = new DataSet();

            dsResult.Tables.Add(dtUploadResult);

            gnrResp.ResponseDataset = dsResult;

            return gnrResp;

           
        }
        #endregion

        #region  BSE Import

        /// <summary>
        /// This function validates an imported row and records the errors found
        /// </summary>
        /// <param name="drImportDetails">drImportDetails</param>
        /// <returns>bool</returns>
        /// 
        protected override bool ValidateImportDetails(DataRow drImportDetails, bool bNewBid, int iFailSuBid)
        {
            // Validates one regular-bid row. Every failed check appends a message ending in " | "
            // and clears bFlag, so one row can collect many messages. For example, an empty symbol
            // and quantity "12a" give "Symbol not provided | Quantity contains invalid character |
            // ". The builder is reset first so messages from the previous row do not carry over.
            sbErrorReport = new StringBuilder(string.Empty);

            // Starts true and is only ever set to false. The return value is false if any single
            // check failed.
            bool bFlag = true;

            // ##### Start of "Length check code" #####

            if (drImportDetails[idxCSVColSymbol].ToString().Length > iDBColSymbol)
            {
                // All length checks run before the empty checks, so an oversized field and a bad
                // format on the same field are both reported.
                sbErrorReport.Append("Symbol should not be more than " + iDBColSymbol + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColApplicationNo].ToString().Length > iDBColApplicationNo)
            {
                sbErrorReport.Append("ApplicationNo should not be more than " + iDBColApplicationNo + " characters  | ");
                bFlag = false;
            }

            if (drImportDetails[idxCSVColClientType].ToString().Length > iDBColClientType)
            {
                sbErrorReport.Append("ClientType should not be more than " + iDBColClientType + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColClientName].ToString().Length > iDBColClientName)
            {
                sbErrorReport.Append("ClientName should not be more than " + iDBColClientName + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColDepositoryName].ToString().Length > iDBColDepositoryName)
            {
                sbErrorReport.Append("DepositoryName should not be more than " + iDBColDepositoryName + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColDPID].ToString().Length > iDBColDPID)
            {
                sbErrorReport.Append("DPID should not be more than " + iDBColDPID + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColBeneficiaryId].ToString().Length > iDBColBeneficiaryId)
            {
                sbErrorReport.Append("BeneficiaryId should not be more than " + iDBColBeneficiaryId + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColQty].ToString().Length > iDBColQty)
            {
                sbErrorReport.Append("Quantity should not be more than " + iDBColQty + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColCutOffFlag].ToString().Length > iDBColCutOffFlag)
            {
                // The message labels the cut-off flag by its one-based column number: index 8 is
                // Column9. Its limit is 1 character.
                sbErrorReport.Append("Column9 should not be more than " + iDBColCutOffFlag + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColPrice].ToString().Length > iDBColPrice)
            {
                sbErrorReport.Append("Price should not be more than " + iDBColPrice + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColCheqRecFlag].ToString().Length > iDBColCheqRecFlag)
            {
                // The cheque-received flag at index 10 is reported as Column11, with a limit of 1
                // character.
                sbErrorReport.Append("Column11 should not be more than " + iDBColCheqRecFlag + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColMarginAmount].ToString().Length > iDBColMarginAmount)
            {
                // The field checked is the margin amount, but the message calls it Cheque Amount.
                sbErrorReport.Append("Cheque Amount should not be more than " + iDBColMarginAmount + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColChequeNum].ToString().Length > iDBColChequeNum)
            {
                sbErrorReport.Append("Cheque Number should not be more than " + iDBColChequeNum + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColPANNO].ToString().Length > iDBColPANNO)
            {
                sbErrorReport.Append("PAN No  should not be more than " + iDBColPANNO + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColAccountNo].ToString().Length > iDBColAccountNo)
            {
                sbErrorReport.Append("Account No should not be more than " + iDBColAccountNo + " characters  | ");
                bFlag = false;
            }            
            if (drImportDetails[idxCSVColBidId].ToString().Length > iDBColBidId)
            {
                sbErrorReport.Append("Bid Id  should not be more than " + iDBColBidId + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColActionCode].ToString().Length > iDBColActionCode)
            {
                sbErrorReport.Append("Action Code  should not be more than " + iDBColActionCode + " characters  | ");
                bFlag = false;
            }
            // Error text length is checked only in mode 4. In other modes position 19 is never
            // read.
            if (iFailSuBid == 4)
            {
                if (drImportDetails[idxCSVColErrorText].ToString().Length > iDBColErrorText)
                {
                    sbErrorReport.Append("Error Text  should not be more than " + iDBColErrorText + " characters  | ");
                    bFlag = false;
                }
            }                       

            // ##### End of "Length check code" #####

            // ##### Start of "Empty check code" #####

            if (drImportDetails[idxCSVColSymbol].ToString().Length == 0)
            {
                // From here on, the checks cover presence and format. Only symbol, application
                // number, price, quantity and action code are always required, plus bid id in mode
                // 3 and error text in mode 4.
                sbErrorReport.Append("Symbol not provided | ");
                bFlag = false;
            }
            // An empty application number reports only "not provided". The IsNumeric check runs
            // only when there is text to check.
            if (drImportDetails[idxCSVColApplicationNo].ToString().Length == 0)
            {
                sbErrorReport.Append("ApplicationNo not provided | ");
                bFlag = false;
            }
            else if (!(GenericMethods.IsNumeric(drImportDetails[idxCSVColApplicationNo].ToString())))
            {
                sbErrorReport.Append("ApplicationNo contains invalid character | ");
                bFlag = false;
            }

            // Receives the parsed price for the decimal-places check.
            double dPrice = 0;
            if (drImportDetails[idxCSVColPrice].ToString().Length == 0)
            {
                sbErrorReport.Append("Price not provided | ");
                bFlag = false;
            }
            else
            {
                // double.TryParse uses the current culture. Text it cannot parse, such as "abc",
                // skips both format checks and reports invalid characters instead.
                if (double.TryParse(drImportDetails[idxCSVColPrice].ToString(), out dPrice))
                {
                    // Parseable text longer than 9 characters is rejected. "123456.78" has 9
                    // characters and passes; "12345678.90" has 11 and triggers both this message
                    // and the 10-character length message above.
                    if (drImportDetails[idxCSVColPrice].ToString().Length > 9)
                    {
                        sbErrorReport.Append("Price should be in 6,2 decimal format | ");
                        bFlag = false;
                    }
                    else if (!GenericMethods.IsDecimalDigits(dPrice, 2))
                    {
                        // Reached only for parseable prices of 9 characters or fewer. It flags
                        // values for which GenericMethods.IsDecimalDigits(dPrice, 2) is false.
                        sbErrorReport.Append("Price should have max 2 decimals | ");
                        bFlag = false;
                    }
                }
                else
                {
                    sbErrorReport.Append("Price contains invalid characters | ");
                    bFlag = false;
                }
            }

            // Presence is checked first, and IsNumeric only when the quantity is not empty, so an
            // empty quantity produces one message.
            if (drImportDetails[idxCSVColQty].ToString().Length == 0)
            {
                sbErrorReport.Append("Quantity not provided | ");
                bFlag = false;
            }
            else if (!(GenericMethods.IsNumeric(drImportDetails[idxCSVColQty].ToString())))
            {
                sbErrorReport.Append("Quantity contains invalid character | ");
                bFlag = false;
            }
            
            // A missing bid id is an error only in mode 3. In other modes an empty bid id passes,
            // and an empty string is copied to the staging row.
            if (drImportDetails[idxCSVColBidId].ToString().Length == 0 && iFailSuBid ==3)
            {
                sbErrorReport.Append("BidId not provided | ");
                bFlag = false;
            }
            // In mode 4 error text is mandatory, in addition to the 40-character limit checked
            // above.
            if (iFailSuBid == 4)
            {
                if (drImportDetails[idxCSVColErrorText].ToString().Length == 0)
                {
                    sbErrorReport.Append("Error Text not provided | ");
                    bFlag = false;
                }
            }
            // An action code is always required, and its limit of 1 means exactly one character.
            if (drImportDetails[idxCSVColActionCode].ToString().Length == 0)
            {
                sbErrorReport.Append("Action Code not provided | ");
                bFlag = false;
            }

            //###### End of "Empty check code" #####

            if (!bFlag)
            {
                // Each rejected row adds one row to dtUploadResult, holding its application
                // number, bid id as the order number, and the combined messages. Accepted rows add
                // nothing here.
                DataRow drReport = dtUploadResult.NewRow();
                drReport[ErrorColApplicationNo] = drImportDetails[idxCSVColApplicationNo].ToString();
                drReport[ErrorColOrderNo] = drImportDetails[idxCSVColBidId].ToString();
                drReport[ErrorColMessage] = sbErrorReport.ToString();
                dtUploadResult.Rows.Add(drReport);
            }

            // The caller copies the row only when this is true.
            return bFlag;

        }

        /// <summary>
        /// This function validates an imported OFS row and records the errors found
        /// </summary>
        /// <param name="drImportDetails">drImportDetails</param>
        /// <returns>bool</returns>
        /// 
        protected override bool ValidateOFSImportDetails(DataRow drImportDetails, bool bNewBid, int iFailSuBid)
        {
            // Validates one OFS row with the same pattern: the builder is reset, length checks run
            // first, then presence and format checks, and every message ends with " | ". The
            // required fields differ. Symbol, category, UCC, margin, price, quantity and action
            // code are always required, while Client/CP code and custodian clearing code may be
            // empty.
            sbErrorReport = new StringBuilder(string.Empty);

            // Set to false by any failed check and never set back to true.
            bool bFlag = true;

            // ##### Start of "Length check code" #####

            if (drImportDetails[idxCSVColOFSSymbol].ToString().Length > iDBColOFSSymbol)
            {
                // Uses the OFS limits. For bid id, action code and error text it falls back to the
                // shared constants 16, 1 and 40.
                sbErrorReport.Append("Symbol should not be more than " + iDBColOFSSymbol + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColOFSClientType].ToString().Length > iDBColOFSClientType)
            {
                // The client type column is reported as Category in OFS messages.
                sbErrorReport.Append("Category should not be more than " + iDBColOFSClientType + " characters  | ");
                bFlag = false;
            }

            if (drImportDetails[idxCSVColClientCPCode].ToString().Length > iDBColClientCPCode)
            {
                sbErrorReport.Append("Client/CP Code should not be more than " + iDBColClientCPCode + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColUCC].ToString().Length > iDBColUCC)
            {
                sbErrorReport.Append("UCC Code should not be more than " + iDBColUCC + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColCustClearingCode].ToString().Length > iDBColCustClearingCode)
            {
                sbErrorReport.Append("Custodian Clearing Code should not be more than " + iDBColCustClearingCode + " characters  | ");
                bFlag = false;
            }
            // Quantity may be up to 11 characters. Longer text is rejected before the numeric
            // check runs below.
            if (drImportDetails[idxCSVColOFSQty].ToString().Length > iDBColOFSQty)
            {
                sbErrorReport.Append("Quantity should not be more than " + iDBColOFSQty + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColOFSPrice].ToString().Length > iDBColOFSPrice)
            {
                sbErrorReport.Append("Price should not be more than " + iDBColOFSPrice + " characters  | ");
                bFlag = false;
            }
            // With the limit at 1, margin "10" fails here, and margin "a" fails the IsNumeric
            // check further down.
            if (drImportDetails[idxCSVColMargin].ToString().Length > iDBColMargin)
            {
                sbErrorReport.Append("Margin should not be more than " + iDBColMargin + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColOFSBidID].ToString().Length > iDBColBidId)
            {
                sbErrorReport.Append("Bid Id  should not be more than " + iDBColBidId + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColOFSActionCode].ToString().Length > iDBColActionCode)
            {
                sbErrorReport.Append("Action Code  should not be more than " + iDBColActionCode + " characters  | ");
                bFlag = false;
            }
            // OFS error text length is checked only in mode 4. Other modes never read position 10.
            if (iFailSuBid == 4)
            {
                if (drImportDetails[idxCSVColOFSErrorText].ToString().Length > iDBColErrorText)
                {
                    sbErrorReport.Append("Error Text  should not be more than " + iDBColErrorText + " characters  | ");
                    bFlag = false;
                }
            }

            // ##### End of "Length check code" #####

            // ##### Start of "Empty check code" #####

            if (drImportDetails[idxCSVColOFSSymbol].ToString().Length == 0)
            {
                // OFS presence checks. Client/CP code and custodian clearing code have only length
                // limits and can be left empty.
                sbErrorReport.Append("Symbol not provided | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColOFSClientType].ToString().Length == 0)
            {
                sbErrorReport.Append("Category not provided | ");
                bFlag = false;
            }            
            if (drImportDetails[idxCSVColUCC].ToString().Length == 0)
            {
                sbErrorReport.Append("UCC not provided | ");
                bFlag = false;
            }            
            // Presence is checked first; IsNumeric runs only on non-empty margin text.
            if (drImportDetails[idxCSVColMargin].ToString().Length == 0)
            {
                sbErrorReport.Append("Margin not provided | ");
                bFlag = false;
            }
            else if (!(GenericMethods.IsNumeric(drImportDetails[idxCSVColMargin].ToString())))
            {
                sbErrorReport.Append("Margin contains invalid character | ");
                bFlag = false;
            }
            // Receives the parsed OFS price for the decimal check.
            double dPrice = 0;
            if (drImportDetails[idxCSVColOFSPrice].ToString().Length == 0)
            {
                sbErrorReport.Append("Price not provided | ");
                bFlag = false;
            }
            else
            {
                // Unparseable text reports invalid characters and skips the length and decimal
                // checks.
                if (double.TryParse(drImportDetails[idxCSVColOFSPrice].ToString(),out dPrice))
                {
                    // This repeats the 9-character rule that the OFS length check enforces, so a
                    // 10-character parseable price such as "1234567.50" collects both price length
                    // messages.
                    if (drImportDetails[idxCSVColOFSPrice].ToString().Length > 9)
                    {
                        sbErrorReport.Append("Price should be in 6,2 decimal format | ");
                        bFlag = false;
                    }
                    else if (!GenericMethods.IsDecimalDigits(dPrice, 2))
                    {
                        // Reached only for parseable prices of at most 9 characters. It flags
                        // values that GenericMethods.IsDecimalDigits(dPrice, 2) rejects.
                        sbErrorReport.Append("Price should have max 2 decimals | ");
                        bFlag = false;
                    }
                }
                else
                {
                    sbErrorReport.Append("Price contains invalid characters | ");
                    bFlag = false;
                }
            }
            // Only non-empty quantity text is passed to IsNumeric. ImportTranstactionOFS later
            // converts an accepted quantity with Convert.ToInt64.
            if (drImportDetails[idxCSVColOFSQty].ToString().Length == 0)
            {
                sbErrorReport.Append("Quantity not provided | ");
                bFlag = false;
            }
            else if (!(GenericMethods.IsNumeric(drImportDetails[idxCSVColOFSQty].ToString())))
            {
                sbErrorReport.Append("Quantity contains invalid character | ");
                bFlag = false;
            }
            // Bid id is required only in mode 3, matching the non-OFS validators.
            if (drImportDetails[idxCSVColOFSBidID].ToString().Length == 0 && iFailSuBid == 3)
            {
                sbErrorReport.Append("BidId not provided | ");
                bFlag = false;
            }
            // Mode 4 requires error text for OFS rows.
            if (iFailSuBid == 4)
            {
                if (drImportDetails[idxCSVColOFSErrorText].ToString().Length == 0)
                {
                    sbErrorReport.Append("Error Text not provided | ");
                    bFlag = false;
                }
            }
            // Action code is always required, and the 1-character limit makes it exactly one
            // character.
            if (drImportDetails[idxCSVColOFSActionCode].ToString().Length == 0)
            {
                sbErrorReport.Append("Action Code not provided | ");
                bFlag = false;
            }

            //###### End of "Empty check code" #####

            if (!bFlag)
            {
                // The OFS error row fills the symbol, UCC, quantity, price and order number
                // columns, which the non-OFS error row does not set. It does not set the
                // application number, since the OFS layout has none.
                DataRow drReport = dtUploadResult.NewRow();
                drReport[ErrorColSymbol] = drImportDetails[idxCSVColOFSSymbol].ToString();
                drReport[ErrorColUCCCode] = drImportDetails[idxCSVColUCC].ToString();
                drReport[ErrorColQty] = drImportDetails[idxCSVColOFSQty].ToString();
                drReport[ErrorColPrice] = drImportDetails[idxCSVColOFSPrice].ToString();
                drReport[ErrorColOrderNo] = drImportDetails[idxCSVColOFSBidID].ToString();
                drReport[ErrorColMessage] = sbErrorReport.ToString();
                dtUploadResult.Rows.Add(drReport);
            }

            // Only rows returning true are converted and copied by ImportTranstactionOFS.
            return bFlag;

        }
        #endregion

        protected override bool ValidateImportDetails(DataRow drImportDetails, int iFailSuBid)
        {
            // The validator used by PIImportTranstaction. It has the same checks and messages as
            // the bNewBid overload, except that error text is length-checked and required when
            // iFailSuBid is either 1 or 4. This matches the PI import, which copies error text in
            // those two modes.
            sbErrorReport = new StringBuilder(string.Empty);

            // Cleared by any failed check. Once false, it stays false for the row.
            bool bFlag = true;

            // ##### Start of "Length check code" #####

            if (drImportDetails[idxCSVColSymbol].ToString().Length > iDBColSymbol)
            {
                // Length checks come first, for all fields in the same order as the regular
                // validator, so combined messages read identically for shared failures.
                sbErrorReport.Append("Symbol should not be more than " + iDBColSymbol + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColApplicationNo].ToString().Length > iDBColApplicationNo)
            {
                sbErrorReport.Append("ApplicationNo should not be more than " + iDBColApplicationNo + " characters  | ");
                bFlag = false;
            }

            if (drImportDetails[idxCSVColClientType].ToString().Length > iDBColClientType)
            {
                sbErrorReport.Append("ClientType should not be more than " + iDBColClientType + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColClientName].ToString().Length > iDBColClientName)
            {
                sbErrorReport.Append("ClientName should not be more than " + iDBColClientName + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColDepositoryName].ToString().Length > iDBColDepositoryName)
            {
                sbErrorReport.Append("DepositoryName should not be more than " + iDBColDepositoryName + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColDPID].ToString().Length > iDBColDPID)
            {
                sbErrorReport.Append("DPID should not be more than " + iDBColDPID + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColBeneficiaryId].ToString().Length > iDBColBeneficiaryId)
            {
                sbErrorReport.Append("BeneficiaryId should not be more than " + iDBColBeneficiaryId + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColQty].ToString().Length > iDBColQty)
            {
                sbErrorReport.Append("Quantity should not be more than " + iDBColQty + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColCutOffFlag].ToString().Length > iDBColCutOffFlag)
            {
                // Index 8 is reported as Column9 and index 10 as Column11, matching the regular
                // validator's labels.
                sbErrorReport.Append("Column9 should not be more than " + iDBColCutOffFlag + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColPrice].ToString().Length > iDBColPrice)
            {
                sbErrorReport.Append("Price should not be more than " + iDBColPrice + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColCheqRecFlag].ToString().Length > iDBColCheqRecFlag)
            {
                sbErrorReport.Append("Column11 should not be more than " + iDBColCheqRecFlag + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColMarginAmount].ToString().Length > iDBColMarginAmount)
            {
                // As in the regular validator, the margin amount is reported as Cheque Amount.
                sbErrorReport.Append("Cheque Amount should not be more than " + iDBColMarginAmount + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColChequeNum].ToString().Length > iDBColChequeNum)
            {
                sbErrorReport.Append("Cheque Number should not be more than " + iDBColChequeNum + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColPANNO].ToString().Length > iDBColPANNO)
            {
                sbErrorReport.Append("PAN No  should not be more than " + iDBColPANNO + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColAccountNo].ToString().Length > iDBColAccountNo)
            {
                sbErrorReport.Append("Account No should not be more than " + iDBColAccountNo + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColBidId].ToString().Length > iDBColBidId)
            {
                sbErrorReport.Append("Bid Id  should not be more than " + iDBColBidId + " characters  | ");
                bFlag = false;
            }
            if (drImportDetails[idxCSVColActionCode].ToString().Length > iDBColActionCode)
            {
                sbErrorReport.Append("Action Code  should not be more than " + iDBColActionCode + " characters  | ");
                bFlag = false;
            }
            // This is the PI difference: modes 1 and 4 both read and limit position 19, so PI
            // files in either mode must have that column.
            if (iFailSuBid == 4 || iFailSuBid == 1)
            {
                if (drImportDetails[idxCSVColErrorText].ToString().Length > iDBColErrorText)
                {
                    sbErrorReport.Append("Error Text  should not be more than " + iDBColErrorText + " characters  | ");
                    bFlag = false;
                }
            }

            // ##### End of "Length check code" #####

            // ##### Start of "Empty check code" #####

            if (drImportDetails[idxCSVColSymbol].ToString().Length == 0)
            {
                // Presence and format checks follow. The required set is the same as the regular
                // validator except for the error text mode condition.
                sbErrorReport.Append("Symbol not provided | ");
                bFlag = false;
            }
            // Application number must be present and must pass GenericMethods.IsNumeric. An empty
            // value gets only the "not provided" message.
            if (drImportDetails[idxCSVColApplicationNo].ToString().Length == 0)
            {
                sbErrorReport.Append("ApplicationNo not provided | ");
                bFlag = false;
            }
            else if (!(GenericMethods.IsNumeric(drImportDetails[idxCSVColApplicationNo].ToString())))
            {
                sbErrorReport.Append("ApplicationNo contains invalid character | ");
                bFlag = false;
            }

            // Receives the parsed price when TryParse succeeds.
            double dPrice = 0;
            if (drImportDetails[idxCSVColPrice].ToString().Length == 0)
            {
                sbErrorReport.Append("Price not provided | ");
                bFlag = false;
            }
            else
            {
                // Current-culture parsing. Text that fails gets the invalid characters message,
                // and the checks nested below are skipped.
                if (double.TryParse(drImportDetails[idxCSVColPrice].ToString(), out dPrice))
                {
                    // The S-layout limit allows 10 characters, but this rule caps parseable prices
                    // at 9. "1234567.89" has 10 characters, passes the length check, and fails
                    // here.
                    if (drImportDetails[idxCSVColPrice].ToString().Length > 9)
                    {
                        sbErrorReport.Append("Price should be in 6,2 decimal format | ");
                        bFlag = false;
                    }
                    else if (!GenericMethods.IsDecimalDigits(dPrice, 2))
                    {
                        // Reached for parseable prices of 9 characters or fewer. It flags values
                        // that GenericMethods.IsDecimalDigits(dPrice, 2) rejects.
                        sbErrorReport.Append("Price should have max 2 decimals | ");
                        bFlag = false;
                    }
                }
                else
                {
                    sbErrorReport.Append("Price contains invalid characters | ");
                    bFlag = false;
                }
            }

            // Empty quantity gets one message. Non-empty text must pass GenericMethods.IsNumeric.
            if (drImportDetails[idxCSVColQty].ToString().Length == 0)
            {
                sbErrorReport.Append("Quantity not provided | ");
                bFlag = false;
            }
            else if (!(GenericMethods.IsNumeric(drImportDetails[idxCSVColQty].ToString())))
            {
                sbErrorReport.Append("Quantity contains invalid character | ");
                bFlag = false;
            }

            // Bid id is required only in mode 3.
            if (drImportDetails[idxCSVColBidId].ToString().Length == 0 && iFailSuBid == 3)
            {
                sbErrorReport.Append("BidId not provided | ");
                bFlag = false;
            }
            // PI error text is required in mode 1 as well as mode 4. PIImportTranstaction copies
            // it in the same two modes.
            if (iFailSuBid == 4 || iFailSuBid == 1)
            {
                if (drImportDetails[idxCSVColErrorText].ToString().Length == 0)
                {
                    sbErrorReport.Append("Error Text not provided | ");
                    bFlag = false;
                }
            }
            // Action code is mandatory in every mode.
            if (drImportDetails[idxCSVColActionCode].ToString().Length == 0)
            {
                sbErrorReport.Append("Action Code not provided | ");
                bFlag = false;
            }

            //###### End of "Empty check code" #####

            if (!bFlag)
            {
                // Writes the application number, bid id as order number and all collected messages
                // into dtUploadResult for the rejected row.
                DataRow drReport = dtUploadResult.NewRow();
                drReport[ErrorColApplicationNo] = drImportDetails[idxCSVColApplicationNo].ToString();
                drReport[ErrorColOrderNo] = drImportDetails[idxCSVColBidId].ToString();
                drReport[ErrorColMessage] = sbErrorReport.ToString();
                dtUploadResult.Rows.Add(drReport);
            }

            // True means the row is copied into the PI staging table.
            return bFlag;

        }

        #endregion BSE Import

        #region Export

        /// <summary>
        /// Export is not performed for BSE; returns an empty response
        /// </summary>
        /// <param name="dtDirectExport">dtDirectExport</param>
        /// <param name="strBidStatus">strBidStatus</param>
        /// <param name="strFilePath">strFilePath</param>
        /// <param name="strSeparator">strSeparator</param>
        /// <param name="strFileName">strFileName</param>
        /// <param name="strExportedBy">strExportedBy</param>
        /// <returns>GenericResponse</returns>
        public override GenericResponse ExportTranstaction(DataTable dtDirectExport, string strBidStatus, string strFilePath, string strSeparator, string strFileName, string strExportedBy, string strGroupId, string strExportFlag)
        {
            // Returns a new GenericResponse without touching the arguments. No file is written and
            // no dataset is attached, so the caller sees the response's default status and
            // contents.
            GenericResponse gnrResp = new GenericResponse();

            return gnrResp;
        }

        #endregion
    }

}
