/*
 * Defines the abstract base for exchange-specific import and export of transactions. Subclasses
 * supply the import, validation and export logic, while this class holds the database handle, the
 * delimiters and a shared result table. One of the CreateErrorLog methods must run before rows are
 * added to dtUploadResult, because the field starts null and each call replaces it with a fresh
 * table of a fixed column layout.
 */
using System;
using System.Data;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.UserBL;
using LORVETRO.GenericBL;

namespace LORVETRO.IPOBL
{
    public abstract class Exchange
    {
        #region Protected Variables
        /// <summary>
        /// Subclasses fill these fields; the base class never assigns dbWebAdmin or sbErrorReport.
        /// </summary>
        protected string strConnection = string.Empty;
        protected Database dbWebAdmin = null;
        protected StringBuilder sbErrorReport = null;
        /// <summary>
        /// Both delimiters default to a comma and can be read from outside only through the
        /// properties below; a subclass changes them by assigning these fields.
        /// </summary>
        protected char strImportDelimiter = ',';
        protected char strImportOFSDelimiter = ',';
        #endregion

        #region Protected Constants
        protected DataTable dtUploadResult;
        /// <summary>
        /// Column names shared by the error tables below; as public constants they let callers read
        /// result columns by name.
        /// </summary>
        public const string ErrorColApplicationNo = "ApplicationNo";
        public const string ErrorColOrderNo = "OrderNo";
        public const string ErrorColMessage = "ErrorMessage";

        public const string ErrorColSymbol = "Symbol";
        public const string ErrorColUCCCode = "UCC";
        public const string ErrorColQty = "Quantity";
        public const string ErrorColPrice = "Price";
        public const string ErrorColCPCode = "Client/CP Code";
        #endregion

        #region Import Transaction
        public abstract GenericResponse ImportTranstaction(DataTable dtDetails, AdminUser objUser, bool bNewBid, int iFailSuBid);
        public abstract GenericResponse ImportTranstactionOFS(DataTable dtDetails, AdminUser objUser, bool bNewBid, int iFailSuBid);

        public abstract GenericResponse PIImportTranstaction(DataTable dtDetails, AdminUser objUser, int iFailSuBid);

        /// <summary>
        /// Builds the id from the user's unique id, an underscore and the local time as day, month,
        /// four-digit year, 24-hour hour, minutes and seconds, so two imports by the same user
        /// within one second get the same id.
        /// </summary>
        protected string GenerateImportTransactionId(AdminUser objUser)
        {
            return objUser.UserUniqueId + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss");
        }


        public char ImportDelimiter
        {
            get { return strImportDelimiter; }
        }

        /// <summary>
        /// Import delimiter for the OFS section
        /// </summary>
        public char OFSImportDelimiter
        {
            get { return strImportOFSDelimiter; }
        }

        protected abstract bool ValidateImportDetails(DataRow drImportDetails, bool bNewBid, int iFailSuBid);

        /// <summary>
        /// Unlike the overload above, this one has no new-bid flag, which matches the parameters of
        /// PIImportTranstaction.
        /// </summary>
        protected abstract bool ValidateImportDetails(DataRow drImportDetails, int iFailSuBid);

        protected abstract bool ValidateOFSImportDetails(DataRow drImportDetails, bool bNewBid, int iFailSuBid);

        /// <summary>
        /// Discards any earlier result table and starts a new one with application number, order
        /// number and message columns.
        /// </summary>
        protected void CreateErrorLogTable()
        {
            dtUploadResult = new DataTable();

            dtUploadResult.Columns.Add(new DataColumn(ErrorColApplicationNo, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColOrderNo, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColMessage, typeof(string)));
        }


        /// <summary>
        /// Function to create Error Log Table for OFS
        /// </summary>
        protected void CreateErrorLogTableOFS()
        {
            // The seven-column OFS layout; the order of these Add calls fixes the column order
            // that callers see.
            dtUploadResult = new DataTable();

            dtUploadResult.Columns.Add(new DataColumn(ErrorColSymbol, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColCPCode, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColUCCCode, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColQty, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColPrice, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColOrderNo, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColMessage, typeof(string)));

        }


        protected void CreateErrorLogTableBSEOFS()
        {
            // A shorter layout that holds only the counterparty code, order number and message.
            dtUploadResult = new DataTable();

            dtUploadResult.Columns.Add(new DataColumn(ErrorColCPCode, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColOrderNo, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColMessage, typeof(string)));
        }
        #endregion

        #region Export Transaction
        /// <summary>
        /// Subclasses receive the rows, bid status, target path, file name, separator and user
        /// details, and return their outcome in a GenericResponse.
        /// </summary>
        public abstract GenericResponse ExportTranstaction(DataTable dtDirectExport, string strBidStatus, string strFilePath, string strSeparator, string strFileName, string strExportedBy, string strGroupId, string strExportFlag);
        #endregion
    }
}
