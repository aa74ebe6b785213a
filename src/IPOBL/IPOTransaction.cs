/*
 * Reads IPO order-book data through stored procedures and writes result tables out as
 * comma-separated files. Each static Get method builds an Enterprise Library Database from a
 * connection name, runs one stored procedure with a positional argument array, and wraps the
 * DataSet in a GenericResponse: ResponseStatus is true when a DataSet came back, and false plus
 * the IPO11 message when it is null. Each Export method reads a DataTable's columns by fixed name
 * and writes a header line, then one line per row, to the given path. Calls share no state, since
 * each opens its own database object or file. An export's DataTable must carry every column that
 * export reads.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;

using LORVETRO.GenericBL;

namespace LORVETRO.IPOBL
{
    /// <summary>
    /// The properties are plain get/set wrappers over the fields below. The query and export
    /// methods take all their inputs as parameters rather than from these properties.
    /// </summary>
    public class IPOTransaction
    {
        string strConnection = string.Empty;
        Database dbWebAdmin = null;
        #region Member variables
        string strIPOCode = string.Empty;
        string strIPOStatus = string.Empty;
        string strExchange = string.Empty;
        /// <summary>
        /// Both dates default to the clock time at which the object is constructed, not to a fixed
        /// or empty value. A caller that never sets them gets that moment for both start and end.
        /// </summary>
        DateTime dtStartDate = DateTime.Now;
        DateTime dtEndDate = DateTime.Now;

        public string IPOCode
        {
            get { return strIPOCode; }
            set { strIPOCode = value; }
        }

        public string IPOStatus
        {
            get { return strIPOStatus; }
            set { strIPOStatus = value; }
        }

        public string Exchange
        {
            get { return strExchange; }
            set { strExchange = value; }
        }

        public DateTime StartDate
        {
            get { return dtStartDate; }
            set { dtStartDate = value; }
        }

        public DateTime EndDate
        {
            get { return dtEndDate; }
            set { dtEndDate = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs stp_IPOGetTransactionBook and returns its DataSet wrapped in a GenericResponse. The
        /// values are sent positionally, so their order in the array must match the procedure's
        /// parameter order; adding or moving a parameter on either side shifts every later value.
        /// Only strExchange is converted here, and every other value passes through as given.
        /// </summary>
        public static GenericResponse GetOrderBook(string strIPOConnection, string strIPOCode, string strExchange, string strStatus, string strFromDate, string strToDate, string strApplnNo, string strClientId, string strGroupId, int iOfferType, string strOfferStatus, string strIPOName)
        {

            GenericResponse Response = new GenericResponse();
            // A fresh Database is created from the connection name on every call, and nothing is
            // cached in this class between calls.
            Database objDatabase = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            // Exchange is sent as an integer. An empty or null strExchange becomes -1; otherwise
            // the text is parsed, so "2" is sent as 2. A non-numeric value such as "abc" makes
            // Convert.ToInt32 throw FormatException before the procedure runs, and that exception
            // is not caught here.
            Response.ResponseDataset = objDatabase.ExecuteDataSet("stp_IPOGetTransactionBook", new object[] { strIPOCode, Convert.ToInt32(string.IsNullOrEmpty(strExchange) ? "-1" : strExchange), strStatus, strFromDate, strToDate, strApplnNo, strClientId, strGroupId, iOfferType, strOfferStatus, strIPOName });
            Response.Messages = new List<string>();
            // A null DataSet is the only failure case handled. A DataSet whose tables are empty
            // still counts as success, so callers must check row counts themselves.
            if (Response.ResponseDataset == null)
            {
                // Of the Get methods, only this one writes a log entry for a null result; the
                // others just set the status and message.
                ErrorLog.WriteLog("IPOTransaction.cs", "GetOrderBook", "Order Book Row Count : 0");
                Response.ResponseStatus = false;
                Response.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                Response.ResponseStatus = true;
            }

            return Response;

        }


        /// <summary>
        /// Follows the same pattern as GetOrderBook, but runs stp_IPOGetTransactionBookACKR with a
        /// longer list that adds user, group, sub-broker and client filters. Here strExchange is
        /// passed through as text instead of being converted to an integer, so an empty value
        /// reaches the procedure unchanged.
        /// </summary>
        public static GenericResponse GetOrderBook_AckRpt(string strIPOConnection, string strIPOCode, string strExchange, string strStatus, string strFromDate, string strToDate,
            bool bClientCategory, string strUserID, string strGroupID, int intRetailClient, int iSubBrokFlag, string strSubBrokerId, string strSubBrokerCode, string strApplnNo, string strClientId, string strGroupId, bool bClient, int iOfferType, string strExportStatus)
        {

            GenericResponse Response = new GenericResponse();
            Database objDatabase = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            // Values are matched to procedure parameters by position. The literal 1 at the end
            // fills the final parameter on every call, so this method cannot send any other value
            // there.
            Response.ResponseDataset = objDatabase.ExecuteDataSet("stp_IPOGetTransactionBookACKR", new object[] { strIPOCode, strExchange, strStatus, strFromDate, strToDate, bClientCategory, strUserID, strGroupID, intRetailClient, iSubBrokFlag, strSubBrokerId, strSubBrokerCode, strApplnNo, strClientId, strGroupId, bClient, iOfferType, strExportStatus, 1 });

            Response.Messages = new List<string>();
            if (Response.ResponseDataset == null)
            {
                Response.ResponseStatus = false;
                Response.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                Response.ResponseStatus = true;
            }

            return Response;

        }

        /// <summary>
        /// Fetch the basic details for the application.
        /// </summary>
        /// <param name="strIPOCode">IPO code</param>
        /// <param name="strApplnNo">Application number</param>
        /// <param name="strClientId">Client ID</param>
        public static GenericResponse GetOrderBookHistory(string strIPOConnection, string strIPOCode, string strApplnNo, string strClientId, string strGroupId, int bRetailClient)
        {
            // Runs stp_IPOGetBidHistory for one application, passing IPO code, application number,
            // client, group and bRetailClient in that order. It reports success whenever any
            // DataSet is returned, even an empty one.
            GenericResponse Response = new GenericResponse();
         

            Database objDatabase = DatabaseFactory.CreateDatabase(strIPOConnection, true);

            Response.ResponseDataset = objDatabase.ExecuteDataSet("stp_IPOGetBidHistory", new object[] { strIPOCode, strApplnNo, strClientId, strGroupId, bRetailClient });

            Response.Messages = new List<string>();
            if (Response.ResponseDataset == null)
            {
                Response.ResponseStatus = false;
                Response.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                Response.ResponseStatus = true;
            }

            return Response;

        }

        /// <summary>
        /// Writes the order-book export: a 65-column header, optionally extended by two ASBA
        /// columns, followed by one line per DataTable row in the same column order. Values are
        /// joined with bare commas and no quoting, and commas are replaced only in BankAndBranch
        /// and the four address fields. Any exception is logged and rethrown, and the file is
        /// closed in every case.
        /// </summary>
        public GenericResponse ExportCSVFile(DataTable dtDirectExport, string strFilePath)
        {

            GenericResponse ResponseData = new GenericResponse();
            // Declared outside the try so that the finally block can close it even when writing
            // fails part way through.
            StreamWriter fi = null;

            try
            {
                string strComma = ",";
                // Each column has its own local, which is overwritten on every row. Every one of
                // them is assigned from the current row before the line is built, so no value
                // carries over from a previous row.
                string ApplicationNo = string.Empty;
                string ClientTypeCode = string.Empty;
                string Date = string.Empty;
                string Address1 = string.Empty;
                string Address2 = string.Empty;
                string Address3 = string.Empty;
                string Address4 = string.Empty;
                string SubBrokerCode = string.Empty;
                string ExportStatus = string.Empty;
                string Name1 = string.Empty;
                string Name2 = string.Empty; string Name3 = string.Empty;
                string PanNo1 = string.Empty; string PanNo2 = string.Empty;
                string PanNo3 = string.Empty; string Age1 = string.Empty;
                string Age2 = string.Empty; string Age3 = string.Empty;
                string DPType = string.Empty; string DPCode = string.Empty;
                string DPName = string.Empty; string BeneficiaryAccNo = string.Empty;
                string IPOCode = string.Empty; string IPOName = string.Empty;
                string QuantityOpp1 = string.Empty; string QuantityOpp2 = string.Empty;
                string QuantityOpp3 = string.Empty; string QuantityInWord1 = string.Empty;
                string QuantityInWord2 = string.Empty;
                string City = string.Empty; string PinCode = string.Empty;
                string ContactNo = string.Empty;
                string EmailAddress = string.Empty; string QuantityInWord3 = string.Empty;
                string PriceInWord1 = string.Empty; string PriceInWord2 = string.Empty;
                string PriceInWord3 = string.Empty; string TotalAmount = string.Empty;
                string TotalAmountInFigure = string.Empty; string IsPaidByCheque = string.Empty;
                string ChequeNo = string.Empty; int rowcount;

                string PriceOpp1 = string.Empty;
                string PriceOpp2 = string.Empty;
                string PriceOpp3 = string.Empty;

                string IsPaidByDD = string.Empty;
                string OtherClientType = string.Empty;
                string ClientIPOCategory = string.Empty;

                string BankAndBranch = string.Empty;
                string NameOfFatherOrHusband = string.Empty;
                string BrokerCode = string.Empty;
                string TransactionNo = string.Empty;

                string BidType = string.Empty;
                string SubBrokerName = string.Empty;
                string BranchCode = string.Empty;
                string BranchName = string.Empty;
                string ChequeDate = string.Empty;
                string ClientCode = string.Empty;
                string MobileNo = string.Empty;
                string OtherClientTypeCode = string.Empty;
                string TelNo = string.Empty;
                string FaxNo = string.Empty;
                string Bid1ConfirmationNumber = string.Empty;
                string Bid2ConfirmationNumber = string.Empty;
                string Bid3ConfirmationNumber = string.Empty;
                string OrderStatus = string.Empty;
                string strAsbaRefNo = string.Empty;
                string strAsbaBankAccNo = string.Empty;

                // File.CreateText creates the file or overwrites an existing one, writing UTF-8.
                // Running an export again to the same path replaces the earlier file instead of
                // appending to it.
                fi = File.CreateText(strFilePath);
                // This header order must match the order of values joined into strSaveLine below.
                // The two lists are kept in step by hand: 65 names, ending with OrderStatus.
                string strHeader = "ApplicationNo" + strComma +
                               "ClientTypeCode" + strComma +
                               "Date" + strComma +
                               "FirstName" + strComma +
                               "SecondName" + strComma +
                               "ThirdName" + strComma +
                               "PanNo1" + strComma +
                               "PanNo2" + strComma +
                               "PanNo3" + strComma +
                               "FirstAppAge" + strComma +
                               "SecondAppAge" + strComma +
                               "ThirdAppAge" + strComma +
                               "DPType" + strComma +
                               "DPCode" + strComma +
                               "DPName" + strComma +
                               "BeneficiaryAccNo" + strComma +
                               "IPOCode" + strComma +
                               "IPOName" + strComma +
                               "QuantityOpp1" + strComma +
                               "QuantityOpp2" + strComma +
                               "QuantityOpp3" + strComma +
                               "QuantityInWord1" + strComma +
                               "QuantityInWord2" + strComma +
                               "QuantityInWord3" + strComma +
                               "PriceOpp1" + strComma +
                               "PriceOpp2" + strComma +
                               "PriceOpp3" + strComma +
                               "PriceInWord1" + strComma +
                               "PriceInWord2" + strComma +
                               "PriceInWord3" + strComma +
                               "TotalAmount" + strComma +
                               "TotalAmountInFigure" + strComma +
                               "IsPaidByCheque" + strComma +
                               "IsPaidByDD" + strComma +
                               "BankAndBranch" + strComma +
                               "NameOfFatherOrHusband" + strComma +
                               "Address1" + strComma +
                               "Address2" + strComma +
                               "Address3" + strComma +
                               "Address4" + strComma +
                               "ContactNo" + strComma +
                               "City" + strComma +
                               "PinCode" + strComma +
                               "EMailAddress" + strComma +
                               "TransactionNo" + strComma +
                               "BidType" + strComma +
                               "BrokerCode" + strComma +
                               "SubBrokerCode" + strComma +
                               "SubBrokerName" + strComma +
                               "BranchCode" + strComma +
                               "BranchName" + strComma +
                               "ChequeNo" + strComma +
                               "ChequeDate" + strComma +
                               "ClientCode" + strComma +
                               "MobileNo" + strComma +
                               "OtherClientTypeCode" + strComma +
                               "OtherClientType" + strComma +
                               "ClientIPOCategory" + strComma +
                               "TelNo" + strComma +
                               "FaxNo" + strComma +
                               "Bid1ConfirmationNumber" + strComma +
                               "Bid2ConfirmationNumber" + strComma +
                               "Bid3ConfirmationNumber" + strComma +
                               "ExportStatus" + strComma +
                               "OrderStatus";
                // The two ASBA columns appear only when the IPO_PAYMENT_MODES setting is exactly
                // "1" or "3"; any other value, including null, leaves them out. The same test is
                // repeated for every data line, so the header and the rows stay the same width.
                if (IPOConfigManager.IPO_PAYMENT_MODES == "1" || IPOConfigManager.IPO_PAYMENT_MODES == "3")
                    strHeader = strHeader + strComma + "ASBA" + strComma + "ASBA Bank Acc";
                fi.WriteLine(strHeader);

                // An empty table produces a file containing only the header line.
                for (rowcount = 0; rowcount < dtDirectExport.Rows.Count; rowcount++)
                {
                    // Each column is looked up by name. If the table lacks one of these names, the
                    // DataRow indexer throws ArgumentException, which is logged and rethrown, and
                    // the lines already written remain in the file. A database null comes back as
                    // DBNull, whose ToString is an empty string, so null fields become empty
                    // cells.
                    ApplicationNo = dtDirectExport.Rows[rowcount]["ApplicationNo"].ToString();
                    ClientTypeCode = dtDirectExport.Rows[rowcount]["ClientTypeCode"].ToString();
                    Date = dtDirectExport.Rows[rowcount]["Date"].ToString();
                    Name1 = dtDirectExport.Rows[rowcount]["FirstName"].ToString();
                    Name2 = dtDirectExport.Rows[rowcount]["SecondName"].ToString();
                    Name3 = dtDirectExport.Rows[rowcount]["ThirdName"].ToString();
                    PanNo1 = dtDirectExport.Rows[rowcount]["PanNo1"].ToString();
                    PanNo2 = dtDirectExport.Rows[rowcount]["PanNo2"].ToString();
                    PanNo3 = dtDirectExport.Rows[rowcount]["PanNo3"].ToString();
                    Age1 = dtDirectExport.Rows[rowcount]["FirstAppAge"].ToString();
                    Age2 = dtDirectExport.Rows[rowcount]["SecondAppAge"].ToString();
                    Age3 = dtDirectExport.Rows[rowcount]["ThirdAppAge"].ToString();
                    DPType = dtDirectExport.Rows[rowcount]["DPType"].ToString();
                    DPCode = dtDirectExport.Rows[rowcount]["DPCode"].ToString();
                    DPName = dtDirectExport.Rows[rowcount]["DPName"].ToString();
                    BeneficiaryAccNo = dtDirectExport.Rows[rowcount]["BeneficiaryAccNo"].ToString();
                    IPOCode = dtDirectExport.Rows[rowcount]["IPOCode"].ToString();
                    IPOName = dtDirectExport.Rows[rowcount]["IPOName"].ToString();
                    QuantityOpp1 = dtDirectExport.Rows[rowcount]["QuantityOpp1"].ToString();
                    QuantityOpp2 = dtDirectExport.Rows[rowcount]["QuantityOpp2"].ToString();
                    QuantityOpp3 = dtDirectExport.Rows[rowcount]["QuantityOpp3"].ToString();
                    QuantityInWord1 = dtDirectExport.Rows[rowcount]["QuantityInWord1"].ToString();
                    QuantityInWord2 = dtDirectExport.Rows[rowcount]["QuantityInWord2"].ToString();
                    QuantityInWord3 = dtDirectExport.Rows[rowcount]["QuantityInWord3"].ToString();
                    PriceOpp1 = dtDirectExport.Rows[rowcount]["PriceOpp1"].ToString();
                    PriceOpp2 = dtDirectExport.Rows[rowcount]["PriceOpp2"].ToString();
                    PriceOpp3 = dtDirectExport.Rows[rowcount]["PriceOpp3"].ToString();
                    PriceInWord1 = dtDirectExport.Rows[rowcount]["PriceInWord1"].ToString();
                    PriceInWord2 = dtDirectExport.Rows[rowcount]["PriceInWord2"].ToString();
                    PriceInWord3 = dtDirectExport.Rows[rowcount]["PriceInWord3"].ToString();
                    TotalAmount = dtDirectExport.Rows[rowcount]["TotalAmount"].ToString();

                    TotalAmountInFigure = dtDirectExport.Rows[rowcount]["TotalAmountInFigure"].ToString();
                    IsPaidByCheque = dtDirectExport.Rows[rowcount]["IsPaidByCheque"].ToString();

                    IsPaidByDD = dtDirectExport.Rows[rowcount]["IsPaidByDD"].ToString();
                    BankAndBranch = dtDirectExport.Rows[rowcount]["BankAndBranch"].ToString();
                    // Commas are replaced with spaces rather than removed, so the field keeps its
                    // length. For example, "Branch A, City" becomes "Branch A  City", with two
                    // spaces.
                    if (BankAndBranch.Contains(",")) BankAndBranch = BankAndBranch.Replace(',', ' ');

                    NameOfFatherOrHusband = dtDirectExport.Rows[rowcount]["NameOfFatherOrHusband"].ToString();

                    Address1 = dtDirectExport.Rows[rowcount]["Address1"].ToString();
                    // The four address lines get the same comma-to-space replacement as
                    // BankAndBranch, so each one stays a single cell when the line is split on
                    // commas.
                    if (Address1.Contains(",")) Address1 = Address1.Replace(',', ' ');

                    Address2 = dtDirectExport.Rows[rowcount]["Address2"].ToString();
                    if (Address2.Contains(",")) Address2 = Address2.Replace(',', ' ');

                    Address3 = dtDirectExport.Rows[rowcount]["Address3"].ToString();
                    if (Address3.Contains(",")) Address3 = Address3.Replace(',', ' ');

                    Address4 = dtDirectExport.Rows[rowcount]["Address4"].ToString();
                    if (Address4.Contains(",")) Address4 = Address4.Replace(',', ' ');

                    // ContactNo is stored as bytes and passed through GenericMethods.UnCompress to
                    // get text. A DBNull cell converts to an empty string and takes the else
                    // branch. A non-empty cell must hold a byte[], since any other type makes the
                    // cast throw InvalidCastException.
                    if (dtDirectExport.Rows[rowcount]["ContactNo"] != null
                        && Convert.ToString(dtDirectExport.Rows[rowcount]["ContactNo"]) != "")
                        ContactNo = GenericMethods.UnCompress((byte[])dtDirectExport.Rows[rowcount]["ContactNo"]);
                    else
                        ContactNo = string.Empty;

                    City = dtDirectExport.Rows[rowcount]["City"].ToString();
                    PinCode = dtDirectExport.Rows[rowcount]["PinCode"].ToString();

                    // EMailAddress follows the same rule as ContactNo: an empty or DBNull cell
                    // gives an empty value, and otherwise the byte[] is passed through UnCompress.
                    // The decompressed text goes into the line as it is, with no comma
                    // replacement.
                    if (dtDirectExport.Rows[rowcount]["EMailAddress"] != null
                        && Convert.ToString(dtDirectExport.Rows[rowcount]["EMailAddress"].ToString()) != "")
                        EmailAddress = GenericMethods.UnCompress((byte[])dtDirectExport.Rows[rowcount]["EMailAddress"]);
                    else
                        EmailAddress = string.Empty;

                    TransactionNo = dtDirectExport.Rows[rowcount]["TransactionNo"].ToString();

                    BidType = dtDirectExport.Rows[rowcount]["BidType"].ToString();
                    BrokerCode = dtDirectExport.Rows[rowcount]["BrokerCode"].ToString();
                    SubBrokerCode = dtDirectExport.Rows[rowcount]["SubBrokerCode"].ToString();
                    SubBrokerName = dtDirectExport.Rows[rowcount]["SubBrokerName"].ToString();
                    BranchCode = dtDirectExport.Rows[rowcount]["BranchCode"].ToString();
                    BranchName = dtDirectExport.Rows[rowcount]["BranchName"].ToString();
                    ChequeNo = dtDirectExport.Rows[rowcount]["ChequeNo"].ToString();

                    ChequeDate = dtDirectExport.Rows[rowcount]["ChequeDate"].ToString();

                    ClientCode = dtDirectExport.Rows[rowcount]["ClientCode"].ToString();
                    // MobileNo uses the same byte[] cast and UnCompress handling as ContactNo,
                    // with DBNull or empty text giving an empty cell.
                    if (dtDirectExport.Rows[rowcount]["MobileNo"] != null
                        && Convert.ToString(dtDirectExport.Rows[rowcount]["MobileNo"]) != "")
                        MobileNo = GenericMethods.UnCompress((byte[])dtDirectExport.Rows[rowcount]["MobileNo"]);
                    else
                        MobileNo = string.Empty;


                    OtherClientTypeCode = dtDirectExport.Rows[rowcount]["OtherClientTypeCode"].ToString();

                    OtherClientType = dtDirectExport.Rows[rowcount]["OtherClientType"].ToString();

                    ClientIPOCategory = dtDirectExport.Rows[rowcount]["ClientIPOCategory"].ToString();

                    // TelNo is tested through its string form. DBNull gives an empty string, so
                    // only a non-empty cell reaches the cast and UnCompress. FaxNo, by contrast,
                    // is read below as plain text.
                    if (dtDirectExport.Rows[rowcount]["TelNo"].ToString() != null
                        && dtDirectExport.Rows[rowcount]["TelNo"].ToString() != "")
                        TelNo = GenericMethods.UnCompress((byte[])dtDirectExport.Rows[rowcount]["TelNo"]);
                    else
                        TelNo = string.Empty;

                    FaxNo = dtDirectExport.Rows[rowcount]["FaxNo"].ToString();

                    Bid1ConfirmationNumber = dtDirectExport.Rows[rowcount]["Bid1ConfirmationNumber"].ToString();

                    Bid2ConfirmationNumber = dtDirectExport.Rows[rowcount]["Bid2ConfirmationNumber"].ToString();

                    Bid3ConfirmationNumber = dtDirectExport.Rows[rowcount]["Bid3ConfirmationNumber"].ToString();

                    ExportStatus = dtDirectExport.Rows[rowcount]["ExportStatus"].ToString();

                    OrderStatus = dtDirectExport.Rows[rowcount]["OrderStatus"].ToString();

                    // Both ASBA columns are read on every row, whatever the payment-mode setting.
                    // The DataTable must therefore always include columns named "ASBA" and "ASBA
                    // Bank Acc", even when they are not written to the file.
                    strAsbaRefNo = dtDirectExport.Rows[rowcount]["ASBA"].ToString();
                    strAsbaBankAccNo = dtDirectExport.Rows[rowcount]["ASBA Bank Acc"].ToString();

                    string strSaveLine;

                    // Builds one data line in exactly the header's order. Inserting or moving a
                    // field here without the same change to strHeader misaligns every column after
                    // it.
                    strSaveLine = (ApplicationNo + strComma +
                                   ClientTypeCode + strComma +
                                   Date + strComma +
                                   Name1 + strComma +
                                   Name2 + strComma +
                                   Name3 + strComma +
                                   PanNo1 + strComma +
                                   PanNo2 + strComma +
                                   PanNo3 + strComma +
                                   Age1 + strComma +
                                   Age2 + strComma +
                                   Age3 + strComma +
                                   DPType + strComma +
                                   DPCode + strComma +
                                   DPName + strComma +
                                   BeneficiaryAccNo + strComma +
                                   IPOCode + strComma +
                                   IPOName + strComma +
                                   QuantityOpp1 + strComma +
                                   QuantityOpp2 + strComma +
                                   QuantityOpp3 + strComma +
                                   QuantityInWord1 + strComma +
                                   QuantityInWord2 + strComma +
                                   QuantityInWord3 + strComma +
                                   PriceOpp1 + strComma +
                                   PriceOpp2 + strComma +
                                   PriceOpp3 + strComma +
                                   PriceInWord1 + strComma +
                                   PriceInWord2 + strComma +
                                   PriceInWord3 + strComma +
                                   TotalAmount + strComma +
                                   TotalAmountInFigure + strComma +
                                   IsPaidByCheque + strComma +
                                   IsPaidByDD + strComma +
                                   BankAndBranch + strComma +
                                   NameOfFatherOrHusband + strComma +
                                   Address1 + strComma +
                                   Address2 + strComma +
                                   Address3 + strComma +
                                   Address4 + strComma +
                                   ContactNo + strComma +
                                   City + strComma +
                                   PinCode + strComma +
                                   EmailAddress + strComma +
                                   TransactionNo + strComma +
                                   BidType + strComma +
                                   BrokerCode + strComma +
                                   SubBrokerCode + strComma +
                                   SubBrokerName + strComma +
                                   BranchCode + strComma +
                                   BranchName + strComma +
                                   ChequeNo + strComma +
                                   ChequeDate + strComma +
                                   ClientCode + strComma +
                                   MobileNo + strComma +
                                   OtherClientTypeCode + strComma +
                                   OtherClientType + strComma +
                                   ClientIPOCategory + strComma +
                                   TelNo + strComma +
                                   FaxNo + strComma +
                                   Bid1ConfirmationNumber + strComma +
                                   Bid2ConfirmationNumber + strComma +
                                   Bid3ConfirmationNumber + strComma +
                                   ExportStatus + strComma +
                                   OrderStatus);
                    // Uses the same payment-mode test as the header, so a row carries the two ASBA
                    // values exactly when the header names them.
                    if (IPOConfigManager.IPO_PAYMENT_MODES == "1" || IPOConfigManager.IPO_PAYMENT_MODES == "3")
                        strSaveLine = strSaveLine + strComma + strAsbaRefNo + strComma + strAsbaBankAccNo;

                    fi.WriteLine(strSaveLine);

                }
                // This method never sets ResponseStatus itself. Whether the IPO13 message is added
                // therefore depends only on the value a new GenericResponse starts with.
                if (!ResponseData.ResponseStatus)
                    ResponseData.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));
                // Closing here flushes the written lines before the method returns. The finally
                // block closes again, and a second Close on a StreamWriter has no further effect.
                fi.Close();

            }
            catch (Exception ex)
            {
                // The exception is logged under the label ExportFile and rethrown with throw;,
                // which keeps the original stack trace, so the caller gets the exception and no
                // GenericResponse. Several methods in this class share that label, so a log entry
                // under it can come from any of them.
                ErrorLog.WriteLog("IPOTransaction.cs", "ExportFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
            finally
            {
                // Runs on success and on failure, so the file handle is released even if a column
                // lookup or cast throws midway.
                if (fi != null) fi.Close();
            }

            return ResponseData;
        }

        /// <summary>
        /// Runs stp_OrderBookPrintUtilityExport through an explicit DbCommand, so that the command
        /// timeout can be changed before execution. Its 18 filter values are still assigned to the
        /// procedure's parameters by position, in the same order used by the cheque and bid-details
        /// queries.
        /// </summary>
        public static GenericResponse GetDataForPrintUtilityCSV(string strIPOConnection, string strIPOCode, string strExchange, string strStatus, string strFromDate, string strToDate,
            bool bClientCategory, string strUserID, string strGroupID, int intRetailClient, int iSubBrokFlag, string strSubBrokerId, string strSubBrokerCode, string strApplnNo, string strClientId, string strGroupId, bool bClient, int iOfferType, string strExportStatus)
        {
            GenericResponse ResponseData = new GenericResponse();
            try
            {
                Database objDatabase = DatabaseFactory.CreateDatabase(strIPOConnection, true);
                DbCommand dbCommand = objDatabase.GetStoredProcCommand("stp_OrderBookPrintUtilityExport", new object[] { strIPOCode, strExchange, strStatus, strFromDate, strToDate, bClientCategory, strUserID, strGroupID, intRetailClient, iSubBrokFlag, strSubBrokerId, strSubBrokerCode, strApplnNo, strClientId, strGroupId, bClient, iOfferType, strExportStatus });
                // In ADO.NET a CommandTimeout of 0 means no time limit. A long-running export
                // query waits until the procedure finishes instead of failing at the default
                // timeout.
                dbCommand.CommandTimeout = 0;
                // Executing the prepared command, rather than the name-and-values overload, is
                // what applies the timeout set just above.
                ResponseData.ResponseDataset = objDatabase.ExecuteDataSet(dbCommand);

                ResponseData.Messages = new List<string>();
                if (ResponseData.ResponseDataset == null)
                {
                    ResponseData.ResponseStatus = false;
                    ResponseData.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
                }
                else
                {
                    ResponseData.ResponseStatus = true;
                }

                return ResponseData;
            }
            catch (Exception ex)
            {
                // Unlike the other Get methods, this one logs failures and returns instead of
                // rethrowing. The caller receives the GenericResponse as it stood when the
                // exception was raised: ResponseDataset, Messages and ResponseStatus may still
                // hold whatever a new GenericResponse starts with, because the assignments after
                // the failing step never ran.
                ErrorLog.WriteLog("IPOTransaction.cs", "ExportFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return ResponseData;
            }

        }


        /// <summary>
        /// Runs stp_OrderBookChequeExport with the same 18 positional filter values as
        /// GetDataForPrintUtilityCSV, but uses the default command timeout. The usual null-DataSet
        /// check follows.
        /// </summary>
        public static GenericResponse GetDataForChequeExportCSV(string strIPOConnection, string strIPOCode, string strExchange, string strStatus, string strFromDate, string strToDate,
            bool bClientCategory, string strUserID, string strGroupID, int intRetailClient, int iSubBrokFlag, string strSubBrokerId, string strSubBrokerCode, string strApplnNo, string strClientId, string strGroupId, bool bClient, int iOfferType, string strExportStatus)
        {

            GenericResponse Response = new GenericResponse();

            try
            {
                Database objDatabase = DatabaseFactory.CreateDatabase(strIPOConnection, true);
                Response.ResponseDataset = objDatabase.ExecuteDataSet("stp_OrderBookChequeExport", new object[] { strIPOCode, strExchange, strStatus, strFromDate, strToDate, bClientCategory, strUserID, strGroupID, intRetailClient, iSubBrokFlag, strSubBrokerId, strSubBrokerCode, strApplnNo, strClientId, strGroupId, bClient, iOfferType, strExportStatus });

                Response.Messages = new List<string>();
                if (Response.ResponseDataset == null)
                {
                    Response.ResponseStatus = false;
                    Response.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
                }
                else
                {
                    Response.ResponseStatus = true;
                }

                return Response;
            }

            catch (Exception ex)
            {
                // Exceptions are logged under the shared ExportFile label and rethrown. A database
                // error therefore reaches the caller as an exception; only a null DataSet yields
                // ResponseStatus false.
                ErrorLog.WriteLog("IPOTransaction.cs", "ExportFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
        }

        /// <summary>
        /// Runs stp_OrderBookBidDetailsExport with the same positional filter list as the cheque
        /// export. Errors are logged under this method's own name and rethrown, so a database
        /// failure reaches the caller as an exception rather than as a false ResponseStatus.
        /// </summary>
        public static GenericResponse GetDataForBidDetailsExportCSV(string strIPOConnection, string strIPOCode, string strExchange, string strStatus, string strFromDate, string strToDate,
            bool bClientCategory, string strUserID, string strGroupID, int intRetailClient, int iSubBrokFlag, string strSubBrokerId, string strSubBrokerCode, string strApplnNo, string strClientId, string strGroupId, bool bClient, int iOfferType, string strExportStatus)
        {
            GenericResponse Response = new GenericResponse();

            try
            {
                Database objDatabase = DatabaseFactory.CreateDatabase(strIPOConnection, true);
                Response.ResponseDataset = objDatabase.ExecuteDataSet("stp_OrderBookBidDetailsExport", new object[] { strIPOCode, strExchange, strStatus, strFromDate, strToDate, bClientCategory, strUserID, strGroupID, intRetailClient, iSubBrokFlag, strSubBrokerId, strSubBrokerCode, strApplnNo, strClientId, strGroupId, bClient, iOfferType, strExportStatus });

                Response.Messages = new List<string>();
                if (Response.ResponseDataset == null)
                {
                    Response.ResponseStatus = false;
                    Response.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
                }
                else
                {
                    Response.ResponseStatus = true;
                }

                return Response;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOTransaction.cs", "GetDataForBidDetailsExportCSV", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
        }

        /// <summary>
        /// Writes the cheque-printing export: a 29-column header with fixed labels, then one line
        /// per row. The labels are written literally, including three columns titled "Blank", so a
        /// program reading the file by header text sees them exactly as spelled here. Values are
        /// joined with bare commas and no quoting, and only ChequeDate is rewritten.
        /// </summary>
        public GenericResponse ExportChequeCSVFile(DataTable dtDirectExport, string strFilePath)
        {
            GenericResponse ResponseData = new GenericResponse();
            StreamWriter fi = null;

            try
            {
                string strComma = ",";
                string ExportStatus = string.Empty;
                string strChequeDate = string.Empty;

                string strChequePrint = string.Empty;
                string strBlank1 = string.Empty;
                string strBeneficiaryAccountNumber = string.Empty;
                string strInstrumentAmount = string.Empty;
                string strBeneficiaryName = string.Empty;
                string strDraweeLocation = string.Empty;
                string strPrintLocation = string.Empty;
                string strBeneAddress1 = string.Empty;
                string strBeneAddress2 = string.Empty;
                string strBeneAddress3 = string.Empty;
                string strBeneAddress4 = string.Empty;
                string strBeneAddress5 = string.Empty;
                string strInstructionReferenceNumber = string.Empty;
                string strCustomerRefrenceNumer = string.Empty;
                string strPaymentDetails1 = string.Empty;
                string strPaymentDetails2 = string.Empty;
                string strPaymentDetails3 = string.Empty;
                string strPaymentDetails4 = string.Empty;
                string strPaymentDetails5 = string.Empty;
                string strPaymentDetails6 = string.Empty;
                string strPaymentDetails7 = string.Empty;
                string strChequeNumber = string.Empty;
                string strBlank2 = string.Empty;
                string strBlank3 = string.Empty;

                string strBeneBankName = string.Empty;
                string strBeneBankBranchName = string.Empty;
                string strBeneficiaryMailId = string.Empty;

                // The file is created or overwritten before any row is read. A failure on the
                // first row still leaves a file holding the header line.
                fi = File.CreateText(strFilePath);
                fi.WriteLine("Cheque Print" + strComma +
                             "Blank" + strComma +
                             "Beneficiary Account Number" + strComma +
                             "Instrument Amount" + strComma +
                             "Beneficiary Name" + strComma +
                             "Drawee Location" + strComma +
                             "Print Location" + strComma +
                             "Bene Address 1" + strComma +
                             "Bene Address 2" + strComma +
                             "Bene Address 3" + strComma +
                             "Bene Address 4" + strComma +
                             "Bene Address 5" + strComma +
                             "Instruction  Reference Number" + strComma +
                             "Customer Refrence Numer" + strComma +
                             "Payment Details 1" + strComma +
                             "Payment Details 2" + strComma +
                             "Payment Details 3" + strComma +
                             "Payment Details 4" + strComma +
                             "Payment Details 5" + strComma +
                             "Payment Details 6" + strComma +
                             "Payment Details 7" + strComma +
                             "Cheque Number" + strComma +
                             "Cheque Date" + strComma +
                             "Blank" + strComma +
                             "Blank" + strComma +
                             "Bene Bank Name" + strComma +
                             "Bene Bank Branch Name" + strComma +
                             "Beneficiary Mail Id" + strComma +
                             "ExportStatus");

                // Each column is read by name from the current row. A missing column throws
                // ArgumentException, which is logged and rethrown, and the lines already written
                // remain in the file.
                for (int rowcount = 0; rowcount < dtDirectExport.Rows.Count; rowcount++)
                {
                    strChequePrint = dtDirectExport.Rows[rowcount]["ChequePrint"].ToString();

                    strBlank1 = dtDirectExport.Rows[rowcount]["Blank1"].ToString();

                    strBeneficiaryAccountNumber = dtDirectExport.Rows[rowcount]["BeneficiaryAccountNumber"].ToString();

                    strInstrumentAmount = dtDirectExport.Rows[rowcount]["InstrumentAmount"].ToString();

                    strBeneficiaryName = dtDirectExport.Rows[rowcount]["BeneficiaryName"].ToString();

                    strDraweeLocation = dtDirectExport.Rows[rowcount]["DraweeLocation"].ToString();

                    strPrintLocation = dtDirectExport.Rows[rowcount]["PrintLocation"].ToString();

                    strBeneAddress1 = dtDirectExport.Rows[rowcount]["BeneAddress1"].ToString();

                    strBeneAddress2 = dtDirectExport.Rows[rowcount]["BeneAddress2"].ToString();

                    strBeneAddress3 = dtDirectExport.Rows[rowcount]["BeneAddress3"].ToString();

                    strBeneAddress4 = dtDirectExport.Rows[rowcount]["BeneAddress4"].ToString();

                    strBeneAddress5 = dtDirectExport.Rows[rowcount]["BeneAddress5"].ToString();

                    strInstructionReferenceNumber = dtDirectExport.Rows[rowcount]["InstructionReferenceNumber"].ToString();

                    strCustomerRefrenceNumer = dtDirectExport.Rows[rowcount]["CustomerRefrenceNumer"].ToString();

                    strPaymentDetails1 = dtDirectExport.Rows[rowcount]["PaymentDetails1"].ToString();

                    strPaymentDetails2 = dtDirectExport.Rows[rowcount]["PaymentDetails2"].ToString();

                    strPaymentDetails3 = dtDirectExport.Rows[rowcount]["PaymentDetails3"].ToString();

                    strPaymentDetails4 = dtDirectExport.Rows[rowcount]["PaymentDetails4"].ToString();

                    strPaymentDetails5 = dtDirectExport.Rows[rowcount]["PaymentDetails5"].ToString();

                    strPaymentDetails6 = dtDirectExport.Rows[rowcount]["PaymentDetails6"].ToString();

                    strPaymentDetails7 = dtDirectExport.Rows[rowcount]["PaymentDetails7"].ToString();

                    strChequeNumber = dtDirectExport.Rows[rowcount]["ChequeNumber"].ToString();

                    strChequeDate = dtDirectExport.Rows[rowcount]["ChequeDate"].ToString();

                    // Each hyphen in the cheque date becomes a slash, so a value shaped dd-MM-yyyy
                    // becomes dd/MM/yyyy. The date is only rewritten as text, never parsed, so its
                    // order of day, month and year is whatever the procedure returned.
                    if (strChequeDate.Contains("-")) strChequeDate = strChequeDate.Replace('-', '/');


                    strBlank2 = dtDirectExport.Rows[rowcount]["Blank2"].ToString();

                    strBlank3 = dtDirectExport.Rows[rowcount]["Blank3"].ToString();

                    strBeneBankName = dtDirectExport.Rows[rowcount]["BeneBankName"].ToString();

                    strBeneBankBranchName = dtDirectExport.Rows[rowcount]["BeneBankBranchName"].ToString();

                    strBeneficiaryMailId = dtDirectExport.Rows[rowcount]["BeneficiaryMailId"].ToString();

                    ExportStatus = dtDirectExport.Rows[rowcount]["ExportStatus"].ToString();


                    string strSaveLine;

                    // The 29 values are joined in header order. The three Blank values come from
                    // columns Blank1, Blank2 and Blank3, so those columns must exist in the table
                    // even if they hold nothing.
                    strSaveLine = (
                        strChequePrint + strComma +
                        strBlank1 + strComma +
                        strBeneficiaryAccountNumber + strComma +
                        strInstrumentAmount + strComma +
                        strBeneficiaryName + strComma +
                        strDraweeLocation + strComma +
                        strPrintLocation + strComma +
                        strBeneAddress1 + strComma +
                        strBeneAddress2 + strComma +
                        strBeneAddress3 + strComma +
                        strBeneAddress4 + strComma +
                        strBeneAddress5 + strComma +
                        strInstructionReferenceNumber + strComma +
                        strCustomerRefrenceNumer + strComma +
                        strPaymentDetails1 + strComma +
                        strPaymentDetails2 + strComma +
                        strPaymentDetails3 + strComma +
                        strPaymentDetails4 + strComma +
                        strPaymentDetails5 + strComma +
                        strPaymentDetails6 + strComma +
                        strPaymentDetails7 + strComma +
                        strChequeNumber + strComma +
                        strChequeDate + strComma +
                        strBlank2 + strComma +
                        strBlank3 + strComma +
                        strBeneBankName + strComma +
                        strBeneBankBranchName + strComma +
                        strBeneficiaryMailId + strComma +
                        ExportStatus
                        );

                    fi.WriteLine(strSaveLine);

                }
                // ResponseStatus is not set in this method, so, as in ExportCSVFile, adding the
                // IPO13 message depends on the value a new GenericResponse starts with.
                if (!ResponseData.ResponseStatus)
                    ResponseData.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));
                fi.Close();

            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOTransaction.cs", "ExportFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
            finally
            {
                // Releases the file handle on both paths. On success the earlier Close makes this
                // call have no further effect.
                if (fi != null) fi.Close();
            }

            return ResponseData;
        }

        /// <summary>
        /// Writes an 11-column bank-payment file, one line per row. Four columns hold constants set
        /// below and do not come from the table. The amount, and the number after the last '|' in
        /// the narration, are divided by 100 here. Close is not called inside the try, so the
        /// finally block alone flushes and closes the file, on success and on failure.
        /// </summary>
        public GenericResponse ExportBidDetailsCSVFile(DataTable dtDirectExport, string strFilePath)
        {
            GenericResponse ResponseData = new GenericResponse();
            StreamWriter fi = null;
            try
            {
                string strComma = ",";
                string ExportStatus = string.Empty;
                // TransactionType, ManualVoucherNo, MicrOfBank and BankAcCodeOfClient are written
                // as "P", "0", "0" and "0" on every line and are never reassigned in the loop.
                string TransactionType = "P";
                string BankCode = string.Empty;
                string ApplicationDate = string.Empty;
                string Amount = string.Empty;
                string AccountCode = string.Empty;
                string ManualVoucherNo = "0";
                string MicrOfBank = "0";
                string ChequeNo = string.Empty;
                string BankAcCodeOfClient = "0";
                string ExportNarration = string.Empty;

                fi = File.CreateText(strFilePath);
                fi.WriteLine("Type(P)" + strComma +
                             "Bank Code" + strComma +
                             "Date" + strComma +
                             "Man V. no" + strComma +
                             "Account Code" + strComma +
                             "Amount" + strComma +
                             "Chq. No" + strComma +
                             "Narration" + strComma +
                             "Micr Of Bank" + strComma +
                             "Bank Ac Code of Client" + strComma +
                             "ExportStatus");

                // An empty table yields a file containing only the header line.
                foreach (DataRow drCurr in dtDirectExport.Rows)
                {
                    // Convert.ToString turns DBNull into an empty string, so a null bank code,
                    // date, client id or cheque number becomes an empty cell instead of throwing.
                    BankCode = Convert.ToString(drCurr["sBankCode"]);
                    ApplicationDate = Convert.ToString(drCurr["sApplicationDate"]);
                    // All hyphens are removed from the date text, so a value shaped yyyy-MM-dd
                    // becomes yyyyMMdd. The cheque export handles its date differently, swapping
                    // hyphens for slashes.
                    if (ApplicationDate.Contains("-")) ApplicationDate = ApplicationDate.Replace("-", "");

                    AccountCode = Convert.ToString(drCurr["sClientId"]);

                    Amount = (Convert.ToDouble(drCurr["nMarginAmount"]) / 100).ToString("0.00");
                    ChequeNo = Convert.ToString(drCurr["sChequeNumber"]);
                    // The narration is read as a prefix ending in its last '|', followed by a
                    // numeric tail. The steps below split off that tail, divide it by 100 and put
                    // it back.
                    string strNarration = Convert.ToString(drCurr["sNarration"]);
                    // Takes everything after the last '|'. For "ABC|REF|12345" the last '|' is at
                    // index 7, so strOrderNo is "12345". With no '|' at all, LastIndexOf returns
                    // -1, the start index becomes 0, and the whole narration is taken as the
                    // number.
                    string strOrderNo = strNarration.Substring(strNarration.LastIndexOf('|') + 1);
                    double dblOrderNo = Convert.ToDouble(strOrderNo) / 100;
                    // Rebuilds the narration from the prefix, up to and including the last '|',
                    // plus the divided number, so "ABC|REF|12345" is written as "ABC|REF|123.45".
                    // With no '|', the prefix is empty and only the formatted number remains.
                    ExportNarration = strNarration.Substring(0, strNarration.LastIndexOf('|') + 1) + dblOrderNo.ToString("0.00");

                    ExportStatus = Convert.ToString(drCurr["cBidDetailsExportStatus"]);

                    fi.WriteLine(TransactionType + strComma +
                                 BankCode + strComma +
                                 ApplicationDate + strComma +
                                 ManualVoucherNo + strComma +
                                 AccountCode + strComma +
                                 Amount + strComma +
                                 ChequeNo + strComma +
                                 ExportNarration + strComma +
                                 MicrOfBank + strComma +
                                 BankAcCodeOfClient + strComma +
                                 ExportStatus);
                }
                // As in the other exports, ResponseStatus is not set here, so adding the IPO13
                // message depends on the starting value of a new GenericResponse.
                if (!ResponseData.ResponseStatus)
                    ResponseData.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOTransaction.cs", "ExportBidDetailsCSVFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
            finally
            {
                // This is the only Close for this writer, so it both flushes the lines and
                // releases the file, on success and on failure alike.
                if (fi != null) fi.Close();
            }
            return ResponseData;
        }

        /// <summary>
        /// Runs stp_IPOGetDuplicatePANDetails with IPO code, PAN and application number in that
        /// order. It applies the same null-DataSet check as the static Get methods. It is an
        /// instance method but reads none of the object's fields.
        /// </summary>
        public GenericResponse GetDuplicatePANDetails(string strIPOConnection, string strIPOCode, string strPANNo, string strApplnNo)
        {
            GenericResponse Response = new GenericResponse();


            Database objDatabase = DatabaseFactory.CreateDatabase(strIPOConnection, true);

            Response.ResponseDataset = objDatabase.ExecuteDataSet("stp_IPOGetDuplicatePANDetails", new object[] { strIPOCode, strPANNo, strApplnNo });

            Response.Messages = new List<string>();
            if (Response.ResponseDataset == null)
            {

                Response.ResponseStatus = false;
                Response.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {

                Response.ResponseStatus = true;
            }

            return Response;

        }

        /// <summary>
        /// Writes a six-column list of the rows it is given, one line per row, turning each bid
        /// status code into a readable label. Login group and user are filled only for rows that
        /// are not walk-in clients.
        /// </summary>
        public GenericResponse ExportDuplicatePANCSVFile(DataTable dtDirectExport, string strFilePath)
        {

            GenericResponse ResponseData = new GenericResponse();
            StreamWriter fi = null;

            try
            {
                string strComma = ",";

                string strWalkinClient = string.Empty;
                string strLoginGroupId = string.Empty;
                string strLoginUserId = string.Empty;
                string strApplicationNo = string.Empty;
                string strClientName = string.Empty;
                string strCurrentStatus = string.Empty;


                fi = File.CreateText(strFilePath);
                // The header puts Group Id before Client Id, and the data line writes
                // strLoginGroupId then strLoginUserId in that same order.
                fi.WriteLine("Walkin client" + strComma +
                             "Group Id" + strComma +
                             "Client Id" + strComma +
                             "Application Number" + strComma +
                             "Client Name" + strComma +
                             "Current Status");

                for (int rowcount = 0; rowcount < dtDirectExport.Rows.Count; rowcount++)
                {
                    // A row counts as a walk-in client when nManualUserId has non-empty text.
                    // DBNull gives an empty string, so a row with a null manual user is marked as
                    // not walk-in and gets its login ids.
                    if (dtDirectExport.Rows[rowcount]["nManualUserId"].ToString() != "" && dtDirectExport.Rows[rowcount]["nManualUserId"].ToString() != null)
                    {
                        // Walk-in rows get empty login columns. The values are set on every row,
                        // so nothing from a previous row carries over.
                        strWalkinClient = "Y";
                        strLoginUserId = string.Empty;
                        strLoginGroupId = string.Empty;
                    }
                    else
                    {
                        strWalkinClient = "N";
                        strLoginUserId = dtDirectExport.Rows[rowcount]["sLoginUserId"].ToString();
                        strLoginGroupId = dtDirectExport.Rows[rowcount]["sLoginGroupId"].ToString();
                    }
                    strApplicationNo = dtDirectExport.Rows[rowcount]["nApplicationNo"].ToString();
                    strClientName = dtDirectExport.Rows[rowcount]["sClientName"].ToString();
                    // Reset for each row, so a status code not listed below is written as an empty
                    // cell.
                    strCurrentStatus = string.Empty;
                    // Each test compares the whole code, case-sensitively, so at most one branch
                    // can match a row. For example, "CF" gives Confirmed, while "cf" or "CF "
                    // gives an empty status. Every test is still evaluated for each row, even
                    // after a match.
                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "P"){
                        strCurrentStatus = "Pending";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "M"){
                        strCurrentStatus = "Modified";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "CF"){
                        strCurrentStatus = "Confirmed";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "C"){
                        strCurrentStatus = "Cancelled";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "REJ"){
                        strCurrentStatus = "Rejected";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "PIR"){
                        strCurrentStatus = "Post Issues Rejection";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "PIM"){
                        strCurrentStatus = "PI Modified";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "PIMR"){
                        strCurrentStatus = "PI Modification Request";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "RR"){
                        strCurrentStatus = "Revision Request";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "CR"){
                        strCurrentStatus = "Cancellation Request";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "UC"){
                        strCurrentStatus = "User Cancelled";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "AC"){
                        strCurrentStatus = "Admin Cancelled";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "EC"){
                        strCurrentStatus = "Exchange Cancelled";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "RREJ"){
                        strCurrentStatus = "Revision Rejected";
                    }

                    if (dtDirectExport.Rows[rowcount]["sBidStatus"].ToString() == "CREJ"){
                        strCurrentStatus = "Cancellation Rejected";
                    }

                    // The client name is written as stored, joined with bare commas and no
                    // quoting.
                    fi.WriteLine(strWalkinClient + strComma +
                                 strLoginGroupId + strComma +
                                 strLoginUserId + strComma +
                                 strApplicationNo + strComma +
                                 strClientName + strComma +
                                 strCurrentStatus);

                }
                // ResponseStatus is not set in this method, so this check depends on the initial
                // value of a new GenericResponse.
                if (!ResponseData.ResponseStatus)
                    ResponseData.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));
                fi.Close();

            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOTransaction.cs", "ExportFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
            finally
            {
                if (fi != null) fi.Close();
            }

            return ResponseData;
        }

        #endregion
    }
}
