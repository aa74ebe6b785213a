/*
 * Validates and then submits bulk IPO/FPO bid rows taken from an uploaded table. ValidateBulkOrder
 * copies each input row into a detached row and passes it to ValidateDetails. ValidateDetails
 * loads the row into instance fields, adds the message of every failed rule to one "| "-separated
 * string, and files the row in a success table or an error table. SubmitBulkOrder then passes rows
 * to SubmitSingleOrder, which reloads the same fields and calls SubmitOrder. SubmitOrder converts
 * lots to shares and rupees to hundredths, picks the best bid, works out the margin and payable
 * amounts, and saves a Transaction. Row values live in shared fields, so the calculation helpers
 * give correct results only after the current row's fields are loaded.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.IPOBL
{
    /// <summary>
    /// Holds one row's values at a time in its fields, so calls on one instance must not overlap.
    /// Each bulk method adds its table columns on first use. A second ValidateBulkOrder or
    /// SubmitBulkOrder on the same instance tries to add columns that already exist. That throws
    /// inside the method's try, is logged, and returns the dataset left from the first call.
    /// </summary>
    public class IPOBulkOrderEntry
    {
        /// <summary>
        /// Holds the rows that pass ValidateDetails. It gets its columns only in ValidateBulkOrder,
        /// so until then it has no layout.
        /// </summary>
        private DataTable dtSuccess = new DataTable();
        /// <summary>
        /// Holds the rows that fail validation, with an extra ErrorMessage column. That column
        /// joins every failed rule's message, each ending in "| ".
        /// </summary>
        private DataTable dtError = new DataTable();
        /// <summary>
        /// ValidateBulkOrder returns this dataset with its tables in the order success, error, then
        /// dtDiffOfRecords.
        /// </summary>
        private DataSet dsSuccessError = new DataSet();
        /// <summary>
        /// Gets the same columns as dtSuccess and is returned as the third table of the validation
        /// result.
        /// </summary>
        private DataTable dtDiffOfRecords = new DataTable();
        /// <summary>
        /// Submission outcome tables, filled by SubmitSingleOrder from the response of each save.
        /// dtSubmitError also carries the first message of a failed save.
        /// </summary>
        private DataTable dtSubmitSuccess = new DataTable();
        private DataTable dtSubmitError = new DataTable();
        /// <summary>
        /// SubmitBulkOrder returns this dataset with the submission success table first and the
        /// error table second.
        /// </summary>
        private DataSet dsSubmitSuccessError = new DataSet();
        private long lApplicationNo;
        private bool bExternalApplication;
        /// <summary>
        /// The IPO connection is handed to every Transaction, ClientType and UserDetails built
        /// here, and to the lookup of client types mapped to the IPO.
        /// </summary>
        private string strIPOConnection = string.Empty;
        /// <summary>
        /// strOMConnection and strPGConnection are only forwarded to GetRegisteredClientDetails
        /// when a registered client's details are loaded.
        /// </summary>
        private string strOMConnection = string.Empty;
        private string strPGConnection = string.Empty;
        private Database dbIPOConnect = null;

        protected StringBuilder sbOrderString = null;
        /// <summary>
        /// The registered client's ids for the current row, trimmed and upper-cased. For manual
        /// rows neither is read from the row, so they keep whatever an earlier call left, starting
        /// as empty strings. SubmitOrder still sends them for manual rows.
        /// </summary>
        private string strClientId = string.Empty;
        private string strGroupId = string.Empty;
        /// <summary>
        /// Set by ValidateBulkOrder. SubmitOrder receives its own parameter with the same name,
        /// which hides this field inside that method.
        /// </summary>
        private string strIPOCode = string.Empty;
        private int intModificationNo = 0;
        private int intRevisionNo = 0;
        private string strBidStatus = string.Empty;
        private string strBidExportStatus = string.Empty;
        private string strBidImportStatus = string.Empty;

        /// <summary>
        /// Holds the application type letter M, C or P as read from the row. SubmitOrder rewrites
        /// it to "1", "2" or "3" before saving, and SubmitSingleOrder reloads the letter from the
        /// row afterwards.
        /// </summary>
        private string strBidType;

        private bool bDefaultDP;

        /// <summary>
        /// Bid quantities as text, in lots as uploaded. SubmitOrder overwrites them with share
        /// counts (lots times market lot), which is why SubmitSingleOrder reloads them after each
        /// save.
        /// </summary>
        private string strQuantity1;
        private string strQuantity2;
        private string strQuantity3;

        /// <summary>
        /// Bid prices as text, in rupees per share. Validation allows at most six digits before the
        /// point and two after it.
        /// </summary>
        private string strPrice1;
        private string strPrice2;
        private string strPrice3;

        private string strBidId1 = string.Empty;
        private string strBidId2 = string.Empty;
        private string strBidId3 = string.Empty;

        private int intBidMode;

        /// <summary>
        /// Cheque details from the row. strChequeDrawnBranch holds the BankId column, and
        /// strChequeMICRNo holds MICRNo.
        /// </summary>
        private string strChequeNo;
        private string strChequeMICRNo;
        private DateTime dtChequeDate;
        private string strChequeDrawnBranch;
        private string strChequeDrawnBranch1;
        /// <summary>
        /// strChequeDate holds the uploaded DD/MM/YYYY text until SubmitOrder converts it.
        /// strChequeDate1 keeps the text from before that conversion, and the submission error rows
        /// show that text.
        /// </summary>
        private string strChequeDate;
        private string strChequeDate1;

        /// <summary>
        /// DP and beneficiary ids. Manual clients supply them in the row; for registered clients
        /// validation fills them from the second table of the client-type lookup.
        /// </summary>
        private string strDPId;
        private string strBeneficiaryId;
        /// <summary>
        /// The category letter R, H, Q or E. SubmitOrder maps it to the numbers 1 to 4, and
        /// CalculateMarginAmount reads the letter directly from this field.
        /// </summary>
        private string strIPOCategoryCode;
        /// <summary>
        /// The external application number as text. For manual clients SubmitOrder parses it into a
        /// long for the transaction.
        /// </summary>
        private string strApplicationNo;
        private string strhdSearch = string.Empty;

        /// <summary>
        /// Who entered the bids. SubmitBulkOrder sets these from the logged-in user, and
        /// SubmitOrder copies them onto every saved transaction.
        /// </summary>
        private string strEnteredByClientId;
        private string strEnteredByGroupId;
        private DateTime dtEnteredDate;

        private double dblBestBidAmount;
        private double dblMarginAmount;
        private double dblPayableAmount;

        /// <summary>
        /// intPaymentMode is only exposed through PaymentMode. The bulk flow uses strPaymentMode
        /// instead: the decimal text of a PAYMENTMODE value, compared against Convert.ToInt32 of
        /// the enum member turned into a string.
        /// </summary>
        private int intPaymentMode;
        private string strPaymentMode;
        private string strPGReferenceNo;
        /// <summary>
        /// ASBA values from the row are trimmed but keep their case, unlike the other row fields,
        /// which are also upper-cased.
        /// </summary>
        private string strMappingType;
        private string strASBALocationCode;
        private string strASBABankCode;
        private string strASBABankBranch;
        private string strAccountNumber;

        private double dblBidAmount;

        private double dblModifiedAmount;
        private double dblDiscount1;
        private double dblDiscount2;
        private double dblDiscount3;

        private double dblPayAmt1;
        private double dblPayAmt2;
        private double dblPayAmt3;

        /// <summary>
        /// The gross amount of each bid. It is in rupees after ValidateDetails and in hundredths of
        /// a rupee after SubmitOrder. CalculateMarginAmount and CalculateBestBidAmount read these
        /// fields, so SubmitOrder must set them for the current row before calling either.
        /// </summary>
        private double dblAmt1;
        private double dblAmt2;
        private double dblAmt3;

        private double dblPayableAmt1;
        private double dblPayableAmt2;
        private double dblPayableAmt3;

        private int intTotalBids;

        /// <summary>
        /// Built in the constructor from the IPO connection and exposed through User.
        /// </summary>
        private UserDetails objUserDetails = null;

        private bool bManualClient;
        private int intPreviousPaymentMode; 
        private string strPreviousPGRefNo;
        private double dblPreviousMrgnAmt;

        private int intBestBid;

        /// <summary>
        /// Starts as true and changes only through UpwordModification.
        /// </summary>
        private bool bUpModification = true;
        private string strrevision;

        /// <summary>
        /// True when rows identify the client by group and client id. False for manual rows, which
        /// carry DP, client type, name, PAN, address and broker details. Each bulk entry method
        /// sets it before any row is handled.
        /// </summary>
        private bool bRegisterUser;
        /// <summary>
        /// Manual client details from the row. For registered clients, validation overwrites
        /// strClientType with the type code found by the lookup.
        /// </summary>
        private string strClientType;
        private string strClientName;
        private string strPAN;
        private string strAddress;
        private string strBroker;
        private string strSubBroker;

        /// <summary>
        /// Stores the three connection strings for later calls and creates the UserDetails that
        /// User returns, using the IPO connection.
        /// </summary>
        public IPOBulkOrderEntry(string strConnString, string OdinMConnstring, string PGConnstring)
        {
            strIPOConnection = strConnString;
            strPGConnection = PGConnstring;
            strOMConnection = OdinMConnstring;
            objUserDetails = new UserDetails(strConnString);
        }

        /// <summary>
        /// Backs lApplicationNo only. SubmitOrder puts the row's external number on the transaction
        /// directly, so this property does not feed the bulk flow.
        /// </summary>
        public long ApplicationNo
        {
            get { return lApplicationNo; }
            set { lApplicationNo = value; }
        }

        public String IPOCode
        {
            set { strIPOCode = value; }
            get { return strIPOCode; }
        }

        public String BidEnteredByClientId
        {
            set { strEnteredByClientId = value; }
            get { return strEnteredByClientId; }
        }

        public String BidEnteredByGroupId
        {
            set { strEnteredByGroupId = value; }
            get { return strEnteredByGroupId; }
        }

        public DateTime BidEntryDate
        {
            get { return dtEnteredDate; }
        }

        /// <summary>
        /// SubmitOrder writes dblDiscount1 to 3 for each saved row, so after SubmitBulkOrder these
        /// report the per-share discounts of the last submitted row. A row without a second or
        /// third bid leaves the earlier value in Discount2 or Discount3.
        /// </summary>
        public double Discount1
        {
            set { dblDiscount1 = value; }
            get { return dblDiscount1; }
        }

        public double Discount2
        {
            set { dblDiscount2 = value; }
            get { return dblDiscount2; }
        }

        public double Discount3
        {
            set { dblDiscount3 = value; }
            get { return dblDiscount3; }
        }

        /// <summary>
        /// Backed by dblPayAmt1 to 3. These are separate from dblPayableAmt1 to 3 and from the
        /// transaction's PayableAmt values, which SubmitOrder sets from CalculateBidValue.
        /// </summary>
        public double PayableAmt1
        {
            set { dblPayAmt1 = value; }
            get { return dblPayAmt1; }
        }

        public double PayableAmt2
        {
            set { dblPayAmt2 = value; }
            get { return dblPayAmt2; }
        }

        public double PayableAmt3
        {
            set { dblPayAmt3 = value; }
            get { return dblPayAmt3; }
        }

        public String BidId1
        {
            set { strBidId1 = value; }
            get { return strBidId1; }
        }
        
        public String BidId2
        {
            set { strBidId2 = value; }
            get { return strBidId2; }
        }

        public String BidId3
        {
            set { strBidId3 = value; }
            get { return strBidId3; }
        }

        public int TotalBids
        {
            set { intTotalBids = value; }
            get { return intTotalBids; }
        }

        public double BestBidAmount
        {
            set { dblBestBidAmount = value; }
            get { return dblBestBidAmount; }
        }

        public double MarginAmount
        {
            set { dblMarginAmount = value; }
            get { return dblMarginAmount; }
        }

        public double PayableAmount
        {
            set { dblPayableAmount = value; }
            get { return dblPayableAmount; }
        }

        public int PaymentMode
        {
            set { intPaymentMode = value; }
            get { return intPaymentMode; }
        }

        public String PGReferenceNo
        {
            set { strPGReferenceNo = value; }
            get { return strPGReferenceNo; }
        }

        /// <summary>
        /// ChequeNo, MICRCode and ChequeBranch share their fields with the bulk flow, so reading
        /// them after a bulk call returns the last row's values.
        /// </summary>
        public String ChequeNo
        {
            set { strChequeNo = value; }
            get { return strChequeNo; }
        }

        public String MICRCode
        {
            set { strChequeMICRNo = value; }
            get { return strChequeMICRNo; }
        }

        /// <summary>
        /// Backs the dtChequeDate field. SubmitOrder declares a local of the same name, so the bulk
        /// flow never changes this field.
        /// </summary>
        public DateTime ChequeDate
        {
            set { dtChequeDate = value; }
            get { return dtChequeDate; }
        }

        public String ChequeBranch
        {
            set { strChequeDrawnBranch = value; }
            get { return strChequeDrawnBranch; }
        }

        public String ChequeBranch1
        {
            set { strChequeDrawnBranch1 = value; }
            get { return strChequeDrawnBranch1; }
        }

        public double BidAmount
        {
            set { dblBidAmount = value; }
            get { return dblBidAmount; }
        }
       
        
        public double ModifiedAmount
        {
            set { dblModifiedAmount = value; }
            get { return dblModifiedAmount; }
        }

        /// <summary>
        /// The ASBA properties share fields with the bulk flow. SubmitSingleOrder may replace the
        /// location and bank codes with values from the ASBA lookup, so after a submission they can
        /// differ from what was uploaded.
        /// </summary>
        public string MappingType
        {
            set { strMappingType = value; }
            get { return strMappingType; }
        }

        public string ASBALocationcode
        {
            set { strASBALocationCode = value; }
            get { return strASBALocationCode; }
        }

        public string ASBABANKcode
        {
            set { strASBABankCode = value; }
            get { return strASBABankCode; }
        }

        public string ASBABANKBranch
        {
            set { strASBABankBranch = value; }
            get { return strASBABankBranch; }
        }

        public string AccountNumber
        {
            set { strAccountNumber = value; }
            get { return strAccountNumber; }
        }

        public int ModificationNo
        {
            get { return intModificationNo; }
        }

        public int RevisionNo
        {
            get { return intRevisionNo; }
        }

        public string Revision
        {
            set { strrevision = value; }
            get { return strrevision; }
        }

        public string BidStatus
        {
            set { strBidStatus = value; }
            get { return strBidStatus; }
        }

        public string BidExportStatus
        {
            get { return strBidExportStatus; }
        }

        public string BidImportStatus
        {
            get { return strBidImportStatus; }
        }

        public int BidMode
        {
            set { intBidMode = value; }
            get { return intBidMode; }
        }

        public bool ManualClient
        {
            set { bManualClient = value; }
            get { return bManualClient; }
        }

        public bool ExternalApplication
        {
            set { bExternalApplication = value; }
            get { return bExternalApplication; }
        }

        public bool UpwordModification
        {
            set { bUpModification = value; }
            get { return bUpModification; }
        }

        public int PreviousPaymentMode
        {
            set { intPreviousPaymentMode = value; }
            get { return intPreviousPaymentMode; }
        }

        public String PreviousPGRefNo
        {
            set { strPreviousPGRefNo = value; }
            get { return strPreviousPGRefNo; }
        }

        public double PreviousMarginAmt
        {
            set { dblPreviousMrgnAmt = value; }
            get { return dblPreviousMrgnAmt; }
        }

        public int BestBid
        {
            set { intBestBid = value; }
            get { return intBestBid; }
        }
        
        public string sHdSearch
        {
            set { strhdSearch = value; }
            get { return strhdSearch; }
        }

        /// <summary>
        /// Returns the UserDetails created in the constructor. Nothing else in this class changes
        /// it.
        /// </summary>
        public UserDetails User
        {
            get { return objUserDetails; }
        }

        #region "IPO Bulk Order Entry functions"

        /// <summary>
        /// Builds the three result tables and copies each input row into a fresh row with
        /// dtDetails' layout. It validates each copy, then returns the success, error and
        /// dtDiffOfRecords tables in that order. bUserType both sets bRegisterUser and is passed
        /// on, so ValidateDetails sees the same value through both. An exception outside
        /// ValidateDetails is logged and the dataset is returned as it stands, with no tables at
        /// all if the failure came before they were attached.
        /// </summary>
        public DataSet ValidateBulkOrder(DataTable dtDetails, DataSet dsAdditionalDetails, string strSelectedIPOCode, string PaymentMode, bool bUserType, IPO objIPO, IPO objIPOsp, bool bExtApplnFlag)
        {
            try
            {
                // ValidateDetails reads these three fields, and SubmitOrder reads them later as
                // well, so they are set before the loop begins.
                bRegisterUser = bUserType;
                strIPOCode = strSelectedIPOCode;
                strPaymentMode = PaymentMode;

                // Two columns are added with an empty name, which makes the table give them
                // default names. Because of them, the named columns of dtSuccess and
                // dtDiffOfRecords sit two positions further right than the same columns in
                // dtError. Any code that reads these tables by index has to allow for that offset.
                dtSuccess.Columns.Add("");
                dtSuccess.Columns.Add("");

                dtSuccess.Columns.Add("GroupID", typeof(string));
                dtSuccess.Columns.Add("ClientID", typeof(string));
                dtSuccess.Columns.Add("ExApplnNo", typeof(string));
                dtSuccess.Columns.Add("IPOCategory", typeof(string));
                dtSuccess.Columns.Add("DPID", typeof(string));
                dtSuccess.Columns.Add("BeneficiaryId", typeof(string));
                dtSuccess.Columns.Add("ClientType", typeof(string));
                dtSuccess.Columns.Add("ClientName", typeof(string));
                dtSuccess.Columns.Add("PAN", typeof(string));
                dtSuccess.Columns.Add("Address", typeof(string));
                dtSuccess.Columns.Add("Broker", typeof(string));
                dtSuccess.Columns.Add("SubBroker", typeof(string));
                dtSuccess.Columns.Add("ApplnType", typeof(string));
                dtSuccess.Columns.Add("Bid1Lots", typeof(string));
                dtSuccess.Columns.Add("Bid2Lots", typeof(string));
                dtSuccess.Columns.Add("Bid3Lots", typeof(string));
                dtSuccess.Columns.Add("Bid1Price", typeof(string));
                dtSuccess.Columns.Add("Bid2Price", typeof(string));
                dtSuccess.Columns.Add("Bid3Price", typeof(string));
                dtSuccess.Columns.Add("ChequeNo", typeof(string));
                dtSuccess.Columns.Add("ChequeDate", typeof(string));
                dtSuccess.Columns.Add("BankId", typeof(string));
                dtSuccess.Columns.Add("MICRNo", typeof(string));
                dtSuccess.Columns.Add("MappingType", typeof(string));
                dtSuccess.Columns.Add("ASBALocationCode", typeof(string));
                dtSuccess.Columns.Add("ASBABANKCode", typeof(string));
                dtSuccess.Columns.Add("ASBABANKBranch", typeof(string));
                dtSuccess.Columns.Add("AccountNumber", typeof(string));

                // dtError has the same named columns as dtSuccess without the two leading ones,
                // plus ErrorMessage at the end. AddFailedRecord fills it by column name, so the
                // order is not relied on there.
                dtError.Columns.Add("GroupID", typeof(string));
                dtError.Columns.Add("ClientID", typeof(string));
                dtError.Columns.Add("ExApplnNo", typeof(string));
                dtError.Columns.Add("IPOCategory", typeof(string));
                dtError.Columns.Add("DPID", typeof(string));
                dtError.Columns.Add("BeneficiaryId", typeof(string));
                dtError.Columns.Add("ClientType", typeof(string));
                dtError.Columns.Add("ClientName", typeof(string));
                dtError.Columns.Add("PAN", typeof(string));
                dtError.Columns.Add("Address", typeof(string));
                dtError.Columns.Add("Broker", typeof(string));
                dtError.Columns.Add("SubBroker", typeof(string));
                dtError.Columns.Add("ApplnType", typeof(string));
                dtError.Columns.Add("Bid1Lots", typeof(string));
                dtError.Columns.Add("Bid2Lots", typeof(string));
                dtError.Columns.Add("Bid3Lots", typeof(string));
                dtError.Columns.Add("Bid1Price", typeof(string));
                dtError.Columns.Add("Bid2Price", typeof(string));
                dtError.Columns.Add("Bid3Price", typeof(string));
                dtError.Columns.Add("ChequeNo", typeof(string));
                dtError.Columns.Add("ChequeDate", typeof(string));
                dtError.Columns.Add("BankId", typeof(string));
                dtError.Columns.Add("MICRNo", typeof(string));
                dtError.Columns.Add("MappingType", typeof(string));
                dtError.Columns.Add("ASBALocationCode", typeof(string));
                dtError.Columns.Add("ASBABANKCode", typeof(string));
                dtError.Columns.Add("ASBABANKBranch", typeof(string));
                dtError.Columns.Add("AccountNumber", typeof(string));
                dtError.Columns.Add("ErrorMessage", typeof(string));

                // Same layout as dtSuccess, including the two leading columns with empty names.
                dtDiffOfRecords.Columns.Add("");
                dtDiffOfRecords.Columns.Add("");

                dtDiffOfRecords.Columns.Add("GroupID", typeof(string));
                dtDiffOfRecords.Columns.Add("ClientID", typeof(string));
                dtDiffOfRecords.Columns.Add("ExApplnNo", typeof(string));
                dtDiffOfRecords.Columns.Add("IPOCategory", typeof(string));
                dtDiffOfRecords.Columns.Add("DPID", typeof(string));
                dtDiffOfRecords.Columns.Add("BeneficiaryId", typeof(string));
                dtDiffOfRecords.Columns.Add("ClientType", typeof(string));
                dtDiffOfRecords.Columns.Add("ClientName", typeof(string));
                dtDiffOfRecords.Columns.Add("PAN", typeof(string));
                dtDiffOfRecords.Columns.Add("Address", typeof(string));
                dtDiffOfRecords.Columns.Add("Broker", typeof(string));
                dtDiffOfRecords.Columns.Add("SubBroker", typeof(string));
                dtDiffOfRecords.Columns.Add("ApplnType", typeof(string));
                dtDiffOfRecords.Columns.Add("Bid1Lots", typeof(string));
                dtDiffOfRecords.Columns.Add("Bid2Lots", typeof(string));
                dtDiffOfRecords.Columns.Add("Bid3Lots", typeof(string));
                dtDiffOfRecords.Columns.Add("Bid1Price", typeof(string));
                dtDiffOfRecords.Columns.Add("Bid2Price", typeof(string));
                dtDiffOfRecords.Columns.Add("Bid3Price", typeof(string));
                dtDiffOfRecords.Columns.Add("ChequeNo", typeof(string));
                dtDiffOfRecords.Columns.Add("ChequeDate", typeof(string));
                dtDiffOfRecords.Columns.Add("BankId", typeof(string));
                dtDiffOfRecords.Columns.Add("MICRNo", typeof(string));
                dtDiffOfRecords.Columns.Add("MappingType", typeof(string));
                dtDiffOfRecords.Columns.Add("ASBALocationCode", typeof(string));
                dtDiffOfRecords.Columns.Add("ASBABANKCode", typeof(string));
                dtDiffOfRecords.Columns.Add("ASBABANKBranch", typeof(string));
                dtDiffOfRecords.Columns.Add("AccountNumber", typeof(string));

                // The row count is read once, and rows are handled in input order.
                int iRows = dtDetails.Rows.Count;
                DataRow drBulkRecord = null;

                for (int i = 0; i < iRows; i++)
                {
                    // NewRow only creates a detached row with dtDetails' columns; the row is never
                    // added back, so the input table stays unchanged. Columns not set below stay
                    // DBNull, and ToString turns DBNull into an empty string when ValidateDetails
                    // reads it.
                    drBulkRecord = dtDetails.NewRow();

                    // Registered uploads copy only the group and client id. Manual uploads copy
                    // the DP, client type, name, PAN, address and broker columns instead, so the
                    // columns of the other kind of upload read as blank later.
                    if (bRegisterUser)
                    {
                        drBulkRecord["GroupID"] = dtDetails.Rows[i]["GroupID"];
                        drBulkRecord["ClientID"] = dtDetails.Rows[i]["ClientID"];
                    }
                    else
                    {
                        drBulkRecord["DPID"] = dtDetails.Rows[i]["DPID"];
                        drBulkRecord["BeneficiaryId"] = dtDetails.Rows[i]["BeneficiaryId"];
                        drBulkRecord["ClientType"] = dtDetails.Rows[i]["ClientType"];
                        drBulkRecord["ClientName"] = dtDetails.Rows[i]["ClientName"];
                        drBulkRecord["PAN"] = dtDetails.Rows[i]["PAN"];
                        drBulkRecord["Address"] = dtDetails.Rows[i]["Address"];
                        drBulkRecord["Broker"] = dtDetails.Rows[i]["Broker"];
                        drBulkRecord["SubBroker"] = dtDetails.Rows[i]["SubBroker"];
                    }
                    // These columns are copied for both kinds of upload.
                    drBulkRecord["ExApplnNo"] = dtDetails.Rows[i]["ExApplnNo"];
                    drBulkRecord["IPOCategory"] = dtDetails.Rows[i]["IPOCategory"];
                    drBulkRecord["ApplnType"] = dtDetails.Rows[i]["ApplnType"];
                    drBulkRecord["Bid1Lots"] = dtDetails.Rows[i]["Bid1Lots"];
                    drBulkRecord["Bid2Lots"] = dtDetails.Rows[i]["Bid2Lots"];
                    drBulkRecord["Bid3Lots"] = dtDetails.Rows[i]["Bid3Lots"];
                    drBulkRecord["Bid1Price"] = dtDetails.Rows[i]["Bid1Price"];
                    drBulkRecord["Bid2Price"] = dtDetails.Rows[i]["Bid2Price"];
                    drBulkRecord["Bid3Price"] = dtDetails.Rows[i]["Bid3Price"];
                    drBulkRecord["ChequeNo"] = dtDetails.Rows[i]["ChequeNo"];
                    drBulkRecord["ChequeDate"] = dtDetails.Rows[i]["ChequeDate"];
                    drBulkRecord["BankId"] = dtDetails.Rows[i]["BankId"];
                    drBulkRecord["MICRNo"] = dtDetails.Rows[i]["MICRNo"];
                    drBulkRecord["MappingType"] = dtDetails.Rows[i]["MappingType"];
                    drBulkRecord["ASBALocationCode"] = dtDetails.Rows[i]["ASBALocationCode"];
                    drBulkRecord["ASBABANKCode"] = dtDetails.Rows[i]["ASBABANKCode"];
                    drBulkRecord["ASBABANKBranch"] = dtDetails.Rows[i]["ASBABANKBranch"];
                    drBulkRecord["AccountNumber"] = dtDetails.Rows[i]["AccountNumber"];

                    // The return value is ignored. The outcome of each row is the row
                    // ValidateDetails adds to dtSuccess or dtError.
                    ValidateDetails(drBulkRecord, dsAdditionalDetails, strIPOCode, bUserType, objIPO, objIPOsp, strPaymentMode, bExtApplnFlag);
                }

                // The tables are attached only after every row has been handled, so a failure
                // during setup or in the loop leaves the returned dataset without them.
                dsSuccessError.Tables.Add(dtSuccess);
                dsSuccessError.Tables.Add(dtError);
                dsSuccessError.Tables.Add(dtDiffOfRecords);
            }
            catch (Exception exp)
            {
                ErrorLog.WriteLog("IPOBulkOrderEntry.cs", "ValidateBulkOrder", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exp);
            }
            return dsSuccessError;
        }
          
        /// <summary>
        /// Checks one row against these rules, in order: format, the client master, the IPO's
        /// category, application type, price, quantity, date and amount settings, the payment mode
        /// and the external number. It then writes the row to dtSuccess or dtError. A failed rule
        /// adds a message and clears bValid without stopping, but later groups of checks run only
        /// while the earlier groups passed. objIPO supplies IPOType, the lot sizes and the tick
        /// size; objSpIPO supplies each category's flags, prices, dates and limits.
        /// </summary>
        private bool ValidateDetails(DataRow drBulkRecord, DataSet dsAdditionalDetails, string strIPOCode, bool bUserType, IPO objIPO, IPO objSpIPO, string strPaymentMode, bool bExtApplnFlag)
        {
            try
            {
                // bValid records any failure at all. bValFlag records a failure in the quantity or
                // price format checks, and the lot limits below run only when it is still true.
                bool bValid = true;
                // This flag is reused later for the MICR and external number checks, so after
                // those checks it no longer refers to quantity 1.
                bool bIsNumeric_Qty1 = true;
                bool bIsPrice_Price1 = true;

                bool bIsNumeric_Qty2 = true;
                bool bIsPrice_Price2 = true;

                bool bIsNumeric_Qty3 = true;
                bool bIsPrice_Price3 = true;                
                
                bool bValFlag = true;

                // Each lookup table's DefaultView is shared by every row. Every check overwrites
                // RowFilter before reading it, and the last filter used stays set on the caller's
                // tables after the run.
                DataView dvBank = dsAdditionalDetails.Tables["BankList"].DefaultView;
                DataView dvDPList = dsAdditionalDetails.Tables["DPList"].DefaultView;
                DataView dvClientType = dsAdditionalDetails.Tables["ClientType"].DefaultView;
                DataView dvAppCategory = dsAdditionalDetails.Tables["AppCategry"].DefaultView;

                // Collects every failed rule for this row. It is written to ErrorMessage only when
                // the row fails.
                StringBuilder strBuilderErrorMessage = new StringBuilder(string.Empty);

                DataRow drSuccess = null;
                DataRow drError = null;

                if (bUserType)
                {
                    // Values are trimmed and upper-cased, so " ab12" and "AB12" are treated as the
                    // same id.
                    strGroupId = drBulkRecord["GroupID"].ToString().Trim().ToUpper();
                    strClientId = drBulkRecord["ClientID"].ToString().Trim().ToUpper();
                }
                else
                {
                    // On this path strGroupId and strClientId are not touched, so they keep the
                    // values an earlier row or call left in them.
                    strDPId = drBulkRecord["DPID"].ToString().Trim().ToUpper();
                    strBeneficiaryId = drBulkRecord["BeneficiaryId"].ToString().Trim().ToUpper();
                    strClientType = drBulkRecord["ClientType"].ToString().Trim().ToUpper();
                    strClientName = drBulkRecord["ClientName"].ToString().Trim().ToUpper();
                    strPAN = drBulkRecord["PAN"].ToString().Trim().ToUpper();
                    strAddress = drBulkRecord["Address"].ToString().Trim().ToUpper();
                    strBroker = drBulkRecord["Broker"].ToString().Trim().ToUpper();
                    strSubBroker = drBulkRecord["SubBroker"].ToString().Trim().ToUpper();
                }
               
                // DBNull cells read as empty strings, so every length test below treats a missing
                // cell as not provided.
                strApplicationNo = drBulkRecord["ExApplnNo"].ToString().Trim().ToUpper();
                strIPOCategoryCode = drBulkRecord["IPOCategory"].ToString().Trim().ToUpper();
                strBidType = drBulkRecord["ApplnType"].ToString().Trim().ToUpper();
                strQuantity1 = drBulkRecord["Bid1Lots"].ToString().Trim().ToUpper();
                strQuantity2 = drBulkRecord["Bid2Lots"].ToString().Trim().ToUpper();
                strQuantity3 = drBulkRecord["Bid3Lots"].ToString().Trim().ToUpper();
                strPrice1 = drBulkRecord["Bid1Price"].ToString().Trim().ToUpper();
                strPrice2 = drBulkRecord["Bid2Price"].ToString().Trim().ToUpper();
                strPrice3 = drBulkRecord["Bid3Price"].ToString().Trim().ToUpper();
                strChequeNo = drBulkRecord["ChequeNo"].ToString().Trim().ToUpper();
                strChequeDate = drBulkRecord["ChequeDate"].ToString().Trim().ToUpper();
                strChequeDrawnBranch = drBulkRecord["BankId"].ToString().Trim().ToUpper();
                strChequeMICRNo = drBulkRecord["MICRNo"].ToString().Trim().ToUpper();
                // ASBA fields are trimmed but keep their case, and the database lookup receives
                // them as typed.
                strMappingType = drBulkRecord["MappingType"].ToString().Trim();
                strASBALocationCode = drBulkRecord["ASBALocationCode"].ToString().Trim();
                strASBABankCode = drBulkRecord["ASBABANKCode"].ToString().Trim();
                strASBABankBranch = drBulkRecord["ASBABANKBranch"].ToString().Trim();
                strAccountNumber = drBulkRecord["AccountNumber"].ToString().Trim();



                // Setting bContinue to false skips the remaining client lookups and every later
                // check. Only bValid decides whether the row ends up as a success or a failure.
                bool bContinue = true;

                // Registered rows pass the length limits first, because the lookups below need
                // both ids to be within them. For example, an 11-character client id gets "Client
                // Id cannot be of more than 10 characters" and the lookups are skipped.
                if (bRegisterUser)
                {
                    if (strClientId.Length == 0)
                    {
                        strBuilderErrorMessage.Append("Client Id not provided | ");
                        bValid = false;
                        bContinue = false;
                    }
                    else if (strClientId.Length > 10)
                    {
                        strBuilderErrorMessage.Append("Client Id cannot be of more than 10 characters | ");
                        bValid = false;
                        bContinue = false;
                    }

                    // The group id is checked even when the client id has already failed, so one
                    // row can carry both messages.
                    if (strGroupId.Length == 0)
                    {
                        strBuilderErrorMessage.Append("Group Id not provided | ");
                        bValid = false;
                        bContinue = false;
                    }
                    else if (strGroupId.Length > 12)
                    {
                        strBuilderErrorMessage.Append("Group Id cannot be of more than 12 characters | ");
                        bValid = false;
                        bContinue = false;
                    }

                    if (bContinue)
                    {
                        // The lookup returns "-1", "-2" or "-3" for the failures handled below,
                        // and any other value passes. These failures clear bValid but leave
                        // bContinue set, so the block below is skipped while the DP checks further
                        // on still run for manual rows only.
                        string strClientStatus = LORVETRO.UserBL.User.ValidateClientIdAndProductAllowed(strClientId, strGroupId, 4, dsAdditionalDetails.Tables[0]);
                        if (strClientStatus == "-1")
                        {
                            strBuilderErrorMessage.Append("Invalid Client Id or Group Id | ");
                            bValid = false;
                        }
                        else if (strClientStatus == "-2")
                        {
                            strBuilderErrorMessage.Append("Product not allowed | ");
                            bValid = false;
                        }
                        else if (strClientStatus == "-3")
                        {
                            strBuilderErrorMessage.Append("Inactive Client Id cannot place bid | ");
                            bValid = false;
                        }
                    }

                    // Only a client that passed every check so far gets the client-type and DP
                    // lookups.
                    if ((bContinue && bRegisterUser) && bValid)
                    {
                        string CT = string.Empty;
                        GenericResponse gRes = null;
                        ClientType objClientType = new ClientType(strIPOConnection);
                        // Returns the client type code along with the default DP details
                        GenericResponse objRes = objClientType.GetClientTypeForUser(strClientId, strGroupId);
                        // A null response or a null dataset counts as a missing client type.
                        if (objRes != null && objRes.ResponseDataset != null)
                        {
                            if (objRes.ResponseDataset.Tables[0].Rows.Count > 0)
                            {
                                // The first column of the first row is taken as the client's type
                                // code, and any further rows are ignored.
                                CT = objRes.ResponseDataset.Tables[0].Rows[0][0].ToString();
                                // Lists the client types mapped to this IPO. The first column of
                                // each row may hold several codes separated by commas.
                                gRes = Transaction.GetClientTypeforIPO(strIPOConnection, strIPOCode);
                                if (gRes.ResponseDataset.Tables[0].Rows.Count > 0)
                                {
                                    bool blRes = false;
                                    for (int i = 0; i < gRes.ResponseDataset.Tables[0].Rows.Count; i++)
                                    {
                                        string strmappedCT = gRes.ResponseDataset.Tables[0].Rows[i][0].ToString();
                                        // Wrapping both sides in commas makes the match whole-code
                                        // only. A mapped value "RI,NRI" becomes ",RI,NRI,", which
                                        // contains ",RI," for code RI but not ",R," for code R.
                                        strmappedCT = "," + strmappedCT + ",";
                                        if (strmappedCT.Contains("," + CT + ","))
                                        {
                                            blRes = true;
                                            break;
                                        }
                                    }
                                    // No mapped row contained the client's code, so the client
                                    // type is not allowed for this IPO.
                                    if (!blRes)
                                    {
                                        strBuilderErrorMessage.Append("Bid entry not allowed as the client type is not mapped with the IPO/FPO | ");
                                        bValid = false;
                                    }
                                }
                                else
                                {
                                    strBuilderErrorMessage.Append("Bid entry not allowed as the client type is not mapped with the IPO/FPO | ");
                                    bValid = false;
                                }
                            }
                            else
                            {
                                strBuilderErrorMessage.Append("Client Type does not exist in the system | ");
                                bValid = false;
                            }
                        }
                        else
                        {
                            strBuilderErrorMessage.Append("Client Type does not exist in the system | ");
                            bValid = false;
                        }
                        // Replaces the client type with the code found by the lookup; the code is
                        // empty when the lookup failed. SubmitOrder sends ClientType only for
                        // manual clients.
                        strClientType = CT;
                        // The DP lookup runs even after a client-type failure. A missing DP row,
                        // or an empty DP or beneficiary value, sets bContinue false and stops all
                        // remaining checks.
                        if (objRes.ResponseDataset.Tables[1] != null)
                        {
                            if (objRes.ResponseDataset.Tables[1].Rows.Count > 0)
                            {
                                // Only the first DP row is used. These values are what later reach
                                // the success or error row.
                                strDPId = objRes.ResponseDataset.Tables[1].Rows[0]["sDPId"].ToString();
                                strBeneficiaryId = objRes.ResponseDataset.Tables[1].Rows[0]["sClientBeneficiaryId"].ToString();
                                if (strDPId.Length == 0 || strBeneficiaryId.Length == 0)
                                {
                                    strBuilderErrorMessage.Append("DP details does not exist in the system | ");
                                    bValid = false;
                                    bContinue = false;
                                }
                            }
                            else
                            {
                                strBuilderErrorMessage.Append("DP details does not exist in the system | ");
                                bValid = false;
                                bContinue = false;
                            }
                        }
                        else
                        {
                            strBuilderErrorMessage.Append("DP details does not exist in the system | ");
                            bValid = false;
                            bContinue = false;
                        }
                    }
                }

                // Reached by manual rows, and by registered rows whose id limits and DP details
                // were found.
                if (bContinue)
                {
                    if (!bRegisterUser) // for manual bulk orders getting information from csv file from the row
                    {
                        // Set to false only when the DP Id is not found in DPList. In that case
                        // the beneficiary format checks are skipped.
                        bool bValidDPIdBenId = true;

                        // An empty DP Id also fails the eight-character rule below, so it gets
                        // both messages.
                        if (strDPId.Length == 0)
                        {
                            strBuilderErrorMessage.Append("DP Id is not provided | ");
                            bValid = false;
                        }

                        if (strDPId.Length != 8)
                        {
                            strBuilderErrorMessage.Append("DP Id should be of 8 characters | ");
                            bValid = false;
                        }

                        if (strDPId.Length > 0)
                        {
                            // Looks the DP Id up in the caller's DPList. ToTable copies the rows
                            // that match this filter, so the count reflects only this DP Id.
                            dvDPList.RowFilter = "sDPId = '" + strDPId + "'";
                            if (dvDPList.ToTable().Rows.Count == 0)
                            {
                                strBuilderErrorMessage.Append("DP Id does not exist | ");
                                bValid = false;                                
                                bValidDPIdBenId = false;
                            }
                        }


                        // An empty beneficiary id gets this message. When the DP was found, it
                        // also gets the length message below.
                        if (strBeneficiaryId.Length == 0)
                        {
                            strBuilderErrorMessage.Append("Client Beneficiary Id is not provided | ");
                            bValid = false;
                        }

                        if (bValidDPIdBenId)
                        {
                            // The length must be exactly 8 or 16 characters. The numeric and
                            // prefix checks run only once the length fits.
                            if ((strBeneficiaryId.Length != 8) && (strBeneficiaryId.Length != 16))
                            {
                                strBuilderErrorMessage.Append("Client Beneficiary Id should contains 8 or 16 characters | ");
                                bValid = false;
                            }
                            else if (!GenericMethods.IsNumeric(strBeneficiaryId))
                            {
                                strBuilderErrorMessage.Append("Client Beneficiary Id " + strBeneficiaryId + " contains invalid characters | ");
                                bValid = false;
                            }
                            else if (strBeneficiaryId.Length == 16 && strDPId.Length == 8)
                            {
                                // For a 16-character id, the first eight characters must equal the
                                // DP Id. With DP "12345678", the beneficiary "1234567800001111"
                                // passes and "8765432100001111" fails.
                                if (strDPId != strBeneficiaryId.Substring(0, 8))
                                {
                                    strBuilderErrorMessage.Append("First 8 characters of Client Beneficiary Id should match DP Id | ");
                                    bValid = false;
                                }
                            }
                        }

                        // The client type must be one to five characters long and must appear as
                        // sClientTypeCode in the caller's ClientType table.
                        if (strClientType.Length == 0)
                        {
                            strBuilderErrorMessage.Append("Client Type is not provided | ");
                            bValid = false;
                        }
                        else if (strClientType.Length > 5)
                        {
                            strBuilderErrorMessage.Append("Client Type should not be greater than 5 characters | ");
                            bValid = false;
                        }
                        else
                        {
                            dvClientType.RowFilter = "sClientTypeCode = '" + strClientType + "'";
                            if (dvClientType.ToTable().Rows.Count == 0)
                            {
                                strBuilderErrorMessage.Append("Client Type does not exist/not mapped to the IPO/FPO | ");
                                bValid = false;
                            }
                        }

                        // The name must be 1 to 50 characters long. A false result from
                        // ContainPipeOrComma called with "Y" raises the pipe-or-comma message.
                        if (strClientName.Length == 0)
                        {
                            strBuilderErrorMessage.Append("Client Name is not provided | ");
                            bValid = false;
                        }
                        else if (strClientName.Length > 50)
                        {
                            strBuilderErrorMessage.Append("Client Name cannot be of more than 50 characters | ");
                            bValid = false;
                        }
                        else if (!GenericMethods.ContainPipeOrComma(strClientName, "Y"))
                        {
                            strBuilderErrorMessage.Append("Client Name should not contain pipe or comma | ");
                            bValid = false;
                        }

                        // An empty PAN gets only the not-provided message, because the format
                        // check below needs a non-empty value.
                        if (strPAN.Length == 0)
                        {
                            strBuilderErrorMessage.Append("PAN No is not provided | ");
                            bValid = false;
                        }

                        if (strPAN.Length > 0)
                        {
                            if (!GenericMethods.IsValidPANFormat(strPAN))
                            {
                                strBuilderErrorMessage.Append("PAN should be alphanumeric and should contains 10 characters | ");
                                bValid = false;
                            }
                        }
                        // The address is optional, and only its length is limited.
                        if (strAddress.Length > 0)
                        {
                            if (strAddress.Length > 100)
                            {
                                strBuilderErrorMessage.Append("Address cannot be of more than 100 characters | ");
                                bValid = false;
                            }
                        }

                        // Broker and sub broker are optional. When given, both the length and the
                        // character rules are checked, so one value can add two messages.
                        if (strBroker.Length != 0)
                        {
                            if (strBroker.Length > 25)
                            {
                                strBuilderErrorMessage.Append("Broker Code should not be more than 25 characters | ");
                                bValid = false;
                            }
                            if (!GenericMethods.IsAlphaAndNumeric(strBroker))
                            {
                                strBuilderErrorMessage.Append("Broker Code should contain only alphanumeric characters | ");
                                bValid = false;
                            }
                        }

                        if (strSubBroker.Length != 0)
                        {
                            if (strSubBroker.Length > 20)
                            {
                                strBuilderErrorMessage.Append("Sub Broker Code should not be more than 20 characters | ");
                                bValid = false;
                            }
                            if (!GenericMethods.IsAlphaAndNumeric(strSubBroker))
                            {
                                strBuilderErrorMessage.Append("Sub Broker Code should contain only alphanumeric characters | ");
                                bValid = false;
                            }
                        }
                    }
                    else
                    {
                        //getting DP Id and Client Beneficiary Id from RMS where the same is already mapped
                        Transaction objIPOTran = new Transaction(strIPOConnection);

                        // Loads the registered client's beneficiary rows into objIPOTran.User. A
                        // null BeneficiaryDetails adds no error here. A table with no row where
                        // bDefaultDP is true fails the row.
                        objIPOTran.User.GetRegisteredClientDetails(strClientId, strGroupId, strOMConnection, strPGConnection, "");

                        if (objIPOTran.User.BeneficiaryDetails != null)
                        {
                            DataView dvDefaultDetails = objIPOTran.User.BeneficiaryDetails.DefaultView;
                            dvDefaultDetails.RowFilter = "bDefaultDP = True";

                            if (dvDefaultDetails.ToTable().Rows.Count == 0)
                            {
                                strBuilderErrorMessage.Append("Default DP not found | ");
                                bValid = false;
                            }
                        }
                    }

                    // Category, bid, payment and external number checks run only when every client
                    // check passed, so an error row for a bad client lists only client problems.
                    if (bValid)
                    {
                        bool bValidIPOCategoryCode = true;
                        bool bValidApplicationType = true;

                        // The category must be one of R, H, Q or E, and must have a row in the
                        // caller's AppCategry table for its number.
                        if (strIPOCategoryCode.Length == 0)
                        {
                            strBuilderErrorMessage.Append("IPO/FPO Category not provided | ");
                            bValid = false;
                            bValidIPOCategoryCode = false;
                        }
                        else if (strIPOCategoryCode != "R" && strIPOCategoryCode != "H" && strIPOCategoryCode != "Q" && strIPOCategoryCode != "E")
                        {
                            strBuilderErrorMessage.Append("Invalid IPO/FPO Category | ");
                            bValid = false;
                            bValidIPOCategoryCode = false;
                        }
                        else
                        {
                            // Maps the letter to the number stored in nAppCategoryCode: R is 1, H
                            // is 2, Q is 3 and E is 4. SubmitOrder uses the same mapping for
                            // IPOCategoryCode.
                            int intCategory = 0;
                            if (strIPOCategoryCode == "R")
                                intCategory = 1;
                            else if (strIPOCategoryCode == "H")
                                intCategory = 2;
                            else if (strIPOCategoryCode == "Q")
                                intCategory = 3;
                            else if (strIPOCategoryCode == "E")
                                intCategory = 4;
                            dvAppCategory.RowFilter = "nAppCategoryCode = " + intCategory;
                            if (dvAppCategory.ToTable().Rows.Count == 0)
                            {
                                strBuilderErrorMessage.Append("Category Details not available for the IPO/FPO  | ");
                                bValid = false;
                                bValidIPOCategoryCode = false;
                            }
                        }

                        // The application type is checked only when the category passed.
                        if (bValidIPOCategoryCode)
                        {
                            if (strBidType.Length == 0)
                            {
                                strBuilderErrorMessage.Append("Application Type not provided | ");
                                bValid = false;
                                bValidIPOCategoryCode = false;
                            }
                            else if ((strBidType != "M") && (strBidType != "C") && (strBidType != "P"))
                            {
                                strBuilderErrorMessage.Append("Invalid Application Type | ");
                                bValid = false;
                                bValidIPOCategoryCode = false;
                            }
                            else
                            {
                                // For IPOType 1, each category has its own switches on objSpIPO
                                // for Manual (M), CutOff (C) and Partial (P) entries. An
                                // application type whose switch is off is rejected with "Invalid
                                // Application Type".
                                if (objIPO.IPOType == 1) //For Book Building
                                {
                                    //Checking for valid Application Type                                

                                    if (strIPOCategoryCode == "R")
                                    {
                                        if ((strBidType == "M") && (!objSpIPO.IPODetails.RETManual))
                                        {
                                            strBuilderErrorMessage.Append("Invalid Application Type | ");
                                            bValid = false;
                                            bValidIPOCategoryCode = false;
                                        }
                                        if ((strBidType == "C") && (!objSpIPO.IPODetails.RETCutOff))
                                        {
                                            strBuilderErrorMessage.Append("Invalid Application Type | ");
                                            bValid = false;
                                            bValidIPOCategoryCode = false;
                                        }
                                        if ((strBidType == "P") && (!objSpIPO.IPODetails.RETPartial))
                                        {
                                            strBuilderErrorMessage.Append("Invalid Application Type | ");
                                            bValid = false;
                                            bValidIPOCategoryCode = false;
                                        }
                                    }
                                    if (strIPOCategoryCode == "H")
                                    {
                                        if ((strBidType == "M") && (!objSpIPO.IPODetails.NIBManual))
                                        {
                                            strBuilderErrorMessage.Append("Invalid Application Type | ");
                                            bValid = false;
                                            bValidIPOCategoryCode = false;
                                        }
                                        if ((strBidType == "C") && (!objSpIPO.IPODetails.NIBCutOff))
                                        {
                                            strBuilderErrorMessage.Append("Invalid Application Type | ");
                                            bValid = false;
                                            bValidIPOCategoryCode = false;
                                        }
                                        if ((strBidType == "P") && (!objSpIPO.IPODetails.NIBPartial))
                                        {
                                            strBuilderErrorMessage.Append("Invalid Application Type | ");
                                            bValid = false;
                                            bValidIPOCategoryCode = false;
                                        }
                                    }
                                    if (strIPOCategoryCode == "Q")
                                    {
                                        if ((strBidType == "M") && (!objSpIPO.IPODetails.QIBManual))
                                        {
                                            strBuilderErrorMessage.Append("Invalid Application Type | ");
                                            bValid = false;
                                            bValidIPOCategoryCode = false;
                                        }
                                        if ((strBidType == "C") && (!objSpIPO.IPODetails.QIBCutOff))
                                        {
                                            strBuilderErrorMessage.Append("Invalid Application Type | ");
                                            bValid = false;
                                            bValidIPOCategoryCode = false;
                                        }
                                        if ((strBidType == "P") && (!objSpIPO.IPODetails.QIBPartial))
                                        {
                                            strBuilderErrorMessage.Append("Invalid Application Type | ");
                                            bValid = false;
                                            bValidIPOCategoryCode = false;
                                        }
                                    }
                                    // Employee Category
                                    if (strIPOCategoryCode == "E")
                                    {
                                        if ((strBidType == "M") && (!objSpIPO.IPODetails.EMPManual))
                                        {
                                            strBuilderErrorMessage.Append("Invalid Application Type | ");
                                            bValid = false;
                                            bValidIPOCategoryCode = false;
                                        }
                                        if ((strBidType == "C") && (!objSpIPO.IPODetails.EMPCutOff))
                                        {
                                            strBuilderErrorMessage.Append("Invalid Application Type | ");
                                            bValid = false;
                                            bValidIPOCategoryCode = false;
                                        }
                                        if ((strBidType == "P") && (!objSpIPO.IPODetails.EMPPartial))
                                        {
                                            strBuilderErrorMessage.Append("Invalid Application Type | ");
                                            bValid = false;
                                            bValidIPOCategoryCode = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // For any other IPOType only application type M is accepted,
                                    // whatever the category.
                                    if (strBidType == "C" || strBidType == "P")
                                    {
                                        strBuilderErrorMessage.Append("For Fixed IPO/FPO Type only Manual Application type is allowed | ");
                                        bValid = false;
                                        bValidIPOCategoryCode = false;
                                    }
                                }
                            }
                        }

                        // Quantity and price checks need a valid category and application type,
                        // because the price rules below depend on both.
                        if ((bValidIPOCategoryCode) && (bValidApplicationType) && (bValid))
                        {
                            // Quantity 1 is required. It may have at most seven characters, so the
                            // highest accepted value is 9999999, and it must not be zero. For
                            // example, "0005" passes, "0" fails the zero rule, and "00000000"
                            // fails both the length and the zero rule.
                            if (strQuantity1.Length == 0)
                            {
                                strBuilderErrorMessage.Append("Qty1(Lot) for Bid1 is not provided| ");
                                bValid = false;
                                bValFlag = false;
                            }
                            else if (strQuantity1.Length > 0)
                            {
                                bIsNumeric_Qty1 = GenericMethods.IsNumeric(strQuantity1);
                                if (!bIsNumeric_Qty1)
                                {
                                    strBuilderErrorMessage.Append("Qty1(Lot) not in valid format.Should be numeric only with out decimal character | ");
                                    bValid = false;
                                    bValFlag = false;
                                }
                                else if (strQuantity1.Length > 7)
                                {
                                    strBuilderErrorMessage.Append("Qty1(Lot) should be less than or equal to 9999999 | ");
                                    bValid = false;
                                    bValFlag = false;
                                }
                                // The zero test runs even after a format failure. A value that
                                // cannot be converted throws, and the empty catch skips it because
                                // the format message is already recorded.
                                try
                                {
                                    if (Convert.ToDouble(strQuantity1) == 0)
                                    {
                                        strBuilderErrorMessage.Append("Invalid Qty1(Lot) | ");
                                        bValid = false;
                                        bValFlag = false;
                                    }
                                }
                                catch { }
                            }

                            // Price 1 is required and must pass IsPrice. Then the part before the
                            // point may have at most six characters and the part after it at most
                            // two. For example, "123456.75" passes, while "1234567" and "12.345"
                            // fail.
                            if (strPrice1.Length == 0)
                            {
                                strBuilderErrorMessage.Append("Price1 for Bid1 is not provided| ");
                                bValid = false;
                                bValFlag = false;
                            }
                            else if (strPrice1.Length > 0)
                            {
                                bIsPrice_Price1 = GenericMethods.IsPrice(strPrice1, false);
                                if (!bIsPrice_Price1)
                                {
                                    strBuilderErrorMessage.Append("Price1 not in valid format | ");
                                    bValid = false;
                                    bValFlag = false;
                                }
                                else
                                {
                                    // Split on '.' gives the whole-rupee digits first; any
                                    // fraction comes second.
                                    if (strPrice1.Split('.')[0].Length > 6)
                                    {
                                        strBuilderErrorMessage.Append("Price1 can be max 6 characters long | ");
                                        bValid = false;
                                        bValFlag = false;
                                    }

                                    if (strPrice1.Split('.').Length > 1)
                                    {
                                        if (strPrice1.Split('.')[1].Length > 2)
                                        {
                                            strBuilderErrorMessage.Append("Price1 should be with two decimal digits | ");
                                            bValid = false;
                                            bValFlag = false;
                                        }
                                    }
                                }

                                // The fixed-price rules below run only while the row is still
                                // fully valid, so they compare a well-formed price.
                                if (bValid)
                                {
                                    if (objIPO.IPOType == 1) //For Book Building
                                    {

                                        if (strBidType == "C")
                                        {
                                            if (strIPOCategoryCode == "R")
                                            {
                                                if (Convert.ToDouble(strPrice1) != objSpIPO.IPODetails.RetCapPrice)
                                                {
                                                    strBuilderErrorMessage.Append("Price1 should be equal to Cap Price in case of Cut-Off | ");
                                                    bValid = false;
                                                    bValFlag = false;
                                                }
                                            }

                                            if (strIPOCategoryCode == "H")
                                            {
                                                if (Convert.ToDouble(strPrice1) != objSpIPO.IPODetails.NIBCapPrice)
                                                {
                                                    strBuilderErrorMessage.Append("Price1 should be equal to Cap Price in case of Cut-Off | ");
                                                    bValid = false;
                                                    bValFlag = false;
                                                }
                                            }

                                            if (strIPOCategoryCode == "Q")
                                            {
                                                if (Convert.ToDouble(strPrice1) != objSpIPO.IPODetails.QIBCapPrice)
                                                {
                                                    strBuilderErrorMessage.Append("Price1 should be equal to Cap Price in case of Cut-Off | ");
                                                    bValid = false;
                                                    bValFlag = false;
                                                }
                                            }

                                            if (strIPOCategoryCode == "E")
                                            {
                                                if (Convert.ToDouble(strPrice1) != objSpIPO.IPODetails.EmpCapPrice)
                                                {
                                                    strBuilderErrorMessage.Append("Price1 should be equal to Cap Price in case of Cut-Off | ");
                                                    bValid = false;
                                                    bValFlag = false;
                                                }
                                            }
                                        }
                                        else if (strBidType == "P")
                                        {
                                            if (strIPOCategoryCode == "R")
                                            {
                                                if (Convert.ToDouble(strPrice1) != objSpIPO.IPODetails.RetPartialPrice)
                                                {
                                                    strBuilderErrorMessage.Append("Price1 should be equal to Partial Price in case of Partial | ");
                                                    bValid = false;
                                                    bValFlag = false;
                                                }
                                            }

                                            if (strIPOCategoryCode == "H")
                                            {
                                                if (Convert.ToDouble(strPrice1) != objSpIPO.IPODetails.NIBPartialPrice)
                                                {
                                                    strBuilderErrorMessage.Append("Price1 should be equal to Partial Price in case of Partial | ");
                                                    bValid = false;
                                                    bValFlag = false;
                                                }
                                            }

                                            if (strIPOCategoryCode == "Q")
                                            {
                                                if (Convert.ToDouble(strPrice1) != objSpIPO.IPODetails.QIBPartialPrice)
                                                {
                                                    strBuilderErrorMessage.Append("Price1 should be equal to Partial Price in case of Partial | ");
                                                    bValid = false;
                                                    bValFlag = false;
                                                }
                                            }
                                            if (strIPOCategoryCode == "E")
                                            {
                                                if (Convert.ToDouble(strPrice1) != objSpIPO.IPODetails.EMPPartialPrice)
                                                {
                                                    strBuilderErrorMessage.Append("Price1 should be equal to Partial Price in case of Partial | ");
                                                    bValid = false;
                                                    bValFlag = false;
                                                }
                                            }
                                        }
                                    }
                                    else //For Fixed
                                    {
                                        if (strIPOCategoryCode == "R")
                                        {
                                            if (Convert.ToDouble(strPrice1) != objSpIPO.IPODetails.RetCapPrice)
                                            {
                                                strBuilderErrorMessage.Append("Price1 should be equal to Floor/Cap Price in case of Fixed IPO/FPO | ");
                                                bValid = false;
                                                bValFlag = false;
                                            }
                                        }

                                        if (strIPOCategoryCode == "H")
                                        {
                                            if (Convert.ToDouble(strPrice1) != objSpIPO.IPODetails.NIBCapPrice)
                                            {
                                                strBuilderErrorMessage.Append("Price1 should be equal to Floor/Cap Price in case of Fixed IPO/FPO | ");
                                                bValid = false;
                                                bValFlag = false;
                                            }
                                        }

                                        if (strIPOCategoryCode == "Q")
                                        {
                                            if (Convert.ToDouble(strPrice1) != objSpIPO.IPODetails.QIBCapPrice)
                                            {
                                                strBuilderErrorMessage.Append("Price1 should be equal to Floor/Cap Price in case of Fixed IPO/FPO | ");
                                                bValid = false;
                                                bValFlag = false;
                                            }
                                        }
                                        if (strIPOCategoryCode == "E")
                                        {
                                            if (Convert.ToDouble(strPrice1) != objSpIPO.IPODetails.EmpCapPrice)
                                            {
                                                strBuilderErrorMessage.Append("Price1 should be equal to Floor/Cap Price in case of Fixed IPO/FPO | ");
                                                bValid = false;
                                                bValFlag = false;
                                            }
                                        }
                                    }
                                }
                            }

                            // Second and third bids are allowed only for book building with
                            // application type M. Every other combination requires bids 2 and 3 to
                            // be blank.
                            if ((objIPO.IPOType == 1) && (strBidType == "M")) //For Book Building
                            {
                                if ((strQuantity2.Length == 0) && ((strPrice2.Length > 0) && GenericMethods.IsPrice(strPrice2, false) && (Convert.ToDouble(strPrice2) > 0)))
                                {
                                    strBuilderErrorMessage.Append("Qty2(Lot) for Bid2 is not provided| ");
                                    bValid = false;
                                    bValFlag = false;
                                }
                                else if (strQuantity2.Length > 0)
                                {
                                    bIsNumeric_Qty2 = GenericMethods.IsNumeric(strQuantity2);
                                    if (!bIsNumeric_Qty2)
                                    {
                                        strBuilderErrorMessage.Append("Qty2(Lot) not in valid format.Should be numeric only with out decimal character | ");
                                        bValid = false;
                                        bValFlag = false;
                                    }
                                    else if (strQuantity2.Length > 7)
                                    {
                                        strBuilderErrorMessage.Append("Qty2(Lot) should be less than or equal to 9999999 | ");
                                        bValid = false;
                                        bValFlag = false;
                                    }
                                    try
                                    {
                                        if (Convert.ToDouble(strQuantity2) == 0)
                                        {
                                            strBuilderErrorMessage.Append("Invalid Qty2(Lot) | ");
                                            bValid = false;
                                            bValFlag = false;
                                        }
                                    }
                                    catch { }
                                }

                                // Bid 3 repeats the bid 2 rules for its own quantity and price.
                                if ((strQuantity3.Length == 0) && ((strPrice3.Length > 0) && GenericMethods.IsPrice(strPrice3, false) && (Convert.ToDouble(strPrice3) > 0)))
                                {
                                    strBuilderErrorMessage.Append("Qty3(Lot) for Bid3 is not provided| ");
                                    bValid = false;
                                    bValFlag = false;
                                }
                                else if (strQuantity3.Length > 0)
                                {
                                    bIsNumeric_Qty3 = GenericMethods.IsNumeric(strQuantity3);
                                    if (!bIsNumeric_Qty3)
                                    {
                                        strBuilderErrorMessage.Append("Qty3(Lot) not in valid format.Should be numeric only with out decimal character | ");
                                        bValid = false;
                                        bValFlag = false;
                                    }
                                    else if (strQuantity3.Length > 7)
                                    {
                                        strBuilderErrorMessage.Append("Qty3(Lot) should be less than or equal to 9999999 | ");
                                        bValid = false;
                                        bValFlag = false;
                                    }
                                    try
                                    {
                                        if (Convert.ToDouble(strQuantity3) == 0)
                                        {
                                            strBuilderErrorMessage.Append("Invalid Qty3(Lot) | ");
                                            bValid = false;
                                            bValFlag = false;
                                        }
                                    }
                                    catch { }
                                }

                                // A quantity 2 with no price is an error only when the quantity is
                                // numeric and above zero. Convert.ToInt64 is reached only after
                                // IsNumeric passed.
                                if ((strQuantity2.Length > 0) && (strPrice2.Length == 0) && bIsNumeric_Qty2 && (Convert.ToInt64(strQuantity2) > 0))
                                {
                                    strBuilderErrorMessage.Append("Price2(Lot) for Bid2 is not provided| ");
                                    bValid = false;
                                    bValFlag = false;
                                }
                                else if (strPrice2.Length > 0)
                                {
                                    bIsPrice_Price2 = GenericMethods.IsPrice(strPrice2, false);
                                    if (!bIsPrice_Price2)
                                    {
                                        strBuilderErrorMessage.Append("Price2 not in valid format | ");
                                        bValid = false;
                                        bValFlag = false;
                                    }
                                    else
                                    {
                                        if (strPrice2.Split('.')[0].Length > 6)
                                        {
                                            strBuilderErrorMessage.Append("Price2 can be max 6 characters long | ");
                                            bValid = false;
                                            bValFlag = false;
                                        }

                                        if (strPrice2.Split('.').Length > 1)
                                        {
                                            if (strPrice2.Split('.')[1].Length > 2)
                                            {
                                                strBuilderErrorMessage.Append("Price2 should be with two decimal digits | ");
                                                bValid = false;
                                                bValFlag = false;
                                            }
                                        }
                                    }
                                }

                                if ((strQuantity3.Length > 0) && (strPrice3.Length == 0) && bIsNumeric_Qty3 && (Convert.ToInt64(strQuantity3) > 0))
                                {
                                    strBuilderErrorMessage.Append("Price3(Lot) for Bid3 is not provided| ");
                                    bValid = false;
                                    bValFlag = false;
                                }
                                else if (strPrice3.Length > 0)
                                {
                                    bIsPrice_Price3 = GenericMethods.IsPrice(strPrice3, false);
                                    if (!bIsPrice_Price3)
                                    {
                                        strBuilderErrorMessage.Append("Price3 not in valid format | ");
                                        bValid = false;
                                        bValFlag = false;
                                    }
                                    else
                                    {
                                        if (strPrice3.Split('.')[0].Length > 6)
                                        {
                                            strBuilderErrorMessage.Append("Price3 can be max 6 characters long | ");
                                            bValid = false;
                                            bValFlag = false;
                                        }

                                        if (strPrice3.Split('.').Length > 1)
                                        {
                                            if (strPrice3.Split('.')[1].Length > 2)
                                            {
                                                strBuilderErrorMessage.Append("Price3 should be with two decimal digits | ");
                                                bValid = false;
                                                bValFlag = false;
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // Here bids 2 and 3 must be empty. For example, a cut-off row with
                                // Qty2 "1" gets "Qty2(Lot) should be blank".
                                if (strQuantity2.Length > 0)
                                {
                                    strBuilderErrorMessage.Append("Qty2(Lot) should be blank | ");
                                    bValid = false;
                                    bValFlag = false;
                                }

                                if (strPrice2.Length > 0)
                                {
                                    strBuilderErrorMessage.Append("Price2 should be blank | ");
                                    bValid = false;
                                    bValFlag = false;
                                }

                                if (strQuantity3.Length > 0)
                                {
                                    strBuilderErrorMessage.Append("Qty3(Lot) should be blank | ");
                                    bValid = false;
                                    bValFlag = false;
                                }

                                if (strPrice3.Length > 0)
                                {
                                    strBuilderErrorMessage.Append("Price3 should be blank | ");
                                    bValid = false;
                                    bValFlag = false;
                                }
                            }

                            // The lot limits are checked only when no quantity or price format
                            // check failed, so every non-empty quantity here converts.
                            if ((bValid) && (bValFlag))
                            {
                                // Any given quantity below the IPO's minimum lots fails the row
                                // with a single message. For example, with MinLotQty 2, a Qty2 of
                                // "1" fails even when quantity 1 is 5.
                                if (((strQuantity1.Length > 0) && (Convert.ToInt64(strQuantity1) < Convert.ToInt32(objIPO.MinLotQty.ToString()))) || ((strQuantity2.Length > 0) && (Convert.ToInt64(strQuantity2) < Convert.ToInt32(objIPO.MinLotQty.ToString()))) || ((strQuantity3.Length > 0) && (Convert.ToInt64(strQuantity3) < Convert.ToInt32(objIPO.MinLotQty.ToString()))))
                                {
                                    strBuilderErrorMessage.Append("Min Lot for Bid is" + objIPO.MinLotQty + "| ");
                                    bValid = false;
                                }

                                // The maximum lots per bid for the category. A value of zero or
                                // less means no maximum is enforced.
                                int intMaxBidQty = 0;
                                if (strIPOCategoryCode == "R")
                                    intMaxBidQty = Convert.ToInt32(objSpIPO.IPODetails.RetailMaxBidQty);
                                else if (strIPOCategoryCode == "H")
                                    intMaxBidQty = Convert.ToInt32(objSpIPO.IPODetails.NIBMaxBidQty);
                                else if (strIPOCategoryCode == "Q")
                                    intMaxBidQty = Convert.ToInt32(objSpIPO.IPODetails.QIBMaxBidQty);
                                else if (strIPOCategoryCode == "E")
                                    intMaxBidQty = Convert.ToInt32(objSpIPO.IPODetails.EMPMaxBidQty);

                                if (intMaxBidQty > 0)
                                {
                                    // Quantity 1 is always present here, so it is converted
                                    // without a length test. Each bid is tested on its own: with a
                                    // maximum of 10 and quantities 8 and 12, only bid 2 fails.
                                    if (Convert.ToInt64(strQuantity1) > intMaxBidQty)
                                    {
                                        strBuilderErrorMessage.Append("Qty1(Lot) should be less than or equal to the Max Qty(Lot) " + intMaxBidQty + "| ");
                                        bValid = false;
                                    }

                                    if ((strQuantity2.Length > 0) && (Convert.ToInt64(strQuantity2) > intMaxBidQty))
                                    {
                                        strBuilderErrorMessage.Append("Qty2(Lot) should be less than or equal to the Max Qty(Lot) " + intMaxBidQty + "| ");
                                        bValid = false;
                                    }

                                    if ((strQuantity3.Length > 0) && (Convert.ToInt64(strQuantity3) > intMaxBidQty))
                                    {
                                        strBuilderErrorMessage.Append("Qty3(Lot) should be less than or equal to the Max Qty(Lot) " + intMaxBidQty + "| ");
                                        bValid = false;
                                    }
                                }
                            }

                            // Dates and the price band are checked only after all the quantity
                            // rules passed.
                            if (bValid)
                            {
                                double dblFloorPrice = 0;
                                double dblCapPrice = 0;

                                // Both dates default to now and are overwritten for each category.
                                // The category is already known to be valid here.
                                DateTime dtStartDate = DateTime.Now;
                                DateTime dtEndDate = DateTime.Now;

                                if (strIPOCategoryCode == "R")
                                {
                                    dblFloorPrice = Convert.ToDouble(objSpIPO.IPODetails.RetFloorPrice);
                                    dblCapPrice = Convert.ToDouble(objSpIPO.IPODetails.RetCapPrice);
                                    dtStartDate = objSpIPO.IPODetails.RetStartDate;
                                    dtEndDate = objSpIPO.IPODetails.RetEndDate;
                                }

                                if (strIPOCategoryCode == "H")
                                {
                                    dblFloorPrice = Convert.ToDouble(objSpIPO.IPODetails.NIBFloorPrice);
                                    dblCapPrice  = Convert.ToDouble(objSpIPO.IPODetails.NIBCapPrice);

                                    dtStartDate = objSpIPO.IPODetails.NIBStartDate;
                                    dtEndDate = objSpIPO.IPODetails.NIBEndDate;
                                }

                                if (strIPOCategoryCode == "Q")
                                {
                                    dblFloorPrice = Convert.ToDouble(objSpIPO.IPODetails.QIBFloorPrice);
                                    dblCapPrice = Convert.ToDouble(objSpIPO.IPODetails.QIBCapPrice);

                                    dtStartDate = objSpIPO.IPODetails.QIBStartDate;
                                    dtEndDate = objSpIPO.IPODetails.QIBEndDate;
                                }

                                if (strIPOCategoryCode == "E")
                                {
                                    dblFloorPrice = Convert.ToDouble(objSpIPO.IPODetails.EmpFloorPrice);
                                    dblCapPrice = Convert.ToDouble(objSpIPO.IPODetails.EmpCapPrice);

                                    dtStartDate = objSpIPO.IPODetails.EMPStartDate;
                                    dtEndDate = objSpIPO.IPODetails.EMPEndDate;
                                }

                                // The bidding window is tested against the server clock at the
                                // time of validation. A bid before the category's start or after
                                // its end fails.
                                if (dtStartDate > DateTime.Now)
                                {
                                    strBuilderErrorMessage.Append("Bid can be submitted only on or after the Start date  | ");
                                    bValid = false;
                                }

                                if (dtEndDate < DateTime.Now)
                                {
                                    strBuilderErrorMessage.Append("Offer has expired for the given Category  | ");
                                    bValid = false;
                                }

                                // The price band is checked only while the window is open.
                                if (bValid)
                                {
                                    // A price below the floor fails unless the application type is
                                    // P, so partial bids may go under the floor. Any price above
                                    // the cap fails. For example, with floor 100 and cap 110, a
                                    // price of 99 fails for M and passes for P, and 111 fails for
                                    // both.
                                    if ((Convert.ToDouble(strPrice1) < dblFloorPrice) && ((Convert.ToDouble(strPrice1) != dblFloorPrice) && (strBidType != "P")))
                                    {
                                        strBuilderErrorMessage.Append("Price 1(Rs.) Per share should be greater than or equal to " + dblFloorPrice + "| ");
                                        bValid = false;
                                    }
                                    else if (Convert.ToDouble(strPrice1) > dblCapPrice)
                                    {
                                        strBuilderErrorMessage.Append("Price 1(Rs.) Per share should be less than or equal to " + dblCapPrice + "| ");
                                        bValid = false;
                                    }

                                    // The tick rule is checked in whole hundredths: Math.Round
                                    // turns both the price and the tick into integers before
                                    // taking the remainder. With tick 0.05, price 101.50 gives
                                    // 10150 % 5 = 0 and passes, while 101.53 gives 10153 % 5 = 3
                                    // and fails. A tick of 0 makes the remainder NaN, so every
                                    // positive price fails.
                                    if ((Convert.ToDouble(strPrice1) > 0) && (!((Math.Round(Convert.ToDouble(strPrice1) * 100) % Math.Round(Convert.ToDouble(objIPO.TickSize * 100))) == 0)))
                                    {
                                        strBuilderErrorMessage.Append("Price 1(Rs.) should be in mulitiples of Tick size " + objIPO.TickSize + "| ");
                                        bValid = false;
                                    }

                                    // Bids 2 and 3 get the same band and tick rules, but only when
                                    // both their quantity and price are given.
                                    if ((strQuantity2.Length > 0) && (strPrice2.Length > 0))
                                    {
                                        if ((Convert.ToDouble(strPrice2) < dblFloorPrice) && ((Convert.ToDouble(strPrice2) != dblFloorPrice) && (strBidType != "P")))
                                        {
                                            strBuilderErrorMessage.Append("Price 2(Rs.) Per share should be greater than " + dblFloorPrice + "| ");
                                            bValid = false;
                                        }
                                        else if (Convert.ToDouble(strPrice2) > dblCapPrice)
                                        {
                                            strBuilderErrorMessage.Append("Price 2(Rs.) Per share should be less than " + dblCapPrice + "| ");
                                            bValid = false;
                                        }

                                        if ((Convert.ToDouble(strPrice2) > 0) && (!((Math.Round(Convert.ToDouble(strPrice2) * 100) % Math.Round(Convert.ToDouble(objIPO.TickSize * 100))) == 0)))
                                        {
                                            strBuilderErrorMessage.Append("Price 2(Rs.) should be in mulitiples of Tick size " + objIPO.TickSize + "| ");
                                            bValid = false;
                                        }
                                    }

                                    if ((strQuantity3.Length > 0) && (strPrice3.Length > 0))
                                    {
                                        if ((Convert.ToDouble(strPrice3) < dblFloorPrice) && ((Convert.ToDouble(strPrice3) != dblFloorPrice) && (strBidType != "P")))
                                        {
                                            strBuilderErrorMessage.Append("Price 3(Rs.) Per share should be greater than " + dblFloorPrice + "| ");
                                            bValid = false;
                                        }
                                        else if (Convert.ToDouble(strPrice3) > dblCapPrice)
                                        {
                                            strBuilderErrorMessage.Append("Price 3(Rs.) Per share should be less than " + dblCapPrice + "| ");
                                            bValid = false;
                                        }

                                        if ((Convert.ToDouble(strPrice3) > 0) && (!((Math.Round(Convert.ToDouble(strPrice3) * 100) % Math.Round(Convert.ToDouble(objIPO.TickSize * 100))) == 0)))
                                        {
                                            strBuilderErrorMessage.Append("Price 3(Rs.) should be in mulitiples of Tick size " + objIPO.TickSize + "| ");
                                            bValid = false;
                                        }
                                    }
                                }
                            }
                            // The amount limits use the "gross|payable" pair CalculateBidValue
                            // returns for each bid. An absent bid yields "0|0".
                            if (bValid)
                            {
                                string strBidAmt1 = CalculateBidValue(strQuantity1, strPrice1, strIPOCategoryCode, objIPO, objSpIPO);
                                string strBidAmt2 = CalculateBidValue(strQuantity2, strPrice2, strIPOCategoryCode, objIPO, objSpIPO);
                                string strBidAmt3 = CalculateBidValue(strQuantity3, strPrice3, strIPOCategoryCode, objIPO, objSpIPO);


                                // Stores the gross amounts in rupees in the shared fields.
                                // SubmitOrder recomputes them for the row it saves.
                                dblAmt1 = Convert.ToDouble(strBidAmt1.Split('|')[0]);
                                dblAmt2 = Convert.ToDouble(strBidAmt2.Split('|')[0]);
                                dblAmt3 = Convert.ToDouble(strBidAmt3.Split('|')[0]);

                                // Retail compares the payable part, after discount, with
                                // MaxRetailAmount. For example, 2 lots with a market lot of 50 at
                                // price 100 and a 5 percent discount give "10000|9500", and 9500
                                // is the value tested.
                                if (strIPOCategoryCode == "R")
                                {
                                    double dblRetailMaxBidAmount = Convert.ToDouble(objSpIPO.IPODetails.MaxRetailAmount);

                                    if (Convert.ToDouble(strBidAmt1.Split('|')[1]) > dblRetailMaxBidAmount)
                                    {
                                        strBuilderErrorMessage.Append("Payable Amount1 should be less than " + dblRetailMaxBidAmount + "| ");
                                        bValid = false;
                                    }

                                    // Bids 2 and 3 count only when they have a quantity and a
                                    // positive price.
                                    if ((strQuantity2.Length > 0) && (strPrice2.Length > 0) && (Convert.ToDouble(strPrice2) > 0))
                                    {
                                        if (Convert.ToDouble(strBidAmt2.Split('|')[1]) > dblRetailMaxBidAmount)
                                        {
                                            strBuilderErrorMessage.Append("Payable Amount2 should be less than " + dblRetailMaxBidAmount + "| ");
                                            bValid = false;
                                        }
                                    }

                                    if ((strQuantity3.Length > 0) && (strPrice3.Length > 0) && (Convert.ToDouble(strPrice3) > 0))
                                    {
                                        if (Convert.ToDouble(strBidAmt3.Split('|')[1]) > dblRetailMaxBidAmount)
                                        {
                                            strBuilderErrorMessage.Append("Payable Amount3 should be less than " + dblRetailMaxBidAmount + "| ");
                                            bValid = false;
                                        }
                                    }
                                }

                                // H and Q compare the gross part, before discount, with their
                                // minimum amounts.
                                if (strIPOCategoryCode == "H")
                                {
                                    double dblNIBMinBidAmount = Convert.ToDouble(objSpIPO.IPODetails.MinNIBAmount);

                                    if (Convert.ToDouble(strBidAmt1.Split('|')[0]) < dblNIBMinBidAmount)
                                    {
                                        strBuilderErrorMessage.Append("Payable Amount1 should be greater than " + dblNIBMinBidAmount + "| ");
                                        bValid = false;
                                    }

                                    // The presence test keeps an absent bid's zero amount from
                                    // failing the minimum.
                                    if ((strQuantity2.Length > 0) && (strPrice2.Length > 0) && (Convert.ToDouble(strPrice2) > 0))
                                    {
                                        if (Convert.ToDouble(strBidAmt2.Split('|')[0]) < dblNIBMinBidAmount)
                                        {
                                            strBuilderErrorMessage.Append("Payable Amount2 should be greater than " + dblNIBMinBidAmount + "| ");
                                            bValid = false;
                                        }
                                    }

                                    if ((strQuantity3.Length > 0) && (strPrice3.Length > 0) && (Convert.ToDouble(strPrice3) > 0))
                                    {
                                        if (Convert.ToDouble(strBidAmt3.Split('|')[0]) < dblNIBMinBidAmount)
                                        {
                                            strBuilderErrorMessage.Append("Payable Amount3 should be greater than " + dblNIBMinBidAmount + "| ");
                                            bValid = false;
                                        }
                                    }
                                }

                                if (strIPOCategoryCode == "Q")
                                {
                                    double dblQIBMinBidAmount = Convert.ToDouble(objSpIPO.IPODetails.MinQIBAmount);

                                    if (Convert.ToDouble(strBidAmt1.Split('|')[0]) < dblQIBMinBidAmount)
                                    {
                                        strBuilderErrorMessage.Append("Payable Amount1 should be greater than " + dblQIBMinBidAmount + "| ");
                                        bValid = false;
                                    }

                                    if ((strQuantity2.Length > 0) && (strPrice2.Length > 0) && (Convert.ToDouble(strPrice2) > 0))
                                    {
                                        if (Convert.ToDouble(strBidAmt2.Split('|')[0]) < dblQIBMinBidAmount)
                                        {
                                            strBuilderErrorMessage.Append("Payable Amount2 should be greater than " + dblQIBMinBidAmount + "| ");
                                            bValid = false;
                                        }
                                    }

                                    if ((strQuantity3.Length > 0) && (strPrice3.Length > 0) && (Convert.ToDouble(strPrice3) > 0))
                                    {
                                        if (Convert.ToDouble(strBidAmt3.Split('|')[0]) < dblQIBMinBidAmount)
                                        {
                                            strBuilderErrorMessage.Append("Payable Amount3 should be greater than " + dblQIBMinBidAmount + "| ");
                                            bValid = false;
                                        }
                                    }
                                }

                                // Employee Category
                                if (strIPOCategoryCode == "E")
                                {
                                    double dblEmpMaxBidAmount = Convert.ToDouble(objSpIPO.IPODetails.MaxEMPAmount);

                                    if (Convert.ToDouble(strBidAmt1.Split('|')[0]) > dblEmpMaxBidAmount)
                                    {
                                        strBuilderErrorMessage.Append("Payable Amount1 should be less than " + dblEmpMaxBidAmount + "| ");
                                        bValid = false;
                                    }

                                    if ((strQuantity2.Length > 0) && (strPrice2.Length > 0) && (Convert.ToDouble(strPrice2) > 0))
                                    {
                                        if (Convert.ToDouble(strBidAmt2.Split('|')[0]) > dblEmpMaxBidAmount)
                                        {
                                            strBuilderErrorMessage.Append("Payable Amount2 should be less than " + dblEmpMaxBidAmount + "| ");
                                            bValid = false;
                                        }
                                    }

                                    if ((strQuantity3.Length > 0) && (strPrice3.Length > 0) && (Convert.ToDouble(strPrice3) > 0))
                                    {
                                        if (Convert.ToDouble(strBidAmt3.Split('|')[0]) > dblEmpMaxBidAmount)
                                        {
                                            strBuilderErrorMessage.Append("Payable Amount3 should be less than " + dblEmpMaxBidAmount + "| ");
                                            bValid = false;
                                        }
                                    }
                                }
                            }
                        }

                        // Cheque mode needs a number, a date and a bank id. Every other mode needs
                        // all four cheque fields blank.
                        if (strPaymentMode == Convert.ToInt32(GenericConfigManager.PAYMENTMODE.CHEQUE).ToString())
                        {
                            // The cheque number is required, must be numeric and may have at most
                            // six characters. Both messages can appear together.
                            if (strChequeNo.Length == 0)
                            {
                                strBuilderErrorMessage.Append("Cheque No is not provided| ");
                                bValid = false;
                            }
                            else if (strChequeNo.Length > 0)
                            {
                                if (!GenericMethods.IsNumeric(strChequeNo))
                                {
                                    strBuilderErrorMessage.Append("Cheque No should be numeric | ");
                                    bValid = false;
                                }

                                if (strChequeNo.Length > 6)
                                {
                                    strBuilderErrorMessage.Append("Cheque No should not be more than 6 digit | ");
                                    bValid = false;
                                }
                            }

                            if (strChequeDate.Length == 0)
                            {
                                strBuilderErrorMessage.Append("Cheque Date is not provided| ");
                                bValid = false;
                            }
                            else if (strChequeDate.Length > 0)
                            {

                                // The date text must be exactly ten characters and pass IsDate. A
                                // text of the wrong length gets only the length message.
                                if (strChequeDate.Length != 10)
                                {
                                    strBuilderErrorMessage.Append("Cheque date is not in DD/MM/YYYY format | ");
                                    bValid = false;
                                }
                                else if (!GenericMethods.IsDate(strChequeDate))
                                {
                                    strBuilderErrorMessage.Append("Cheque Date is not in DD/MM/YYYY format | ");
                                    bValid = false;
                                }
                            }

                            // The bank id must be 1 to 20 characters long and must exist as
                            // sBankId in the caller's BankList table.
                            if (strChequeDrawnBranch.Length == 0)
                            {
                                strBuilderErrorMessage.Append("Bank Id is not provided| ");
                                bValid = false;
                            }

                            else if (strChequeDrawnBranch.Length > 0)
                            {
                                if (strChequeDrawnBranch.Length > 20)
                                {
                                    strBuilderErrorMessage.Append("Bank Id should be more than 20 characters | ");
                                    bValid = false;
                                }
                                else
                                {
                                    dvBank.RowFilter = "sBankId = '" + strChequeDrawnBranch + "'";

                                    if (dvBank.ToTable().Rows.Count == 0)
                                    {
                                        strBuilderErrorMessage.Append("Bank Id does not exist | ");
                                        bValid = false;
                                    }
                                }
                            }

                            // MICR is optional. When given, it must be numeric and at most nine
                            // characters long.
                            if (strChequeMICRNo.Length > 0)
                            {
                                bIsNumeric_Qty1 = GenericMethods.IsNumeric(strChequeMICRNo);
                                if (!bIsNumeric_Qty1)
                                {
                                    strBuilderErrorMessage.Append("MICR No is not in valid format.Should be numeric only | ");
                                    bValid = false;
                                }
                                else if (strChequeMICRNo.Length > 9)
                                {
                                    strBuilderErrorMessage.Append("MICR No should be of less than 9 digit | ");
                                    bValid = false;
                                }
                            }
                        }
                        else
                        {
                            // Any cheque value in a non-cheque mode fails the row, even a row
                            // where only MICRNo is filled.
                            if (((strChequeNo.Length > 0) || (strChequeDate.Length > 0) || (strChequeDrawnBranch.Length > 0)) || (strChequeMICRNo.Length > 0))
                            {
                                strBuilderErrorMessage.Append("Cheque Details should be blank in case of Payment Gateway or ASBA as Payment Mode | ");
                                bValid = false;
                            }
                        }

                        // ASBA mode requires a mapping type of 0, 1 or 2, location and bank codes
                        // of at most six alphanumeric characters, an optional alphanumeric branch
                        // of at most 30 characters, and an account number of at most 20.
                        if (strPaymentMode == Convert.ToInt32(GenericConfigManager.PAYMENTMODE.ASBA).ToString())
                        {
                            if (!(strMappingType.Trim().Equals("0") ||
                                    strMappingType.Trim().Equals("1") ||
                                    strMappingType.Trim().Equals("2")))
                            {
                                strBuilderErrorMessage.Append("Mapping Type provided is Incorrect| ");
                                bValid = false;
                            }

                            // The location and bank codes are each checked for characters and for
                            // length, so one code can add two messages.
                            if (strASBALocationCode.Length == 0)
                            {
                                strBuilderErrorMessage.Append("ASBA Location Code is not provided| ");
                                bValid = false;
                            }
                            else if (strASBALocationCode.Length > 0)
                            {
                                if (!GenericMethods.IsAlphaAndNumeric(strASBALocationCode))
                                {
                                    strBuilderErrorMessage.Append("ASBA Location Code should contain only alphanumeric characters | ");
                                    bValid = false;
                                }
                                
                                if (strASBALocationCode.Length > 6)
                                {
                                    strBuilderErrorMessage.Append("ASBA Location Code should not be more than 6 digit | ");
                                    bValid = false;
                                }
                            }

                            if (strASBABankCode.Length == 0)
                            {
                                strBuilderErrorMessage.Append("ASBA Bank Code is not provided| ");
                                bValid = false;
                            }
                            else if (strASBABankCode.Length > 0)
                            {
                                if (!GenericMethods.IsAlphaAndNumeric(strASBABankCode))
                                {
                                    strBuilderErrorMessage.Append("ASBA Bank Code should contain only alphanumeric characters | ");
                                    bValid = false;
                                }

                                if (strASBABankCode.Length > 6)
                                {
                                    strBuilderErrorMessage.Append("ASBA Bank Code should not be more than 6 digit | ");
                                    bValid = false;
                                }
                            }

                            if (strASBABankBranch.Length > 0)
                            {
                                if (!GenericMethods.IsAlphaAndNumeric(strASBABankBranch))
                                {
                                    strBuilderErrorMessage.Append("ASBA Bank Branch should contain only alphanumeric characters | ");
                                    bValid = false;
                                }
                                if (strASBABankBranch.Length > 30)
                                {
                                    strBuilderErrorMessage.Append("ASBA Bank Branch should not be more than 30 digit | ");
                                    bValid = false;
                                }
                            }

                            // The account number checks stop at the first failure, so this field
                            // adds at most one message.
                            if (strAccountNumber.Length == 0)
                            {
                                strBuilderErrorMessage.Append("Account Number is not provided| ");
                                bValid = false;
                            }
                            else if (!GenericMethods.IsAlphaAndNumeric(strAccountNumber))
                            {
                                strBuilderErrorMessage.Append("Account Number should be contain only alphanumeric characters | ");
                                bValid = false;
                            }
                            else if (strAccountNumber.Length > 20)
                            {
                                strBuilderErrorMessage.Append("Account Number should not be more than 20 digit | ");
                                bValid = false;
                            }

                            // The database lookup runs only when every rule so far passed. No data
                            // returned, or a RetVal that is not true, fails the row.
                            if (bValid)
                            {
                                bool bValidBankOrLocCode = false;
                                DataSet dsASBABanks = ValidateAndGetASBADetails(strMappingType, strASBALocationCode, strASBABankCode);
                                if (dsASBABanks != null && dsASBABanks.Tables.Count > 0 && dsASBABanks.Tables[0].Rows.Count > 0)
                                {
                                    // RetVal on the first row must convert to a boolean. A value
                                    // that cannot convert throws, and the catch sends the row to
                                    // AddFailedRecord.
                                    bValidBankOrLocCode = Convert.ToBoolean(dsASBABanks.Tables[0].Rows[0]["RetVal"]);
                                }

                                if (!bValidBankOrLocCode)
                                {
                                    strBuilderErrorMessage.Append("Either ASBA Bank Code or Location Code is Invalid | ");
                                    bValid = false;
                                }
                            }
                        }
                        else
                        {
                            // In every other mode all ASBA fields must be blank, including the
                            // mapping type.
                            if ((strMappingType.Length > 0) || (strASBALocationCode.Length > 0) ||
                                (strASBABankCode.Length > 0) || (strASBABankBranch.Length > 0)||(strAccountNumber.Length > 0))
                            {
                                strBuilderErrorMessage.Append("ASBA Details should be blank in case of Payment Gateway or Cheque as Payment Mode | ");
                                bValid = false;
                            }
                        }

                        // An external number is rejected when bExtApplnFlag is false. Otherwise it
                        // is required for manual rows and optional for registered ones. When
                        // given, it must be numeric and exactly IPO_APPLICATION_NUMBER_LENGTH
                        // characters long.
                        if (!bExtApplnFlag && strApplicationNo.Length > 0)
                        {
                            strBuilderErrorMessage.Append("External Application number not allowed | ");
                            bValid = false;
                        }
                        else
                        {
                            if (strApplicationNo.Length == 0 && !bRegisterUser)
                            {
                                strBuilderErrorMessage.Append("External Application number should not be blank | ");
                                bValid = false;
                            }

                            if (strApplicationNo.Length > 0)
                            {
                                bIsNumeric_Qty1 = GenericMethods.IsNumeric(strApplicationNo);
                                if (!bIsNumeric_Qty1)
                                {
                                    strBuilderErrorMessage.Append("External Application No should be Numeric | ");
                                    bValid = false;
                                }
                                else if (strApplicationNo.Length != IPOConfigManager.IPO_APPLICATION_NUMBER_LENGTH)
                                {
                                    strBuilderErrorMessage.Append("External Application No should be of " + IPOConfigManager.IPO_APPLICATION_NUMBER_LENGTH + " digits | ");
                                    bValid = false;
                                }
                            }
                        }
                    }
                }

                // The row is written once, to either the success or the error table. For
                // registered rows only the group and client id are written; the DP and type values
                // found by the lookups stay in the fields.
                if (bValid)
                {
                    drSuccess = dtSuccess.NewRow();

                    if (bRegisterUser)
                    {
                        drSuccess["GroupID"] = strGroupId;
                        drSuccess["ClientID"] = strClientId;
                    }
                    else
                    {
                        drSuccess["DPID"] = strDPId;
                        drSuccess["BeneficiaryId"] = strBeneficiaryId;
                        drSuccess["ClientType"] = strClientType;
                        drSuccess["ClientName"] = strClientName;
                        drSuccess["PAN"] = strPAN;
                        drSuccess["Broker"] = strBroker;
                        drSuccess["SubBroker"] = strSubBroker;
                    }
                    drSuccess["ExApplnNo"] = strApplicationNo;
                    drSuccess["IPOCategory"] = strIPOCategoryCode;
                    drSuccess["ApplnType"] = strBidType;
                    drSuccess["Bid1Lots"] = strQuantity1;
                    drSuccess["Bid2Lots"] = strQuantity2;
                    drSuccess["Bid3Lots"] = strQuantity3;
                    drSuccess["Bid1Price"] = strPrice1;
                    drSuccess["Bid2Price"] = strPrice2;
                    drSuccess["Bid3Price"] = strPrice3;
                    drSuccess["ChequeNo"] = strChequeNo;
                    drSuccess["ChequeDate"] = strChequeDate;
                    drSuccess["BankId"] = strChequeDrawnBranch;
                    drSuccess["MICRNo"] = strChequeMICRNo;
                    drSuccess["MappingType"] = strMappingType;
                    drSuccess["ASBALocationCode"] = strASBALocationCode;
                    drSuccess["ASBABANKCode"] = strASBABankCode;
                    drSuccess["ASBABANKBranch"] = strASBABankBranch;
                    drSuccess["AccountNumber"] = strAccountNumber;
                    dtSuccess.Rows.Add(drSuccess);
                }
                else
                {
                    // Uses the same layout plus every collected message, joined as one string.
                    drError = dtError.NewRow();

                    if (bRegisterUser)
                    {
                        drError["GroupID"] = strGroupId;
                        drError["ClientID"] = strClientId;
                    }
                    else
                    {
                        drError["DPID"] = strDPId;
                        drError["BeneficiaryId"] = strBeneficiaryId;
                        drError["ClientType"] = strClientType;
                        drError["ClientName"] = strClientName;
                        drError["PAN"] = strPAN;
                        drError["Broker"] = strBroker;
                        drError["SubBroker"] = strSubBroker;
                    }
                    drError["ExApplnNo"] = strApplicationNo;
                    drError["IPOCategory"] = strIPOCategoryCode;
                    drError["ApplnType"] = strBidType;
                    drError["Bid1Lots"] = strQuantity1;
                    drError["Bid2Lots"] = strQuantity2;
                    drError["Bid3Lots"] = strQuantity3;
                    drError["Bid1Price"] = strPrice1;
                    drError["Bid2Price"] = strPrice2;
                    drError["Bid3Price"] = strPrice3;
                    drError["ChequeNo"] = strChequeNo;
                    drError["ChequeDate"] = strChequeDate;
                    drError["BankId"] = strChequeDrawnBranch;
                    drError["MICRNo"] = strChequeMICRNo;
                    drError["MappingType"] = strMappingType;
                    drError["ASBALocationCode"] = strASBALocationCode;
                    drError["ASBABANKCode"] = strASBABankCode;
                    drError["ASBABANKBranch"] = strASBABankBranch;
                    drError["AccountNumber"] = strAccountNumber;
                    drError["ErrorMessage"] = strBuilderErrorMessage.ToString();
                    dtError.Rows.Add(drError);
                }
            }
            catch (Exception exp)
            {
                // Any exception during the checks, such as a failed conversion or a missing lookup
                // table, is logged. The row is then recorded as read, with one generic message
                // instead of the collected ones.
                ErrorLog.WriteLog("BulkOrderEntry.cs", "ValidateBulkOrder", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exp);
                AddFailedRecord(dtError, drBulkRecord, "Error occured while validating the bid | ");
            }
            // Returns true on both paths. Callers read the outcome from the tables.
            return true;
        }

        /// <summary>
        /// Returns the text "gross|payable" for one bid. Gross is lots times market lot times
        /// price; payable is gross less the category discount. An empty quantity or price returns
        /// "0|0". A quantity or price that cannot be converted also returns "0|0", because the
        /// first expression throws before either amount is set and the empty catch keeps both at
        /// zero.
        /// </summary>
        private string CalculateBidValue(string strQuantity, string strPrice, string strIPOCategoryCode, IPO objIPO, IPO objSpIPO)
        {
            double dblBidAmount = 0;
            double dblPayableAmount = 0;

            try
            {
                if ((strQuantity.Length > 0) && (strPrice.Length > 0))
                {
                    // Computed in hundredths and divided back at the return. For example, 2 lots
                    // with a market lot of 50 at price 100 give 1,000,000 here and a gross of
                    // 10000.
                    dblBidAmount = Convert.ToInt64(strQuantity) * Convert.ToDouble(strPrice) * 100 * Convert.ToDouble(objIPO.MarketLotQty);
                    // The share count is lots times market lot, which is 100 for the example
                    // above.
                    double dblQtyMarketLot = Convert.ToInt64(strQuantity) * Convert.ToDouble(objIPO.MarketLotQty);

                    if (strIPOCategoryCode == "R")
                    {
                        // With flag "1" the discount is a percentage of the price, floored to
                        // whole rupees per share: price 100 at 5 gives 5 off, so the payable is 95
                        // times 100 shares, or 9500. Otherwise the discount is a flat amount per
                        // share, floored: 3 gives 10000 minus 100 times 3, or 9700.
                        if (objSpIPO.IPODetails.DiscountRetFlag.ToString() == "1")
                        {
                            double dblDiscount = Math.Floor(Convert.ToDouble(strPrice) * (Convert.ToDouble(objSpIPO.IPODetails.RetailDiscount) / 100));
                            double dblBidValueDisc = Convert.ToDouble(strPrice) - dblDiscount;

                            dblPayableAmount = dblBidValueDisc * Convert.ToInt64(strQuantity) * Convert.ToDouble(objIPO.MarketLotQty);
                        }
                        else
                        {
                            dblPayableAmount = (dblBidAmount / 100) - (Convert.ToInt64(dblQtyMarketLot) * Math.Floor(Convert.ToDouble(objSpIPO.IPODetails.RetailDiscount)));
                        }
                    }
                    else if (strIPOCategoryCode == "H")
                    {
                        if (objSpIPO.IPODetails.DiscountNIBFlag.ToString() == "1")
                        {
                            double dblDiscount = Math.Floor(Convert.ToDouble(strPrice) * (Convert.ToDouble(objSpIPO.IPODetails.NIBDiscount) / 100));
                            double dblBidValueDisc = Convert.ToDouble(strPrice) - dblDiscount;

                            dblPayableAmount = dblBidValueDisc * Convert.ToInt64(strQuantity) * Convert.ToDouble(objIPO.MarketLotQty);
                        }
                        else
                        {
                            dblPayableAmount = (dblBidAmount / 100) - (Convert.ToInt64(dblQtyMarketLot) * Math.Floor(Convert.ToDouble(objSpIPO.IPODetails.NIBDiscount)));
                        }
                    }
                    else if (strIPOCategoryCode == "Q")
                    {
                        if (objSpIPO.IPODetails.DiscountQIBFlag.ToString() == "1")
                        {
                            double dblDiscount = Math.Floor(Convert.ToDouble(strPrice) * (Convert.ToDouble(objSpIPO.IPODetails.QIBDiscount) / 100));
                            double dblBidValueDisc = Convert.ToDouble(strPrice) - dblDiscount;

                            dblPayableAmount = dblBidValueDisc * Convert.ToInt64(strQuantity) * Convert.ToDouble(objIPO.MarketLotQty);
                        }
                        else
                        {
                            dblPayableAmount = (dblBidAmount / 100) - (Convert.ToInt64(dblQtyMarketLot) * Math.Floor(Convert.ToDouble(objSpIPO.IPODetails.QIBDiscount)));
                        }
                    }
                    else if (strIPOCategoryCode == "E")
                    {
                        if (objSpIPO.IPODetails.DiscountEMPFlag.ToString() == "1")
                        {
                            double dblDiscount = Math.Floor(Convert.ToDouble(strPrice) * (Convert.ToDouble(objSpIPO.IPODetails.EMPDiscount) / 100));
                            double dblBidValueDisc = Convert.ToDouble(strPrice) - dblDiscount;

                            dblPayableAmount = dblBidValueDisc * Convert.ToInt64(strQuantity) * Convert.ToDouble(objIPO.MarketLotQty);
                        }
                        else
                        {
                            dblPayableAmount = (dblBidAmount / 100) - (Convert.ToInt64(dblQtyMarketLot) * Math.Floor(Convert.ToDouble(objSpIPO.IPODetails.EMPDiscount)));
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }

            return (dblBidAmount / 100) + "|" + dblPayableAmount;
        }

        /// <summary>
        /// Returns true when GetAllMappedRetailUsers returns a table with a row whose sLoginUserId
        /// and sLoginGroupId equal the given ids. Returns false when the table is null or has no
        /// such row.
        /// </summary>
        public bool ValidateClientId(string strClientId, string strGroupId)
        {
            bool bClientId = false;
            DataTable dtClientDetails = UserBL.AdminUser.GetAllMappedRetailUsers(strClientId, strGroupId);

            if (dtClientDetails != null)
            {
                // The ids are placed inside single quotes in the Select expression, so the match
                // is on whole values.
                DataRow[] drr = dtClientDetails.Select("sLoginUserId ='" + strClientId + "' and sLoginGroupId ='" + strGroupId + "'");

                if (drr.Length != 0 && drr != null)
                    bClientId = true;
                else
                    bClientId = false;
            }
            else
            {
                bClientId = false;
            }

            return bClientId;
        }
        
        /// <summary>
        /// Returns the largest of the three amounts; for example, 5, 9 and 7 give 9. An absent bid
        /// passed as 0 wins only when the other amounts are not above zero.
        /// </summary>
        private double CalculatePayableAmount(double dblPayableAmt1, double dblPayableAmt2, double dblPayableAmt3)
        {
            double dblBestPayable = 0;

            // The nested conditional compares the first two amounts, then compares the winner with
            // the third. Ties go to the later argument, which does not change the result.
            dblBestPayable = dblPayableAmt1 > dblPayableAmt2 ? dblPayableAmt1 > dblPayableAmt3 ? dblPayableAmt1 : dblPayableAmt3 : dblPayableAmt2 > dblPayableAmt3 ? dblPayableAmt2 : dblPayableAmt3;

            return dblBestPayable;
        }

        /// <summary>
        /// Saves the row currently held in the fields as one manual-mode Transaction and returns
        /// the save's response. It must be called after the fields are loaded, as SubmitSingleOrder
        /// does. It changes strQuantity1 to 3, strBidType and strChequeDate, so callers that need
        /// the row's original text must reload it. Prices and amounts go to the transaction in
        /// hundredths of a rupee, and quantities go in shares.
        /// </summary>
        public GenericResponse SubmitOrder(string strIPOCode, IPO objIPO, IPO objSpIPO)
        {
            int intCategory = 0;

            // Uses the same letter-to-number mapping as the category check. An unknown letter
            // leaves 0.
            if (strIPOCategoryCode == "R")
                intCategory = 1;
            else if (strIPOCategoryCode == "H")
                intCategory = 2;
            else if (strIPOCategoryCode == "Q")
                intCategory = 3;
            else if (strIPOCategoryCode == "E")
                intCategory = 4;

            Transaction objIPOTran = new Transaction(strIPOConnection);

            objIPOTran.IPOCode = strIPOCode;
            // Bulk entries are saved with BID_MODE.MANUAL for both kinds of client.
            objIPOTran.BidMode = (int)(GenericConfigManager.BID_MODE.MANUAL);

            string strClientIdTemp = string.Empty;
            string strGroupIdTemp = string.Empty;

            // Only registered clients use the temporary ids, for the details lookup below. Manual
            // clients take their group id from strGroupIdTemp and their client id from
            // strClientId.
            if (!bRegisterUser)
            {
                strGroupIdTemp = strGroupId;
            }
            else
            {
                strClientIdTemp = strClientId;
                strGroupIdTemp = strGroupId;
            }
            
            if (!bRegisterUser)
            {
                // For a manual client, the identity comes from the row's fields. strGroupId fills
                // both GroupId and BranchCode, and the PAN is upper-cased again before saving.
                objIPOTran.User.WAUserId = "0";
                objIPOTran.User.ClientId = strClientId;
                objIPOTran.User.GroupId = strGroupIdTemp;
                objIPOTran.User.BranchCode = strGroupId;
                objIPOTran.User.FirstName = strClientName;
                objIPOTran.User.ClientType = strClientType;
                objIPOTran.User.IPOCategoryCode = intCategory;
                objIPOTran.ManualClient = true;
                objIPOTran.User.BrokerCode = strBroker;
                objIPOTran.User.SubBrokerCode = strSubBroker;
                objIPOTran.sHdSearch = "S";
                objIPOTran.User.PAN = strPAN.ToUpper();
                objIPOTran.User.DPId = strDPId;
                objIPOTran.User.BeneficiaryId = strBeneficiaryId;
                objIPOTran.User.Address1 = strAddress;
                objIPOTran.User.ODINUser = false;
                // The external number is required for manual rows during validation. An empty or
                // non-numeric value here throws, and SubmitSingleOrder's catch records the row.
                objIPOTran.ApplicationNo = Convert.ToInt64(strApplicationNo);
                objIPOTran.ExternalApplication = true;
            }
            else
            {
                // A registered client's details are loaded again at submit time. The DP and
                // beneficiary come from the first beneficiary row, and nothing is set when
                // BeneficiaryDetails is null.
                objIPOTran.User.GetRegisteredClientDetails(strClientIdTemp, strGroupIdTemp, strOMConnection,
                                                                strPGConnection, "");

                if (objIPOTran.User.BeneficiaryDetails != null)
                {
                    objIPOTran.User.DPId = objIPOTran.User.BeneficiaryDetails.Rows[0]["sDPId"].ToString();
                    objIPOTran.User.BeneficiaryId = objIPOTran.User.BeneficiaryDetails.Rows[0]["sClientBeneficiaryId"].ToString();
                }

                objIPOTran.User.IPOCategoryCode = intCategory;

                // A registered row may carry its own external number. Without one, the transaction
                // is marked as not external.
                if (strApplicationNo.Length > 0)
                {
                    objIPOTran.ApplicationNo = Convert.ToInt64(strApplicationNo);
                    objIPOTran.ExternalApplication = true;
                }
                else
                {
                    objIPOTran.ExternalApplication = false;
                }
            }

            // Counts the bids taken so far. The count becomes TotalBids and the BestBid index.
            int iBidCounter = 1;

            // The amounts are computed from lot quantities before the quantities are converted to
            // shares below. Swapping these steps would multiply by the market lot twice.
            string strBidAmt1 = CalculateBidValue(strQuantity1, strPrice1, strIPOCategoryCode, objIPO, objSpIPO);
            string strBidAmt2 = CalculateBidValue(strQuantity2, strPrice2, strIPOCategoryCode, objIPO, objSpIPO);
            string strBidAmt3 = CalculateBidValue(strQuantity3, strPrice3, strIPOCategoryCode, objIPO, objSpIPO);

            // Gross amounts in hundredths, so 10000 rupees becomes 1,000,000. An absent bid gives
            // 0.
            dblAmt1 = Convert.ToDouble(strBidAmt1.Split('|')[0]) * 100;
            dblAmt2 = Convert.ToDouble(strBidAmt2.Split('|')[0]) * 100;
            dblAmt3 = Convert.ToDouble(strBidAmt3.Split('|')[0]) * 100;

            // Lots become shares: 2 lots with a market lot of 50 give "100". Quantity 1 is
            // required, so it is converted without a length test.
            strQuantity1 = Convert.ToString(Convert.ToInt64(strQuantity1) * objIPO.MarketLotQty);
            if (strQuantity2.Length > 0)
                strQuantity2 = Convert.ToString(Convert.ToInt64(strQuantity2) * objIPO.MarketLotQty);
            if (strQuantity3.Length > 0)
                strQuantity3 = Convert.ToString(Convert.ToInt64(strQuantity3) * objIPO.MarketLotQty);

            objIPOTran.Quantity1 = Convert.ToInt64(strQuantity1);
            double dBestValue = 0;

            // CalculateBestBidAmount divides the amounts by 100 and this line multiplies back, so
            // BestBidAmount equals the largest of dblAmt1 to 3.
            objIPOTran.BestBidAmount = CalculateBestBidAmount() * 100;
            objIPOTran.Price1 = (Convert.ToDouble(strPrice1) * 100);

            // Marks each bid whose amount equals the best. A later equal bid replaces an earlier
            // one, and ties are settled again by price below.
            if (objIPOTran.BestBidAmount == dblAmt1)
            {
                objIPOTran.BestBid = iBidCounter;
                dBestValue = dblAmt1;
            }

            // The per-share discount for bid 1. With flag "1" it floors a percentage of the price,
            // so price 250 at 3 percent gives 7. Otherwise it floors the flat amount, so 2.8 gives
            // 2.
            if (intCategory == 1)
            {
                if (objSpIPO.IPODetails.DiscountRetFlag == "1")
                {
                    dblDiscount1 = Math.Floor((Convert.ToDouble(strPrice1) * (Convert.ToSingle(objSpIPO.IPODetails.RetailDiscount) / 100)));
                }
                else
                {
                    dblDiscount1 = Math.Floor(Convert.ToSingle(objSpIPO.IPODetails.RetailDiscount));
                }
            }
            else if (intCategory == 3)
            {
                if (objSpIPO.IPODetails.DiscountQIBFlag == "1")
                {
                    dblDiscount1 = Math.Floor((Convert.ToDouble(strPrice1) * (Convert.ToSingle(objSpIPO.IPODetails.QIBDiscount) / 100)));
                }
                else
                {
                    dblDiscount1 = Math.Floor(Convert.ToSingle(objSpIPO.IPODetails.QIBDiscount));
                }
            }
            else if (intCategory == 2)
            {
                if (objSpIPO.IPODetails.DiscountNIBFlag == "1")
                {
                    dblDiscount1 = Math.Floor((Convert.ToDouble(strPrice1) * (Convert.ToSingle(objSpIPO.IPODetails.NIBDiscount) / 100)));
                }
                else
                {
                    dblDiscount1 = Math.Floor(Convert.ToSingle(objSpIPO.IPODetails.NIBDiscount));
                }
            }
            // Employee Category
            else if (intCategory == 4)
            {
                if (objSpIPO.IPODetails.DiscountEMPFlag == "1")
                {
                    dblDiscount1 = Math.Floor((Convert.ToDouble(strPrice1) * (Convert.ToSingle(objSpIPO.IPODetails.EMPDiscount) / 100)));
                }
                else
                {
                    dblDiscount1 = Math.Floor(Convert.ToSingle(objSpIPO.IPODetails.EMPDiscount));
                }
            }
            objIPOTran.Discount1 = dblDiscount1;
            // The payable part of the "gross|payable" pair, in rupees and not scaled.
            objIPOTran.PayableAmt1 = Convert.ToDouble(strBidAmt1.Split('|')[1]);

            // A second bid counts only when both its price and quantity text are non-empty.
            // BestBid uses the running count, so a third bid with no second one is numbered 2.
            if ((strPrice2 != "") && (strQuantity2 != ""))
            {
                iBidCounter = iBidCounter + 1;

                objIPOTran.Quantity2 = Convert.ToInt64(strQuantity2);
                objIPOTran.Price2 = (Convert.ToDouble(strPrice2) * 100);

                // Recomputed from the same text as above, so the value is unchanged.
                dblAmt2 = Convert.ToDouble(strBidAmt2.Split('|')[0]) * 100;

                if (intCategory == 1)
                {
                    if (objSpIPO.IPODetails.DiscountRetFlag == "1")
                    {
                        dblDiscount2 = Math.Floor((Convert.ToDouble(strPrice2) * (Convert.ToSingle(objSpIPO.IPODetails.RetailDiscount) / 100)));
                    }
                    else
                    {
                        dblDiscount2 = Math.Floor(Convert.ToSingle(objSpIPO.IPODetails.RetailDiscount));
                    }
                }
                else if (intCategory == 3)
                {
                    if (objSpIPO.IPODetails.DiscountQIBFlag == "1")
                    {
                        dblDiscount2 = Math.Floor((Convert.ToDouble(strPrice2) * (Convert.ToSingle(objSpIPO.IPODetails.QIBDiscount) / 100)));
                    }
                    else
                    {
                        dblDiscount2 = Math.Floor(Convert.ToSingle(objSpIPO.IPODetails.QIBDiscount));
                    }
                }
                else if (intCategory == 2)
                {
                    if (objSpIPO.IPODetails.DiscountNIBFlag == "1")
                    {
                        dblDiscount2 = Math.Floor((Convert.ToDouble(strPrice2) * (Convert.ToSingle(objSpIPO.IPODetails.NIBDiscount) / 100)));
                    }
                    else
                    {
                        dblDiscount2 = Math.Floor(Convert.ToSingle(objSpIPO.IPODetails.NIBDiscount));
                    }
                }
                else if (intCategory == 4)
                {
                    if (objSpIPO.IPODetails.DiscountEMPFlag == "1")
                    {
                        dblDiscount2 = Math.Floor((Convert.ToDouble(strPrice2) * (Convert.ToSingle(objSpIPO.IPODetails.EMPDiscount) / 100)));
                    }
                    else
                    {
                        dblDiscount2 = Math.Floor(Convert.ToSingle(objSpIPO.IPODetails.EMPDiscount));
                    }
                }
                objIPOTran.Discount2 = dblDiscount2;

                if (objIPOTran.BestBidAmount == dblAmt2)
                {
                    objIPOTran.BestBid = iBidCounter;
                    dBestValue = dblAmt2;
                }

                objIPOTran.PayableAmt2 = Convert.ToDouble(strBidAmt2.Split('|')[1]);
            }

            // The third bid follows the same steps with its own discount and amount.
            if ((strPrice3 != "") && (strQuantity3 != ""))
            {
                iBidCounter = iBidCounter + 1;

                objIPOTran.Quantity3 = Convert.ToInt64(strQuantity3);
                objIPOTran.Price3 = (Convert.ToDouble(strPrice3) * 100);

                dblAmt3 = Convert.ToDouble(strBidAmt3.Split('|')[0]) * 100;

                if (intCategory == 1)
                {
                    if (objSpIPO.IPODetails.DiscountRetFlag == "1")
                    {
                        dblDiscount3 = Math.Floor((Convert.ToDouble(strPrice3) * (Convert.ToSingle(objSpIPO.IPODetails.RetailDiscount) / 100)));
                    }
                    else
                    {
                        dblDiscount3 = Math.Floor(Convert.ToSingle(objSpIPO.IPODetails.RetailDiscount));
                    }
                }
                else if (intCategory == 3)
                {
                    if (objSpIPO.IPODetails.DiscountQIBFlag == "1")
                    {
                        dblDiscount3 = Math.Floor((Convert.ToDouble(strPrice3) * (Convert.ToSingle(objSpIPO.IPODetails.QIBDiscount) / 100)));
                    }
                    else
                    {
                        dblDiscount3 = Math.Floor(Convert.ToSingle(objSpIPO.IPODetails.QIBDiscount));
                    }
                }
                else if (intCategory == 2)
                {
                    if (objSpIPO.IPODetails.DiscountNIBFlag == "1")
                    {
                        dblDiscount3 = Math.Floor((Convert.ToDouble(strPrice3) * (Convert.ToSingle(objSpIPO.IPODetails.NIBDiscount) / 100)));
                    }
                    else
                    {
                        dblDiscount3 = Math.Floor(Convert.ToSingle(objSpIPO.IPODetails.NIBDiscount));
                    }
                }
                else if (intCategory == 4)
                {
                    if (objSpIPO.IPODetails.DiscountEMPFlag == "1")
                    {
                        dblDiscount3 = Math.Floor((Convert.ToDouble(strPrice3) * (Convert.ToSingle(objSpIPO.IPODetails.EMPDiscount) / 100)));
                    }
                    else
                    {
                        dblDiscount3 = Math.Floor(Convert.ToSingle(objSpIPO.IPODetails.EMPDiscount));
                    }
                }
                objIPOTran.Discount3 = dblDiscount3;

                if (objIPOTran.BestBidAmount == dblAmt3)
                {
                    objIPOTran.BestBid = iBidCounter;
                    dBestValue = dblAmt3;
                }

                objIPOTran.PayableAmt3 = Convert.ToDouble(strBidAmt3.Split('|')[1]);
            }

            // The highest of the three prices on the transaction. It is used only when all three
            // amounts are equal.
            double dblHighestPrice = objIPOTran.Price1 > objIPOTran.Price2 ? objIPOTran.Price1 > objIPOTran.Price3 ? objIPOTran.Price1 : objIPOTran.Price3 : objIPOTran.Price2 > objIPOTran.Price3 ? objIPOTran.Price2 : objIPOTran.Price3;

            // Pairwise ties on the best amount go to the higher price. With a market lot of 1, bid
            // 1 of 100 lots at 100 and bid 2 of 125 lots at 80 both give 1,000,000. The earlier
            // loop picks bid 2, and this step picks bid 1 because 10000 is above 8000.
            if ((dblAmt1 == dblAmt2) && (dblAmt1 == dBestValue) && (objIPOTran.Price1 > objIPOTran.Price2))
            {
                objIPOTran.BestBid = 1;
            }

            if ((dblAmt1 == dblAmt3) && (dblAmt1 == dBestValue) && (objIPOTran.Price1 > objIPOTran.Price3))
            {
                objIPOTran.BestBid = 1;
            }

            // On a tie, bid 2 beats bid 3 when its price is higher. The checks run in order, so a
            // later one can overwrite an earlier choice.
            if ((dblAmt2 == dblAmt3) && (dblAmt3 == dBestValue) && (objIPOTran.Price2 > objIPOTran.Price3))
            {
                objIPOTran.BestBid = 2;
            }

            // When all three amounts match, the bid with the highest price wins, tested in the
            // order 1, 2, 3.
            if ((dblAmt1 == dblAmt2) && (dblAmt1 == dblAmt3))
            {
                if (objIPOTran.Price1 == dblHighestPrice)
                {
                    objIPOTran.BestBid = 1;
                }
                else if (objIPOTran.Price2 == dblHighestPrice)
                {
                    objIPOTran.BestBid = 2;
                }
                else if (objIPOTran.Price3 == dblHighestPrice)
                {
                    objIPOTran.BestBid = 3;
                }
            }

            objIPOTran.TotalBids = iBidCounter;
            
            // ASBA rows keep their ASBA values, possibly replaced earlier by SubmitSingleOrder's
            // lookup. Cheque rows, and every manual row not in ASBA mode, are saved as cheque
            // payments. The remaining registered rows are saved in BROKER mode.
            if (strPaymentMode == Convert.ToInt32(GenericConfigManager.PAYMENTMODE.ASBA).ToString())
            {
                objIPOTran.PaymentMode = Convert.ToInt32(GenericConfigManager.PAYMENTMODE.ASBA);
                objIPOTran.ASBALocationCode = strASBALocationCode;
                objIPOTran.ASBABankCode = strASBABankCode;
                objIPOTran.ASBABranchName = strASBABankBranch;
                objIPOTran.ASBAAccountNo = strAccountNumber;
            }
            else if (strPaymentMode == Convert.ToInt32(GenericConfigManager.PAYMENTMODE.CHEQUE).ToString() || !bRegisterUser)
            {
                objIPOTran.PaymentMode = Convert.ToInt32(GenericConfigManager.PAYMENTMODE.CHEQUE);
                objIPOTran.ChequeNo = strChequeNo;
                objIPOTran.MICRCode = strChequeMICRNo;
                objIPOTran.ChequeBranch = strChequeDrawnBranch;
                // Keeps the row's date text for the error row, then converts it with
                // ConvertToNormalDate. Convert.ToDateTime then parses the result using the current
                // culture.
                strChequeDate1 = strChequeDate;
                strChequeDate = IPOCommonMethods.ConvertToNormalDate(strChequeDate);

                // This local hides the dtChequeDate field, which stays unchanged.
                DateTime dtChequeDate = Convert.ToDateTime(strChequeDate);
                objIPOTran.ChequeDate = dtChequeDate;
            }
            else
                objIPOTran.PaymentMode = Convert.ToInt32(GenericConfigManager.PAYMENTMODE.BROKER);
            objIPOTran.BidEnteredByClientId = strEnteredByClientId;
            objIPOTran.BidEnteredByGroupId = strEnteredByGroupId;

            // Turns the letter into the numeric bid type. The field is overwritten, so
            // SubmitSingleOrder reloads the letter afterwards.
            if (strBidType == "M")
                strBidType = "1";
            else if (strBidType == "C")
                strBidType = "2";
            else if (strBidType == "P")
                strBidType = "3";


            objIPOTran.BidType = Convert.ToInt32(strBidType);

            // The margin uses the shared dblAmt fields, in hundredths, and the share quantities
            // set above. The payable amount is the largest of the three payable parts.
            double dblMarginAmount = CalculateMarginAmount(objIPOTran.PayableAmt1, objIPOTran.PayableAmt2, objIPOTran.PayableAmt3, objSpIPO, strQuantity1, strQuantity2, strQuantity3);
            double dblPayableAmount = CalculatePayableAmount(objIPOTran.PayableAmt1, objIPOTran.PayableAmt2, objIPOTran.PayableAmt3);

            // Both are scaled to hundredths. BidAmount carries the margin, not the gross amount.
            objIPOTran.MarginAmount = dblMarginAmount * 100;
            objIPOTran.PayableAmount = dblPayableAmount * 100;
            objIPOTran.BidAmount = dblMarginAmount * 100;

            // Every bulk transaction is saved with bid status "1".
            objIPOTran.BidStatus = Convert.ToString(1);

            GenericResponse objRes = new GenericResponse();
            // The first argument is true for manual clients and the second for registered ones.
            objRes = objIPOTran.SaveTransaction(!bRegisterUser, bRegisterUser,"");
            return objRes;
        }

        /// <summary>
        /// Returns the largest per-bid margin for the current category, in rupees. It reads
        /// strIPOCategoryCode and dblAmt1 to 3 from the fields, so it needs the hundredths amounts
        /// SubmitOrder sets. The quantities passed are share counts. A conversion error is
        /// swallowed, and whatever dblMarginAmount held at that point is returned, which may be the
        /// raw category setting.
        /// </summary>
        private double CalculateMarginAmount(double dblPayableAmt1, double dblPayableAmt2, double dblPayableAmt3, IPO objSpIPO, string strQuantity1, string strQuantity2, string strQuantity3)
        {
            double dblMarginAmount = 0;

            try
            {
                // Empty quantities become "0", so the conversions below give 0 for absent bids.
                if (strQuantity2.Length == 0) strQuantity2 = "0";
                if (strQuantity3.Length == 0) strQuantity3 = "0";
                double dblBidValue1 = 0;
                double dblBidValue2 = 0;
                double dblBidValue3 = 0;

                double dblDiscount = 0;
                bool bMarginFlag = false;
                bool bDiscountFlag = false;

                double dblBestBidAmount = CalculatePayableAmount(dblPayableAmt1, dblPayableAmt2, dblPayableAmt3);

                // Each category supplies its margin setting, whether the margin is a percentage
                // (flag "1"), whether the discount is a percentage, and the discount value.
                if (strIPOCategoryCode == "R")
                {
                    dblMarginAmount = Convert.ToDouble(objSpIPO.IPODetails.MinRetailMargin);
                    // The category test repeats the branch condition, so the flag is true exactly
                    // when the setting is "1".
                    bMarginFlag = objSpIPO.IPODetails.MinRetailMarginFlag == "1" && strIPOCategoryCode == "R";
                    bDiscountFlag = objSpIPO.IPODetails.DiscountRetFlag == "1" && strIPOCategoryCode == "R";
                    dblDiscount = objSpIPO.IPODetails.RetailDiscount;
                }
                else if (strIPOCategoryCode == "H")
                {
                    dblMarginAmount = Convert.ToDouble(objSpIPO.IPODetails.MinNIBMargin);
                    bMarginFlag = objSpIPO.IPODetails.MinNIBMarginFlag == "1" && strIPOCategoryCode == "H";
                    bDiscountFlag = objSpIPO.IPODetails.DiscountNIBFlag == "1" && strIPOCategoryCode == "H";
                    dblDiscount = objSpIPO.IPODetails.NIBDiscount;
                }
                else if (strIPOCategoryCode == "Q")
                {
                    dblMarginAmount = Convert.ToDouble(objSpIPO.IPODetails.MinQIBMargin);
                    bMarginFlag = objSpIPO.IPODetails.MinQIBMarginFlag == "1" && strIPOCategoryCode == "Q";
                    bDiscountFlag = objSpIPO.IPODetails.DiscountQIBFlag == "1" && strIPOCategoryCode == "Q";
                    dblDiscount = objSpIPO.IPODetails.QIBDiscount;
                }
                // Employee Category
                else if (strIPOCategoryCode == "E")
                {
                    dblMarginAmount = Convert.ToDouble(objSpIPO.IPODetails.MinEMPMargin);
                    bMarginFlag = objSpIPO.IPODetails.MinEMPMarginFlag == "1" && strIPOCategoryCode == "E";
                    bDiscountFlag = objSpIPO.IPODetails.DiscountEMPFlag == "1" && strIPOCategoryCode == "E";
                    dblDiscount = objSpIPO.IPODetails.EMPDiscount;
                }

                // A percentage margin is the amount in hundredths times the margin, divided by
                // 10000, which gives rupees. For example, 1,000,000 at 25 gives 2500, a quarter of
                // 10000.
                if (bMarginFlag)
                {
                    dblBidValue1 = (dblAmt1 * dblMarginAmount / 10000);
                    dblBidValue2 = (dblAmt2 * dblMarginAmount / 10000);
                    dblBidValue3 = (dblAmt3 * dblMarginAmount / 10000);

                    // Discounts apply only when at least one bid has a non-zero value. A
                    // percentage discount cuts each value by that percent, so 2500 at 5 becomes
                    // 2375. A flat discount subtracts shares times the discount, so 100 shares at
                    // 3 take 2500 down to 2200.
                    if ((dblBidValue1 != 0) || (dblBidValue2 != 0) || (dblBidValue3 != 0))
                    {
                        if (bDiscountFlag)
                        {
                            dblBidValue1 = dblBidValue1 - (dblBidValue1 * dblDiscount / 100);
                            dblBidValue2 = dblBidValue2 - (dblBidValue2 * dblDiscount / 100);
                            dblBidValue3 = dblBidValue3 - (dblBidValue3 * dblDiscount / 100);
                        }
                        else
                        {
                            dblBidValue1 = dblBidValue1 - (Convert.ToInt64(strQuantity1) * dblDiscount);
                            dblBidValue2 = dblBidValue2 - (Convert.ToInt64(strQuantity2) * dblDiscount);
                            dblBidValue3 = dblBidValue3 - (Convert.ToInt64(strQuantity3) * dblDiscount);
                        }
                    }                    
                }
                else
                {
                    // A flat margin is shares times the margin per share, so 100 times 20 gives
                    // 2000. The same two discount rules then follow.
                    dblBidValue1 = (Convert.ToInt64(strQuantity1) * dblMarginAmount);
                    dblBidValue2 = (Convert.ToInt64(strQuantity2) * dblMarginAmount);
                    dblBidValue3 = (Convert.ToInt64(strQuantity3) * dblMarginAmount);

                    if ((dblBidValue1 != 0) || (dblBidValue2 != 0) || (dblBidValue3 != 0))
                    {
                        if (bDiscountFlag)
                        {
                            dblBidValue1 = dblBidValue1 - (dblBidValue1 * dblDiscount / 100);
                            dblBidValue2 = dblBidValue2 - (dblBidValue2 * dblDiscount / 100);
                            dblBidValue3 = dblBidValue3 - (dblBidValue3 * dblDiscount / 100);
                        }
                        else
                        {
                            dblBidValue1 = dblBidValue1 - (Convert.ToInt64(strQuantity1) * dblDiscount);
                            dblBidValue2 = dblBidValue2 - (Convert.ToInt64(strQuantity2) * dblDiscount);
                            dblBidValue3 = dblBidValue3 - (Convert.ToInt64(strQuantity3) * dblDiscount);
                        }
                    }
                }

                // The largest of the three values becomes the margin. An absent bid has zero
                // shares and zero amount, so it contributes 0.
                dblMarginAmount = dblBidValue1 > dblBidValue2 ? dblBidValue1 > dblBidValue3 ? dblBidValue1 : dblBidValue3 : dblBidValue2 > dblBidValue3 ? dblBidValue2 : dblBidValue3;
            }
            catch (Exception)
            {

            }

            return dblMarginAmount;
        }

        /// <summary>
        /// Returns the largest of dblAmt1 to 3, divided by 100. Dividing each amount before
        /// comparing picks the same winner as comparing the raw amounts, and SubmitOrder multiplies
        /// the result back.
        /// </summary>
        private double CalculateBestBidAmount()
        {
            double dblBestBidAmt = 0;

            try
            {
                dblBestBidAmt = dblAmt1 / 100 > dblAmt2 / 100 ? dblAmt1 / 100 > dblAmt3 / 100 ? dblAmt1 / 100 : dblAmt3 / 100 : dblAmt2 / 100 > dblAmt3 / 100 ? dblAmt2 / 100 : dblAmt3 / 100;
            }
            catch (Exception)
            {

            }

            return dblBestBidAmt;
        }

        //submit bulk order
        public DataSet SubmitBulkOrder(DataTable dtDetails, string strIPOCode, IPO objIPO, IPO objIPOsp, string strLoggedInUser, string strLoggedInGroupId, string strPayMode, bool bUserType)
        {
            // Submits every row of dtDetails without validating it again. Rows ValidateBulkOrder
            // accepted are what this expects, and a row that fails a conversion lands in the error
            // table through SubmitSingleOrder. The client kind, entering user and payment mode set
            // here apply to every row.
            try
            {
                // SubmitOrder reads these four fields for every row.
                bRegisterUser = bUserType;
                strEnteredByClientId = strLoggedInUser;
                strEnteredByGroupId = strLoggedInGroupId;
                strPaymentMode = strPayMode;

                // Two columns with empty names lead the table, as in the validation success table,
                // so the named columns are offset by two.
                dtSubmitSuccess.Columns.Add("");
                dtSubmitSuccess.Columns.Add("");

                dtSubmitSuccess.Columns.Add("GroupID", typeof(string));
                dtSubmitSuccess.Columns.Add("ClientID", typeof(string));
                dtSubmitSuccess.Columns.Add("ExApplnNo", typeof(string));
                dtSubmitSuccess.Columns.Add("IPOCategory", typeof(string));
                dtSubmitSuccess.Columns.Add("DPID", typeof(string));
                dtSubmitSuccess.Columns.Add("BeneficiaryId", typeof(string));
                dtSubmitSuccess.Columns.Add("ClientType", typeof(string));
                dtSubmitSuccess.Columns.Add("ClientName", typeof(string));
                dtSubmitSuccess.Columns.Add("PAN", typeof(string));
                dtSubmitSuccess.Columns.Add("Address", typeof(string));
                dtSubmitSuccess.Columns.Add("Broker", typeof(string));
                dtSubmitSuccess.Columns.Add("SubBroker", typeof(string));
                dtSubmitSuccess.Columns.Add("ApplnType", typeof(string));
                dtSubmitSuccess.Columns.Add("Bid1Lots", typeof(string));
                dtSubmitSuccess.Columns.Add("Bid2Lots", typeof(string));
                dtSubmitSuccess.Columns.Add("Bid3Lots", typeof(string));
                dtSubmitSuccess.Columns.Add("Bid1Price", typeof(string));
                dtSubmitSuccess.Columns.Add("Bid2Price", typeof(string));
                dtSubmitSuccess.Columns.Add("Bid3Price", typeof(string));
                dtSubmitSuccess.Columns.Add("ChequeNo", typeof(string));
                dtSubmitSuccess.Columns.Add("ChequeDate", typeof(string));
                dtSubmitSuccess.Columns.Add("BankId", typeof(string));
                dtSubmitSuccess.Columns.Add("MICRNo", typeof(string));
                dtSubmitSuccess.Columns.Add("MappingType", typeof(string));
                dtSubmitSuccess.Columns.Add("ASBALocationCode", typeof(string));
                dtSubmitSuccess.Columns.Add("ASBABANKCode", typeof(string));
                dtSubmitSuccess.Columns.Add("ASBABANKBranch", typeof(string));
                dtSubmitSuccess.Columns.Add("AccountNumber", typeof(string));

                // dtSubmitError has the same named columns plus ErrorMessage, without the two
                // leading columns.
                dtSubmitError.Columns.Add("GroupID", typeof(string));
                dtSubmitError.Columns.Add("ClientID", typeof(string));
                dtSubmitError.Columns.Add("ExApplnNo", typeof(string));
                dtSubmitError.Columns.Add("IPOCategory", typeof(string));
                dtSubmitError.Columns.Add("DPID", typeof(string));
                dtSubmitError.Columns.Add("BeneficiaryId", typeof(string));
                dtSubmitError.Columns.Add("ClientType", typeof(string));
                dtSubmitError.Columns.Add("ClientName", typeof(string));
                dtSubmitError.Columns.Add("PAN", typeof(string));
                dtSubmitError.Columns.Add("Address", typeof(string));
                dtSubmitError.Columns.Add("Broker", typeof(string));
                dtSubmitError.Columns.Add("SubBroker", typeof(string));
                dtSubmitError.Columns.Add("ApplnType", typeof(string));
                dtSubmitError.Columns.Add("Bid1Lots", typeof(string));
                dtSubmitError.Columns.Add("Bid2Lots", typeof(string));
                dtSubmitError.Columns.Add("Bid3Lots", typeof(string));
                dtSubmitError.Columns.Add("Bid1Price", typeof(string));
                dtSubmitError.Columns.Add("Bid2Price", typeof(string));
                dtSubmitError.Columns.Add("Bid3Price", typeof(string));
                dtSubmitError.Columns.Add("ChequeNo", typeof(string));
                dtSubmitError.Columns.Add("ChequeDate", typeof(string));
                dtSubmitError.Columns.Add("BankId", typeof(string));
                dtSubmitError.Columns.Add("MICRNo", typeof(string));
                dtSubmitError.Columns.Add("MappingType", typeof(string));
                dtSubmitError.Columns.Add("ASBALocationCode", typeof(string));
                dtSubmitError.Columns.Add("ASBABANKCode", typeof(string));
                dtSubmitError.Columns.Add("ASBABANKBranch", typeof(string));
                dtSubmitError.Columns.Add("AccountNumber", typeof(string));
                dtSubmitError.Columns.Add("ErrorMessage", typeof(string));

                int iRows = dtDetails.Rows.Count;
                DataRow drBulkRecord = null;

                for (int i = 0; i < iRows; i++)
                {
                    // A detached copy, as in ValidateBulkOrder: only the columns for this client
                    // kind are copied, and the others read as empty text.
                    drBulkRecord = dtDetails.NewRow();

                    if (bRegisterUser)
                    {
                        drBulkRecord["GroupID"] = dtDetails.Rows[i]["GroupID"];
                        drBulkRecord["ClientID"] = dtDetails.Rows[i]["ClientID"];
                    }
                    else
                    {
                        drBulkRecord["DPID"] = dtDetails.Rows[i]["DPID"];
                        drBulkRecord["BeneficiaryId"] = dtDetails.Rows[i]["BeneficiaryId"];
                        drBulkRecord["ClientType"] = dtDetails.Rows[i]["ClientType"];
                        drBulkRecord["ClientName"] = dtDetails.Rows[i]["ClientName"];
                        drBulkRecord["PAN"] = dtDetails.Rows[i]["PAN"];
                        drBulkRecord["Address"] = dtDetails.Rows[i]["Address"];
                        drBulkRecord["Broker"] = dtDetails.Rows[i]["Broker"];
                        drBulkRecord["SubBroker"] = dtDetails.Rows[i]["SubBroker"];
                    }
                    drBulkRecord["ExApplnNo"] = dtDetails.Rows[i]["ExApplnNo"];
                    drBulkRecord["IPOCategory"] = dtDetails.Rows[i]["IPOCategory"];
                    drBulkRecord["ApplnType"] = dtDetails.Rows[i]["ApplnType"];
                    drBulkRecord["Bid1Lots"] = dtDetails.Rows[i]["Bid1Lots"];
                    drBulkRecord["Bid2Lots"] = dtDetails.Rows[i]["Bid2Lots"];
                    drBulkRecord["Bid3Lots"] = dtDetails.Rows[i]["Bid3Lots"];
                    drBulkRecord["Bid1Price"] = dtDetails.Rows[i]["Bid1Price"];
                    drBulkRecord["Bid2Price"] = dtDetails.Rows[i]["Bid2Price"];
                    drBulkRecord["Bid3Price"] = dtDetails.Rows[i]["Bid3Price"];
                    drBulkRecord["ChequeNo"] = dtDetails.Rows[i]["ChequeNo"];
                    drBulkRecord["ChequeDate"] = dtDetails.Rows[i]["ChequeDate"];
                    drBulkRecord["BankId"] = dtDetails.Rows[i]["BankId"];
                    drBulkRecord["MICRNo"] = dtDetails.Rows[i]["MICRNo"];
                    drBulkRecord["MappingType"] = dtDetails.Rows[i]["MappingType"];
                    drBulkRecord["ASBALocationCode"] = dtDetails.Rows[i]["ASBALocationCode"];
                    drBulkRecord["ASBABANKCode"] = dtDetails.Rows[i]["ASBABANKCode"];
                    drBulkRecord["ASBABANKBranch"] = dtDetails.Rows[i]["ASBABANKBranch"];
                    drBulkRecord["AccountNumber"] = dtDetails.Rows[i]["AccountNumber"];
                    // Rows are saved one at a time in input order. SubmitSingleOrder catches its
                    // own errors, so a failure in one row does not stop the rest.
                    SubmitSingleOrder(drBulkRecord, strIPOCode, objIPO, objIPOsp);
                }

                // When setup throws, no tables are attached and the returned dataset is empty.
                dsSubmitSuccessError.Tables.Add(dtSubmitSuccess);
                dsSubmitSuccessError.Tables.Add(dtSubmitError);
            }
            catch (Exception exp)
            {
                ErrorLog.WriteLog("IPOBulkOrderEntry.cs", "ValidateBulkOrder", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exp);
            }
            return dsSubmitSuccessError;
        }

        /// <summary>
        /// Runs stp_IPOASBADetailsCheck, passing the mapping type, location code and bank code in
        /// that order, on the database named by WEBADMIN_CONN_STRING. Callers read RetVal from the
        /// first row of the first table during validation, and sCityCode and sBankId from the same
        /// row at submission.
        /// </summary>
        public DataSet ValidateAndGetASBADetails(string strMappingType, string strASBALocationCode, string strASBABankCode)
        {
            Database objDataBase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            DataSet dsAsbaBankDetails = objDataBase.ExecuteDataSet("stp_IPOASBADetailsCheck", new object[] { strMappingType, strASBALocationCode, strASBABankCode });
            return dsAsbaBankDetails;
        }

        /// <summary>
        /// Loads one row into the fields, saves it through SubmitOrder, and records the outcome in
        /// the submission tables.
        /// </summary>
        private void SubmitSingleOrder(DataRow drBulkRecord, string strIPOCode, IPO objIPO, IPO objIPOsp)
        {
            try
            {
                DataRow drSuccess = null;
                DataRow drError = null;

                // Loads the row the same way ValidateDetails does, so both methods see the same
                // trimmed, upper-cased text.
                if (bRegisterUser)
                {
                    strGroupId = drBulkRecord["GroupID"].ToString().Trim().ToUpper();
                    strClientId = drBulkRecord["ClientID"].ToString().Trim().ToUpper();
                }
                else
                {
                    strDPId = drBulkRecord["DPID"].ToString().Trim().ToUpper();
                    strBeneficiaryId = drBulkRecord["BeneficiaryId"].ToString().Trim().ToUpper();
                    strClientType = drBulkRecord["ClientType"].ToString().Trim().ToUpper();
                    strClientName = drBulkRecord["ClientName"].ToString().Trim().ToUpper();
                    strPAN = drBulkRecord["PAN"].ToString().Trim().ToUpper();
                    strAddress = drBulkRecord["Address"].ToString().Trim().ToUpper();
                    strBroker = drBulkRecord["Broker"].ToString().Trim().ToUpper();
                    strSubBroker = drBulkRecord["SubBroker"].ToString().Trim().ToUpper();
                }

                strApplicationNo = drBulkRecord["ExApplnNo"].ToString().Trim().ToUpper();
                strIPOCategoryCode = drBulkRecord["IPOCategory"].ToString().Trim().ToUpper();
                strBidType = drBulkRecord["ApplnType"].ToString().Trim().ToUpper();
                strQuantity1 = drBulkRecord["Bid1Lots"].ToString().Trim().ToUpper();
                strQuantity2 = drBulkRecord["Bid2Lots"].ToString().Trim().ToUpper();
                strQuantity3 = drBulkRecord["Bid3Lots"].ToString().Trim().ToUpper();
                strPrice1 = drBulkRecord["Bid1Price"].ToString().Trim().ToUpper();
                strPrice2 = drBulkRecord["Bid2Price"].ToString().Trim().ToUpper();
                strPrice3 = drBulkRecord["Bid3Price"].ToString().Trim().ToUpper();
                strChequeNo = drBulkRecord["ChequeNo"].ToString().Trim().ToUpper();
                strChequeDate = drBulkRecord["ChequeDate"].ToString().Trim().ToUpper();
                strChequeDrawnBranch = drBulkRecord["BankId"].ToString().Trim().ToUpper();
                strChequeMICRNo = drBulkRecord["MICRNo"].ToString().Trim().ToUpper();
                strMappingType = drBulkRecord["MappingType"].ToString().Trim();
                strASBALocationCode = drBulkRecord["ASBALocationCode"].ToString().Trim();
                strASBABankCode = drBulkRecord["ASBABANKCode"].ToString().Trim();
                strASBABankBranch = drBulkRecord["ASBABANKBranch"].ToString().Trim();
                strAccountNumber = drBulkRecord["AccountNumber"].ToString().Trim();

                GenericResponse objRes;
                // For ASBA rows with a mapping type other than "0", the location and bank codes
                // are swapped for the sCityCode and sBankId the procedure returns. When it returns
                // no row, the codes stay as typed.
                if (strPaymentMode == Convert.ToInt32(GenericConfigManager.PAYMENTMODE.ASBA).ToString()
                        && !strMappingType.Equals("0"))
                {
                    DataSet dsASBABanks = ValidateAndGetASBADetails(strMappingType, strASBALocationCode, strASBABankCode);
                    if (dsASBABanks != null && dsASBABanks.Tables.Count > 0 && dsASBABanks.Tables[0].Rows.Count > 0)
                    {
                        strASBALocationCode = Convert.ToString(dsASBABanks.Tables[0].Rows[0]["sCityCode"]);
                        strASBABankCode = Convert.ToString(dsASBABanks.Tables[0].Rows[0]["sBankId"]);
                    }
                }
                // SubmitOrder rewrites the quantities to shares and the bid type to a digit, so
                // the next lines reload both from the row for the output tables.
                objRes = SubmitOrder(strIPOCode, objIPO, objIPOsp);
                strQuantity1 = drBulkRecord["Bid1Lots"].ToString().Trim().ToUpper();
                strQuantity2 = drBulkRecord["Bid2Lots"].ToString().Trim().ToUpper();
                strQuantity3 = drBulkRecord["Bid3Lots"].ToString().Trim().ToUpper();
                strBidType = drBulkRecord["ApplnType"].ToString().Trim().ToUpper();

                // ResponseStatus decides the table. A success row stores strChequeDate as
                // SubmitOrder converted it, not as uploaded.
                if (objRes.ResponseStatus)
                {
                    drSuccess = dtSubmitSuccess.NewRow();

                    if (bRegisterUser)
                    {
                        drSuccess["GroupID"] = strGroupId;
                        drSuccess["ClientID"] = strClientId;
                    }
                    else
                    {
                        drSuccess["DPID"] = strDPId;
                        drSuccess["BeneficiaryId"] = strBeneficiaryId;
                        drSuccess["ClientType"] = strClientType;
                        drSuccess["ClientName"] = strClientName;
                        drSuccess["PAN"] = strPAN;
                        drSuccess["Broker"] = strBroker;
                        drSuccess["SubBroker"] = strSubBroker;
                    }
                    drSuccess["ExApplnNo"] = strApplicationNo;
                    drSuccess["IPOCategory"] = strIPOCategoryCode;
                    drSuccess["ApplnType"] = strBidType;
                    drSuccess["Bid1Lots"] = strQuantity1;
                    drSuccess["Bid2Lots"] = strQuantity2;
                    drSuccess["Bid3Lots"] = strQuantity3;
                    drSuccess["Bid1Price"] = strPrice1;
                    drSuccess["Bid2Price"] = strPrice2;
                    drSuccess["Bid3Price"] = strPrice3;
                    drSuccess["ChequeNo"] = strChequeNo;
                    drSuccess["ChequeDate"] = strChequeDate;
                    drSuccess["BankId"] = strChequeDrawnBranch;
                    drSuccess["MICRNo"] = strChequeMICRNo;
                    drSuccess["MappingType"] = strMappingType;
                    drSuccess["ASBALocationCode"] = strASBALocationCode;
                    drSuccess["ASBABANKCode"] = strASBABankCode;
                    drSuccess["ASBABANKBranch"] = strASBABankBranch;
                    drSuccess["AccountNumber"] = strAccountNumber;
                    dtSubmitSuccess.Rows.Add(drSuccess);
                }
                else
                {
                    // strBidType has already been reloaded as a letter above, so this mapping
                    // changes only a row whose ApplnType cell itself holds a digit.
                    if (strBidType == "1")
                        strBidType = "M";
                    else if (strBidType == "2")
                        strBidType = "C";
                    else if (strBidType == "3")
                        strBidType = "P";

                    drError = dtSubmitError.NewRow();

                    if (bRegisterUser)
                    {
                        drError["GroupID"] = strGroupId;
                        drError["ClientID"] = strClientId;
                    }
                    else
                    {
                        drError["DPID"] = strDPId;
                        drError["BeneficiaryId"] = strBeneficiaryId;
                        drError["ClientType"] = strClientType;
                        drError["ClientName"] = strClientName;
                        drError["PAN"] = strPAN;
                        drError["Broker"] = strBroker;
                        drError["SubBroker"] = strSubBroker;
                    }
                    drError["ExApplnNo"] = strApplicationNo;
                    drError["IPOCategory"] = strIPOCategoryCode;
                    drError["ApplnType"] = strBidType;
                    drError["Bid1Lots"] = strQuantity1;
                    drError["Bid2Lots"] = strQuantity2;
                    drError["Bid3Lots"] = strQuantity3;
                    drError["Bid1Price"] = strPrice1;
                    drError["Bid2Price"] = strPrice2;
                    drError["Bid3Price"] = strPrice3;
                    drError["ChequeNo"] = strChequeNo;
                    // Error rows show strChequeDate1, the text SubmitOrder kept from before the
                    // conversion.
                    drError["ChequeDate"] = strChequeDate1;
                    drError["BankId"] = strChequeDrawnBranch;
                    drError["MICRNo"] = strChequeMICRNo;
                    drError["MappingType"] = strMappingType;
                    drError["ASBALocationCode"] = strASBALocationCode;
                    drError["ASBABANKCode"] = strASBABankCode;
                    drError["ASBABANKBranch"] = strASBABankBranch;
                    drError["AccountNumber"] = strAccountNumber;
                    // The message matching code IPO26 is replaced with readable text. Any other
                    // first message is stored as returned.
                    if (objRes.Messages[0] == MsgManager.GetMsgCodeValue("IPO26"))
                        objRes.Messages[0] = "Insufficient Funds in IPO/FPO";
                    drError["ErrorMessage"] = objRes.Messages[0];
                    dtSubmitError.Rows.Add(drError);
                }
            }
            catch (Exception exp)
            {
                // An exception, such as a failed conversion inside SubmitOrder, is logged, and the
                // row is recorded as read with a generic message.
                ErrorLog.WriteLog("BulkOrderEntry.cs", "SubmitSingleOrder", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exp);
                AddFailedRecord(dtSubmitError, drBulkRecord, "Error occured while placing new bid");
            }
           
        }

        /// <summary>
        /// Adds the uploaded record, as it was read, to the error table with the message given
        /// </summary>
        /// <param name="dtTarget">Error table of the validation or of the submission</param>
        /// <param name="drBulkRecord">Record of the uploaded file</param>
        /// <param name="strMessage">Error message</param>
        private static void AddFailedRecord(DataTable dtTarget, DataRow drBulkRecord, string strMessage)
        {
            // A detached row from the target table. It joins the table only at the end.
            DataRow drFailed = dtTarget.NewRow();
            // Copies only the columns whose names exist in both tables, as trimmed text. A DBNull
            // value becomes an empty string.
            foreach (DataColumn dcColumn in drBulkRecord.Table.Columns)
                if (dtTarget.Columns.Contains(dcColumn.ColumnName))
                    drFailed[dcColumn.ColumnName] = drBulkRecord[dcColumn].ToString().Trim();
            // Overwrites any ErrorMessage value copied from the record with the given message.
            drFailed["ErrorMessage"] = strMessage;
            dtTarget.Rows.Add(drFailed);
        }
        #endregion
    }
}
