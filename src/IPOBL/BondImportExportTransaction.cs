/*
 * Turns bond transaction rows into exchange export files and loads exchange result files back into
 * the database. Each export method walks a DataTable of transactions. It writes each row either to
 * a success file or to a failure file, depending on whether a cheque number is present, and
 * records each exported row through SetExportInfo as it goes. ImportTranstaction first picks
 * column positions from the file's exchange and column count, and then calls CreateErrorLogTable.
 * Next it validates each row with ValidateImportDetails, which reads those position fields and
 * adds failures to the shared error table. Valid rows are bulk-copied into a staging table, stored
 * procedures process them and return error logs, and all errors come back in one table. The
 * Database object is created lazily on first use and then shared by the query methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.IO;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using MySqlConnector;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;

namespace LORVETRO.IPOBL
{
    /// <summary>
    /// Instances carry per-call state in fields: the CSV column positions, the error table and the
    /// lazily created database. An import therefore needs its own position setup and error table
    /// before any row is validated, and ImportTranstaction does both at its start.
    /// </summary>
    public class BondImportExportTransaction
    {
        #region declarations

        /// <summary>
        /// The same value goes to DatabaseFactory.CreateDatabase and to new MySqlConnection, so it
        /// must work for both calls.
        /// </summary>
        private string strConnection = string.Empty;
        /// <summary>
        /// Stays null until a method first needs it, then is reused by every later call on the same
        /// instance; GetMappedClientType does not use it and builds its own.
        /// </summary>
        private Database dbWebAdmin = null;
        /// <summary>
        /// This default is replaced by the configured day count each time BindCurrPastBond runs,
        /// before it is sent to the stored procedure.
        /// </summary>
        private int nDays = 30;

        // Error Dataset and DataTable column names
        public const string ErrorColApplicationNo = "ApplicationNo";
        /// <summary>
        /// DataTable.Merge matches columns by name, so the error-log result set from the database
        /// must use these same two column names to land in the same columns as the validation
        /// errors.
        /// </summary>
        public const string ErrorColMessage = "ErrorMessage";
        /// <summary>
        /// Recreated for each import by CreateErrorLogTable; ValidateImportDetails adds rows to it,
        /// and the database error log is merged into it afterwards.
        /// </summary>
        protected DataTable dtUploadResult;
        /// <summary>
        /// Rebuilt for every validated row, so it holds the messages of the current row only.
        /// </summary>
        protected StringBuilder sbErrorReport = null;

        //Column name index in CSV file
        private int idxCSVColBondCode = 0;
        /// <summary>
        /// Bond code and bond name both default to column 0, so the name is read from the same cell
        /// as the code; these defaults equal the non-gold layout used when the exchange id is not
        /// 1, and ImportTranstaction sets every position again before use.
        /// </summary>
        private int idxCSVColBondName = 0;
        private int idxCSVColApplicationNo = 1;
        private int idxCSVColStatus = 20;
        private int idxCSVColConfirmationNo = 19;
        private int idxCSVColRejectionRemark = 21;
        /// <summary>
        /// Rejection remark and error text share one column, so both staging columns receive the
        /// same cell value.
        /// </summary>
        private int idxCSVColErrorText = 21;

        private int idxCSVColSeriesId = 18;

        //Import fro DB Table
        private const string DBColImportTransId = "sImportTransId";

        /// <summary>
        /// Staging-table column names, used both to build the in-memory table and as bulk-copy
        /// destination names; a rename here must match the database table.
        /// </summary>
        private const string DBColApplicationNo = "sApplicationNo";
        private const string DBColBondCode = "sBondCode";
        private const string DBColBondName = "sBondName";
        private const string DBColStatus = "sStatus";
        private const string DBColConfirmationNo = "sConfirmationNumber";
        private const string DBColRejectionRemark = "sRejectionRemarks";
        private const string DBColEnteredBy = "nEnteredBy";
        private const string DBColErrorText = "sErrorText";
        private const string DBColSeriesId = "sSeriesName";

        /// <summary>
        /// Maximum lengths that ValidateImportDetails enforces, so that an over-long value rejects
        /// the row instead of reaching the staging table.
        /// </summary>
        private const int iDBColBondCode = 15;
        private const int iDBColBondName = 100;
        private const int iDBColApplicationNo = 20;
        private const int iDBColStatus = 15;
        private const int iDBColConfirmationNo = 16;
        private const int iDBColRejectionRemark = 100;

        #endregion declarations

        #region Public Methods

        /// <summary>
        /// Only stores the connection value; no connection is opened here.
        /// </summary>
        public BondImportExportTransaction(string strConnString)
        {
            this.strConnection = strConnString;
        }

        /// <summary>
        /// Reads the configured day window, passes it to stp_GetCurrPastBond and returns the
        /// dataset; a null dataset gives status false plus the IPO5 message.
        /// </summary>
        public GenericResponse BindCurrPastBond()
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(this.strConnection);
            // Convert.ToInt32 throws if the configured value is not a whole number, before any
            // database call is made.
            nDays = Convert.ToInt32(IPOConfigManager.BOND_PAST_BONDS_NOOFDAYS);

            // This Enterprise Library overload maps the trailing values to the procedure's
            // parameters by position, so their order must follow the procedure's declaration.
            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetCurrPastBond", nDays);
            if (objResponse.ResponseDataset != null)
            {
                objResponse.ResponseStatus = true;
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }
            return objResponse;
        }

        /// <summary>
        /// retrieve details after search criteria
        /// </summary>
        /// <param name="strBondCode"></param>
        /// <param name="strBidStatus"></param>
        /// <param name="strFromDate"></param>
        /// <param name="strToDate"></param>
        /// <param name="strAdminId"></param>
        /// <param name="strAdminGroupId"></param>
        /// <param name="iDateFlag"></param>
        /// <param name="iExchange"></param> 
        /// <returns></returns>
        public GenericResponse GetBondExportDetailsForView(string strBondCode, string strBidStatus, string strFromDate, string strToDate, string strAdminId, string strAdminGroupId, int iDateFlag, int iExchange, string strGroupId, string strExportStatus)
        {

            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(this.strConnection);

            // Values are positional: iExchange goes last, after strGroupId and strExportStatus,
            // although it comes before them in this method's signature.
            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetBondTransactionForExport", strBondCode, strBidStatus, strFromDate, strToDate, strAdminId, strAdminGroupId, iDateFlag, strGroupId, strExportStatus, iExchange);
            if (objResponse.ResponseDataset != null)
                objResponse.ResponseStatus = true;
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }
            return objResponse;
        }

        // BOND NSE & BSE
        public GenericResponse ExportFile(DataTable dtDirectExport, string strBidStatus, string strFilePath, string strFileName, string strExportedBy, string strGroupId, string strExportFlag, string strFailedFilePath, ref bool bFailedRecordExists, ref int iCount, ref int iFailedCount)
        {

            // The response status changes only when a row is written to the success file, so it
            // tells whether at least one row was exported.
            GenericResponse objResponse = new GenericResponse();
            StreamWriter swSuccess = null;
            StreamWriter swFail = null;

            try
            {
                // The separator comes from configuration here, while ExportNSEFile and
                // ExportBSEFile both use a fixed "|".
                string _seperator = IPOConfigManager.IPO_NSE_FILESEPERATOR;

                int _intTransNo = 0;
                string _NSEBondCode = string.Empty;
                string _NSEBondName = string.Empty;
                string _NSEAppNo = string.Empty;

                string _NSEGroupId = string.Empty;
                string _NSEClientId = string.Empty;
                string _NSEClientName = string.Empty;
                string _NSEPAN = string.Empty;

                string _NSEDPId = string.Empty;
                string _NSEDPName = string.Empty;
                string _NSEBeneficiaryId = string.Empty;
                string _NSEBankName = string.Empty;

                string _NSEChequeNo = string.Empty;
                string _NSEChequeDate = string.Empty;
                string _NSESeries = string.Empty;
                string _NSEQty = string.Empty;

                string _NSEPrice = string.Empty;
                string _NSEClientType = string.Empty;

                // File.CreateText creates or overwrites both files, which stay open for the whole
                // loop.
                swSuccess = File.CreateText(strFilePath);
                swFail = File.CreateText(strFailedFilePath);

                // Only this method writes header lines; the NSE and BSE exports write data rows
                // alone.
                swSuccess.WriteLine("BondCode" + _seperator + "BondName" + _seperator + "ApplicationNo" + _seperator + "UserGroupId" + _seperator + "ClientId" + _seperator + "ClientName" + _seperator + "ClientType" + _seperator + "PANNo" + _seperator + "DPId" + _seperator + "DPName" + _seperator + "BeneficiaryId" + _seperator + "BankName" + _seperator + "ChequeNo" + _seperator + "ChequeDate" + _seperator + "Series" + _seperator + "Qty" + _seperator + "Price");

                swFail.WriteLine("Bond Code" + _seperator + "Application No" + _seperator + "Client Id" + _seperator + "Error Message");

                // Each row ends up in exactly one of the two files, according to the cheque-number
                // check below.
                for (int i = 0; i < dtDirectExport.Rows.Count; i++)
                {

                    // A non-numeric transaction number throws here; the catch logs and rethrows,
                    // the finally closes the files, and rows already exported keep their file
                    // lines and SetExportInfo records.
                    _intTransNo = Convert.ToInt32(dtDirectExport.Rows[i]["nTransactionNo"].ToString());
                    _NSEBondCode = dtDirectExport.Rows[i][DBColBondCode].ToString();
                    _NSEBondName = dtDirectExport.Rows[i][DBColBondName].ToString();
                    _NSEAppNo = dtDirectExport.Rows[i]["nApplicationNo"].ToString();

                    _NSEGroupId = dtDirectExport.Rows[i]["sGroupId"].ToString();
                    _NSEClientId = dtDirectExport.Rows[i]["sUserId"].ToString();
                    _NSEClientName = dtDirectExport.Rows[i]["sUserName"].ToString();
                    _NSEPAN = dtDirectExport.Rows[i]["sPAN"].ToString();

                    _NSEDPId = dtDirectExport.Rows[i]["sDPId"].ToString();
                    _NSEDPName = dtDirectExport.Rows[i]["sDPName"].ToString();
                    _NSEBeneficiaryId = dtDirectExport.Rows[i]["sBeneficiaryId"].ToString();
                    _NSEBankName = dtDirectExport.Rows[i]["sChequeBankBranch"].ToString();

                    _NSEChequeNo = dtDirectExport.Rows[i]["sChequeNo"].ToString();
                    // DataRow values turn into text through ToString, so the cheque date uses the
                    // current culture's default date format.
                    _NSEChequeDate = dtDirectExport.Rows[i]["dtChequeDate"].ToString();
                    _NSESeries = dtDirectExport.Rows[i][DBColSeriesId].ToString();
                    _NSEQty = dtDirectExport.Rows[i]["nNoOfBonds"].ToString();

                    // The raw double is later passed to SetExportInfo, and the text form keeps two
                    // decimals, for example 1234.5 becomes "1234.50" and 1500 becomes "1500.00".
                    double dblPrice1 = Convert.ToDouble(dtDirectExport.Rows[i]["nTotalAmount"]);
                    _NSEPrice = dblPrice1.ToString("0.00");

                    _NSEClientType = dtDirectExport.Rows[i]["sClientTypeCode"].ToString();

                    // DBNull.ToString returns an empty string, so both a null and an empty cheque
                    // number count as blank; a value of only spaces does not.
                    if (_NSEChequeNo == string.Empty)
                    {
                        swFail.WriteLine(dtDirectExport.Rows[i][DBColBondCode].ToString().Trim() + _seperator + _NSEAppNo + _seperator + dtDirectExport.Rows[i]["sUserId"].ToString().Trim() + _seperator + "Cheque No is blank");
                        // The ref counters and the flag are added to and never reset, so callers
                        // see totals that start from whatever values they passed in.
                        bFailedRecordExists = true;

                        iFailedCount = iFailedCount + 1;
                    }
                    else
                    {
                        swSuccess.WriteLine(_NSEBondCode + _seperator + _NSEBondName + _seperator + _NSEAppNo + _seperator + _NSEGroupId + _seperator + _NSEClientId + _seperator + _NSEClientName + _seperator + _NSEClientType + _seperator + _NSEPAN + _seperator + _NSEDPId + _seperator + _NSEDPName + _seperator + _NSEBeneficiaryId + _seperator + _NSEBankName + _seperator + _NSEChequeNo + _seperator + _NSEChequeDate + _seperator + _NSESeries + _seperator + _NSEQty + _seperator + _NSEPrice);

                        iCount = iCount + 1;

                        GenericResponse objResponse1 = null;
                        // Each exported row is recorded in the database right after its line is
                        // written, so the database updates happen row by row rather than after the
                        // file is finished.
                        objResponse1 = SetExportInfo(_intTransNo, strBidStatus, strFileName, strExportedBy, Convert.ToInt32(_NSEQty), dblPrice1, strGroupId, 0);

                        // A single successful row is enough to mark the whole export successful.
                        objResponse.ResponseStatus = true;
                    }
                }
                // When no row was exported, the IPO13 message is added so the caller can report an
                // empty export.
                if (!objResponse.ResponseStatus)
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));

                // The finally block closes both writers again; a second Close on a StreamWriter
                // that is already closed has no effect.
                swSuccess.Close();
                swFail.Close();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("ImportExportTransaction.cs", "ExportNSEFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                // Rethrows after logging, so the caller gets the original exception and no
                // response.
                throw;
            }
            finally
            {
                if (swSuccess != null)
                    swSuccess.Close();
                if (swFail != null)
                    swFail.Close();
            }
            return objResponse;
        }

        /// <summary>
        /// //NSE
        /// </summary>
        /// <param name="dtDirectExport"></param>
        /// <param name="strBidStatus"></param>
        /// <param name="strFilePath"></param>
        /// <param name="strFileName"></param>
        /// <param name="strExportedBy"></param>
        /// <param name="strGroupId"></param>
        /// <param name="strExportFlag"></param>
        /// <param name="strFailedFilePath"></param>
        /// <param name="bFailedRecordExists"></param>
        /// <param name="iCount"></param>
        /// <param name="iFailedCount"></param>
        /// <param name="strExchangeCode"></param>
        /// <returns></returns>
        public GenericResponse ExportNSEFile(DataTable dtDirectExport, string strBidStatus, string strFilePath, string strFileName, string strExportedBy, string strGroupId, string strExportFlag, string strFailedFilePath, ref bool bFailedRecordExists, ref int iCount, ref int iFailedCount, string strExchangeCode, string strIPOConString)
        {
            GenericResponse objResponse = new GenericResponse();
            StreamWriter swSuccess = null;
            StreamWriter swFail = null;

            try
            {
                // Fields are separated by a fixed "|", and neither file gets a header line.
                string strSeperator = "|";
                int _intTransNo = 0;

                string _NSEBondCode = string.Empty;
                string _NSEBondName = string.Empty;
                string _NSEAppNo = string.Empty;

                string _NSEGroupId = string.Empty;
                string _NSEClientId = string.Empty;
                string _NSEClientName = string.Empty;
                string _NSEPAN = string.Empty;

                string _NSEDPId = string.Empty;
                string _NSEDPName = string.Empty;
                string _NSEBeneficiaryId = string.Empty;
                string _NSEBankName = string.Empty;

                string _NSEChequeNo = string.Empty;
                string _NSEChequeDate = string.Empty;
                string _NSESeries = string.Empty;
                string _NSEQty = string.Empty;

                string _NSEClientType = string.Empty;
                string _NSEDPType = string.Empty;
                string _NSEPrice = string.Empty;
                string _NSEExchangeCode = string.Empty;

                // Fixed literal values written into every non-gold success line.
                string _NSEMemberID = "9999";
                string _NSEBankNBFC = "NASBAL";

                string _NSEClientCategory = string.Empty;
                string _NSEMappedClientCategory = string.Empty;
                string _NSEMappedSeries = string.Empty;

                int _iRevisionNo = 0;

                // Both files are created or overwritten before the loop, as in ExportFile.
                swSuccess = File.CreateText(strFilePath);
                swFail = File.CreateText(strFailedFilePath);

                for (int i = 0; i < dtDirectExport.Rows.Count; i++)
                {

                    // The exchange code becomes the first part of the first field of each success
                    // line.
                    _NSEExchangeCode = dtDirectExport.Rows[i]["sExchangeCode"].ToString();
                    _NSESeries = dtDirectExport.Rows[i][DBColSeriesId].ToString();

                    _intTransNo = Convert.ToInt32(dtDirectExport.Rows[i]["nTransactionNo"].ToString());
                    _NSEBondCode = dtDirectExport.Rows[i][DBColBondCode].ToString();
                    _NSEBondName = dtDirectExport.Rows[i][DBColBondName].ToString();
                    _NSEAppNo = dtDirectExport.Rows[i]["nApplicationNo"].ToString();

                    _NSEGroupId = dtDirectExport.Rows[i]["sGroupId"].ToString();
                    _NSEClientId = dtDirectExport.Rows[i]["sUserId"].ToString();
                    _NSEClientName = dtDirectExport.Rows[i]["sUserName"].ToString();
                    _NSEPAN = dtDirectExport.Rows[i]["sPAN"].ToString();

                    _NSEDPId = dtDirectExport.Rows[i]["sDPId"].ToString();
                    _NSEDPType = dtDirectExport.Rows[i]["sDPType"].ToString();
                    // When the DP type is "CDSL", the DP id field is written empty while the DP
                    // type itself is still written.
                    if (_NSEDPType == "CDSL")
                        _NSEDPId = string.Empty;

                    _NSEDPName = dtDirectExport.Rows[i]["sDPName"].ToString();
                    _NSEBeneficiaryId = dtDirectExport.Rows[i]["sBeneficiaryId"].ToString();
                    _NSEBankName = dtDirectExport.Rows[i]["sChequeBankBranch"].ToString();

                    _NSEChequeNo = dtDirectExport.Rows[i]["sChequeNo"].ToString();
                    _NSEChequeDate = dtDirectExport.Rows[i]["dtChequeDate"].ToString();

                    _NSEQty = dtDirectExport.Rows[i]["nNoOfBonds"].ToString();
                    // This text is later converted with Convert.ToInt32 in GetMappedClientType, so
                    // a blank or non-numeric category throws and aborts the export.
                    _NSEClientCategory = dtDirectExport.Rows[i]["nClientCategory"].ToString();

                    double dblPrice1 = Convert.ToDouble(dtDirectExport.Rows[i]["nTotalAmount"]);
                    _NSEPrice = dblPrice1.ToString("0.00");

                    _NSEClientType = dtDirectExport.Rows[i]["sClientTypeCode"].ToString();

                    // nAmountToPay is divided by 100 before the mapping lookup, for example 500000
                    // becomes 5000.
                    double dblPrice = Convert.ToDouble(dtDirectExport.Rows[i]["nAmountToPay"]) / 100;
                    // Runs one database call per row, including rows that then fail the cheque
                    // check, because it happens before that check.
                    _NSEMappedClientCategory = GetMappedClientType(strIPOConString, dtDirectExport.Rows[i]["sClientTypeCode"].ToString(), dblPrice, _NSEBondCode, strExchangeCode, _NSEClientCategory);

                    // The same total amount as dblPrice1, but here it is concatenated without
                    // formatting, so 1500 is written as "1500" and 1234.5 as "1234.5", in the
                    // current culture's number format.
                    double dblAmtToPay = Convert.ToDouble(dtDirectExport.Rows[i]["nTotalAmount"]);

                    string strFaceValue = dtDirectExport.Rows[i]["nFaceValue"].ToString();
                    // Convert.ToBoolean accepts "True" or "False" in any letter case; an empty
                    // string, which is what DBNull gives, throws a FormatException.
                    bool bGoldBond = Convert.ToBoolean(dtDirectExport.Rows[i]["GoldBond"].ToString());

                    // Convert.ToString turns DBNull into an empty string, and the success lines
                    // then fall back to sSeriesName.
                    _NSEMappedSeries = Convert.ToString(dtDirectExport.Rows[i]["sNSESeriesCode"]);

                    if (_NSEChequeNo == string.Empty)
                    {
                        swFail.WriteLine(dtDirectExport.Rows[i][DBColBondCode].ToString().Trim() + strSeperator + _NSEAppNo + strSeperator + dtDirectExport.Rows[i]["sUserId"].ToString().Trim() + strSeperator + "Cheque No is blank");
                        bFailedRecordExists = true;
                        iFailedCount = iFailedCount + 1;
                    }
                    else
                    {
                        if (!bGoldBond)
                        {
                            // The non-gold line joins the exchange code and series with a hyphen
                            // in its first field, for example "ABC" and "N1" give "ABC-N1". The
                            // end of the line has two empty fields before the closing "N".
                            swSuccess.WriteLine(_NSEExchangeCode + "-" + (_NSEMappedSeries != string.Empty ? _NSEMappedSeries : _NSESeries) + strSeperator + _NSEAppNo + strSeperator + _NSEMappedClientCategory + strSeperator + _NSEClientName + strSeperator + _NSEDPType + strSeperator + _NSEDPId + strSeperator + _NSEBeneficiaryId + strSeperator + _NSEQty + strSeperator + "1" + strSeperator + strFaceValue + strSeperator + "Y" + strSeperator + dblAmtToPay + strSeperator + _NSEChequeNo + strSeperator + _NSEPAN + strSeperator + _NSEMemberID + strSeperator + _NSEBankNBFC + strSeperator + string.Empty + strSeperator + strSeperator + "N");
                        }
                        else
                        {
                            // The gold line keeps the exchange code and the series in separate
                            // fields and leaves out the client name, the mapped category and the
                            // amount, even though all three were read.
                            swSuccess.WriteLine(_NSEExchangeCode + strSeperator + (_NSEMappedSeries != string.Empty ? _NSEMappedSeries : _NSESeries) + strSeperator + _NSEDPType + strSeperator + _NSEDPId + strSeperator + _NSEBeneficiaryId + strSeperator + _NSEQty + strSeperator + strFaceValue + strSeperator + _NSEPAN + strSeperator + _NSEAppNo + strSeperator + "0" + strSeperator + "N");
                        }
                        iCount = iCount + 1;

                        GenericResponse objResponse1 = null;
                        // _iRevisionNo is never changed, so every row is recorded with revision 0
                        // and with the unformatted total amount.
                        objResponse1 = SetExportInfo(_intTransNo, strBidStatus, strFileName, strExportedBy, Convert.ToInt32(_NSEQty), dblAmtToPay, strGroupId, _iRevisionNo);

                        objResponse.ResponseStatus = true;
                    }
                }
                if (!objResponse.ResponseStatus)
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));

                swSuccess.Close();
                swFail.Close();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("ImportExportTransaction.cs", "ExportNSEFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
            finally
            {
                if (swSuccess != null)
                    swSuccess.Close();
                if (swFail != null)
                    swFail.Close();
            }
            return objResponse;
        }

        /// <summary>
        /// //BSE
        /// </summary>
        /// <param name="dtDirectExport"></param>
        /// <param name="strBidStatus"></param>
        /// <param name="strFilePath"></param>
        /// <param name="strFileName"></param>
        /// <param name="strExportedBy"></param>
        /// <param name="strGroupId"></param>
        /// <param name="strExportFlag"></param>
        /// <param name="strFailedFilePath"></param>
        /// <param name="bFailedRecordExists"></param>
        /// <param name="iCount"></param>
        /// <param name="iFailedCount"></param>
        /// <param name="strExchangeCode"></param>
        /// <returns></returns>
        public GenericResponse ExportBSEFile(DataTable dtDirectExport, string strBidStatus, string strFilePath, string strFileName, string strExportedBy, string strGroupId, string strExportFlag, string strFailedFilePath, ref bool bFailedRecordExists, ref int iCount, ref int iFailedCount, string strExchangeCode, string strIPOConString)
        {
            GenericResponse objResponse = new GenericResponse();
            StreamWriter swSuccess = null;
            StreamWriter swFail = null;

            try
            {
                // The fields are separated by a fixed "|", and neither file gets a header line.
                string strSeperator = "|";
                int _iRevisionNo = 0;
                int _intTransNo = 0;

                var _BSESeries = string.Empty;
                var _BSEBondCode = string.Empty;
                var _BSEBondName = string.Empty;
                var _BSEOrderType = string.Empty;

                var _BSEUserId = string.Empty;
                var _BSEUserName = string.Empty;
                var _BSEPAN = string.Empty;
                var _BSEClientAccountId = string.Empty;

                var _BSEDPId = string.Empty;
                var _BSEDPName = string.Empty;
                var _BSEDPType = string.Empty;
                var _BSEChequeBankName = string.Empty;

                var _BSEChequeNo = string.Empty;
                var _BSEChequeDate = string.Empty;
                var _BSESeriesName = string.Empty;
                var _BSEQty = string.Empty;

                var _BSEBondPrice = string.Empty;
                var _BSEClientCode = string.Empty;
                // Fixed literal values written into every non-gold success line.
                var _BankCode = "9999";
                var _BSEBankNBFC = "NASBAL";

                var _BSEPaid = string.Empty;
                var _BSEScripCode = string.Empty;
                var _BSEFaceValue = string.Empty;
                var _BSEBuySell = string.Empty;
                var _BSECategory = string.Empty;
                var _BSEBondSeries = string.Empty;

                //Gold Bond
                var _bGoldBond = false;
                var _BSEGoldClientID = string.Empty;
                var _BSEGoldClientCategory = string.Empty;
                var _BSEGoldGuardianNm = string.Empty;
                var _BSEGoldGuardianPAN = string.Empty;
                var _BSEGoldIFSC = string.Empty;

                var _BSEGoldBankAccountNo = string.Empty;
                var _BSEGoldBankAccountType = string.Empty;

                swSuccess = File.CreateText(strFilePath);
                swFail = File.CreateText(strFailedFilePath);

                for (int i = 0; i < dtDirectExport.Rows.Count; i++)
                {
                    _intTransNo = Convert.ToInt32(dtDirectExport.Rows[i]["nTransactionNo"].ToString());
                    // The exchange code is trimmed and then limited to ten characters, for example
                    // a twelve-character code keeps its first ten.
                    _BSESeries = dtDirectExport.Rows[i]["sExchangeCode"].ToString().Trim();
                    if (_BSESeries.Length > 10 && _BSESeries != string.Empty)
                    {
                        _BSESeries = _BSESeries.Substring(0, 10);
                    }
                    _BSEBondCode = dtDirectExport.Rows[i][DBColBondCode].ToString();
                    _BSEBondName = dtDirectExport.Rows[i][DBColBondName].ToString();
                    // Despite the name, this holds the application number; it is written as the
                    // second field and used in failure lines.
                    _BSEOrderType = dtDirectExport.Rows[i]["nApplicationNo"].ToString();
                    _BSECategory = dtDirectExport.Rows[i]["nClientCategory"].ToString();
                    // The amount is divided by 100 as in ExportNSEFile, then the mapped client
                    // code is fetched from the database for every row, including rows that later
                    // fail.
                    double dblPrice = Convert.ToDouble(dtDirectExport.Rows[i]["nAmountToPay"]) / 100;
                    _BSEClientCode = GetMappedClientType(strIPOConString, dtDirectExport.Rows[i]["sClientTypeCode"].ToString(), dblPrice, _BSEBondCode, strExchangeCode, _BSECategory);

                    _BSEUserId = dtDirectExport.Rows[i]["sUserId"].ToString();
                    _BSEUserName = dtDirectExport.Rows[i]["sUserName"].ToString();
                    _BSEPAN = dtDirectExport.Rows[i]["sPAN"].ToString();

                    _BSEDPId = dtDirectExport.Rows[i]["sDPId"].ToString();
                    _BSEDPType = dtDirectExport.Rows[i]["sDPType"].ToString();
                    // For "CDSL" the DP id becomes "0" here, whereas ExportNSEFile writes it
                    // empty.
                    if (_BSEDPType == "CDSL")
                        _BSEDPId = "0";

                    _BSEDPName = dtDirectExport.Rows[i]["sDPName"].ToString();

                    _BSEClientAccountId = dtDirectExport.Rows[i]["sBeneficiaryId"].ToString();

                    // Fixed values written into every success line of their layout.
                    _BSEScripCode = "0";
                    _BSEFaceValue = dtDirectExport.Rows[i]["nFaceValue"].ToString();

                    _BSEPaid = "Y";
                    _BSEChequeBankName = dtDirectExport.Rows[i]["sChequeBankBranch"].ToString();

                    _BSEChequeNo = dtDirectExport.Rows[i]["sChequeNo"].ToString();
                    _BSEChequeDate = dtDirectExport.Rows[i]["dtChequeDate"].ToString();
                    _BSESeriesName = dtDirectExport.Rows[i][DBColSeriesId].ToString();

                    _BSEQty = dtDirectExport.Rows[i]["nNoOfBonds"].ToString();

                    double dblPrice1 = Convert.ToDouble(dtDirectExport.Rows[i]["nTotalAmount"]);
                    _BSEBondPrice = dblPrice1.ToString("0.00");

                    _BSEBuySell = "1";
                    // sDPType is read a second time, from the same row and column.
                    _BSEDPType = dtDirectExport.Rows[i]["sDPType"].ToString();
                    //Gold Bond
                    _bGoldBond = Convert.ToBoolean(dtDirectExport.Rows[i]["GoldBond"].ToString());
                    _BSEGoldClientID = dtDirectExport.Rows[i]["sClientCode"].ToString();
                    _BSEGoldClientCategory = dtDirectExport.Rows[i]["sBSECategory"].ToString();
                    _BSEGoldGuardianNm = dtDirectExport.Rows[i]["sGuardianName"].ToString();
                    _BSEGoldGuardianPAN = dtDirectExport.Rows[i]["sGuardianPan"].ToString();
                    _BSEGoldIFSC = dtDirectExport.Rows[i]["sIFSC"].ToString();
                    _BSEGoldBankAccountNo = dtDirectExport.Rows[i]["sAccountNo"].ToString();
                    _BSEGoldBankAccountType = dtDirectExport.Rows[i]["sAccountTypeDesc"].ToString();
                    // Account types "SA" and "CA" are shortened to "S" and "C"; any other value is
                    // written unchanged.
                    if (_BSEGoldBankAccountType == "SA")
                        _BSEGoldBankAccountType = "S";
                    if (_BSEGoldBankAccountType == "CA")
                        _BSEGoldBankAccountType = "C";

                    // An empty BSE series code makes the non-gold line use sSeriesName instead.
                    _BSEBondSeries = Convert.ToString(dtDirectExport.Rows[i]["sBSESeriesCode"]);

                    // A blank cheque number sends the row to the failure file, as in the other
                    // exports, no matter whether it is a gold bond.
                    if (_BSEChequeNo == string.Empty)
                    {
                        swFail.WriteLine(dtDirectExport.Rows[i][DBColBondCode].ToString().Trim() + strSeperator + _BSEOrderType + strSeperator + dtDirectExport.Rows[i]["sUserId"].ToString().Trim() + strSeperator + "Cheque No is blank");
                        bFailedRecordExists = true;
                        iFailedCount = iFailedCount + 1;
                    }
                    else
                    {
                        if (!_bGoldBond)
                        {
                            // Unlike the NSE line, the amount here is the two-decimal text, for
                            // example "1500.00", and the series field sits near the end of the
                            // line.
                            swSuccess.WriteLine(_BSESeries + strSeperator + _BSEOrderType + strSeperator + _BSEClientCode + strSeperator + _BSEUserName + strSeperator + _BSEDPType + strSeperator + _BSEDPId + strSeperator + _BSEClientAccountId + strSeperator + _BSEQty + strSeperator + _BSEScripCode + strSeperator + _BSEFaceValue + strSeperator + _BSEPaid + strSeperator + _BSEBondPrice + strSeperator + _BSEChequeNo + strSeperator + _BSEPAN + strSeperator + _BankCode + strSeperator + _BSEBankNBFC + strSeperator + string.Empty + strSeperator + _BSEBuySell + strSeperator + (_BSEBondSeries != string.Empty ? _BSEBondSeries : _BSESeriesName) + strSeperator + "0" + strSeperator + "N");
                        }
                        else
                        {
                            // The gold line fills several fields with a single space instead of
                            // leaving them empty and carries a fixed "6"; these fields are written
                            // exactly as given.
                            swSuccess.WriteLine(_BSESeries + strSeperator + _BSEGoldClientID + strSeperator + " " + strSeperator + " " + strSeperator + " " + strSeperator + _BSEGoldClientCategory + strSeperator + _BSEDPType + strSeperator + _BSEDPId + strSeperator + _BSEClientAccountId + strSeperator + _BSEQty + strSeperator + " " + strSeperator + "6" + strSeperator + _BSEGoldGuardianNm + strSeperator + _BSEGoldGuardianPAN + strSeperator + _BSEGoldIFSC + strSeperator + _BSEGoldBankAccountNo + strSeperator + _BSEGoldBankAccountType + strSeperator + "0" + strSeperator + "N");
                        }
                        iCount = iCount + 1;

                        GenericResponse objResponse1 = null;
                        // Records the row with revision 0 and the unformatted total amount.
                        objResponse1 = SetExportInfo(_intTransNo, strBidStatus, strFileName, strExportedBy, Convert.ToInt32(_BSEQty), dblPrice1, strGroupId, _iRevisionNo);
                        objResponse.ResponseStatus = true;
                    }
                }
                if (!objResponse.ResponseStatus)
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));

                swSuccess.Close();
                swFail.Close();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("BondImportExportTransaction.cs.cs", "ExportBSEFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                // Rethrows after logging, so rows already exported keep their file lines and
                // database records.
                throw;
            }
            finally
            {
                if (swSuccess != null)
                    swSuccess.Close();
                if (swFail != null)
                    swFail.Close();
            }
            return objResponse;
        }

        /// <summary>
        /// To Get the ExchangeCode from mapping from ClientType
        /// </summary>
        /// <param name="strClientType">IPO Client Type</param>
        /// <param name="iExchange"></param>
        /// <returns>Exchange client type</returns>
        public GenericResponse GetExchangeCode(string strClientType, int iExchange)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(this.strConnection);

            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOGetExchangeCode", strClientType, iExchange);
            if (objResponse.ResponseDataset != null)
            {
                objResponse.ResponseStatus = true;
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }
            return objResponse;
        }

        // BOND NSE & BSE
        public GenericResponse SetExportInfo(int nTransNo, string strBidStatus, string strExportFileName, string strExportedBy, int iQty, double dblPrice, string strGroupId, int iRevisionNo)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(this.strConnection);

            // The values are mapped by position, so their order must match the procedure's
            // parameters.
            object oResult = dbWebAdmin.ExecuteScalar("stp_SetBondExportInfo", nTransNo, strBidStatus, strExportFileName, strExportedBy, iQty, dblPrice, strGroupId, iRevisionNo);
            // A result of 0 gives true and -1 gives false; any other number leaves the status as
            // constructed. A null result converts to 0 and therefore counts as success.
            if (Convert.ToInt32(oResult) == 0)
                objResponse.ResponseStatus = true;
            else if (Convert.ToInt32(oResult) == -1)
                objResponse.ResponseStatus = false;

            return objResponse;
        }

        /// <summary>
        /// Fetches the rows for a selected export; the XML text is passed as a plain string value
        /// to stp_GetBondTransactionForSelExport.
        /// </summary>
        public GenericResponse GetBondSelectedExport(string strTransXML, string strBidStatus, int iExchange)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(this.strConnection);

            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetBondTransactionForSelExport", strTransXML, strBidStatus, iExchange);
            if (objResponse.ResponseDataset != null)
                objResponse.ResponseStatus = true;
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }
            return objResponse;
        }

        /// <summary>
        /// Updates Bond Bid transactions from the source file
        /// </summary>
        /// <param name="dtDetails"> Datatable from import file</param>
        /// <param name="objUser"> Logged in admin</param>
        /// <returns></returns>
        public GenericResponse ImportTranstaction(DataTable dtDetails, AdminUser objUser, int iFailSuBid, int nExchangeId)
        {

            // Gold-bond files are recognised only by their column count: 13 or 14 columns for
            // exchange 1, and 19 or 20 for any other exchange. Every other count is read as a
            // non-gold layout, so a 22-column file from exchange 2 takes the non-gold positions.
            bool bGoldBond = false;
            if (nExchangeId == 1)
            {
                bGoldBond = (dtDetails.Columns.Count == 13 || dtDetails.Columns.Count == 14) ? true : false;
            }
            else
            {
                bGoldBond = (dtDetails.Columns.Count == 19 || dtDetails.Columns.Count == 20) ? true : false;
            }

            // These positions must be set before ValidateImportDetails runs, because it reads them
            // for every row.
            if (nExchangeId == 1)
            {
                if (!bGoldBond)
                {
                    idxCSVColBondCode = 0;
                    idxCSVColBondName = 0;
                    idxCSVColApplicationNo = 1;
                    // For the exchange 1 non-gold layout the series position is 0, the same cell
                    // as the bond code; a "CODE-SERIES" value there is split further down.
                    idxCSVColStatus = 18;
                    idxCSVColConfirmationNo = 19;
                    idxCSVColRejectionRemark = 20;
                    idxCSVColErrorText = 20;
                    idxCSVColSeriesId = 0;

                }
                else
                {
                    idxCSVColBondCode = 0;
                    idxCSVColBondName = 0;
                    idxCSVColApplicationNo = 8;
                    idxCSVColStatus = 18;
                    idxCSVColConfirmationNo = 9;
                    // Remark and error text come from the last column, for example index 13 in a
                    // 14-column file.
                    idxCSVColRejectionRemark = dtDetails.Columns.Count - 1;
                    idxCSVColErrorText = dtDetails.Columns.Count - 1;
                    idxCSVColSeriesId = 1;
                }
            }
            else
            {
                if (!bGoldBond)
                {
                    idxCSVColBondCode = 0;
                    idxCSVColBondName = 0;
                    idxCSVColApplicationNo = 1;
                    idxCSVColStatus = 20;
                    idxCSVColConfirmationNo = 19;
                    idxCSVColRejectionRemark = 21;
                    idxCSVColErrorText = 21;
                    idxCSVColSeriesId = 18;
                }
                else
                {
                    idxCSVColBondCode = 0;
                    idxCSVColBondName = 0;
                    // For the exchange 2 gold layout the application number position is 0, the
                    // bond code cell; the real application number is looked up from the database
                    // further down.
                    idxCSVColApplicationNo = 0;
                    idxCSVColStatus = 20;
                    idxCSVColConfirmationNo = 17;
                    idxCSVColRejectionRemark = dtDetails.Columns.Count - 1;
                    idxCSVColErrorText = dtDetails.Columns.Count - 1;
                    idxCSVColSeriesId = 0;
                }
            }



            // The staging table uses string columns in a fixed order, and the bulk-copy mappings
            // below refer to them by their position in this table.
            GenericResponse objResponse = new GenericResponse();
            DataSet dsBondBatchResults = new DataSet();
            DataTable dtInsertImportBondList = new DataTable();
            DataRow drInsertImportBondList = null;
            DataRow dr = null;
            dtInsertImportBondList.Columns.Add(new DataColumn(DBColImportTransId, typeof(string)));
            dtInsertImportBondList.Columns.Add(new DataColumn(DBColApplicationNo, typeof(string)));
            dtInsertImportBondList.Columns.Add(new DataColumn(DBColBondName, typeof(string)));
            dtInsertImportBondList.Columns.Add(new DataColumn(DBColBondCode, typeof(string)));
            dtInsertImportBondList.Columns.Add(new DataColumn(DBColStatus, typeof(string)));
            dtInsertImportBondList.Columns.Add(new DataColumn(DBColConfirmationNo, typeof(string)));
            dtInsertImportBondList.Columns.Add(new DataColumn(DBColRejectionRemark, typeof(string)));
            dtInsertImportBondList.Columns.Add(new DataColumn(DBColErrorText, typeof(string)));
            dtInsertImportBondList.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));
            dtInsertImportBondList.Columns.Add(new DataColumn(DBColSeriesId, typeof(string)));

            // The import id is the user id plus "_" and the local time as day, month, year, hour,
            // minute and second; every staged row carries it, and the procedures below select rows
            // with it.
            string strImportTransId = GenerateImportTransactionId(objUser);

            // Get the row count in result table
            CreateErrorLogTable();

            string[] arBondCodeSeries = null;
            int iCounter = dtDetails.Rows.Count;
            string strSeries = string.Empty;

            for (int i = 0; i < iCounter; i++)
            {
                dr = dtDetails.Rows[i];

                // Invalid rows are skipped here; ValidateImportDetails has already put their
                // errors into dtUploadResult.
                if (ValidateImportDetails(dr, iFailSuBid, bGoldBond, nExchangeId) == true)
                {
                    drInsertImportBondList = dtInsertImportBondList.NewRow();
                    drInsertImportBondList[DBColImportTransId] = strImportTransId;

                    // Bond name is copied from position 0 in every layout, so it equals the raw
                    // bond code cell.
                    drInsertImportBondList[DBColBondName] = dr[idxCSVColBondName];
                    if (nExchangeId == 1)
                    {
                        // Copy the available fields from data row               
                        drInsertImportBondList[DBColApplicationNo] = dr[idxCSVColApplicationNo];

                        // Splits only when a hyphen appears after the first character, for example
                        // "ABC-N1" gives code "ABC" and series "N1"; with "A-B-C" only "A" and "B"
                        // are kept.
                        if (dr[idxCSVColBondCode].ToString().IndexOf("-") > 0)
                        {
                            arBondCodeSeries = dr[idxCSVColBondCode].ToString().Split(new Char[] { '-' });
                            drInsertImportBondList[DBColBondCode] = arBondCodeSeries[0];
                            drInsertImportBondList[DBColSeriesId] = arBondCodeSeries[1];
                        }
                        else
                        {
                            drInsertImportBondList[DBColBondCode] = dr[idxCSVColBondCode];
                            // Without a hyphen, the series comes from the series position, which
                            // is the bond code cell for non-gold files and column 1 for gold
                            // files.
                            drInsertImportBondList[DBColSeriesId] = dr[idxCSVColSeriesId];
                        }
                    }
                    else
                    {
                        drInsertImportBondList[DBColBondCode] = dr[idxCSVColBondCode];

                        if (!bGoldBond)
                        {
                            drInsertImportBondList[DBColSeriesId] = dr[idxCSVColSeriesId];
                            drInsertImportBondList[DBColApplicationNo] = dr[idxCSVColApplicationNo];
                        }
                        else
                        {
                            try
                            {
                                if (dbWebAdmin == null)
                                    dbWebAdmin = DatabaseFactory.CreateDatabase(this.strConnection);

                                // For exchange 2 gold files, the application number and series are
                                // fetched using the bond code cell and column 1; the values are
                                // positional.
                                DataSet objResult = dbWebAdmin.ExecuteDataSet("stp_BondGetAppNoforBSEImport", dr[idxCSVColBondCode], dr[1]);
                                // When no row comes back, the application number and series stay
                                // DBNull in the staged row.
                                if (objResult != null && objResult.Tables.Count > 0 && objResult.Tables[0].Rows.Count > 0)
                                {
                                    drInsertImportBondList[DBColApplicationNo] = objResult.Tables[0].Rows[0]["nApplicationNo"];
                                    drInsertImportBondList[DBColSeriesId] = objResult.Tables[0].Rows[0]["sBSESeriesCode"];
                                }
                            }
                            catch (Exception ex)
                            {
                                // A lookup failure is only logged; the row is still staged without
                                // an application number or series.
                                ErrorLog.WriteLog("BSE.cs", "stp_BondGetAppNoforBSEImport", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                            }

                        }

                    }

                    // Gold rows get no status value, so their status column stays DBNull.
                    if (bGoldBond == false)
                    {
                        drInsertImportBondList[DBColStatus] = dr[idxCSVColStatus];
                    }

                    drInsertImportBondList[DBColConfirmationNo] = dr[idxCSVColConfirmationNo];

                    // Remark and error text are copied only in FAILED or SUCCESS mode; both read
                    // the same cell, so they hold the same text.
                    if (iFailSuBid == (int)IPOEnums.FailSuccessBid.FAILED || iFailSuBid == (int)IPOEnums.FailSuccessBid.SUCCESS)
                    {
                        drInsertImportBondList[DBColRejectionRemark] = dr[idxCSVColRejectionRemark];
                        drInsertImportBondList[DBColErrorText] = dr[idxCSVColErrorText];
                    }
                    else
                    {
                        drInsertImportBondList[DBColRejectionRemark] = string.Empty;
                        drInsertImportBondList[DBColErrorText] = string.Empty;

                        if (nExchangeId == 1 && bGoldBond)
                        {
                            // For exchange 1 gold files in other modes, the rejection remark comes
                            // from the fixed column 11.
                            drInsertImportBondList[DBColRejectionRemark] = dr[11];
                        }
                    }


                    drInsertImportBondList[DBColEnteredBy] = objUser.UserUniqueId;
                    dtInsertImportBondList.Rows.Add(drInsertImportBondList);
                }
            }

            // When the file is empty or every row failed validation, no database work runs and
            // only the validation errors are returned.
            if (dtInsertImportBondList.Rows.Count > 0)
            {
                // MySqlBulkCopy loads data through a local-infile load, so the connection string
                // must allow local infile loading.
                MySqlBulkCopy objSQLCopy = new MySqlBulkCopy(new MySqlConnection(this.strConnection));
                objSQLCopy.DestinationTableName = "tbl_BondBulkImportTranstions";
                // Each mapping pairs a source column position with a destination column of the
                // same name.
                objSQLCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtInsertImportBondList.Columns.IndexOf(DBColImportTransId), DBColImportTransId));
                objSQLCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtInsertImportBondList.Columns.IndexOf(DBColApplicationNo), DBColApplicationNo));
                objSQLCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtInsertImportBondList.Columns.IndexOf(DBColBondName), DBColBondName));
                objSQLCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtInsertImportBondList.Columns.IndexOf(DBColBondCode), DBColBondCode));
                objSQLCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtInsertImportBondList.Columns.IndexOf(DBColStatus), DBColStatus));
                objSQLCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtInsertImportBondList.Columns.IndexOf(DBColConfirmationNo), DBColConfirmationNo));
                objSQLCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtInsertImportBondList.Columns.IndexOf(DBColRejectionRemark), DBColRejectionRemark));
                objSQLCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtInsertImportBondList.Columns.IndexOf(DBColErrorText), DBColErrorText));
                objSQLCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtInsertImportBondList.Columns.IndexOf(DBColEnteredBy), DBColEnteredBy));
                objSQLCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(dtInsertImportBondList.Columns.IndexOf(DBColSeriesId), DBColSeriesId));

                // A timeout of 0 removes the time limit for the bulk load.
                objSQLCopy.BulkCopyTimeout = 0;
                // This call sits outside the try block below, so a bulk-copy failure reaches the
                // caller as an exception instead of the IPO11 message.
                objSQLCopy.WriteToServer(dtInsertImportBondList);
                objSQLCopy = null;

                MySqlConnection con = null;
                MySqlCommand objSQLCommand = null;
                MySqlDataAdapter objSQLDataAdapter = null;
                try
                {
                    // Processes every staged row with this import id for the given user and
                    // exchange.
                    string strSQL = "CALL stp_BondImportTranstions(@ImportTransId, @EnteredBy, @ExchangeId)";

                    con = new MySqlConnection(this.strConnection);
                    con.Open();
                    objSQLCommand = new MySqlCommand(strSQL, con);
                    objSQLCommand.Parameters.AddWithValue("@ImportTransId", strImportTransId);
                    objSQLCommand.Parameters.AddWithValue("@EnteredBy", objUser.UserUniqueId);
                    objSQLCommand.Parameters.AddWithValue("@ExchangeId", nExchangeId);
                    // A timeout of 0 removes the time limit for the procedure call.
                    objSQLCommand.CommandTimeout = 0;
                    objSQLCommand.ExecuteNonQuery();

                    strSQL = "CALL stp_BondGetImportTransErrorLogs(@ImportTransId, @EnteredBy)";
                    // The same command is reused for the error-log call, which takes only two
                    // parameters, so the exchange id parameter is removed first.
                    objSQLCommand.Parameters.RemoveAt("@ExchangeId");
                    // The command text is a CALL statement, so it runs as plain text and not as a
                    // stored-procedure name.
                    objSQLCommand.CommandType = CommandType.Text;
                    objSQLCommand.CommandText = strSQL;
                    objSQLDataAdapter = new MySqlDataAdapter(objSQLCommand);
                    // Fill adds one table for each result set the procedure returns, in order.
                    objSQLDataAdapter.Fill(dsBondBatchResults);

                }
                catch (Exception ex)
                {
                    // A failure in either procedure is logged, marks the response false and adds
                    // IPO11; validation errors are still returned below.
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
                    ErrorLog.WriteLog("BSE.cs", "ImportTranstaction", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                }
                finally
                {
                    if (objSQLDataAdapter != null)
                        objSQLDataAdapter.Dispose();
                    if (con != null && con.State != ConnectionState.Closed)
                    {
                        con.Close();
                        con.Dispose();
                    }
                }
            }

            // Merge both the tables
            if (dsBondBatchResults != null)
                if (dsBondBatchResults.Tables.Count > 0)
                {
                    if (dsBondBatchResults.Tables[1].Rows.Count > 0)
                    {
                        if (dsBondBatchResults.Tables[1].Rows.Count == 1)
                        {
                            if (dsBondBatchResults.Tables[1].Rows[0][ErrorColMessage].ToString().Trim().ToUpper() != "NO RECORDS FOUND TO IMPORT")
                                dtUploadResult.Merge(dsBondBatchResults.Tables[1]);
                        }
                        else
                            dtUploadResult.Merge(dsBondBatchResults.Tables[1]);
                    }
                }
            // The returned dataset holds only dtUploadResult: validation errors first, then errors
            // from the database.
            dsBondBatchResults = new DataSet();
            dsBondBatchResults.Tables.Add(dtUploadResult);
            objResponse.ResponseDataset = dsBondBatchResults;
            return objResponse;
        }

        /// <summary>
        /// Runs stp_BondsGetMappedClientType and returns the mapped code as text for the export
        /// line.
        /// </summary>
        public string GetMappedClientType(string strIPOConString, string strClientType, double dblPrice, string strBondCode, string strExchangeCode, string strAppCategoryCode)
        {
            GenericResponse objResponse = new GenericResponse();
            // Builds a fresh Database from the connection string it is given on every call; this
            // local hides the class field.
            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strIPOConString);

            // The price goes in as text and the category as an integer, so a blank or non-numeric
            // category throws a FormatException. Convert.ToString turns a null or DBNull scalar
            // into an empty string.
            objResponse.ResponseString = Convert.ToString(dbWebAdmin.ExecuteScalar("stp_BondsGetMappedClientType", strBondCode, strClientType, Convert.ToString(dblPrice), strExchangeCode, Convert.ToInt32(strAppCategoryCode)));
            if (objResponse.ResponseString != null)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;

            return objResponse.ResponseString;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// This will is used to generate Import Transaction Id 
        /// </summary>
        /// <param name="objUser"></param>
        /// <returns></returns>
        protected string GenerateImportTransactionId(AdminUser objUser)
        {
            // The result is the user id, "_" and fourteen digits of local time down to the second.
            return objUser.UserUniqueId + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss");
        }

        /// <summary>
        /// Define the Error Datatable
        /// </summary>
        protected void CreateErrorLogTable()
        {
            // Replaces any earlier table, so errors from a previous import on this instance are
            // discarded.
            dtUploadResult = new DataTable();
            dtUploadResult.Columns.Add(new DataColumn(ErrorColApplicationNo, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(ErrorColMessage, typeof(string)));
        }



        /// <summary>
        /// Validates the imported details
        /// </summary>
        /// <param name="drImportDetails">Datatable from import</param>
        /// <returns>true if the row is successfully validated else false</returns>
        protected bool ValidateImportDetails(DataRow drImportDetails, int iFailSuBid, bool bGoldBond, int nExchangeId)
        {
            // Messages for one row are appended with " | " between them, and all failures in the
            // row are collected instead of stopping at the first.
            sbErrorReport = new StringBuilder(string.Empty);
            bool bRetVal = true;

            // Application numbers are checked only for exchange 1 and for exchange 2 non-gold
            // files; exchange 2 gold rows get theirs from the database during import.
            if (nExchangeId == 1 || (nExchangeId == 2 && !bGoldBond))
            {
                // If ApplicationNo is not provided raise an error
                if (drImportDetails[idxCSVColApplicationNo].ToString().Length == 0)
                {
                    sbErrorReport.Append("ApplicationNo not provided | ");
                    bRetVal = false;
                }
                else if (!(GenericMethods.IsNumeric(drImportDetails[idxCSVColApplicationNo].ToString())))
                {
                    sbErrorReport.Append("ApplicationNo contains invalid character | ");
                    bRetVal = false;
                }

                // The length check runs even when the value is not numeric, so a 25-character
                // value can report two problems at once.
                if (drImportDetails[idxCSVColApplicationNo].ToString().Length > iDBColApplicationNo)
                {
                    sbErrorReport.Append("Application No should not be more than " + iDBColApplicationNo + " characters  | ");
                    bRetVal = false;
                }
            }

            // For exchange 1 the whole "CODE-SERIES" cell is checked, so a 12-character code plus
            // "-" plus a 5-character series (18 characters) fails the 15-character limit.
            if (drImportDetails[idxCSVColBondCode].ToString().Length == 0)
            {
                sbErrorReport.Append("Bond Code not provided | ");
                bRetVal = false;
            }

            if (drImportDetails[idxCSVColBondCode].ToString().Length > iDBColBondCode)
            {
                sbErrorReport.Append("Bond Code should not be more than " + iDBColBondCode + " characters  | ");
                bRetVal = false;
            }

            // Status, confirmation and remark are checked only for non-gold rows, matching the
            // import, which writes status only for them.
            if (!bGoldBond)
            {
                if (drImportDetails[idxCSVColStatus].ToString().Length == 0)
                {
                    sbErrorReport.Append("Status not provided | ");
                    bRetVal = false;
                }
                else
                {
                    // A status of exactly "1" requires a confirmation number; " 1" or "01" does
                    // not match.
                    if (drImportDetails[idxCSVColStatus].ToString() == "1")
                    {
                        if (drImportDetails[idxCSVColConfirmationNo].ToString().Length == 0)
                        {
                            sbErrorReport.Append("Confirmation No not provided | ");
                            bRetVal = false;
                        }
                    }

                    if (drImportDetails[idxCSVColConfirmationNo].ToString().Length > iDBColConfirmationNo)
                    {
                        sbErrorReport.Append("Confirmation No should not be more than " + iDBColConfirmationNo + " characters  | ");
                        bRetVal = false;
                    }

                    // Remarks are checked only in FAILED or SUCCESS mode, where they are copied
                    // into the staging table; a status of "0" then requires a remark.
                    if (iFailSuBid == (int)IPOEnums.FailSuccessBid.FAILED || iFailSuBid == (int)IPOEnums.FailSuccessBid.SUCCESS)
                    {
                        if (drImportDetails[idxCSVColStatus].ToString() == "0")
                        {
                            if (drImportDetails[idxCSVColRejectionRemark].ToString().Length == 0)
                            {
                                sbErrorReport.Append("Rejection Remarks not provided | ");
                                bRetVal = false;
                            }
                        }

                        if (drImportDetails[idxCSVColRejectionRemark].ToString().Length > iDBColRejectionRemark)
                        {
                            sbErrorReport.Append("Rejection Remark should not be more than " + iDBColRejectionRemark + " characters  | ");
                            bRetVal = false;
                        }
                    }
                }

                // The status length limit applies even when the status cell is empty, though an
                // empty cell has already been reported above.
                if (drImportDetails[idxCSVColStatus].ToString().Length > iDBColStatus)
                {
                    sbErrorReport.Append("Status should not be more than " + iDBColStatus + " characters  | ");
                    bRetVal = false;
                }
            }

            if (drImportDetails[idxCSVColBondName].ToString().Length > iDBColBondName)
            {
                sbErrorReport.Append("Bond Name Should not be more than " + iDBColBondName + " characters  | ");
                bRetVal = false;
            }

            if (bRetVal == false)
            {
                // Records the failing row using the application number position, which for
                // exchange 2 gold files is the bond code cell; dtUploadResult must already exist.
                DataRow drUploadResult = dtUploadResult.NewRow();
                drUploadResult[ErrorColApplicationNo] = drImportDetails[idxCSVColApplicationNo].ToString();
                drUploadResult[ErrorColMessage] = sbErrorReport.ToString();

                dtUploadResult.Rows.Add(drUploadResult);
            }
            return bRetVal;
        }

        #endregion Private methods

    }
}
