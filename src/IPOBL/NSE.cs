/*
 * Imports bid files that arrive as DataTables. Each import method checks every row, copies the
 * rows that pass into a MySQL staging table with MySqlBulkCopy under one generated import
 * transaction id, then calls a stored procedure that processes that batch and another that returns
 * its error log. Row errors found here and errors returned by the database both go into the
 * inherited dtUploadResult table, which is returned as the only table of the response DataSet.
 * PIImportTranstaction and ImportTranstaction share the idxCSVCol* index fields and reassign them
 * from iFailSuBid before validating, while ImportTranstactionOFS reads fixed OFS positions. The
 * index fields and sbErrorReport are instance state, so calls on one instance share them.
 */
using System;
using System.Data;
using System.Web.SessionState;
using System.Security.Cryptography;

using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using MySqlConnector;
using System.Text;

namespace LORVETRO.IPOBL
{
    /// <summary>
    /// Overrides the Exchange import and validation members. It uses strConnection, the delimiter
    /// fields, sbErrorReport and dtUploadResult from the base class, and adds only the column
    /// names, length limits and CSV positions declared below.
    /// </summary>
    public class NSE : Exchange
    {
        /// <summary>
        /// Public column counts, one per named layout. As const members, callers can read them
        /// without an instance.
        /// </summary>
        public const int TotalColumnsNewBid = 16;
        public const int TotalColumnsModifyCancelBid = 17;
        public const int TotalColumnsPIModifyBid = 19;
        public const int TotalColumnsOFSNewBid = 12;        
        public const int TotalColumnS = 20; //Max
        public const int TotalColumnF = 21; //Max
        
        /// <summary>
        /// These strings are used twice: as DataTable column names when a staging row is built, and
        /// as destination column names in the MySqlBulkCopy mappings. Each must therefore match a
        /// column of the destination table exactly.
        /// </summary>
        private const string DBColImportTransId = "sImportTransId";
        /// <summary>
        /// Filled from objUser.UserUniqueId for every staged row, never from the uploaded file.
        /// </summary>
        private const string DBColEnteredBy = "nEnteredBy";
        private const string DBColMarketType = "sMarketType";
        private const string DBColBuySell = "sBuySell";
        private const string DBColSymbol = "sSymbol";
        private const string DBColSeries = "sSeries";
        private const string DBColBeneficiaryId = "sBeneficiaryId";
        private const string DBColDepositoryId = "sDepositoryId";
        private const string DBColPrice = "sPrice";
        private const string DBColInvestorCategory = "sInvestorCategory";
        private const string DBColQty = "sQty";
        private const string DBColMargin = "sMargin";
        private const string DBColApplicationNo = "sApplicationNo";
        private const string DBColPAN = "sPANNO";
        private const string DBColChequeNo = "sChequeNumber";
        private const string DBColDepositoryName = "sDepositoryName";
        private const string DBColOrderNo = "sOrderNo";
        private const string DBColErrorCode = "sErrorCode";
        private const string DBColErrorText = "sErrorText";
        private const string DBColActionType = "sActionCode";
        private const string DBColUserId = "sUserId";
        private const string DBColRemarks = "sRemarks";

        //PI Modify (s/f) only
        private const string DBColUCC = "sUCC";
        /// <summary>
        /// Together with DBColUCC, these names are columns of the OFS staging table only; the PI
        /// and non-PI tables do not map them.
        /// </summary>
        private const string DBColClientCPCode = "sClientCPCode";
        private const string DBColBlockCollat = "sBlockCollat";
        private const string DBColProCli = "sProCli";
        private const string DBColBookType = "sBookType";

        //OFS 
        private const string DBColOFSQty = "nQty";
        /// <summary>
        /// Unlike the string columns used elsewhere, the OFS staging table holds quantity as Int64
        /// and price as Double. The values are converted before they are staged.
        /// </summary>
        private const string DBColOFSPrice = "nPrice";
        private const string DBColOFSActionType = "sActionType";

        /// <summary>
        /// Maximum character lengths. The validators reject a field whose string length is greater
        /// than its limit. For example, a 13-character symbol fails against iDBColSymbol = 12,
        /// while a 12-character one passes.
        /// </summary>
        private const int iDBColMarketType = 2;
        private const int iDBColBuySell = 2;
        private const int iDBColSymbol = 12;
        private const int iDBColSeries = 2;
        private const int iDBColBeneficiaryId = 16;
        private const int iDBColDepositoryId = 16;
        /// <summary>
        /// A limit of 9 covers prices up to six integer digits, a point and two decimals, e.g.
        /// "123456.78". The validators give a separate "6,2 decimal format" message at the same
        /// length.
        /// </summary>
        private const int iDBColPrice = 9;
        private const int iDBColInvestorCategory = 5;
        private const int iDBColQty = 9;
        private const int iDBColMargin = 14;
        private const int iDBColApplicationNo = 20;
        private const int iDBColPAN = 10;
        private const int iDBColChequeNo = 16;
        private const int iDBColDepositoryName = 5;
        private const int iDBColOrderNo = 16;
        private const int iDBColErrorCode = 10;

        //Additional columns for Modify Physical import transactions :: S
        private const int iDBColClientName = 50;
        /// <summary>
        /// The one-character limits here and below are checked only by the three-argument
        /// ValidateImportDetails, which reads the Modify Physical layout.
        /// </summary>
        private const int iDBColCutOffFlag = 1;
        private const int iDBColCheqRecFlag = 1;
        private const int iDBColBankName = 6;
        private const int iDBColLocation = 6;
        private const int iDBColRefNo = 16;

        /// <summary>
        /// Checked only when iFailSuBid is 4, the only mode in which the error-text column is read
        /// from the file.
        /// </summary>
        private const int iDBColErrorText = 100;
        //Additional columns for Modify Physical import transactions :: E

        private const int iDBColUser = 30;
        /// <summary>
        /// Action type is both required and limited to one character, so exactly one character is
        /// accepted.
        /// </summary>
        private const int iDBColActionType = 1;

        //OFS import column positions :: S
        private const int idxCSVColBookType = 0;
        /// <summary>
        /// Fixed zero-based positions for OFS rows. They are const, so they do not change with
        /// iFailSuBid the way the PI index fields do. Position 11 (error code) is the last one
        /// read.
        /// </summary>
        private const int idxCSVColOFSBuySell = 1;
        private const int idxCSVColOFSSymbol = 2;
        private const int idxCSVColOFSSeries = 3;
        private const int idxCSVColOFSQty = 4;
        private const int idxCSVColOFSPrice = 5;
        private const int idxCSVColOFSProCli = 6;
        private const int idxCSVColUCC = 7;
        private const int idxCSVColClientCPCode = 8;
        private const int idxCSVColOFSBlockCollat = 9;
        private const int idxCSVColOFSBidId = 10;
        private const int idxCSVColOFSErrorCode = 11;
        //OFS import column positions :: E

        //PI Modify (S/F) Additional columns :: S
        //ClientCP Code is same as DBColClientCPCode
        private const int iDBColUCC = 10;
        /// <summary>
        /// Lengths used by ValidateOFSImportDetails. iDBColBidId is declared here, but the OFS bid
        /// id column is checked against iDBColOrderNo, which has the same value of 16.
        /// </summary>
        private const int iDBColClientCPCode = 12;        
        private const int iDBColBlockCollat = 2;
        private const int iDBColOFSActionType = 1;
        private const int iDBColBidId = 16;
        private const int iDBColOFSErrorCode = 10;

        /// <summary>
        /// OFS field limits. Quantity allows 12 characters here, against 9 for the PI quantity
        /// limit iDBColQty.
        /// </summary>
        private const int iDBColOFSBookType = 2;
        private const int iDBColOFSBuySell = 2;
        private const int iDBColOFSSymbol = 10;
        private const int iDBColOFSSeries = 2;
        private const int iDBColOFSQty = 12;
        private const int iDBColOFSPrice = 9;
        private const int iDBColOFSProCli = 3;
        //PI Modify (S/F) Additional columns :: E

        // PI (NEW BID) :: S
        private int idxCSVColMarketType = 0;
        /// <summary>
        /// Default zero-based positions. PIImportTranstaction and ImportTranstaction overwrite
        /// these fields, and the new values persist, so a later call that assigns nothing reads
        /// rows with whatever layout the last call left.
        /// </summary>
        private int idxCSVColBuySell = 1;
        private int idxCSVColSymbol = 2;
        private int idxCSVColSeries = 3;
        private int idxCSVColBeneficiaryId = 4;
        private int idxCSVColDepositoryId = 5;
        private int idxCSVColPrice = 6;
        private int idxCSVColInvestorCategory = 7;
        private int idxCSVColQty = 8;
        private int idxCSVColMargin = 9;
        private int idxCSVColApplicationNo = 10;
        private int idxCSVColPAN = 11;
        private int idxCSVColChequeNo = 12;
        private int idxCSVColDepositoryName = 13;
        private int idxCSVColOrderNo = 14;
        private int idxCSVColErrorCode = 15;
        private int idxCSVColActionType = 16;
        private int idxCSVColUserId = 17;
        private int idxCSVColRemarks = 18;
        // PI (NEW BID) :: E

        // MODIFY BID(PHYSICAL) :: S
        private int idxCSVColClientName = 3;
        /// <summary>
        /// Defaults for the Modify Physical columns. The three-argument validator always reads
        /// these positions, so they must fall inside every row it receives.
        /// </summary>
        private int idxCSVColCutOffFlag = 8;
        private int idxCSVColBankName = 14;
        private int idxCSVColLocation = 15;
        private int idxCSVColErrorText = 19;
        private int idxCSVColCheqRecFlag = 10;
        private int idxCSVColReferenceNo = 16;
        // MODIFY BID(PHYSICAL) :: E

        private int iDBColUserId = 15;
        private int iDBColRemarks = 100;

        /// <summary>
        /// The connection string is kept for the bulk-copy and stored-procedure connections each
        /// import opens. Both delimiters are read from configuration once here, so later
        /// configuration changes do not reach an existing instance.
        /// </summary>
        public NSE(string strConnString)
        {
            strConnection = strConnString;
            // Convert.ToChar turns the configured separator into the single char the base class
            // stores.
            strImportDelimiter = Convert.ToChar(IPOConfigManager.IPO_NSE_FILESEPERATOR);
            strImportOFSDelimiter = Convert.ToChar(IPOConfigManager.OFS_NSE_EXPORTSEPERATOR);
        }

        /// <summary>
        /// Imports PI bids. iFailSuBid picks the CSV layout and validator, and it is passed on to
        /// the import procedure. Valid rows are bulk-copied into tbl_IPOBulkPINSEImportTranstions;
        /// the procedure processes them by transaction id; and the error-log procedure's second
        /// result set is merged into dtUploadResult. Validation rejects and database errors come
        /// back together in one table.
        /// </summary>
        public override GenericResponse PIImportTranstaction(DataTable dtDetails, AdminUser objUser, int iFailSuBid)
        {
            GenericResponse objMIMResponse = new GenericResponse();
            // Stays empty when no row passes validation or the database step throws. The merge
            // step below then adds nothing.
            DataSet dsTable = new DataSet();
            DataTable dtBulkImport = new DataTable();
            DataRow drBulkImport = null;
            DataRow dr = null;

            // Mode 1 layout: market type, buy/sell and series come first and the error code is
            // last, at position 18. For example, a row whose fifth field is 100 stages sQty = 100
            // because idxCSVColQty is 4 here.
            if (iFailSuBid == 1)
            {
                idxCSVColMarketType = 0;
                idxCSVColBuySell = 1;
                idxCSVColSymbol = 2;
                idxCSVColSeries = 3;
                idxCSVColQty = 4;
                idxCSVColPrice = 5;
                idxCSVColMargin = 6;
                idxCSVColApplicationNo = 7;
                idxCSVColChequeNo = 8;
                idxCSVColPAN = 9;
                idxCSVColInvestorCategory = 10;
                idxCSVColDepositoryName = 11;
                idxCSVColDepositoryId = 12;
                idxCSVColBeneficiaryId = 13;
                idxCSVColActionType = 14;
                idxCSVColOrderNo = 15;
                idxCSVColUserId = 16;
                idxCSVColRemarks = 17;
                idxCSVColErrorCode = 18;

            }
            // Modes 3 and 4 use the Modify Physical layout, the same one ImportTranstaction sets.
            // It has no market type, buy/sell or series, and mode 4 reads error text from position
            // 20. Any other mode, such as 2, keeps the index values already in the fields.
            if ((iFailSuBid == 3) || (iFailSuBid == 4))
            {
                idxCSVColSymbol = 0;
                idxCSVColApplicationNo = 1;
                idxCSVColInvestorCategory = 2;
                idxCSVColClientName = 3;
                idxCSVColDepositoryName = 4;
                idxCSVColDepositoryId = 5;
                idxCSVColBeneficiaryId = 6;
                idxCSVColQty = 7;
                idxCSVColCutOffFlag = 8;
                idxCSVColPrice = 9;
                idxCSVColCheqRecFlag = 10;
                idxCSVColMargin = 11;
                idxCSVColChequeNo = 12;
                idxCSVColPAN = 13;
                idxCSVColBankName = 14;
                idxCSVColLocation = 15;
                idxCSVColReferenceNo = 16;
                idxCSVColOrderNo = 17;
                idxCSVColActionType = 18;
                idxCSVColUserId = 19;
                idxCSVColErrorText = 20;
            }

            // The staging table has the same 21 string columns in every mode. Columns a mode does
            // not fill stay DBNull in the new row.
            dtBulkImport.Columns.Add(new DataColumn(DBColImportTransId, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColMarketType, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColBuySell, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColSymbol, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColSeries, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColBeneficiaryId, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColDepositoryId, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColPrice, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColInvestorCategory, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColQty, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColMargin, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColApplicationNo, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColPAN, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColChequeNo, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColDepositoryName, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColOrderNo, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColErrorCode, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColActionType, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColEnteredBy, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColUserId, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColRemarks, typeof(System.String)));

            // One id is generated for the whole file, and every staged row carries it. It is the
            // key later passed to both stored procedures to select this batch and its error log.
            string strImportTransID = GenerateImportTransactionId(objUser);
            // Runs before the row loop because validation failures are added as rows to
            // dtUploadResult as they are found.
            CreateErrorLogTable();
            int iCount = dtDetails.Rows.Count;
            for (int i = 0; i < iCount; i++)
            {
                dr = dtDetails.Rows[i];
                bool blValidRow = false;
                // Mode 1 uses the two-argument validator, which knows the market type, buy/sell
                // and series columns. Every other mode uses the three-argument one, with bNewBid
                // fixed to false.
                if (iFailSuBid == 1)
                    blValidRow = ValidateImportDetails(dr, iFailSuBid);
                else
                    blValidRow = ValidateImportDetails(dr, false, iFailSuBid);

                // Rejected rows are left out of the staging table. The validator has already
                // recorded them in dtUploadResult with the application number, order number and
                // joined messages.
                if (blValidRow)
                {
                    drBulkImport = dtBulkImport.NewRow();
                    drBulkImport[DBColImportTransId] = strImportTransID;
                    drBulkImport[DBColEnteredBy] = objUser.UserUniqueId;
                    // Only the mode 1 layout has these three columns, so other modes leave them
                    // DBNull instead of reading an index that points to a different field.
                    if (iFailSuBid == 1)
                    {
                        drBulkImport[DBColMarketType] = dr[idxCSVColMarketType];
                        drBulkImport[DBColBuySell] = dr[idxCSVColBuySell];
                        drBulkImport[DBColSeries] = dr[idxCSVColSeries];
                    }
                    // These fields are copied by position with no trimming or type conversion; the
                    // values reach the database as the strings the file gave.
                    drBulkImport[DBColSymbol] = dr[idxCSVColSymbol];
                    drBulkImport[DBColBeneficiaryId] = dr[idxCSVColBeneficiaryId];
                    drBulkImport[DBColDepositoryId] = dr[idxCSVColDepositoryId];
                    drBulkImport[DBColPrice] = dr[idxCSVColPrice];
                    drBulkImport[DBColInvestorCategory] = dr[idxCSVColInvestorCategory];
                    drBulkImport[DBColQty] = dr[idxCSVColQty];
                    drBulkImport[DBColMargin] = dr[idxCSVColMargin];
                    drBulkImport[DBColApplicationNo] = dr[idxCSVColApplicationNo];
                    drBulkImport[DBColPAN] = dr[idxCSVColPAN];
                    drBulkImport[DBColChequeNo] = dr[idxCSVColChequeNo];
                    drBulkImport[DBColDepositoryName] = dr[idxCSVColDepositoryName];
                    drBulkImport[DBColOrderNo] = dr[idxCSVColOrderNo];
                    drBulkImport[DBColUserId] = dr[idxCSVColUserId];
                    // Remarks and error code depend on the mode. Mode 1 takes both from the file.
                    // Mode 4 puts the file's error text into remarks and blanks the error code.
                    // Every other mode blanks both.
                    if (iFailSuBid == 1)
                    {
                        drBulkImport[DBColRemarks] = dr[idxCSVColRemarks];
                        drBulkImport[DBColErrorCode] = dr[idxCSVColErrorCode];
                    }
                    else if (iFailSuBid == 4)
                    {
                        drBulkImport[DBColRemarks] = dr[idxCSVColErrorText];
                        drBulkImport[DBColErrorCode] = "";
                    }
                    else
                    {
                        drBulkImport[DBColErrorCode] = "";
                        drBulkImport[DBColRemarks] = "";
                    }
                    // The action type is copied as read. Validation has already required it to be
                    // exactly one character.
                    drBulkImport[DBColActionType] = dr[idxCSVColActionType];
                    dtBulkImport.Rows.Add(drBulkImport);
                }
            }

            // When every row is rejected, no database work happens, and the response holds only
            // the validation errors.
            if (dtBulkImport.Rows.Count > 0)
            {
                // The bulk-copy connection is separate from the one used for the procedure calls.
                // It is not opened here and is disposed by the using block after WriteToServer.
                MySqlConnection connBulkCopy = new MySqlConnection(strConnection);
                MySqlBulkCopy objSQLBulkCopy = new MySqlBulkCopy(connBulkCopy);
                // Destination for PI rows. ImportTranstaction writes to a different staging table,
                // tbl_IPOBulkNSEImportTranstions.
                objSQLBulkCopy.DestinationTableName = "tbl_IPOBulkPINSEImportTranstions";
                // Each mapping pairs a source column ordinal, found by name with IndexOf, with the
                // destination column of the same name. Adding or renaming a staging column
                // therefore needs a matching mapping line.
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColImportTransId), DBColImportTransId));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColEnteredBy), DBColEnteredBy));

                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColMarketType), DBColMarketType));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColBuySell), DBColBuySell));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColSymbol), DBColSymbol));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColSeries), DBColSeries));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColBeneficiaryId), DBColBeneficiaryId));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColDepositoryId), DBColDepositoryId));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColPrice), DBColPrice));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColInvestorCategory), DBColInvestorCategory));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColQty), DBColQty));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColMargin), DBColMargin));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColApplicationNo), DBColApplicationNo));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColPAN), DBColPAN));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColChequeNo), DBColChequeNo));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColDepositoryName), DBColDepositoryName));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColOrderNo), DBColOrderNo));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColErrorCode), DBColErrorCode));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColActionType), DBColActionType));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColUserId), DBColUserId));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColRemarks), DBColRemarks));

                // A value of 0 removes the bulk-copy time limit, so a large file is not cut off
                // partway.
                objSQLBulkCopy.BulkCopyTimeout = 0;
                // This write is outside the try block below. If it throws, the exception goes to
                // the caller instead of being logged and turned into the IPO11 message.
                using (connBulkCopy)
                    objSQLBulkCopy.WriteToServer(dtBulkImport);
                objSQLBulkCopy = null;

                MySqlConnection connImport = null;
                MySqlCommand cmdImport = null;
                MySqlDataAdapter sdaImport = null;

                try
                {
                    string strImportQry = "";
                    // The procedure reads the staged rows for this transaction id and user.
                    // FailSuBid tells it which mode the rows came from.
                    strImportQry += "CALL stp_IPOImportPINSETranstions(";
                    strImportQry += "@ImportTransId, @EnteredBy, @FailSuBid)";
                    connImport = new MySqlConnection(strConnection);
                    connImport.Open();
                    cmdImport = new MySqlCommand(strImportQry, connImport);
                    cmdImport.Parameters.AddWithValue("@ImportTransId", strImportTransID);
                    cmdImport.Parameters.AddWithValue("@EnteredBy", objUser.UserUniqueId);
                    cmdImport.Parameters.AddWithValue("@FailSuBid", iFailSuBid);
                    // A value of 0 means the command waits with no time limit.
                    cmdImport.CommandTimeout = 0;
                    cmdImport.ExecuteNonQuery();

                    // The same command and open connection are reused. The parameters added above
                    // stay attached, so the error-log procedure receives the same transaction id
                    // and user.
                    strImportQry = "CALL stp_IPOGetPIImportTransErrorLogs(@ImportTransId, @EnteredBy)";
                    cmdImport.CommandType = CommandType.Text;
                    cmdImport.CommandText = strImportQry;
                    sdaImport = new MySqlDataAdapter(cmdImport);
                    // Fill adds one DataTable per result set the procedure returns. Only the
                    // second of these, Tables[1], is read below.
                    sdaImport.Fill(dsTable);
                }
                catch (Exception ex)
                {
                    // A failure in either procedure call is logged and reported through
                    // ResponseStatus = false and the IPO11 message. The method still goes on to
                    // return whatever dtUploadResult holds.
                    ErrorLog.WriteLog("NSE.cs", "ImportTranstaction", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    objMIMResponse.ResponseStatus = false;
                    objMIMResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
                }
                finally
                {
                    // Closes and disposes the procedure connection only when it was created and is
                    // not already closed. The bulk-copy connection was handled by its own using
                    // block.
                    if (sdaImport != null)
                        sdaImport.Dispose();
                    if (connImport != null && connImport.State != ConnectionState.Closed)
                    {
                        connImport.Close();
                        connImport.Dispose();
                    }
                }
            }
            // Tables.Count is 0 when the database step was skipped or failed before Fill, so the
            // merge is skipped.
            if (dsTable != null && dsTable.Tables.Count > 0)
            {
                if (dsTable.Tables[1].Rows.Count > 0)
                {
                    // A single row whose message, trimmed and upper-cased, reads "NO RECORDS FOUND
                    // TO IMPORT" is not merged. For example, " No records found to import " is
                    // dropped, while a single real error is kept. Two or more rows are always
                    // merged.
                    if (dsTable.Tables[1].Rows.Count == 1)
                    {
                        if (dsTable.Tables[1].Rows[0][Exchange.ErrorColMessage].ToString().Trim().ToUpper() != "NO RECORDS FOUND TO IMPORT")
                        {
                            dtUploadResult.Merge(dsTable.Tables[1]);
                        }
                    }
                    else
                    {
                        dtUploadResult.Merge(dsTable.Tables[1]);
                    }
                }
            }
            // A new DataSet replaces the procedure results, so the caller receives only
            // dtUploadResult, which holds both validation and database errors.
            dsTable = new DataSet();
            dsTable.Tables.Add(dtUploadResult);
            objMIMResponse.ResponseDataset = dsTable;
            return objMIMResponse;
        }

        /// <summary>
        /// Imports bids in the Modify Physical layout into tbl_IPOBulkNSEImportTranstions. It sets
        /// the layout unconditionally, validates with the three-argument validator, and runs
        /// stp_IPOImportNSETranstions. Unlike the PI path, iFailSuBid is not sent to the database;
        /// it only decides whether error text is read and checked.
        /// </summary>
        public override GenericResponse ImportTranstaction(DataTable dtDetails, AdminUser objUser, bool bNewBid, int iFailSuBid)
        {
            GenericResponse objMIMResponse = new GenericResponse();
            DataSet dsTable = new DataSet();
            DataTable dtBulkImport = new DataTable();
            DataRow drBulkImport = null;
            DataRow dr = null;

            // Sets the same 21-position layout that PIImportTranstaction uses for modes 3 and 4,
            // whatever iFailSuBid is. A 21-field row such as "SYM,1001,..." puts the symbol at
            // position 0 and the error text at position 20.
            idxCSVColSymbol = 0;
            idxCSVColApplicationNo = 1;
            idxCSVColInvestorCategory = 2;
            idxCSVColClientName = 3;
            idxCSVColDepositoryName = 4;
            idxCSVColDepositoryId = 5;
            idxCSVColBeneficiaryId = 6;
            idxCSVColQty = 7;
            idxCSVColCutOffFlag = 8;
            idxCSVColPrice = 9;
            idxCSVColCheqRecFlag = 10;
            idxCSVColMargin = 11;
            idxCSVColChequeNo = 12;
            idxCSVColPAN = 13;
            idxCSVColBankName = 14;
            idxCSVColLocation = 15;
            idxCSVColReferenceNo = 16;
            idxCSVColOrderNo = 17;
            idxCSVColActionType = 18;
            idxCSVColUserId = 19;
            idxCSVColErrorText = 20;

            // Has the same columns as the PI staging table, except that sErrorText replaces
            // sUserId and sRemarks.
            dtBulkImport.Columns.Add(new DataColumn(DBColImportTransId, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColMarketType, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColBuySell, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColSymbol, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColSeries, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColBeneficiaryId, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColDepositoryId, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColPrice, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColInvestorCategory, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColQty, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColMargin, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColApplicationNo, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColPAN, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColChequeNo, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColDepositoryName, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColOrderNo, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColErrorCode, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColActionType, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColEnteredBy, typeof(System.String)));            
            // The error text gets a column of its own here, while the PI path stores it in
            // sRemarks.
            dtBulkImport.Columns.Add(new DataColumn(DBColErrorText, typeof(System.String)));

            string strImportTransID = GenerateImportTransactionId(objUser);
            CreateErrorLogTable();

            int iCount = dtDetails.Rows.Count;
            for (int i = 0; i < iCount; i++)
            {
                dr = dtDetails.Rows[i];
                // bNewBid and iFailSuBid are passed through. In the validator, iFailSuBid decides
                // whether the error-text column is checked, and mode 4 requires it.
                if (ValidateImportDetails(dr, bNewBid, iFailSuBid))
                {
                    drBulkImport = dtBulkImport.NewRow();
                    drBulkImport[DBColImportTransId] = strImportTransID;
                    drBulkImport[DBColEnteredBy] = objUser.UserUniqueId;
                    // This layout has no market type, buy/sell or series, so empty strings are
                    // staged instead of leaving DBNull as the PI path does.
                    drBulkImport[DBColMarketType] = "";
                    drBulkImport[DBColBuySell] = "";
                    drBulkImport[DBColSymbol] = dr[idxCSVColSymbol];
                    drBulkImport[DBColSeries] = "";
                    drBulkImport[DBColBeneficiaryId] = dr[idxCSVColBeneficiaryId];
                    drBulkImport[DBColDepositoryId] = dr[idxCSVColDepositoryId];
                    drBulkImport[DBColPrice] = dr[idxCSVColPrice];
                    drBulkImport[DBColInvestorCategory] = dr[idxCSVColInvestorCategory];
                    drBulkImport[DBColQty] = dr[idxCSVColQty];
                    drBulkImport[DBColMargin] = dr[idxCSVColMargin];
                    drBulkImport[DBColApplicationNo] = dr[idxCSVColApplicationNo];
                    drBulkImport[DBColPAN] = dr[idxCSVColPAN];
                    drBulkImport[DBColChequeNo] = dr[idxCSVColChequeNo];
                    drBulkImport[DBColDepositoryName] = dr[idxCSVColDepositoryName];
                    drBulkImport[DBColOrderNo] = dr[idxCSVColOrderNo];
                    // This path never reads an error code from the file, so the column is always
                    // an empty string.
                    drBulkImport[DBColErrorCode] = "";
                    drBulkImport[DBColActionType] = dr[idxCSVColActionType];
                    // Only mode 4 carries error text. Every other mode stages an empty string, so
                    // the column is never DBNull.
                    if (iFailSuBid == 4)
                        drBulkImport[DBColErrorText] = dr[idxCSVColErrorText];
                    else
                        drBulkImport[DBColErrorText] = "";
                    dtBulkImport.Rows.Add(drBulkImport);
                }
            }

            if (dtBulkImport.Rows.Count > 0)
            {
                MySqlConnection connBulkCopy = new MySqlConnection(strConnection);
                MySqlBulkCopy objSQLBulkCopy = new MySqlBulkCopy(connBulkCopy);
                // The column mappings below follow the staging table built above. Keep the two in
                // step when columns change.
                objSQLBulkCopy.DestinationTableName = "tbl_IPOBulkNSEImportTranstions";
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColImportTransId), DBColImportTransId));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColEnteredBy), DBColEnteredBy));

                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColMarketType), DBColMarketType));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColBuySell), DBColBuySell));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColSymbol), DBColSymbol));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColSeries), DBColSeries));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColBeneficiaryId), DBColBeneficiaryId));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColDepositoryId), DBColDepositoryId));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColPrice), DBColPrice));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColInvestorCategory), DBColInvestorCategory));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColQty), DBColQty));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColMargin), DBColMargin));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColApplicationNo), DBColApplicationNo));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColPAN), DBColPAN));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColChequeNo), DBColChequeNo));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColDepositoryName), DBColDepositoryName));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColOrderNo), DBColOrderNo));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColErrorCode), DBColErrorCode));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColActionType), DBColActionType));                
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColErrorText), DBColErrorText));                
                // A value of 0 removes the bulk-copy time limit. As in the PI path, a failure in
                // this write reaches the caller.
                objSQLBulkCopy.BulkCopyTimeout = 0;
                using (connBulkCopy)
                    objSQLBulkCopy.WriteToServer(dtBulkImport);
                objSQLBulkCopy = null;

                MySqlConnection connImport = null;
                MySqlCommand cmdImport = null;
                MySqlDataAdapter sdaImport = null;

                try
                {
                    string strImportQry = "";
                    // The same transaction id and user select this batch inside the procedure.
                    strImportQry += "CALL stp_IPOImportNSETranstions(";
                    strImportQry += "@ImportTransId, @EnteredBy)";
                    connImport = new MySqlConnection(strConnection);
                    connImport.Open();
                    cmdImport = new MySqlCommand(strImportQry, connImport);
                    cmdImport.Parameters.AddWithValue("@ImportTransId", strImportTransID);
                    cmdImport.Parameters.AddWithValue("@EnteredBy", objUser.UserUniqueId);
                    cmdImport.CommandTimeout = 0;
                    cmdImport.ExecuteNonQuery();

                    // The command, its connection and its parameters are reused. The error log
                    // comes from stp_IPOGetImportTransErrorLogs, not the PI variant.
                    strImportQry = "CALL stp_IPOGetImportTransErrorLogs(@ImportTransId, @EnteredBy)";
                    cmdImport.CommandType = CommandType.Text;
                    cmdImport.CommandText = strImportQry;
                    sdaImport = new MySqlDataAdapter(cmdImport);
                    sdaImport.Fill(dsTable);
                }
                catch (Exception ex)
                {
                    // Any failure in the procedure calls leaves ResponseStatus false and adds
                    // IPO11. Validation errors already in dtUploadResult are still returned.
                    ErrorLog.WriteLog("NSE.cs", "ImportTranstaction", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    objMIMResponse.ResponseStatus = false;
                    objMIMResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
                }
                finally
                {
                    if (sdaImport != null)
                        sdaImport.Dispose();
                    if (connImport != null && connImport.State != ConnectionState.Closed)
                    {
                        connImport.Close();
                        connImport.Dispose();
                    }
                }
            }
            // The merge rules match PIImportTranstaction: the second result set is merged unless
            // it is the single "no records found to import" row.
            if (dsTable != null && dsTable.Tables.Count > 0)
            {
                if (dsTable.Tables[1].Rows.Count > 0)
                {
                    if (dsTable.Tables[1].Rows.Count == 1)
                    {
                        if (dsTable.Tables[1].Rows[0][Exchange.ErrorColMessage].ToString().Trim().ToUpper() != "NO RECORDS FOUND TO IMPORT")
                        {
                            dtUploadResult.Merge(dsTable.Tables[1]);
                        }
                    }
                    else
                    {
                        dtUploadResult.Merge(dsTable.Tables[1]);
                    }
                }
            }
            // The caller receives one table, dtUploadResult, in a new DataSet.
            dsTable = new DataSet();
            dsTable.Tables.Add(dtUploadResult);
            objMIMResponse.ResponseDataset = dsTable;
            return objMIMResponse;
        }

        /// <summary>
        /// Checks one row in the Modify Physical layout against the current idxCSVCol* positions.
        /// It collects every problem instead of stopping at the first, and on failure adds one
        /// error row to dtUploadResult. bNewBid is not read. The result tells the caller whether to
        /// stage the row.
        /// </summary>
        protected override bool ValidateImportDetails(DataRow drImportDetails, bool bNewBid, int iFailSuBid)
        {
            // sbErrorReport is reset for each row, so messages from an earlier row never leak into
            // this row's error entry.
            sbErrorReport = new StringBuilder(string.Empty);
            bool blValidRow = true;
            double dPrice = 0;

            // Length checks come first and apply only when a value is longer than its limit. An
            // empty field passes them and is caught by the required-field checks further down.
            if (drImportDetails[idxCSVColSymbol].ToString().Length > iDBColSymbol)
            {
                sbErrorReport.Append("Symbol should not be more than " + iDBColSymbol + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColApplicationNo].ToString().Length > iDBColApplicationNo)
            {
                sbErrorReport.Append("ApplicationNo should not be more than " + iDBColApplicationNo + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColInvestorCategory].ToString().Length > iDBColInvestorCategory)
            {
                sbErrorReport.Append("InvestorCategory should not be more than " + iDBColInvestorCategory + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColClientName].ToString().Length > iDBColClientName)
            {
                sbErrorReport.Append("ClientName should not be more than " + iDBColClientName + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColDepositoryName].ToString().Length > iDBColDepositoryName)
            {
                sbErrorReport.Append("DP Name should not be more than " + iDBColDepositoryName + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColDepositoryId].ToString().Length > iDBColDepositoryId)
            {
                sbErrorReport.Append("DepositoryId should not be more than " + iDBColDepositoryId + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColBeneficiaryId].ToString().Length > iDBColBeneficiaryId)
            {
                sbErrorReport.Append("BeneficiaryId should not be more than " + iDBColBeneficiaryId + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColQty].ToString().Length > iDBColQty)
            {
                sbErrorReport.Append("Quantity should not be more than " + iDBColQty + " characters  | ");
                blValidRow = false;
            }

            // Cut-off and cheque-received flags may be at most one character. Neither is required,
            // and neither is copied into the staging table.
            if (drImportDetails[idxCSVColCutOffFlag].ToString().Length > iDBColCutOffFlag)
            {
                sbErrorReport.Append("Cut off Indicator should not be more than " + iDBColCutOffFlag + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColPrice].ToString().Length > iDBColPrice)
            {
                sbErrorReport.Append("Price should not be more than " + iDBColPrice + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColCheqRecFlag].ToString().Length > iDBColCheqRecFlag)
            {
                sbErrorReport.Append("Chq_Recd_Flag should not be more than " + iDBColCheqRecFlag + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColMargin].ToString().Length > iDBColMargin)
            {
                sbErrorReport.Append("Margin should not be more than " + iDBColMargin + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColChequeNo].ToString().Length > iDBColChequeNo)
            {
                sbErrorReport.Append("Cheque No should not be more than " + iDBColChequeNo + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColPAN].ToString().Length > iDBColPAN)
            {
                sbErrorReport.Append("PAN No should not be more than " + iDBColPAN + " characters  | ");
                blValidRow = false;
            }

            // Bank, location and reference number are checked for length only. They are not copied
            // into the staging table either.
            if (drImportDetails[idxCSVColBankName].ToString().Length > iDBColBankName)
            {
                sbErrorReport.Append("Bank Code should not be more than " + iDBColBankName + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColLocation].ToString().Length > iDBColLocation)
            {
                sbErrorReport.Append("Location Code should not be more than " + iDBColLocation + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColReferenceNo].ToString().Length > iDBColRefNo)
            {
                sbErrorReport.Append("Reference Number should not be more than " + iDBColRefNo + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColOrderNo].ToString().Length > iDBColOrderNo)
            {
                sbErrorReport.Append("Order No should not be more than " + iDBColOrderNo + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColActionType].ToString().Length > iDBColActionType)
            {
                sbErrorReport.Append("Action Type should not be more than " + iDBColActionType + " characters  | ");
                blValidRow = false;
            }

            // The user id is limited by iDBColUser (30 characters).
            if (drImportDetails[idxCSVColUserId].ToString().Length > iDBColUser)
            {
                sbErrorReport.Append("User should not be more than " + iDBColUser + " characters  | ");
                blValidRow = false;
            }

            // Mode 4 is the only mode whose layout includes error text, so its length is checked
            // only there.
            if (iFailSuBid == 4)
            {
                if (drImportDetails[idxCSVColErrorText].ToString().Length > iDBColErrorText)
                {
                    sbErrorReport.Append("Error Text  should not be more than " + iDBColErrorText + " characters  | ");
                    blValidRow = false;
                }
            }

            // Required-field checks start here. An empty value gets a "not provided" message,
            // while a present but malformed value gets a separate "invalid" message.
            if (drImportDetails[idxCSVColSymbol].ToString().Length == 0)
            {
                sbErrorReport.Append("Symbol not provided | ");
                blValidRow = false;
            }

            // The application number must be present and must pass GenericMethods.IsNumeric.
            // Exactly one of the two messages is added, never both.
            if (drImportDetails[idxCSVColApplicationNo].ToString().Length == 0)
            {
                sbErrorReport.Append("ApplicationNo not provided | ");
                blValidRow = false;
            }
            else if (!GenericMethods.IsNumeric(drImportDetails[idxCSVColApplicationNo].ToString()))
            {
                sbErrorReport.Append("ApplicationNo contains invalid character | ");
                blValidRow = false;
            }

            // "MKT", matched exactly and case-sensitively, is accepted without any numeric check.
            // Any other value, "mkt" included, must parse as a double, and otherwise gets "Price
            // contains invalid characters".
            if (drImportDetails[idxCSVColPrice].ToString().Length == 0)
            {
                sbErrorReport.Append("Price not provided | ");
                blValidRow = false;
            }
            else if (drImportDetails[idxCSVColPrice].ToString() != "MKT")
            {
                // Double.TryParse uses the current culture. A parsed price that is longer than 9
                // characters, such as "1234567.89", gets the 6,2 message in addition to the length
                // message above. Otherwise the price goes to IsDecimalDigits with a limit of 2.
                if (Double.TryParse(drImportDetails[idxCSVColPrice].ToString(), out dPrice))
                {
                    if (drImportDetails[idxCSVColPrice].ToString().Length > 9)
                    {
                        sbErrorReport.Append("Price should be in 6,2 decimal format | ");
                        blValidRow = false;
                    }
                    else if (!GenericMethods.IsDecimalDigits(dPrice, 2))
                    {
                        sbErrorReport.Append("Price should have max 2 decimals | ");
                        blValidRow = false;
                    }
                }
                else
                {
                    sbErrorReport.Append("Price contains invalid characters | ");
                    blValidRow = false;
                }
            }

            // The quantity must be present and must pass IsNumeric. The value "abc" gives
            // "Quantity contains invalid character".
            if (drImportDetails[idxCSVColQty].ToString().Length == 0)
            {
                sbErrorReport.Append("Quantity not provided | ");
                blValidRow = false;
            }
            else if (!GenericMethods.IsNumeric(drImportDetails[idxCSVColQty].ToString()))
            {
                sbErrorReport.Append("Quantity contains invalid character | ");
                blValidRow = false;
            }
            
            // A row fails only when both the order number and the error code are empty. Either one
            // alone is enough.
            if (drImportDetails[idxCSVColOrderNo].ToString().Length == 0 && drImportDetails[idxCSVColErrorCode].ToString().Length == 0)
            {
                sbErrorReport.Append("OrderNo or ErrorCode not provided | ");
                blValidRow = false;
            }

            // Because the length check above allows at most one character, a row passes only with
            // exactly one action-type character.
            if (drImportDetails[idxCSVColActionType].ToString().Length == 0)
            {
                sbErrorReport.Append("Action Type not provided  | ");
                blValidRow = false;
            }

            // In mode 4, error text is mandatory as well as length-limited.
            if (iFailSuBid == 4)
            {
                if (drImportDetails[idxCSVColErrorText].ToString().Length == 0)
                {
                    sbErrorReport.Append("Error Text not provided | ");
                    blValidRow = false;
                }
            }

            // One error row is added per rejected input row. Its message is all failures joined
            // with " | ", e.g. "Symbol not provided | Quantity contains invalid character | ".
            if (!blValidRow)
            {
                DataRow drError = dtUploadResult.NewRow();
                drError[Exchange.ErrorColApplicationNo] = drImportDetails[idxCSVColApplicationNo].ToString();
                drError[Exchange.ErrorColOrderNo] = drImportDetails[idxCSVColOrderNo].ToString();
                drError[Exchange.ErrorColMessage] = sbErrorReport.ToString();
                dtUploadResult.Rows.Add(drError);
            }

            // False means the caller leaves the row out of the staging table.
            return blValidRow;
        }

        /// <summary>
        /// Validator for the PI layouts used by PIImportTranstaction when iFailSuBid is 1. It
        /// checks series and, in mode 1, market type and buy/sell, but none of the Modify Physical
        /// columns. Failures go to dtUploadResult with the same three fields as the other
        /// validator.
        /// </summary>
        protected override bool ValidateImportDetails(DataRow drImportDetails, int iFailSuBid)
        {
            sbErrorReport = new StringBuilder(string.Empty);
            bool blValidRow = true;
            double dPrice = 0;

            // Market type and buy/sell exist only in the mode 1 layout, so they are checked only
            // then.
            if (iFailSuBid == 1)
            {
                if (drImportDetails[idxCSVColMarketType].ToString().Length > iDBColMarketType)
                {
                    sbErrorReport.Append("MarketType should not be more than " + iDBColMarketType + " characters  | ");
                    blValidRow = false;
                }

                if (drImportDetails[idxCSVColBuySell].ToString().Length > iDBColBuySell)
                {
                    sbErrorReport.Append("Buy/Sell should not be more than " + iDBColBuySell + " characters  | ");
                    blValidRow = false;
                }
            }

            if (drImportDetails[idxCSVColSymbol].ToString().Length > iDBColSymbol)
            {
                sbErrorReport.Append("Symbol should not be more than " + iDBColSymbol + " characters  | ");
                blValidRow = false;
            }

            // Series is length-checked in every call of this validator, at the current
            // idxCSVColSeries position.
            if (drImportDetails[idxCSVColSeries].ToString().Length > iDBColSeries)
            {
                sbErrorReport.Append("Series should not be more than " + iDBColSeries + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColBeneficiaryId].ToString().Length > iDBColBeneficiaryId)
            {
                sbErrorReport.Append("BeneficiaryId should not be more than " + iDBColBeneficiaryId + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColDepositoryId].ToString().Length > iDBColDepositoryId)
            {
                sbErrorReport.Append("DepositoryId should not be more than " + iDBColDepositoryId + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColPrice].ToString().Length > iDBColPrice)
            {
                sbErrorReport.Append("Price should not be more than " + iDBColPrice + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColInvestorCategory].ToString().Length > iDBColInvestorCategory)
            {
                sbErrorReport.Append("InvestorCategory should not be more than " + iDBColInvestorCategory + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColQty].ToString().Length > iDBColQty)
            {
                sbErrorReport.Append("Quantity should not be more than " + iDBColQty + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColMargin].ToString().Length > iDBColMargin)
            {
                sbErrorReport.Append("Margin should not be more than " + iDBColMargin + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColApplicationNo].ToString().Length > iDBColApplicationNo)
            {
                sbErrorReport.Append("ApplicationNo should not be more than " + iDBColApplicationNo + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColPAN].ToString().Length > iDBColPAN)
            {
                sbErrorReport.Append("PAN No should not be more than " + iDBColPAN + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColChequeNo].ToString().Length > iDBColChequeNo)
            {
                sbErrorReport.Append("Cheque No should not be more than " + iDBColChequeNo + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColDepositoryName].ToString().Length > iDBColDepositoryName)
            {
                sbErrorReport.Append("DP Name should not be more than " + iDBColDepositoryName + " characters  | ");
                blValidRow = false;
            }

            // The order number must fit iDBColOrderNo, 16 characters, the same limit used for OFS
            // bid ids.
            if (drImportDetails[idxCSVColOrderNo].ToString().Length > iDBColOrderNo)
            {
                sbErrorReport.Append("OrderNo should not be more than " + iDBColOrderNo + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColActionType].ToString().Length > iDBColActionType)
            {
                sbErrorReport.Append("Action Type should not be more than " + iDBColActionType + " characters  | ");
                blValidRow = false;
            }

            // Required checks match the three-argument validator: symbol, numeric application
            // number, price or "MKT", numeric quantity, order number or error code, and action
            // type.
            if (drImportDetails[idxCSVColSymbol].ToString().Length == 0)
            {
                sbErrorReport.Append("Symbol not provided | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColApplicationNo].ToString().Length == 0)
            {
                sbErrorReport.Append("ApplicationNo not provided | ");
                blValidRow = false;
            }
            else if (!GenericMethods.IsNumeric(drImportDetails[idxCSVColApplicationNo].ToString()))
            {
                sbErrorReport.Append("ApplicationNo contains invalid character | ");
                blValidRow = false;
            }

            // Price rules match the other validator. "MKT" passes unchecked, and "12.50" parses
            // and has 5 characters, so it goes on to the two-decimal check.
            if (drImportDetails[idxCSVColPrice].ToString().Length == 0)
            {
                sbErrorReport.Append("Price not provided | ");
                blValidRow = false;
            }
            else if (drImportDetails[idxCSVColPrice].ToString() != "MKT")
            {
                if (Double.TryParse(drImportDetails[idxCSVColPrice].ToString(), out dPrice))
                {
                    if (drImportDetails[idxCSVColPrice].ToString().Length > 9)
                    {
                        sbErrorReport.Append("Price should be in 6,2 decimal format | ");
                        blValidRow = false;
                    }
                    else if (!GenericMethods.IsDecimalDigits(dPrice, 2))
                    {
                        sbErrorReport.Append("Price should have max 2 decimals | ");
                        blValidRow = false;
                    }
                }
                else
                {
                    sbErrorReport.Append("Price contains invalid characters | ");
                    blValidRow = false;
                }
            }

            if (drImportDetails[idxCSVColQty].ToString().Length == 0)
            {
                sbErrorReport.Append("Quantity not provided | ");
                blValidRow = false;
            }
            else if (!GenericMethods.IsNumeric(drImportDetails[idxCSVColQty].ToString()))
            {
                sbErrorReport.Append("Quantity contains invalid character | ");
                blValidRow = false;
            }

            // Either an order number or an error code satisfies this check. Mode 1 then requires
            // the error code on its own below.
            if (drImportDetails[idxCSVColOrderNo].ToString().Length == 0 && drImportDetails[idxCSVColErrorCode].ToString().Length == 0)
            {
                sbErrorReport.Append("OrderNo or ErrorCode not provided | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColActionType].ToString().Length == 0)
            {
                sbErrorReport.Append("Action Type not provided  | ");
                blValidRow = false;
            }

            // In mode 1 the error code is mandatory, so a row with an order number but no error
            // code is rejected here.
            if (iFailSuBid == 1)
            {
                if (drImportDetails[idxCSVColErrorCode].ToString().Length == 0)
                {
                    sbErrorReport.Append("ErrorCode not provided | ");
                    blValidRow = false;
                }
            }

            // The error row records the application number and order number as read, even when
            // those fields are themselves invalid.
            if (!blValidRow)
            {
                DataRow drError = dtUploadResult.NewRow();
                drError[Exchange.ErrorColApplicationNo] = drImportDetails[idxCSVColApplicationNo].ToString();
                drError[Exchange.ErrorColOrderNo] = drImportDetails[idxCSVColOrderNo].ToString();
                drError[Exchange.ErrorColMessage] = sbErrorReport.ToString();
                dtUploadResult.Rows.Add(drError);
            }

            return blValidRow;
        }

        /// <summary>
        /// Returns a newly constructed GenericResponse. None of the parameters are read, and
        /// nothing is exported.
        /// </summary>
        public override GenericResponse ExportTranstaction(DataTable dtDirectExport, string strBidStatus, string strFilePath, string strSeparator, string strFileName, string strExportedBy, string strGroupId, string strExportFlag)
        {
            GenericResponse objGenericResponse = new GenericResponse();

            return objGenericResponse;
        }

        /// <summary>
        /// Checks one OFS row at the fixed OFS positions, collecting every problem in
        /// sbErrorReport. A rejected row is added to dtUploadResult with symbol, CP code, UCC,
        /// quantity, price and order number. bNewBid and iFailSuBid are not read.
        /// </summary>
        protected override bool ValidateOFSImportDetails(DataRow drImportDetails, bool bNewBid, int iFailSuBid)
        {
            sbErrorReport = new StringBuilder(string.Empty);
            bool blValidRow = true;

            // Length checks come first. As in the PI validators, an empty value passes them and is
            // caught only by the required checks below.
            if (drImportDetails[idxCSVColBookType].ToString().Length > iDBColOFSBookType)
            {
                sbErrorReport.Append("BookType should not be more than " + iDBColOFSBookType + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColOFSBuySell].ToString().Length > iDBColSeries)
            {
                sbErrorReport.Append("Buy/Sell should not be more than " + iDBColSeries + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColOFSSymbol].ToString().Length > iDBColOFSSymbol)
            {
                sbErrorReport.Append("Symbol should not be more than " + iDBColOFSSymbol + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColSeries].ToString().Length > iDBColSeries)
            {
                sbErrorReport.Append("Series should not be more than " + iDBColSeries + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColOFSQty].ToString().Length > iDBColOFSQty)
            {
                sbErrorReport.Append("Quantity should not be more than " + iDBColOFSQty + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColOFSPrice].ToString().Length > iDBColOFSPrice)
            {
                sbErrorReport.Append("Price should not be more than " + iDBColOFSPrice + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColOFSProCli].ToString().Length > iDBColOFSProCli)
            {
                sbErrorReport.Append("Pro/Cli should not be more than " + iDBColOFSProCli + " characters  | ");
                blValidRow = false;
            }

            // UCC may be up to 10 characters and the client CP code up to 12.
            if (drImportDetails[idxCSVColUCC].ToString().Length > iDBColUCC)
            {
                sbErrorReport.Append("Account Number should not be more than " + iDBColUCC + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColClientCPCode].ToString().Length > iDBColClientCPCode)
            {
                sbErrorReport.Append("CP Code  should not be more than " + iDBColClientCPCode + " characters  | ");
                blValidRow = false;
            }

            if (drImportDetails[idxCSVColOFSBlockCollat].ToString().Length > iDBColBlockCollat)
            {
                sbErrorReport.Append("Action Code  should not be more than " + iDBColBlockCollat + " characters  | ");
                blValidRow = false;
            }

            // The bid id column, at position 10, is limited by iDBColOrderNo.
            if (drImportDetails[idxCSVColOFSBidId].ToString().Length > iDBColOrderNo)
            {
                sbErrorReport.Append("OrderNo should not be more than " + iDBColOrderNo + " characters  | ");
                blValidRow = false;
            }

            // Among the OFS fields, only symbol, price, quantity and bid id or error code are
            // required. The others may be empty.
            if (drImportDetails[idxCSVColOFSSymbol].ToString().Length == 0)
            {
                sbErrorReport.Append("Symbol not provided | ");
                blValidRow = false;
            }

            double dPrice = 0;

            // OFS has no "MKT" exception. The price must parse as a double, so "MKT" here gets
            // "Price contains invalid characters".
            if (drImportDetails[idxCSVColOFSPrice].ToString().Length == 0)
            {
                sbErrorReport.Append("Price not provided | ");
                blValidRow = false;
            }
            else 
            {
                if (Double.TryParse(drImportDetails[idxCSVColOFSPrice].ToString(), out dPrice))
                {
                    if (drImportDetails[idxCSVColOFSPrice].ToString().Length > 9)
                    {
                        sbErrorReport.Append("Price should be in 6,2 decimal format | ");
                        blValidRow = false;
                    }
                    else if (!GenericMethods.IsDecimalDigits(dPrice, 2))
                    {
                        sbErrorReport.Append("Price should have max 2 decimals | ");
                        blValidRow = false;
                    }
                }
                else
                {
                    sbErrorReport.Append("Price contains invalid characters | ");
                    blValidRow = false;
                }
            }

            // Quantity must be present and pass IsNumeric before ImportTranstactionOFS converts it
            // with Convert.ToInt64.
            if (drImportDetails[idxCSVColOFSQty].ToString().Length == 0)
            {
                sbErrorReport.Append("Quantity not provided | ");
                blValidRow = false;
            }
            else if (!GenericMethods.IsNumeric(drImportDetails[idxCSVColOFSQty].ToString()))
            {
                sbErrorReport.Append("Quantity contains invalid character | ");
                blValidRow = false;
            }
            
            // As in the PI validators, the row fails only when both the bid id and the error code
            // are empty.
            if (drImportDetails[idxCSVColOFSBidId].ToString().Length == 0 && drImportDetails[idxCSVColOFSErrorCode].ToString().Length == 0)
            {
                sbErrorReport.Append("OrderNo or ErrorCode not provided | ");
                blValidRow = false;
            }

            // The OFS error row has more identifying fields than the PI one, so a rejected OFS row
            // can be found by symbol, client and amount.
            if (!blValidRow)
            {
                DataRow drError = dtUploadResult.NewRow();
                drError[Exchange.ErrorColSymbol] = drImportDetails[idxCSVColOFSSymbol].ToString();
                drError[Exchange.ErrorColCPCode] = drImportDetails[idxCSVColClientCPCode].ToString();
                drError[Exchange.ErrorColUCCCode] = drImportDetails[idxCSVColUCC].ToString();
                drError[Exchange.ErrorColQty] = drImportDetails[idxCSVColOFSQty].ToString();
                drError[Exchange.ErrorColPrice] = drImportDetails[idxCSVColOFSPrice].ToString();
                drError[Exchange.ErrorColOrderNo] = drImportDetails[idxCSVColOFSBidId].ToString();
                drError[Exchange.ErrorColMessage] = sbErrorReport.ToString();
                dtUploadResult.Rows.Add(drError);
            }

            // True lets ImportTranstactionOFS stage the row with its numeric conversions.
            return blValidRow;
        }

        /// <summary>
        /// Imports OFS bids. Rows are read at the fixed OFS positions, validated, staged in
        /// tbl_OFSBulkNSEImportTranstions with typed quantity and price, and processed by
        /// stp_IPOImportOFSNSETranstions. Errors are then read back with
        /// stp_OFSGetImportTransErrorLogs. bNewBid and iFailSuBid are only passed to the validator.
        /// </summary>
        public override GenericResponse ImportTranstactionOFS(DataTable dtDetails, AdminUser objUser, bool bNewBid, int iFailSuBid)
        {
            GenericResponse objMIMResponse = new GenericResponse();
            DataSet dsTable = new DataSet();
            DataTable dtBulkImport = new DataTable();
            DataRow drBulkImport = null;
            DataRow dr = null;

            // This staging table has 14 columns. Quantity is Int64, price is Double and the rest
            // are strings, so the values must convert before a row can be added.
            dtBulkImport.Columns.Add(new DataColumn(DBColImportTransId, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColBookType, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColBuySell, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColSymbol, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColSeries, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColOFSQty, typeof(System.Int64)));
            dtBulkImport.Columns.Add(new DataColumn(DBColOFSPrice, typeof(System.Double)));
            dtBulkImport.Columns.Add(new DataColumn(DBColProCli, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColUCC, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColClientCPCode, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColBlockCollat, typeof(System.String)));            
            dtBulkImport.Columns.Add(new DataColumn(DBColOrderNo, typeof(System.String)));
            dtBulkImport.Columns.Add(new DataColumn(DBColErrorCode, typeof(System.String)));            
            dtBulkImport.Columns.Add(new DataColumn(DBColEnteredBy, typeof(System.String)));
            
            string strImportTransID = GenerateImportTransactionId(objUser);
            // Runs before the loop so the OFS error table is in place when the first invalid row
            // is recorded. It uses the OFS variant rather than CreateErrorLogTable.
            CreateErrorLogTableOFS();

            int iCount = dtDetails.Rows.Count;
            for (int i = 0; i < iCount; i++)
            {
                dr = dtDetails.Rows[i];
                // Only rows that pass ValidateOFSImportDetails reach the conversions below.
                if (ValidateOFSImportDetails(dr, bNewBid, iFailSuBid))
                {
                    drBulkImport = dtBulkImport.NewRow();
                    drBulkImport[DBColImportTransId] = strImportTransID;
                    drBulkImport[DBColBookType] = dr[idxCSVColBookType];
                    drBulkImport[DBColBuySell] = dr[idxCSVColOFSBuySell];
                    drBulkImport[DBColSymbol] = dr[idxCSVColOFSSymbol];
                    drBulkImport[DBColSeries] = dr[idxCSVColOFSSeries];
                    // Quantity and price are parsed from their string form. For example, "500"
                    // stages 500 and "101.50" stages 101.5. A value the validator let through but
                    // that Int64 or Double cannot parse would throw here, outside any try block.
                    drBulkImport[DBColOFSQty] = Convert.ToInt64(dr[idxCSVColOFSQty].ToString());
                    drBulkImport[DBColOFSPrice] = Convert.ToDouble(dr[idxCSVColOFSPrice].ToString());
                    drBulkImport[DBColProCli] = dr[idxCSVColOFSProCli];
                    drBulkImport[DBColUCC] = dr[idxCSVColUCC];
                    drBulkImport[DBColClientCPCode] = dr[idxCSVColClientCPCode];
                    drBulkImport[DBColBlockCollat] = dr[idxCSVColOFSBlockCollat];
                    drBulkImport[DBColOrderNo] = dr[idxCSVColOFSBidId];
                    drBulkImport[DBColErrorCode] = dr[idxCSVColOFSErrorCode];
                    // The entering user comes from objUser, and every row of this batch gets the
                    // same value.
                    drBulkImport[DBColEnteredBy] = objUser.UserUniqueId;
                    dtBulkImport.Rows.Add(drBulkImport);
                }
            }

            if (dtBulkImport.Rows.Count > 0)
            {
                MySqlConnection connBulkCopy = new MySqlConnection(strConnection);
                MySqlBulkCopy objSQLBulkCopy = new MySqlBulkCopy(connBulkCopy);
                // The OFS destination table. Its mappings must cover all 14 columns built above.
                objSQLBulkCopy.DestinationTableName = "tbl_OFSBulkNSEImportTranstions";
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColImportTransId), DBColImportTransId));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColBookType), DBColBookType));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColBuySell), DBColBuySell));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColSymbol), DBColSymbol));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColSeries), DBColSeries));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColOFSQty), DBColOFSQty));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColOFSPrice), DBColOFSPrice));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColProCli), DBColProCli));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColUCC), DBColUCC));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColClientCPCode), DBColClientCPCode));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColBlockCollat), DBColBlockCollat));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColOrderNo), DBColOrderNo));
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColErrorCode), DBColErrorCode));                
                objSQLBulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtBulkImport.Columns.IndexOf(DBColEnteredBy), DBColEnteredBy));
                // A value of 0 removes the bulk-copy time limit. A write failure reaches the
                // caller instead of being reported as IPO11.
                objSQLBulkCopy.BulkCopyTimeout = 0;
                using (connBulkCopy)
                    objSQLBulkCopy.WriteToServer(dtBulkImport);
                objSQLBulkCopy = null;


                MySqlConnection connImport = null;
                MySqlCommand cmdImport = null;
                MySqlDataAdapter sdaImport = null;

                try
                {
                    // The procedure processes only the rows staged under this transaction id and
                    // user.
                    string strImportQry = "CALL stp_IPOImportOFSNSETranstions(@ImportTransId, @EnteredBy)";
                    connImport = new MySqlConnection(strConnection);
                    connImport.Open();
                    cmdImport = new MySqlCommand(strImportQry, connImport);
                    cmdImport.Parameters.AddWithValue("@ImportTransId", strImportTransID);
                    cmdImport.Parameters.AddWithValue("@EnteredBy", objUser.UserUniqueId);
                    cmdImport.CommandTimeout = 0;
                    cmdImport.ExecuteNonQuery();

                    // The command and its parameters are reused to read this batch's OFS error log
                    // into dsTable.
                    strImportQry = "CALL stp_OFSGetImportTransErrorLogs(@ImportTransId, @EnteredBy)";
                    cmdImport.CommandType = CommandType.Text;
                    cmdImport.CommandText = strImportQry;
                    sdaImport = new MySqlDataAdapter(cmdImport);
                    sdaImport.Fill(dsTable);
                }
                catch (Exception ex)
                {
                    // A procedure failure is logged under "ImportTranstactionOFS", ResponseStatus
                    // is set to false and IPO11 is added. Validation errors already collected are
                    // still returned.
                    ErrorLog.WriteLog("NSE.cs", "ImportTranstactionOFS", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    objMIMResponse.ResponseStatus = false;
                    objMIMResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
                }
                finally
                {
                    if (sdaImport != null)
                        sdaImport.Dispose();
                    if (connImport != null && connImport.State != ConnectionState.Closed)
                    {
                        connImport.Close();
                        connImport.Dispose();
                    }
                }
            }

            // The merge rules match the other imports: the second result set is merged unless it
            // is a single "no records found to import" row.
            if (dsTable != null && dsTable.Tables.Count > 0)
            {
                if (dsTable.Tables[1].Rows.Count > 0)
                {
                    if (dsTable.Tables[1].Rows.Count == 1)
                    {
                        if (dsTable.Tables[1].Rows[0][Exchange.ErrorColMessage].ToString().Trim().ToUpper() != "NO RECORDS FOUND TO IMPORT")
                        {
                            dtUploadResult.Merge(dsTable.Tables[1]);
                        }
                    }
                    else
                    {
                        dtUploadResult.Merge(dsTable.Tables[1]);
                    }
                }
            }
            // The response carries only dtUploadResult, with OFS validation errors and database
            // errors together.
            dsTable = new DataSet();
            dsTable.Tables.Add(dtUploadResult);
            objMIMResponse.ResponseDataset = dsTable;
            return objMIMResponse;
        }
    }
}
