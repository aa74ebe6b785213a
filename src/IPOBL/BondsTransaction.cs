/*
 * Handles bond bids. It reads bond, series and category data through stored procedures, loads a
 * saved bid into instance state, moves client funds with RMSComp.clsFundAllocation, writes or
 * modifies the bid, cancels bids, lists order books and writes CSV exports. An instance is filled
 * either by GetTransactionDetails or by the caller through the properties, and SaveTransaction
 * then routes on BidMode, walk-in status and payment mode. For online payment, funds are checked,
 * any earlier debit of a modified bid is released, and a new reference is generated and debited.
 * Only then does AddTransaction or UpdateTransaction write the bid, and their finally blocks
 * release the new debit when the database does not report success. Amounts on the instance are
 * held at a hundred times the balance units the fund component returns, so every fund check
 * divides the bid amount, or multiplies a balance, by 100.
 */
namespace LORVETRO.IPOBL
{
    using System;
    using System.Xml;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.IO;
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using LORVETRO.GenericBL;
    using LORVETRO.UserBL;

    /// <summary>
    /// Class containing Bonds transaction functionalities
    /// </summary>
    public class BondsTransaction
    {
        #region Private Members

        private Database dbWebAdmin = null;
        /// <summary>
        /// Connection string passed to the constructor. It feeds dbIPOConnect, the UserDetails
        /// object and the bond name lookup in PGRMSFundTransfer.
        /// </summary>
        private string strConnection = string.Empty;
        /// <summary>
        /// GetTransactionDetails, GetNoOfTransaction, AddTransaction,
        /// CheckManualClientApplicationNo and UpdateTransaction create it from strConnection on
        /// first use and reuse it for the life of the instance. The static methods build their own
        /// Database from the string they are given instead.
        /// </summary>
        private Database dbIPOConnect = null;
        private string strBondCode = string.Empty;
        private long lApplicationNo;
        private int intModificationNo = 0;
        /// <summary>
        /// Filled only by GetTransactionDetails from nRevisionNo and read back through RevisionNo.
        /// </summary>
        private int intRevisionNo = 0;
        /// <summary>
        /// Filled only by GetTransactionDetails from sBidStatus and read back through BidStatus.
        /// </summary>
        private string strBidStatus = string.Empty;
        private string strBidExportStatus = string.Empty;
        private string strBidImportStatus = string.Empty;

        private string strEnteredByClientId;
        private string strEnteredByGroupId;
        private DateTime dtEnteredDate;
        /// <summary>
        /// Set by GetTransactionDetails or the ManualClient property. When true,
        /// GetTransactionDetails skips the fund balance lookup, and it is the fallback when the
        /// external-application column is empty.
        /// </summary>
        private bool bManualClient;

        /// <summary>
        /// Compared against IPOEnums.IPOPaymentMode.Online and Cheque. It decides whether funds are
        /// moved, which parameter layout AddTransaction and UpdateTransaction send, and whether
        /// their finally blocks release funds.
        /// </summary>
        private int intPaymentMode;
        private string strPGReferenceNo;
        private string strChequeNo;
        private string strChequeMICRNo;
        private DateTime dtChequeDate;
        private string strChequeDrawnBranch;
        private string strChequeDrawnBranch1;
        /// <summary>
        /// Bid amount. GetTransactionDetails stores nAmountToPay divided by 100, and every fund
        /// check divides this value by 100 again before comparing it with a product balance; a
        /// TotalAmount of 1250000 is compared with a balance as 12500.
        /// </summary>
        private double dblTotalAmount;
        private double dblModifiedAmount;
        /// <summary>
        /// Payment mode of the bid before modification. When BidMode is Update and this is online,
        /// SaveTransaction releases the earlier debit before taking a new one.
        /// </summary>
        private int intPreviousPaymentMode;
        /// <summary>
        /// Fund reference of the earlier debit that SaveTransaction passes to PGDeleteTransactions
        /// when modifying an online bid.
        /// </summary>
        private string strPreviousPGRefNo;
        private int intBidMode;
        private DataTable dtApplicationNo;
        private DataTable dtCheQueInFav;
        private UserDetails objUserDetails = null;
        /// <summary>
        /// Series lines of the bid, created empty by the constructor. GetTransactionDetails appends
        /// rows to it, and CreateSeriesXML serializes it for the add and update procedures.
        /// </summary>
        private List<BondsBidSeries> ltSeriesDetails = null;
        private bool bExternalApplication;
        /// <summary>
        /// Margin already held for the bid being modified, in the same units as dblTotalAmount.
        /// ValidateFund adds it to the trading balance in Update mode, and IsAmtAvailableForMod
        /// adds it to the summed balances, so the amount about to be released counts toward the new
        /// bid.
        /// </summary>
        private double dblPreviousMrgnAmt;

        #endregion

        #region Public Properties

        public long ApplicationNo
        {
            get
            {
                return lApplicationNo;
            }
            set
            {
                lApplicationNo = value;
            }
        }
        public string BondCode
        {
            get
            {
                return strBondCode;
            }
            set
            {
                strBondCode = value;
            }
        }
        public string BidEnteredByClientId
        {
            get
            {
                return strEnteredByClientId;
            }
            set
            {
                strEnteredByClientId = value;
            }
        }
        public string BidEnteredByGroupId
        {
            get
            {
                return strEnteredByGroupId;
            }
            set
            {
                strEnteredByGroupId = value;
            }
        }
        public DateTime BidEntryDate
        {
            get
            {
                return dtEnteredDate;
            }
        }
        public bool ManualClient
        {
            get
            {
                return bManualClient;
            }
            set
            {
                bManualClient = value;
            }
        }
        public int PaymentMode
        {
            get
            {
                return intPaymentMode;
            }
            set
            {
                intPaymentMode = value;
            }
        }
        public string PGReferenceNo
        {
            get
            {
                return strPGReferenceNo;
            }
            set
            {
                strPGReferenceNo = value;
            }
        }
        public string ChequeNo
        {
            get
            {
                return strChequeNo;
            }
            set
            {
                strChequeNo = value;
            }
        }
        public string MICRCode
        {
            get
            {
                return strChequeMICRNo;
            }
            set
            {
                strChequeMICRNo = value;
            }
        }
        public DateTime ChequeDate
        {
            get
            {
                return dtChequeDate;
            }
            set
            {
                dtChequeDate = value;
            }
        }
        public string ChequeBranch
        {
            get
            {
                return strChequeDrawnBranch;
            }
            set
            {
                strChequeDrawnBranch = value;
            }
        }
        public string ChequeBranch1
        {
            get
            {
                return strChequeDrawnBranch1;
            }
            set
            {
                strChequeDrawnBranch1 = value;
            }
        }
        public double TotalAmount
        {
            get
            {
                return dblTotalAmount;
            }
            set
            {
                dblTotalAmount = value;
            }
        }
        public double ModifiedAmount
        {
            get
            {
                return dblModifiedAmount;
            }
            set
            {
                dblModifiedAmount = value;
            }
        }
        public int ModificationNo
        {
            get
            {
                return intModificationNo;
            }
        }
        public int RevisionNo
        {
            get
            {
                return intRevisionNo;
            }
        }
        public string BidStatus
        {
            get
            {
                return strBidStatus;
            }
        }
        public string BidExportStatus
        {
            get
            {
                return strBidExportStatus;
            }
        }
        public string BidImportStatus
        {
            get
            {
                return strBidImportStatus;
            }
        }
        public int PreviousPaymentMode
        {
            get
            {
                return intPreviousPaymentMode;
            }
            set
            {
                intPreviousPaymentMode = value;
            }
        }
        public string PreviousPGRefNo
        {
            get
            {
                return strPreviousPGRefNo;
            }
            set
            {
                strPreviousPGRefNo = value;
            }
        }
        /// <summary>
        /// Read-only: the object is created once in the constructor and filled by
        /// GetTransactionDetails or by callers through its own members. Its ClientId and GroupId
        /// build the User object that every fund move uses.
        /// </summary>
        public UserDetails User
        {
            get
            {
                return objUserDetails;
            }
        }
        /// <summary>
        /// The setter replaces the list itself, so a later GetTransactionDetails appends to
        /// whatever list was assigned here.
        /// </summary>
        public List<BondsBidSeries> BidSeries
        {
            get
            {
                return ltSeriesDetails;
            }
            set
            {
                ltSeriesDetails = value;
            }
        }

        /// <summary>
        /// Only IPOEnums.BidAction.Add and Update make SaveTransaction do any work; for any other
        /// value it returns the initial success unchanged. ValidateFund also reads it to count the
        /// previous margin during an Update.
        /// </summary>
        public int BidMode
        {
            get
            {
                return intBidMode;
            }
            set
            {
                intBidMode = value;
            }
        }
        public bool ExternalApplication
        {
            get
            {
                return bExternalApplication;
            }
            set
            {
                bExternalApplication = value;
            }
        }
        public double PreviousMarginAmt
        {
            get
            {
                return dblPreviousMrgnAmt;
            }
            set
            {
                dblPreviousMrgnAmt = value;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public BondsTransaction(string strConnString)
        {
            strConnection = strConnString;
            // UserDetails gets the same connection string; its members stay empty until
            // GetTransactionDetails or the caller fills them.
            objUserDetails = new UserDetails(strConnString);
            // Starting with an empty list means CreateSeriesXML yields an empty SeriesDetails
            // element rather than failing when no series has been added.
            ltSeriesDetails = new List<BondsBidSeries>();
        }


        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Get Bond Application Category
        /// </summary>
        /// <param name="strIPOConnect">Connection string to IPO Database</param>
        /// <param name="strBondCode">Bond Code</param>
        /// <returns>GenericResponse</returns>
        public static GenericResponse GetIPOApplicationCategory(string strIPOConnect, string strBondCode)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbIPOConnect;

            // Each static lookup builds its own Database from the given string rather than using
            // dbIPOConnect, so it can be called without an instance.
            dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnect, true);

            // Enterprise Library binds the array values to the stored procedure's parameters by
            // position, so the order here must match the procedure's parameter list.
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_GetInstTypeAppCategory", new object[1] { strBondCode });

            // A first table with no rows still gives status true. A result with no tables makes
            // the Tables indexer throw rather than return null, and with no catch here the
            // exception reaches the caller.
            if (objResponse.ResponseDataset.Tables[0] != null)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;

            return objResponse;

        }

        /// <summary>
        /// Get Bond Series, Interest Details
        /// </summary>
        /// <param name="strIPOConnect">Database Connection string</param>
        /// <param name="strBondCode">Bond code</param>
        /// <param name="nAppCategoryCode">Application Category</param>
        /// <returns>Generic Response</returns>
        public static GenericResponse GetSeriesIntDetails(string strIPOConnect, string strBondCode, int nAppCategoryCode, string sFlag, string strMode)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbIPOConnect;

            dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnect, true);

            // Values go positionally as bond code, category, sFlag and strMode. The two flags are
            // passed through unchanged for the procedure to interpret.
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_GetSeriesIntDetails", new object[4] { strBondCode, nAppCategoryCode, sFlag, strMode });

            if (objResponse.ResponseDataset.Tables[0] != null)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;

            return objResponse;
        }

        /// <summary>
        /// GetCatSeriesDetails
        /// </summary>
        /// <param name="strIPOConnect">Database Connection string</param>
        /// <param name="strBondCode">Bond code</param>
        /// <param name="catId">Category ID</param>
        /// <returns>Generic Response</returns>
        public static GenericResponse GetCategorySeriesDetails(string strIPOConnect, string strBondCode, int catId)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbIPOConnect;

            dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnect, true);

            // Same pattern as GetSeriesIntDetails, filtered by a category identifier instead of
            // flags. Success again means only that a first table came back.
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_GetCatSeriesDetails", new object[2] { strBondCode,catId });

            if (objResponse.ResponseDataset.Tables[0] != null)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;

            return objResponse;
        }

        /// <summary>
        /// Get allowed categories for a series
        /// </summary>
        /// <param name="strIPOConnect">Database Connection string</param>
        /// <param name="strBondCode">Bond code</param>
        /// <param name="iSeriesId">Series ID</param>
        /// <returns>Generic Response</returns>
        public static GenericResponse GetAllowedCategory(string strIPOConnect, string strBondCode,int iSeriesId)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbIPOConnect;

            dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnect, true);

            // Reverse of GetCategorySeriesDetails: given a series, the procedure returns the
            // categories allowed for it.
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_GetAllowedCategory", new object[2] { strBondCode, iSeriesId});

            if (objResponse.ResponseDataset.Tables[0] != null)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;

            return objResponse;
        }

        /// <summary>
        /// Touches no instance state. It passes the client type code, its name and the bond code;
        /// the status only reports that a first table exists, so callers read the validation result
        /// from the dataset itself.
        /// </summary>
        public GenericResponse CheckCategory(string strIPOConnect, string strClientTypeCode, string strClientTypeName, string strBondCode)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbIPOConnect;

            dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnect, true);

            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_GetClientTypeValidAmount", new object[3] { strClientTypeCode,strClientTypeName ,strBondCode });

            if (objResponse.ResponseDataset.Tables[0] != null)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;

            return objResponse;
        }

        /// <summary>
        /// Creates series XML
        /// </summary>
        /// <returns>Series xml as string</returns>
        private string CreateSeriesXML()
        {
            // The empty string is returned when building fails, because the exception is logged
            // and swallowed below.
            string strXML = string.Empty;
            try
            {
                DataTable dtXML = new DataTable();
                // Columns are added untyped (string). Their order fixes the order of child
                // elements inside each Series element that the stored procedures receive.
                dtXML.Columns.Add("nNoOfBonds");
                dtXML.Columns.Add("sBuyBackFacility");
                dtXML.Columns.Add("nSeriesID");
                dtXML.Columns.Add("nTotalAmount");
                // One row per series. With ltSeriesDetails empty the loop adds none, and the
                // result is just an empty SeriesDetails element.
                for (int nCount = 0; nCount < ltSeriesDetails.Count; nCount++)
                {
                    DataRow dtRow = dtXML.NewRow();
                    dtRow["nNoOfBonds"] = ltSeriesDetails[nCount].NoOfBonds;
                    dtRow["sBuyBackFacility"] = ltSeriesDetails[nCount].BuyBackFacility;
                    dtRow["nSeriesID"] = ltSeriesDetails[nCount].SeriesId;
                    dtRow["nTotalAmount"] = ltSeriesDetails[nCount].SeriesTotalAmount;
                    dtXML.Rows.Add(dtRow);
                }

                // Example with one series of 10 bonds, buy-back Y, series id 3 and amount 10000:
                // <SeriesDetails><Series><nNoOfBonds>10</nNoOfBonds><sBuyBackFacility>Y</sBuyBackFacility><nSeriesID>3</nSeriesID><nTotalAmount>10000</nTotalAmount></Series></SeriesDetails>.
                strXML = this.CreateElementXML("Series", dtXML);
                strXML = "<SeriesDetails>" + strXML + "</SeriesDetails>";
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("frmBondMaster.aspx", "CreateBankXML", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return strXML;
        }

        private string CreateElementXML(string strRootNodeName, DataTable dtRowColumnPair)
        {
            // Builds a fragment, not a document. Each row becomes its own root element in a fresh
            // XmlDocument and the serialized roots are concatenated, so several rows give sibling
            // elements with no common parent; CreateSeriesXML adds that parent afterwards.
            string strXMLReturn = "";
            try
            {
                XmlDocument xmlDoc = null;
                XmlNode xmlNode = null;
                XmlNode element = null;

                for (int intRowCount = 0; intRowCount < dtRowColumnPair.Rows.Count; intRowCount++)
                {
                    // A new document per row is needed because an XmlDocument may hold only one
                    // root element; appending a second root to the same document would throw.
                    xmlDoc = new XmlDocument();
                    xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, strRootNodeName, string.Empty);

                    for (int intColumnCount = 0; intColumnCount < dtRowColumnPair.Columns.Count; intColumnCount++)
                    {
                        // Column names become element names, so they must be valid XML names or
                        // CreateElement throws. The catch then returns only the rows finished so
                        // far.
                        element = xmlDoc.CreateElement(dtRowColumnPair.Columns[intColumnCount].ColumnName);
                        // InnerText is escaped on serialization, so characters such as & and < in
                        // a value cannot break the markup. DBNull values give elements with no
                        // text.
                        element.InnerText = dtRowColumnPair.Rows[intRowCount][intColumnCount].ToString();
                        xmlNode.AppendChild(element);
                    }

                    xmlDoc.AppendChild(xmlNode);
                    strXMLReturn = strXMLReturn + xmlDoc.InnerXml;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("frmBondMaster.aspx", "CreateElementXML", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return strXMLReturn;
        }

        /// <summary>
        /// Gets the transaction details
        /// </summary>
        /// <param name="strApplnNo">Application Number</param>
        /// <param name="strBondCode">Bond code</param>
        /// <param name="strOMConnstring">OMNIBUS connection string</param>
        /// <param name="strPGConnString">PowerGate connection string</param>
        /// <returns>GenericResponse</returns>
        public GenericResponse GetTransactionDetails(string strApplnNo, string strBondCode, string strOMConnstring, string strPGConnString)
        {
            GenericResponse objResponse = new GenericResponse();
            // The three flags track the three result tables, and all must be set for overall
            // success.
            bool bBidDetailsStatus = false;
            bool bUserDetailsStatus = false;
            bool bSeriesDetailsStatus = false;
            try
            {
                if (dbIPOConnect == null)
                    dbIPOConnect = DatabaseFactory.CreateDatabase(strConnection, true);

                // The procedure returns three tables in a fixed order: the bid row, the entering
                // user's row and the series rows. Fewer tables make the Tables indexer throw,
                // which the catch turns into the generic failure message.
                objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_BondGetBidDetails", new object[2] { strApplnNo, strBondCode });

                if (objResponse.ResponseDataset != null)
                {
                    // BID Details
                    DataTable dtResult = objResponse.ResponseDataset.Tables[0];
                    if (dtResult.Rows.Count > 0)
                    {
                        // Only the first bid row is read. Fields filled here stay set on the
                        // instance even when a later step fails.
                        lApplicationNo = Convert.ToInt64(dtResult.Rows[0]["nApplicationNo"].ToString());
                        this.strBondCode = dtResult.Rows[0]["sBondCode"].ToString();

                        intPaymentMode = Convert.ToInt32(dtResult.Rows[0]["nPaymentMode"].ToString());
                        strPGReferenceNo = dtResult.Rows[0]["nPGRefNo"].ToString();
                        strChequeNo = dtResult.Rows[0]["sChequeNo"].ToString();
                        strChequeMICRNo = dtResult.Rows[0]["sChequeMICRNo"].ToString();
                        // A null cheque date reads as the empty string, so the field keeps its
                        // prior value (DateTime.MinValue on a fresh instance) instead of failing
                        // to convert.
                        if (dtResult.Rows[0]["dtChequeDate"].ToString() != string.Empty)
                            dtChequeDate = Convert.ToDateTime(dtResult.Rows[0]["dtChequeDate"].ToString());
                        strChequeDrawnBranch = dtResult.Rows[0]["sChequeBankBranch"].ToString();
                        strChequeDrawnBranch1 = dtResult.Rows[0]["sChequeBankBranch1"].ToString();
                        // The stored amount is divided by 100; for example, 1250000 becomes 12500.
                        dblTotalAmount = Convert.ToDouble(dtResult.Rows[0]["nAmountToPay"].ToString()) / 100;

                        intRevisionNo = Convert.ToInt32(dtResult.Rows[0]["nRevisionNo"].ToString());
                        strBidStatus = dtResult.Rows[0]["sBidStatus"].ToString();

                        User.BeneficiaryId = dtResult.Rows[0]["sBeneficiaryId"].ToString();
                        User.DPRemark = dtResult.Rows[0]["sRemark"].ToString();
                        User.DPId = dtResult.Rows[0]["sDPId"].ToString();
                        User.DPIdName = dtResult.Rows[0]["sDPName"].ToString();
                        // Combined display value: a DP id X1 with name Y gives "X1-Y".
                        User.DPIdnName = dtResult.Rows[0]["sDPId"].ToString() + "-" + dtResult.Rows[0]["sDPName"].ToString();
                        User.DPType = dtResult.Rows[0]["sDPType"].ToString();
                        User.ClientType = dtResult.Rows[0]["sClientTypeCode"].ToString();
                        User.IPOCategoryCode = Convert.ToInt32(dtResult.Rows[0]["nClientCategory"].ToString());
                        // Convert.ToBoolean accepts "True" or "False". A null column reads as the
                        // empty string and throws, ending in the catch.
                        bManualClient = Convert.ToBoolean(dtResult.Rows[0]["bManualClient"].ToString());
                        // A null external-application column reads as empty, so the manual-client
                        // flag decides: manual clients count as external, others do not.
                        if (!string.IsNullOrEmpty(dtResult.Rows[0]["bExternalApplication"].ToString()))
                            bExternalApplication = Convert.ToBoolean(dtResult.Rows[0]["bExternalApplication"].ToString());
                        else if (bManualClient)
                            bExternalApplication = true;
                        else
                            bExternalApplication = false;

                        bBidDetailsStatus = true;
                    }

                    //User Details
                    DataTable dtUserResult = objResponse.ResponseDataset.Tables[1];
                    if (dtUserResult.Rows.Count > 0)
                    {
                        User.ClientId = dtUserResult.Rows[0]["sLoginUserId"].ToString();
                        User.GroupId = dtUserResult.Rows[0]["sLoginGroupId"].ToString();
                        // BranchCode is taken from the login group id; this result has no separate
                        // branch column.
                        User.BranchCode = User.GroupId;
                        User.WAUserId = dtUserResult.Rows[0]["nWAUserId"].ToString();
                        User.FirstName = dtUserResult.Rows[0]["sFName"].ToString();
                        User.LastName = dtUserResult.Rows[0]["sLName"].ToString();
                        User.BrokerCode = dtUserResult.Rows[0]["sBrokerCode"].ToString();
                        User.Address1 = dtUserResult.Rows[0]["sAddress1"].ToString();
                        User.Address2 = dtUserResult.Rows[0]["sAddress2"].ToString();
                        User.Address3 = dtUserResult.Rows[0]["sAddress3"].ToString();
                        User.SubBrokerCode = Convert.ToString(dtUserResult.Rows[0]["sSubBrokerCode"]);
                        User.CustodianCode = Convert.ToString(dtUserResult.Rows[0]["sCustodianCode"]);
                        // bODINUser may be null or not a boolean string. Any conversion failure is
                        // treated as false rather than failing the whole load.
                        try
                        {
                            User.ODINUser = Convert.ToBoolean(dtUserResult.Rows[0]["bODINUser"].ToString());
                        }
                        catch
                        {
                            User.ODINUser = false;
                        }
                        User.PAN = dtUserResult.Rows[0]["sPAN"].ToString();

                        bUserDetailsStatus = true;
                    }

                    // The fund balance is looked up only for non-manual clients, using the client
                    // and group just read. If the user table was empty, these are whatever User
                    // held before.
                    if (!bManualClient)
                        User.IPOBalance = UserDetails.GetFundDetails(User.ClientId, User.GroupId, User.ODINUser, strOMConnstring, strPGConnString);

                    // Series Details
                    DataTable dtSeriesResult = objResponse.ResponseDataset.Tables[2];
                    // Rows are appended without clearing the list, so any entries already present
                    // stay in front of them.
                    for (int i = 0; i < dtSeriesResult.Rows.Count; i++)
                    {
                        BondsBidSeries objSeries = new BondsBidSeries();
                        objSeries.SeriesId = Convert.ToInt32(dtSeriesResult.Rows[i]["nSeriesID"].ToString());
                        objSeries.SeriesTotalAmount = Convert.ToDouble(dtSeriesResult.Rows[i]["nTotalAmount"].ToString());
                        objSeries.RevisionNo = Convert.ToInt32(dtSeriesResult.Rows[i]["nRevisionNo"].ToString());
                        objSeries.BuyBackFacility = dtSeriesResult.Rows[i]["sBuyBackFacility"].ToString();
                        objSeries.NoOfBonds = Convert.ToInt32(dtSeriesResult.Rows[i]["nNoOfBonds"].ToString());
                        objSeries.SeriesName = dtSeriesResult.Rows[i]["sSeriesName"].ToString();
                        ltSeriesDetails.Add(objSeries);
                        // Any single series row sets the flag, so a bid with no series rows is
                        // reported as a failure.
                        bSeriesDetailsStatus = true;
                    }
                }

                if (bUserDetailsStatus && bBidDetailsStatus && bSeriesDetailsStatus)
                    objResponse.ResponseStatus = true;
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("Error occured while fetching Bid details");
                }
            }
            catch (Exception ex)
            {
                // Fields already copied from the result stay set; only the response reports the
                // failure.
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("Error occured while fetching Bid details");
                ErrorLog.WriteLog("BondTransaction", "GetTransactionDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Save the bid transaction details
        /// </summary>
        /// <param name="bWalkinClient">Click a Client Boolean</param>
        /// <param name="bAdminUser">Admin User Boolean</param>
        /// <returns>GenericResponse</returns>
        public GenericResponse SaveTransaction(bool bWalkinClient, bool bAdminUser)
        {
            GenericResponse objResponse = new GenericResponse();
            // Starts as success, so a BidMode other than Add or Update, or a path that adds no
            // check, ends with true.
            objResponse.ResponseStatus = true;
            try
            {
                if ((intBidMode == (int)IPOEnums.BidAction.Add) || (intBidMode == (int)IPOEnums.BidAction.Update))
                {
                    // Walk-in clients skip every fund step. Add first rejects a duplicate or
                    // out-of-range application number, and both modes pass an empty fund
                    // reference, which AddTransaction and UpdateTransaction replace with "0".
                    if (bWalkinClient)
                    {
                        switch (BidMode)
                        {
                            case (int)IPOEnums.BidAction.Add:
                                objResponse = this.CheckManualClientApplicationNo();
                                if (objResponse.ResponseStatus)
                                {
                                    objResponse = this.AddTransaction(string.Empty, true, bAdminUser);
                                }
                                break;

                            case (int)IPOEnums.BidAction.Update:
                                objResponse = this.UpdateTransaction(string.Empty, bAdminUser);
                                break;
                        }
                    }
                    else
                    {
                        string strPGRefrenceNo = string.Empty;
                        // A separate User object, built from the loaded client and group, supplies
                        // the connection strings, user id and OdinUser flag used by all fund calls
                        // below.
                        User objUser = new User(User.ClientId, User.GroupId);

                        string strRelease = "Fund Released for Modification";

                        // Modifying a bid paid online means the earlier debit is released before a
                        // new one is taken. ValidateFund checks the trading balance plus the
                        // previous margin. If that is short, IsAmtAvailableForMod tries the sum
                        // over all priority products plus the margin, and PGDeleteTransactions is
                        // called with the earlier reference only when one of the two checks
                        // passes.
                        if ((intBidMode == (int)IPOEnums.BidAction.Update) && (this.PreviousPaymentMode == (int)IPOEnums.IPOPaymentMode.Online))
                        {
                            objResponse = ValidateFund(objUser);
                            if (objResponse.ResponseStatus)
                            {
                                objResponse = BondsTransaction.PGDeleteTransactions(this.PreviousPGRefNo, objUser, this.strEnteredByClientId, this.BondCode, strRelease);
                            }
                            else
                            {
                                // Example: a trading balance of 2000 and a margin of 300000 give
                                // (200000 + 300000) / 100 = 5000 against a bid of 1200000 (12000),
                                // so ValidateFund fails. If the priority products hold 10000 in
                                // total, 1000000 + 300000 = 1300000 is not below 1200000, and the
                                // release goes ahead.
                                if (IsAmtAvailableForMod(strPGRefrenceNo, objUser, this.BondCode, this.dblTotalAmount, this.dblPreviousMrgnAmt))
                                {
                                    GenericResponse objops = BondsTransaction.PGDeleteTransactions(this.PreviousPGRefNo, objUser, this.strEnteredByClientId, this.BondCode, strRelease);
                                    // A failed release leaves the earlier debit in place, so its
                                    // messages are copied into objResponse and the save stops. On
                                    // success the release response itself becomes the result, and
                                    // its status governs the next step.
                                    if (!objops.ResponseStatus)
                                    {
                                        objResponse.ResponseStatus = false;
                                        objResponse.AddMessages(objops.Messages);
                                    }
                                    else
                                        objResponse = objops;
                                }
                                else
                                {
                                    objResponse.ResponseStatus = false;
                                    objResponse.Messages.Add("Insufficient Funds in all available Products");
                                }
                            }
                        }
                        else if (intBidMode == (int)IPOEnums.BidAction.Add)
                        {
                            // New bids are limited per user and bond. With the configured limit at
                            // 2, a count of 2 already rejects a third bid. The limit string is
                            // converted on each call, so a non-numeric setting throws into the
                            // catch.
                            int TransCount = this.GetNoOfTransaction();
                            if (TransCount >= Convert.ToInt32(IPOConfigManager.IPO_NO_OF_TRANSACTIONS_ALLOWED))
                            {
                                objResponse.ResponseStatus = false;
                                objResponse.Messages.Add("Only " + IPOConfigManager.IPO_NO_OF_TRANSACTIONS_ALLOWED + " Transaction allowed for a Bond");
                            }
                        }

                        // Reached by an Update whose earlier payment was not online, by an Add
                        // within the limit, or after a successful release.
                        if (objResponse.ResponseStatus)
                        {
                            // Only online payments move funds here. Cheque payments go straight to
                            // the write with an empty reference.
                            if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Online)
                            {
                                RMSComp.clsFundAllocation objFund = new RMSComp.clsFundAllocation();
                                string sErr = string.Empty;
                                // A fresh reference is generated for the new debit. It is distinct
                                // from PreviousPGRefNo, which was released above.
                                strPGRefrenceNo = objFund.UniqueRefrenceNo(objUser.UserInfo.PGWDBConString);

                                // Funds are checked against the new amount before anything is
                                // debited. For an Update this runs after the earlier debit was
                                // released.
                                if (objResponse.ResponseStatus)
                                    objResponse = ValidateFund(objUser);

                                if (objResponse.ResponseStatus)
                                {
                                    GenericResponse ops = new GenericResponse();
                                    // Users flagged OdinUser go through PGRMSFundTransfer, which
                                    // can top up product 7 from other products before the debit.
                                    // Other users get a single direct debit from PGFundTransfer.
                                    if (objUser.OdinUser)
                                    {
                                        ops = PGRMSFundTransfer(strPGRefrenceNo, objUser);
                                    }
                                    else
                                    {
                                        ops = PGFundTransfer(strPGRefrenceNo, objUser);
                                    }
                                    // A failed transfer stops the save before any bid row is
                                    // written, and the transfer's messages are passed on.
                                    if (!ops.ResponseStatus)
                                    {
                                        objResponse.ResponseStatus = false;
                                        objResponse.AddMessages(ops.Messages);
                                    }
                                }
                            }

                            if (objResponse.ResponseStatus)
                            {
                                switch (BidMode)
                                {
                                    case (int)IPOEnums.BidAction.Add:
                                        if (objResponse.ResponseStatus)
                                        {
                                            // The application number is checked again just before
                                            // the insert. AddTransaction then gets the new
                                            // reference and false for the manual flag.
                                            objResponse = CheckManualClientApplicationNo();
                                            if (objResponse.ResponseStatus)
                                            {
                                                objResponse = this.AddTransaction(strPGRefrenceNo, false, bAdminUser);
                                            }
                                        }

                                        break;

                                    case (int)IPOEnums.BidAction.Update:
                                        objResponse = this.UpdateTransaction(strPGRefrenceNo, bAdminUser);
                                        break;
                                }
                            }
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                // Any exception in the lookups or transfers above ends as a failure with the IPO11
                // message and is logged.
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
                ErrorLog.WriteLog("BondsTransaction", "SaveTransaction", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Save the bid transaction details
        /// </summary>
        /// <param name="bWalkinClient">Click a Client Boolean</param>
        /// <param name="bAdminUser">Admin User Boolean</param>
        /// <param name="bValidated">Indicating the validation status</param>
        /// <returns>GenericResponse</returns>
        public GenericResponse SaveTransaction(bool bWalkinClient, bool bAdminUser, bool bValidated)
        {
            // Same flow as the two-argument overload, except that bValidated = true means the
            // caller has already checked funds, so both ValidateFund calls are skipped.
            GenericResponse objResponse = new GenericResponse();
            objResponse.ResponseStatus = true;
            try
            {
                if ((intBidMode == (int)IPOEnums.BidAction.Add) || (intBidMode == (int)IPOEnums.BidAction.Update))
                {
                    if (bWalkinClient)
                    {
                        switch (BidMode)
                        {
                            case (int)IPOEnums.BidAction.Add:
                                objResponse = this.CheckManualClientApplicationNo();
                                if (objResponse.ResponseStatus)
                                {
                                    objResponse = this.AddTransaction(string.Empty, true, bAdminUser);
                                }
                                break;

                            case (int)IPOEnums.BidAction.Update:
                                objResponse = this.UpdateTransaction(string.Empty, bAdminUser);
                                break;
                        }
                    }
                    else
                    {
                        string strPGRefrenceNo = string.Empty;
                        User objUser = new User(User.ClientId, User.GroupId);

                        // With bValidated false this matches the other overload's first check.
                        // With bValidated true, only IsAmtAvailableForMod decides whether the
                        // earlier debit is released; when it returns false nothing is released and
                        // the response keeps its initial success, so the save continues.
                        if ((intBidMode == (int)IPOEnums.BidAction.Update) && (this.PreviousPaymentMode == (int)IPOEnums.IPOPaymentMode.Online))
                        {
                            if (!bValidated)
                            {
                                objResponse = ValidateFund(objUser);
                                if (objResponse.ResponseStatus)
                                {
                                    objResponse = BondsTransaction.PGDeleteTransactions(this.PreviousPGRefNo, objUser, this.strEnteredByClientId, this.BondCode, "Fund Released for Modification");
                                }
                            }
                            else
                            {
                                if (IsAmtAvailableForMod(strPGRefrenceNo, objUser, this.BondCode, this.dblTotalAmount, this.dblPreviousMrgnAmt))
                                    objResponse = BondsTransaction.PGDeleteTransactions(this.PreviousPGRefNo, objUser, this.strEnteredByClientId, this.BondCode, "Fund Released for Modification");
                            }
                        }
                        else if (intBidMode == (int)IPOEnums.BidAction.Add)
                        {
                            int TransCount = this.GetNoOfTransaction();
                            if (TransCount >= Convert.ToInt32(IPOConfigManager.IPO_NO_OF_TRANSACTIONS_ALLOWED))
                            {
                                objResponse.ResponseStatus = false;
                                objResponse.Messages.Add("Only " + IPOConfigManager.IPO_NO_OF_TRANSACTIONS_ALLOWED + " Transaction allowed for a Bond");
                            }
                        }

                        if (objResponse.ResponseStatus)
                        {
                            if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Online)
                            {
                                RMSComp.clsFundAllocation objFund = new RMSComp.clsFundAllocation();
                                string sErr = string.Empty;

                                strPGRefrenceNo = objFund.UniqueRefrenceNo(objUser.UserInfo.PGWDBConString);

                                // Skipped for pre-validated callers, so the transfer below relies
                                // on the caller's earlier check.
                                if (!bValidated)
                                    objResponse = ValidateFund(objUser);

                                if (objResponse.ResponseStatus)
                                {
                                    GenericResponse ops = new GenericResponse();
                                    if (objUser.OdinUser)
                                    {
                                        ops = PGRMSFundTransfer(strPGRefrenceNo, objUser);
                                    }
                                    else
                                    {
                                        ops = PGFundTransfer(strPGRefrenceNo, objUser);
                                    }
                                    if (!ops.ResponseStatus)
                                    {
                                        objResponse.ResponseStatus = false;
                                        objResponse.AddMessages(ops.Messages);
                                    }
                                }
                            }

                            if (objResponse.ResponseStatus)
                            {
                                switch (BidMode)
                                {
                                    // Add here calls AddTransaction without the
                                    // CheckManualClientApplicationNo step used in the walk-in
                                    // branch and in the other overload.
                                    case (int)IPOEnums.BidAction.Add:
                                        if (objResponse.ResponseStatus)
                                            objResponse = this.AddTransaction(strPGRefrenceNo, false, bAdminUser);
                                        break;
                                    case (int)IPOEnums.BidAction.Update:
                                        objResponse = this.UpdateTransaction(strPGRefrenceNo, bAdminUser);
                                        break;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
                ErrorLog.WriteLog("IPOTransaction", "SaveTransaction", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Making automated fund transfer through PowerGate
        /// </summary>
        /// <param name="strPGReferenceNo">Power gate reference No</param>
        /// <param name="objUser">User Object</param>
        /// <returns>GenericResponse</returns>
        private GenericResponse PGFundTransfer(string strPGReferenceNo, User objUser)
        {
            GenericResponse objResponse = new GenericResponse();

            string strPGConnection = objUser.UserInfo.PGWDBConString;
            string strOMConnection = objUser.UserInfo.OMConString;
            string strWAConnection = objUser.UserInfo.WEBADMINConString;
            RMSComp.clsFundAllocation objFund = new RMSComp.clsFundAllocation();

            // The debit is negative and scaled down by 100: a TotalAmount of 1250000 debits 12500
            // from product 7 to product 7.
            double dFund = (TotalAmount / 100.0) * (-1);

            // FundAllocation returns "N" on failure, and any other string is taken as success. The
            // reference passed here is the one the add or update procedure stores, which lets
            // PGDeleteTransactions find this debit later.
            string ops = objFund.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strOMConnection
                            , strPGConnection, strWAConnection, objUser.UserId, objUser.GroupId, "7"
                            , "7", dFund, "IPO", objUser.OdinUser, ConfigManager.XPLAZA_STATUS);
            if (ops == "N")
            {
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                objResponse.ResponseStatus = false;
            }
            return objResponse;

        }
        /// <summary>
        /// Making automated fund transfer in odin through PowerGate
        /// </summary>
        /// <param name="strPGReferenceNo">Power gate reference No</param>
        /// <param name="objUser">User Object</param>
        /// <returns>True or False</returns>
        private GenericResponse PGRMSFundTransfer(string strPGReferenceNo, User objUser)
        {
            GenericResponse objResponse = new GenericResponse();

            int nProdCode = 0;
            string strPGConnection = objUser.UserInfo.PGWDBConString;
            string strOMConnection = objUser.UserInfo.OMConString;
            string strWAConnection = objUser.UserInfo.WEBADMINConString;
            ArrayList ProdRequired = new ArrayList();
            ArrayList ProdArr;
            string strUserId = objUser.UserId;
            string strGroupId = objUser.GroupId;
            double TransactionAmt = ((TotalAmount) / 100.0);
            RMSComp.clsFundAllocation objFund = new RMSComp.clsFundAllocation();
            double TradeBalanceAmount = 0;
            double TotalAvailableBalance = 0;
            double ProductAvailableAmt = 0;
            double TotalTransAmt = 0;
            double ProdAvailableAmt = 0;

            // Balance of product 7, the product the bid is debited from. Everything below compares
            // it with TotalAmount / 100.
            TradeBalanceAmount = objFund.ProductBalance(strOMConnection, strUserId, 7, strGroupId, strPGConnection, objUser.ManagerVersion);
            // Negative when product 7 cannot cover the bid. For example, a balance of 6000 against
            // a TotalAmount of 1000000 gives 6000 - 10000 = -4000, which sends the flow into the
            // top-up branch.
            double TradeFinAmt = (TradeBalanceAmount - TotalAmount / 100.0);
            bool bInsufficientFund = false;
            string ops;
            Database dbWA;
            Database dbPG;

            if (TradeFinAmt < 0)
            {
                // Products enabled in the user's priority settings, in the returned row order,
                // which is the order money is drawn in.
                DataTable dtProd = objFund.PGPrioritySettings(strPGConnection, strUserId, "Y", strGroupId);
                if (dtProd.Rows.Count > 0)
                {
                    double dProdBalance = 0;
                    for (int i = 0; i < dtProd.Rows.Count; i++)
                    {
                        nProdCode = Convert.ToInt32(dtProd.Rows[i]["nProductCode"]);
                        // Product 7 is the destination, so it is left out of the sources.
                        if (nProdCode != 7)
                        {
                            dProdBalance = objFund.ProductBalance(strOMConnection, strUserId, nProdCode, strGroupId, strPGConnection, objUser.ManagerVersion);
                            // Sources other than product 8 keep a reserve, so their balance is
                            // first reduced by TradingReserveBlockBalance; product 8's balance
                            // counts in full.
                            if (nProdCode != 7 && nProdCode != 8)
                            {
                                dProdBalance = Convert.ToDouble((TradingReserveBlockBalance(dProdBalance)).ResponseObject);
                            }
                            TotalAvailableBalance = TotalAvailableBalance + dProdBalance;

                            // Each entry holds, by index 0 to 3: product code, usable balance,
                            // amount to draw (0 for now) and a name slot.
                            ProdArr = new ArrayList(4);
                            ProdArr.Add(nProdCode);
                            ProdArr.Add(dProdBalance);
                            ProdArr.Add(0);
                            ProdArr.Add("");
                            ProdRequired.Add(ProdArr);
                        }
                    }

                    // Shortfall to cover; with the numbers above, 10000 - 6000 = 4000.
                    double TotalNeed = (TotalAmount / 100.0 - TradeBalanceAmount);

                    // The product 7 balance and all usable source balances together must reach the
                    // bid amount. Otherwise nothing is moved and IPO24 is returned.
                    if ((TradeBalanceAmount + TotalAvailableBalance) >= (TotalAmount / 100.0))
                    {
                        // Greedy fill in priority order until the shortfall is met: sources
                        // holding 3000 and 2500 give 3000 and then 1000, and any later source
                        // keeps 0.
                        for (int i = 0; i <= ProdRequired.Count - 1 && TotalNeed > 0; i++)
                        {
                            ProdArr = (ArrayList)ProdRequired[i];
                            ProdAvailableAmt = Math.Min(TotalNeed, (double)ProdArr[1]);
                            TotalNeed = TotalNeed - ProdAvailableAmt;
                            ProdArr[2] = ProdAvailableAmt;
                            ProdArr[3] = getProductName(ProdArr[0].ToString(), strPGConnection);
                        }
                    }
                    else
                    {
                        objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO24"));
                        objResponse.ResponseStatus = false;
                        bInsufficientFund = true;
                    }

                    if (!bInsufficientFund)
                    {

                        String AutoPGReference = "";
                        string ProductIds = "";
                        double ProdtrAmt = 0;
                        bool bFailedTransfer = false;

                        // Each source with a non-zero share is moved into product 7 under the same
                        // reference with tag "AA". The first "N" stops the loop and marks the
                        // transfer failed.
                        for (int i = 0; i <= ProdRequired.Count - 1; i++)
                        {
                            ProdArr = (ArrayList)ProdRequired[i];
                            ProdAvailableAmt = Convert.ToDouble(ProdArr[2]);
                            ProdtrAmt = Convert.ToDouble(ProdAvailableAmt);
                            if (ProdtrAmt > 0)
                            {
                                ProdArr[3] = "To IPO";
                                ProductIds = ProductIds + ", " + Convert.ToString(ProdArr[0]);
                                // Make fund transfer
                                AutoPGReference = objFund.AutoFundAllocation(strPGReferenceNo, objUser.ManagerIP, strOMConnection
                                    , strPGConnection, strWAConnection, strUserId, strGroupId, Convert.ToString(ProdArr[0]), "7"
                                    , Convert.ToDouble(ProdArr[2]), "AA", objUser.OdinUser, ConfigManager.XPLAZA_STATUS);
                                if (AutoPGReference == "N")
                                {
                                    bFailedTransfer = true;
                                    break;
                                }
                            }
                        }

                        if (bFailedTransfer)
                        {
                            objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                            objResponse.ResponseStatus = false;
                        }
                        else
                        {
                            // Only after all top-ups succeed is the full amount debited from
                            // product 7, exactly as in PGFundTransfer.
                            ops = objFund.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strOMConnection
                             , strPGConnection, strWAConnection, strUserId, strGroupId, "7", "7", (TotalAmount / 100.0) * (-1), "IPO", objUser.OdinUser, ConfigManager.XPLAZA_STATUS);
                            if (ops == "N")
                            {
                                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                                objResponse.ResponseStatus = false;
                            }
                        }
                    }
                }
                else
                {
                    // With no priority products there is no way to cover the shortfall.
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO24"));
                    objResponse.ResponseStatus = false;
                }
            }
            else
            {
                // Product 7 alone covers the bid, so the negated amount is debited directly.
                TransactionAmt = -1 * TransactionAmt;
                ops = objFund.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strOMConnection
                            , strPGConnection, strWAConnection, strUserId, strGroupId, "7"
                            , "7", TransactionAmt, "IPO", objUser.OdinUser, ConfigManager.XPLAZA_STATUS);
                if (ops == "N")
                {
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                    objResponse.ResponseStatus = false;
                }
            }

            // The description is updated on every path, failed ones included, to "BOND - <bond
            // name> - Order Placed". The bond name is read with the instance's connection string.
            string sBondName = GetBondName(strBondCode, strConnection);
            string strTrRemarks = "BOND - " + sBondName + " - Order Placed";
            dbWA = DatabaseFactory.CreateDatabase(strOMConnection, true);
            dbPG = DatabaseFactory.CreateDatabase(strPGConnection, true);

            // For users flagged OdinUser the description is written to the OM database as well as
            // the PG database; for others only to PG.
            if (objUser.OdinUser)
            {
                dbWA.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strTrRemarks);
                dbPG.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strTrRemarks);
            }
            else
            {
                dbPG.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strTrRemarks);
            }

            return objResponse;
        }

        private string getProductName(string strProdCode, string strPGConnection)
        {
            string strPGProd = "";
            Database dbPG = DatabaseFactory.CreateDatabase(strPGConnection, true);
            // The scalar is cast directly, so a DBNull result throws InvalidCastException and a
            // missing row gives null.
            strPGProd = (string)dbPG.ExecuteScalar("stp_GetPGProductName", strProdCode);
            return strPGProd;
        }

        /// <summary>
        /// To make available balance after block applied for trading products
        /// </summary>
        /// <param name="TradingAvaliableFund">Available balance for products</param>
        /// <returns>Available balance</returns>
        private GenericResponse TradingReserveBlockBalance(double TradingAvaliableFund)
        {
            GenericResponse objResponse = new GenericResponse();
            // Both settings are optional, and an empty one counts as 0. The absolute value is
            // parsed as an integer, so a setting with decimals throws FormatException.
            string strBlock_Per = ConfigManager.RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE.ToString().Trim();
            string strBlock_Abs = ConfigManager.RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE.ToString().Trim();
            double Blk_Per = 0;
            int Blk_Abs = 0;
            double Per_Amt = 0;
            double _TradingAmt = TradingAvaliableFund;

            if (strBlock_Per.Length != 0)
            {
                Blk_Per = Convert.ToDouble(strBlock_Per);
                Per_Amt = ((Blk_Per * _TradingAmt) / 100);
            }
            if (strBlock_Abs.Length != 0)
            {
                Blk_Abs = Convert.ToInt32(strBlock_Abs);
            }
            // The larger of the two reserves is subtracted. With 5% and 1000, a balance of 10000
            // loses 1000 (leaving 9000) and a balance of 50000 loses 2500 (leaving 47500). Equal
            // reserves take the absolute branch with the same result.
            if (Per_Amt > Blk_Abs)
            {
                _TradingAmt = _TradingAmt - Per_Amt;
            }
            else
            {
                _TradingAmt = _TradingAmt - Blk_Abs;
            }
            // A reserve larger than the balance leaves 0, so the usable amount is never negative.
            if (_TradingAmt < 0)
            {
                _TradingAmt = 0;
            }

            objResponse.ResponseObject = _TradingAmt;
            return objResponse;
        }

        /// <summary>
        /// Validates the user fund
        /// </summary>
        /// <param name="objUser">User object</param>
        /// <returns>True or False</returns>
        private GenericResponse ValidateFund(User objUser)
        {
            GenericResponse objResponse = new GenericResponse();
            double dBalance = 0;
            double TradeBalanceAmount = 0;
            double TradeFinAmt;
            RMSComp.clsFundAllocation objFund = new RMSComp.clsFundAllocation();
            string sOMPGConnection = string.Empty;
            string strPGConnection = string.Empty;

            strPGConnection = objUser.UserInfo.PGWDBConString;

            // For OdinUser users the product 7 balance is read through their OM connection; for
            // others, through the PG connection.
            if (objUser.OdinUser)
                sOMPGConnection = objUser.UserInfo.OMConString;
            else
                sOMPGConnection = objUser.UserInfo.PGWDBConString;

            dBalance = objFund.ProductBalance(sOMPGConnection, objUser.UserId, 7, objUser.GroupId, strPGConnection, objUser.ManagerVersion);
            // For a modification, the margin already held counts as available. Balance and margin
            // are in different units, so the balance is scaled up by 100, the margin added and the
            // sum scaled back: a balance of 8000 with a margin of 300000 gives (800000 + 300000) /
            // 100 = 11000.
            if(BidMode == (int)IPOEnums.BidAction.Update)
            {
                dBalance = (dBalance * 100) + dblPreviousMrgnAmt;
                dBalance = dBalance / 100;
            }
            // Despite its name, this holds the amount required: the bid amount scaled down by 100.
            TradeBalanceAmount = dblTotalAmount / 100;

            TradeFinAmt = dBalance - TradeBalanceAmount;

            // Only a negative difference fails, so a balance exactly equal to the amount passes.
            if (TradeFinAmt < 0)
            {
                if (objUser.OdinUser)
                {
                    // For OdinUser users the message depends on the auto-allocation setting for
                    // product 7, read with the configured PG connection rather than the user's: -1
                    // gives IPO24, any other value IPO26.
                    int iAutoAlloc = GetAutoAllocationDefault(GenericConfigManager.PG_CONN_STRING, 7);
                    if (iAutoAlloc == -1)
                    {
                        objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO24"));
                    }
                    else
                    {
                        objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO26"));
                    }
                }
                else
                {
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO24"));
                }
                objResponse.ResponseStatus = false;
            }
            // When funds suffice, the response is returned as constructed, so the success callers
            // see is GenericResponse's initial ResponseStatus.
            return objResponse;
        }

        /// <summary>
        /// Get Automated fund transfer settings
        /// </summary>
        /// <param name="strPGConnection">Powergate connection</param>
        /// <param name="nProductId">Product Id</param>
        /// <returns>1 or 2 or -1</returns>
        public static int GetAutoAllocationDefault(string strPGConnection, int nProductId)
        {
            // -1 is returned whenever no value can be read. A null scalar fails on ToString and
            // lands in the catch; a DBNull scalar gives an empty string that skips the conversion;
            // a non-numeric value throws FormatException into the catch.
            int nValue = -1;
            try
            {
                Database dbPG = DatabaseFactory.CreateDatabase(strPGConnection, true);
                string sValue = dbPG.ExecuteScalar("stp_GetAutoAllocationDefault", nProductId).ToString();
                if (!string.IsNullOrEmpty(sValue))
                {
                    nValue = Convert.ToInt32(sValue);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("Transaction.cs", "GetProducts", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return nValue;
            }
            return nValue;
        }

        /// <summary>
        /// Delete power gate transactions
        /// </summary>
        /// <param name="strPGReferenceNo">PowerGate Reference No</param>
        /// <param name="objUser">User Object</param>
        /// <param name="strAdminId">User Id</param>
        /// <param name="strBondCode">Bond Code</param>
        /// <param name="strStatus">Status</param>
        /// <returns>GenericResponse</returns>
        private static GenericResponse PGDeleteTransactions(string strPGReferenceNo, User objUser, string strAdminId, string strBondCode, string strStatus)
        {
            GenericResponse objResponse = new GenericResponse();
            // Unlike the fund transfers, which take their connections from the user object, this
            // reads the PG and WebAdmin connections from configuration and only the OM connection
            // from the user.
            string strPGConnection = GenericConfigManager.PG_CONN_STRING;
            string strOMConnection = objUser.UserInfo.OMConString;
            string strWAConnection = GenericConfigManager.WEBADMIN_CONN_STRING;
            string strUserId = objUser.UserId;
            string strGroupId = objUser.GroupId;
            RMSComp.clsFundAllocation objFund = new RMSComp.clsFundAllocation();
            Database dbPg;
            Database dbOm = null;
            bool bOdinUser = false;

            if (objUser.OdinUser)
            {
                dbOm = DatabaseFactory.CreateDatabase(strOMConnection, true);
                dbPg = DatabaseFactory.CreateDatabase(strPGConnection, true);
                bOdinUser = true;
            }
            else
                dbPg = DatabaseFactory.CreateDatabase(strPGConnection, true);

            DataSet dsProdCodes = null;
            // Transactions recorded under the reference for this user and group; for a bid these
            // are its debit and any top-ups made with the same reference.
            dsProdCodes = dbPg.ExecuteDataSet("stp_GetOrderTxnDetails", strUserId, strPGReferenceNo, strGroupId);
            // One new reference covers all reversals made in this call, and it is the reference
            // whose description is updated below.
            string strTempPGRefNo = objFund.UniqueRefrenceNo(strPGConnection);

            if ((dsProdCodes != null) && (dsProdCodes.Tables[0].Rows.Count > 0))
            {
                for (int j = 0; j < dsProdCodes.Tables[0].Rows.Count; j++)
                {
                    // Rows are checked again against user, group and reference after trimming, so
                    // rows returned for other keys are ignored.
                    if ((dsProdCodes.Tables[0].Rows[j]["sClientId"].ToString().Trim() == strUserId.Trim()) &&
                         (dsProdCodes.Tables[0].Rows[j]["sGroupId"].ToString().Trim() == strGroupId.Trim()) &&
                         (dsProdCodes.Tables[0].Rows[j]["sTxnRefNo"].ToString().Trim() == strPGReferenceNo.Trim()))
                    {
                        String str = string.Empty;
                        String strCodes = string.Empty;

                        double dTransAmt = 0;
                        str = dsProdCodes.Tables[0].Rows[j]["nAmount"].ToString();
                        // A null amount counts as 0 and is then skipped by the positive check
                        // below.
                        if (!string.IsNullOrEmpty(str))
                        {
                            dTransAmt = Convert.ToDouble(str);
                        }
                        // Debits are stored negative, so negating gives the amount to return. A
                        // row of -12500 becomes 12500 and is refunded, while positive rows become
                        // negative and are skipped.
                        dTransAmt = dTransAmt * -1;
                        strCodes = dsProdCodes.Tables[0].Rows[j]["nProductCode"].ToString();
                        if (dTransAmt > 0)
                        {
                            // Only product 7 rows get a fund allocation request. For OdinUser
                            // users it is written to the OM database as well as to PG.
                            if (strCodes == "7")
                            {
                                double dTransfAmt = dTransAmt;
                                int Updation1 = 0;
                                int Updation2 = 0;
                                if (bOdinUser)
                                    Updation1 = dbOm.ExecuteNonQuery("stp_PGInsertFundAllocationRequest", strCodes, strUserId, dTransfAmt, strTempPGRefNo, "IPO", strAdminId, strGroupId);
                                Updation2 = dbPg.ExecuteNonQuery("stp_PGInsertFundAllocationRequest", strCodes, strUserId, dTransfAmt, strTempPGRefNo, "IPO", strAdminId, strGroupId);
                            }

                            // The description is updated for every positive row, including rows
                            // for other products that got no request above. The bond name comes
                            // from the user's IPOWEB connection.
                            string sBondName = GetBondName(strBondCode, objUser.UserInfo.IPOWEBConString);
                            string strTrRemarks = "BOND - " + sBondName + " - " + strStatus;

                            if (objUser.OdinUser)
                            {
                                dbOm.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strTempPGRefNo, strTrRemarks);
                                dbPg.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strTempPGRefNo, strTrRemarks);
                            }
                            else
                            {
                                dbPg.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strTempPGRefNo, strTrRemarks);
                            }
                        }
                    }
                }
            }

            // Nothing here sets ResponseStatus, and database exceptions are not caught, so callers
            // learn about failures through exceptions rather than through this response.
            return objResponse;
        }

        /// <summary>
        /// Gets the number of transaction have happened for this user in this Bond
        /// </summary>
        /// <returns>No of transactions for the user</returns>
        private int GetNoOfTransaction()
        {
            DataSet dsBondDetails = null;
            if (dbIPOConnect == null)
                dbIPOConnect = DatabaseFactory.CreateDatabase(strConnection, true);
            Int32 intValues = 0;

            // Bids are counted per bond, WA user id and PAN. A missing result row gives 0, so the
            // limit check in SaveTransaction passes.
            dsBondDetails = dbIPOConnect.ExecuteDataSet("stp_BondGetNoOfTransaction", new Object[3] { strBondCode, objUserDetails.WAUserId, objUserDetails.PAN });
            if (dsBondDetails != null)
            {
                if (dsBondDetails.Tables[0].Rows.Count > 0)
                    intValues = Convert.ToInt32(dsBondDetails.Tables[0].Rows[0]["nOrderCount"].ToString());
            }

            return intValues;
        }

        /// <summary>
        /// Add the transactions
        /// </summary>
        /// <param name="strPGRefNo">PowerGate Reference</param>
        /// <param name="bManualClient">Whether click a client</param>
        /// <param name="bAdminUser">Whether Admin User</param>
        /// <returns>GenericResponse</returns>
        private GenericResponse AddTransaction(string strPGRefNo, bool bManualClient, bool bAdminUser)
        {
            // Starts at -1, so an exception before the result is read, or a result with no rows,
            // still counts as failure in the finally block.
            Int32 intSuccess = -1;
            GenericResponse objResponse = new GenericResponse();

            try
            {
                // The XML is built before the database call. If serialization fails it is the
                // empty string, and that is what gets sent.
                string strSeriesXML = this.CreateSeriesXML();
                objResponse.ResponseStatus = true;

                if (dbIPOConnect == null)
                    dbIPOConnect = DatabaseFactory.CreateDatabase(strConnection, true);

                // Walk-in and cheque saves pass an empty reference, which becomes "0". The finally
                // block sees this replaced value.
                if (strPGRefNo == string.Empty)
                    strPGRefNo = "0";

                // Three positional parameter layouts for one procedure, all in the procedure's
                // order. Online clients pass the fund reference with null cheque fields; cheque
                // clients pass null for the reference and fill the cheque fields; walk-in clients
                // also pass null in place of the WA user id.
                if (!bManualClient)
                {
                    if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Online)
                    {
                        objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_BondAddTransaction"
                            , Convert.ToInt64(User.WAUserId), null, User.IPOCategoryCode, User.DPId, User.BeneficiaryId
                            , ApplicationNo, BondCode, BidEnteredByClientId, BidEnteredByGroupId, PaymentMode, strPGRefNo
                            , null, null, null, TotalAmount, null, bManualClient, User.ClientId, User.GroupId, User.FirstName
                            , User.LastName, User.ClientType, User.BranchCode, User.BrokerCode, User.PAN, User.SubBrokerCode
                            , User.Address1, User.CustodianCode, bAdminUser, strSeriesXML, this.bExternalApplication);
                    }
                    else
                    {
                        objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_BondAddTransaction"
                            , Convert.ToInt64(User.WAUserId), null, User.IPOCategoryCode, User.DPId, User.BeneficiaryId
                            , ApplicationNo, BondCode, BidEnteredByClientId, BidEnteredByGroupId, PaymentMode, null
                            , ChequeNo, MICRCode, ChequeBranch, TotalAmount, ChequeDate, bManualClient
                            , User.ClientId, User.GroupId, User.FirstName, User.LastName, User.ClientType, User.BranchCode
                            , User.BrokerCode, User.PAN, User.SubBrokerCode, User.Address1, User.CustodianCode, bAdminUser
                            , strSeriesXML, this.bExternalApplication);
                    }
                }
                else
                {
                    objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_BondAddTransaction"
                        , null, null, User.IPOCategoryCode, User.DPId, User.BeneficiaryId
                        , ApplicationNo, BondCode, BidEnteredByClientId, BidEnteredByGroupId, PaymentMode, null
                        , ChequeNo, MICRCode, ChequeBranch, TotalAmount, ChequeDate, bManualClient
                        , User.ClientId, User.GroupId, User.FirstName, User.LastName, User.ClientType, User.BranchCode
                        , User.BrokerCode, User.PAN, User.SubBrokerCode, User.Address1, User.CustodianCode, bAdminUser
                        , strSeriesXML, this.bExternalApplication);
                }

                // nSuccess 0 is success and carries the new application number in the same row.
                // Codes -1 to -4 map to specific messages, and anything else to the generic one.
                if (objResponse.ResponseDataset.Tables[0].Rows.Count > 0)
                {
                    intSuccess = Convert.ToInt32(objResponse.ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());
                    if (intSuccess == 0)
                    {
                        objResponse.ResponseStatus = true;
                        string appNo = objResponse.ResponseDataset.Tables[0].Rows[0]["nApplicationNo"].ToString();
                        objResponse.Messages.Add("Bid successfully entered in the system. Please note the bid application number "
                            + appNo + " generated for all future references of the bid");
                    }
                    else if (intSuccess == -1)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Bid entry allowed only for active bid");
                    }
                    else if (intSuccess == -2)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Bid Transaction allowed only between bid start date and end date");
                    }
                    else if (intSuccess == -3)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Error occured while placing new bid. Please try after sometime");
                    }
                    else if (intSuccess == -4)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Application No not available for the Bond");
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Error occured while placing new bid. Please try after sometime");
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("Error occured while placing new bid");
                ErrorLog.WriteLog("BondTransaction", "AddTransaction", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            finally
            {
                // Runs even after the catch. Any outcome other than 0 with online payment releases
                // the funds debited under strPGRefNo, so a failed insert does not leave the
                // client's money blocked.
                if (intSuccess != 0)
                {
                    if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Online)
                    {
                        User objTempUser = new User(objUserDetails.ClientId, objUserDetails.GroupId);
                        GenericResponse objRes = new GenericResponse();
                        objRes = BondsTransaction.PGDeleteTransactions(strPGRefNo, objTempUser, strEnteredByClientId, BondCode, "Error in placing bid - Fund Released");
                    }
                }
            }
            return objResponse;
        }

        /// <summary>
        /// Checks whether the manually entered application Number not a duplicate number
        /// </summary>
        /// <returns>GenericResponse</returns>
        private GenericResponse CheckManualClientApplicationNo()
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbIPOConnect == null)
                dbIPOConnect = DatabaseFactory.CreateDatabase(strConnection, true);

            // Runs for each Add that goes through it, with the application number and bond code
            // taken from the instance.
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_BondCheckManualApplicationNo", new Object[2] { ApplicationNo, BondCode });

            if (objResponse.ResponseDataset.Tables[0].Rows.Count > 0)
            {
                Int32 intSuccess = Convert.ToInt32(objResponse.ResponseDataset.Tables[0].Rows[0]["nResult"].ToString());
                // nResult 0 means the number is free. -1 means it falls in the internally assigned
                // range, and any other value that it is already used for this bond. With no rows,
                // the response is returned as constructed.
                if (intSuccess == 0)
                {
                    objResponse.ResponseStatus = true;
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    if (intSuccess == -1)
                        objResponse.Messages.Add("External Application Number cannot be in the range of internally assigned application number.");
                    else
                        objResponse.Messages.Add("Application No " + ApplicationNo + " already exists for this Bond");
                }
            }

            return objResponse;
        }

        /// <summary>
        /// Updates the transactions details
        /// </summary>
        /// <param name="strPGRefNo">Power Gate Reference</param>
        /// <param name="bAdminUser">Whether Admin User</param>
        /// <returns>GenericResponse</returns>
        private GenericResponse UpdateTransaction(string strPGRefNo, bool bAdminUser)
        {
            GenericResponse objResponse = new GenericResponse();
            Int32 intSuccess = -1;

            try
            {
                string strSeriesXML = this.CreateSeriesXML();
                objResponse.ResponseStatus = true;
                if (strPGRefNo == string.Empty)
                    strPGRefNo = "0";

                if (dbIPOConnect == null)
                    dbIPOConnect = DatabaseFactory.CreateDatabase(strConnection, true);

                // Cheque mode sends the cheque fields and a null reference; every other payment
                // mode sends the fund reference with null cheque fields. Parameters are positional
                // in the procedure's order.
                if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Cheque)
                {
                    objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_BondUpdateTransaction", ApplicationNo, BondCode, PaymentMode, null, ChequeNo, MICRCode, ChequeBranch, TotalAmount, ChequeDate, BidEnteredByClientId, BidEnteredByGroupId, bAdminUser, strSeriesXML);
                }
                else
                {
                    objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_BondUpdateTransaction", ApplicationNo, BondCode, PaymentMode, strPGRefNo, null, null, null, TotalAmount, null, BidEnteredByClientId, BidEnteredByGroupId, bAdminUser, strSeriesXML);
                }

                if (objResponse.ResponseDataset.Tables[0].Rows.Count > 0)
                {
                    // nSuccess 0 is success, and codes -1 to -5 map to specific messages.
                    intSuccess = Convert.ToInt32(objResponse.ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());
                    if (intSuccess == 0)
                    {
                        objResponse.ResponseStatus = true;
                        objResponse.Messages.Add("Bid successfully modified in the system");
                    }
                    else if (intSuccess == -1)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Bid Modification allowed only for active bid");
                    }
                    else if (intSuccess == -2)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Bid Modification allowed only between bid start date and end date");
                    }
                    else if (intSuccess == -3)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Error occured while performing Bid Modification");
                    }
                    else if (intSuccess == -4)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Bid Modification not allowed for the transaction");
                    }
                    else if (intSuccess == -5)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Bid details not available in the system");
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Error occured while performing Bid Modification");
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("Error occured while performing Bid Modification");
                ErrorLog.WriteLog("BondTransaction", "UpdateTransaction", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            finally
            {
                // When an online modification fails, the new debit is released under strPGRefNo.
                // The earlier debit was already released in SaveTransaction before this call.
                if (intSuccess != 0)
                {
                    if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Online)
                    {
                        User objTempUser = new User(objUserDetails.ClientId, objUserDetails.GroupId);
                        GenericResponse objRes = new GenericResponse();
                        objRes = BondsTransaction.PGDeleteTransactions(strPGRefNo, objTempUser, strEnteredByClientId, BondCode, "Error in placing bid - Fund Released");
                    }
                }
            }
            return objResponse;
        }

        /// <summary>
        /// Cancel the Bond transactions
        /// </summary>
        /// <param name="bAdminUser">Whether Admin User</param>
        /// <param name="strCancelBond">Bond Code to Cancel</param>
        /// <param name="strBondConnString">Bond Connection string</param>
        /// <param name="strLoginUserId">Login User Id</param>
        /// <param name="strLoginGroupId">Group Id</param>
        /// <returns>GenericResponse</returns>
        public static GenericResponse CancelTransaction(bool bAdminUser, string strCancelBond, string strBondConnString, string strLoginUserId, string strLoginGroupId)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.ResponseStatus = true;

            Database dbIPOConnect;
            dbIPOConnect = DatabaseFactory.CreateDatabase(strBondConnString, true);

            // The procedure returns rows for the affected bids, each with its client, group,
            // reference, payment mode and outcome.
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_BondDeleteTransaction", strCancelBond, strLoginUserId, strLoginGroupId, bAdminUser);
            DataTable dtResult = objResponse.ResponseDataset.Tables[0];
            if (dtResult.Rows.Count > 0)
            {
                foreach (DataRow dr in dtResult.Rows)
                {
                    // Here success is the string "1", not 0 as in the add and update procedures.
                    // Funds are released only for rows whose nPaymentMode also reads "1".
                    if (dr["nSuccess"].ToString() == "1")
                    {
                        if (dr["nPaymentMode"].ToString() == "1")
                        {
                            string strClientId = dr["sClientId"].ToString();
                            string strGroupId = dr["sGroupId"].ToString();
                            // Each row builds its own User, so the release uses that row's client,
                            // group and connection strings rather than the caller's.
                            User objUser = new User(strClientId, strGroupId);
                            string strPGRefNo = dr["nPGRefNo"].ToString();
                            string strBondCode = dr["sBondCode"].ToString();
                            PGDeleteTransactions(strPGRefNo, objUser, strLoginUserId, strBondCode, "Cancelled");
                        }
                    }
                }
            }
            // The status is always true; per-row outcomes are only in ResponseDataset.
            return objResponse;
        }

        /// <summary>
        /// Gets the Order Book
        /// </summary>
        /// <param name="strBondConnection">Bond Connection string</param>
        /// <param name="strBondCode">Bond Code</param>
        /// <param name="strStatus">Status</param>
        /// <param name="strFromDate">From Date</param>
        /// <param name="strToDate">To Date</param>
        /// <param name="bClientCategory">Ajax Client Category bool</param>
        /// <param name="strUserID">Session Userid</param>
        /// <param name="strGroupID">Session Group Id</param>
        /// <param name="intRetailClient">Retail Client</param>
        /// <returns>GenericResponse</returns>
        public static GenericResponse GetOrderBook(string strBondConnection, string strBondCode
            , string strStatus, string strFromDate, string strToDate, bool bClientCategory, string strUserID
            , string strGroupID, int intRetailClient, int iSubBrokFlag, string strSubBrokerId
            , string strSubBrokerCode, string strApplnNo, string strClientId, string strGroupId, bool bClient)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbIPOConnect;

            dbIPOConnect = DatabaseFactory.CreateDatabase(strBondConnection, true);

            // All fifteen filters go positionally, so the argument order must match the procedure.
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_BondGetTransactionBook"
                                                    , strBondCode
                                                    , strStatus
                                                    , strFromDate
                                                    , strToDate
                                                    , bClientCategory
                                                    , strUserID
                                                    , strGroupID
                                                    , intRetailClient
                                                    , iSubBrokFlag
                                                    , strSubBrokerId
                                                    , strSubBrokerCode
                                                    , strApplnNo,strClientId,strGroupId,bClient);

            // Messages is replaced with a new list, dropping any earlier ones. BOND11 is added
            // only when no dataset comes back.
            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("BOND11"));
            }
            else
            {
                objResponse.ResponseStatus = true;
            }
            return objResponse;
        }


        /// <summary>
        /// Gets the confirmed orders
        /// </summary>
        /// <param name="strBondConnection">Bond Connection string</param>
        /// <param name="strBondCode">Bond Code</param>
        /// <param name="strFromDate">From Date</param>
        /// <param name="strToDate">To Date</param>
        /// <param name="bClientCategory">Ajax Client Category bool</param>
        /// <param name="strUserID">Session Userid</param>
        /// <param name="strGroupID">Session Group Id</param>
        /// <param name="bRetailClient">Retail Client</param>
        /// <returns>GenericResponse</returns>
        public static GenericResponse GetConfirmedOrders(string strBondConnection, string strBondCode, string strFromDate, string strToDate
            , bool bClientCategory, string strUserID, string strGroupID, bool bRetailClient, string strApplnNo, string strClientId, string strGroupId, bool bClient)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbIPOConnect;

            dbIPOConnect = DatabaseFactory.CreateDatabase(strBondConnection, true);

            // Same pattern as GetOrderBook, with eleven filters and the retail flag passed as a
            // bool.
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_GetConfirmedOrders"
                                                    , strBondCode
                                                    , strFromDate
                                                    , strToDate
                                                    , bClientCategory
                                                    , strUserID
                                                    , strGroupID
                                                    , bRetailClient
                                                    , strApplnNo
                                                    , strClientId
                                                    , strGroupId,bClient);

            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("BOND11"));
            }
            else
            {
                objResponse.ResponseStatus = true;
            }
            return objResponse;
        }
        
        /// <summary>
        /// Get bond name
        /// </summary>
        /// <param name="strBondCode">Bond code</param>
        /// <param name="strIPOConnString">Database connection string</param>
        /// <returns>Bond name</returns>
        public static string GetBondName(string strBondCode, string strIPOConnString)
        {
            string strBondName = string.Empty;
            Database dbIPO = DatabaseFactory.CreateDatabase(strIPOConnString, true);
            // The second argument goes to the procedure unchanged. The scalar is cast to string,
            // so a DBNull result throws and a missing row returns null; the result ends up in
            // transaction descriptions.
            strBondName = (string)dbIPO.ExecuteScalar("stp_GetIPOName", strBondCode, 2);
            return strBondName;
        }

        /// <summary>
        /// Get RMS allotted product names with ids
        /// </summary>
        /// <param name="strMFConnection">RMS OM Connection</param>
        /// <param name="strUser">DBUserName</param>
        /// <returns>RMS Alloted product ids and names</returns>
        public static DataTable GetProducts(string strMFConnection, string strUser)
        {
            DataTable dtProduct = null;
            try
            {
                Database dbMF = DatabaseFactory.CreateDatabase(strMFConnection, true);
                // Returns null on any failure, so callers must check before using the table.
                dtProduct = dbMF.ExecuteDataSet("stp_FundAllocConfigGetAllowedProductsAllocation", strUser)
                                .Tables[0];
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("BondsTransaction.cs", "GetProducts", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return null;
            }
            return dtProduct;

        }

        /// <summary>
        /// Export Bids for Finally Allotment
        /// </summary>
        /// <param name="dtDirectExport">Dataset to be exported(Bids for Finally Allotment)</param>
        /// <param name="strFilePath">File path for exporting the file</param>
        /// <returns>GenericResponse</returns>
        public static GenericResponse ExportCSVFile(DataTable dtDirectExport, string strFilePath)
        {
            GenericResponse objResponse = new GenericResponse();
            System.IO.StreamWriter objExpFile = null;
            try
            {
                string strDelimit = ",";
                string ApplicationNo = string.Empty;
                string BondCode = string.Empty;
                string BondName = string.Empty;
                string FirstApplicantName = string.Empty;
                string GroupId = string.Empty;
                string ClientId = string.Empty;
                string ClientName = string.Empty;
                string ClientType = string.Empty;
                string MappedClientType = string.Empty;
                string PanNo = string.Empty;
                string DPID = string.Empty;
                string DPName = string.Empty;
                string BeneficiaryId = string.Empty;
                string BankName = string.Empty;
                string ChequeNo = string.Empty;
                string ChequeDate = string.Empty;
                string ChequeBankBranch1 = string.Empty;
                string SubBroker = string.Empty;
                string SeriesName = string.Empty;
                string NoOfBonds = string.Empty;
                string AmountToPay = string.Empty;
                string BidStatus = string.Empty;
                string ManualClient = string.Empty;

                // File.CreateText overwrites any existing file at the path.
                objExpFile = System.IO.File.CreateText(strFilePath);

                // The header names must stay in the same order as the values written for each row.
                objExpFile.WriteLine("BondCode" + strDelimit + "Series" + strDelimit + "BondName" + strDelimit + "ApplicationNo"
                    + strDelimit + "UserGroupId" + strDelimit + "ClientId" + strDelimit + "ClientName" + strDelimit + "ClientType"
                    + strDelimit + "PanNo" + strDelimit + "DPName" + strDelimit + "DPID" + strDelimit + "BeneficiaryId" + strDelimit
                    + "BankName" + strDelimit + "ChequeNo" + strDelimit + "ChequeDate" + strDelimit + "Qty" + strDelimit + "Price"
                    + strDelimit + "Status" + strDelimit + "SubBrokerCode" + strDelimit + "Whether Walkin");

                for (int cnt = 0; cnt < dtDirectExport.Rows.Count; cnt++)
                {
                    BondCode = dtDirectExport.Rows[cnt]["sBondCode"].ToString();
                    BondName = dtDirectExport.Rows[cnt]["sBondName"].ToString();
                    ApplicationNo = dtDirectExport.Rows[cnt]["nApplicationNo"].ToString();
                    GroupId = dtDirectExport.Rows[cnt]["GroupID"].ToString();
                    ClientId = dtDirectExport.Rows[cnt]["ClientId"].ToString();
                    ClientName = dtDirectExport.Rows[cnt]["ClientName"].ToString();
                    string strPrice = Convert.ToDouble(dtDirectExport.Rows[cnt]["nAmountToPay"]).ToString("0.00");
                    MappedClientType = GetMappedClientType(dtDirectExport.Rows[cnt]["sClientTypeCode"].ToString(), strPrice);
                    PanNo = dtDirectExport.Rows[cnt]["PanNo"].ToString();
                    DPID = dtDirectExport.Rows[cnt]["sDPId"].ToString();
                    BeneficiaryId = dtDirectExport.Rows[cnt]["sBeneficiaryId"].ToString();
                    ChequeBankBranch1 = dtDirectExport.Rows[cnt]["sChequeBankBranch"].ToString();
                    ChequeNo = dtDirectExport.Rows[cnt]["sChequeNo"].ToString();
                    ChequeDate = dtDirectExport.Rows[cnt]["dtChequeDate"].ToString();
                    NoOfBonds = dtDirectExport.Rows[cnt]["nNoOfBonds"].ToString();
                    SeriesName = dtDirectExport.Rows[cnt]["sSeriesName"].ToString();
                    BidStatus = dtDirectExport.Rows[cnt]["sBidStatus"].ToString();
                    DPName = dtDirectExport.Rows[cnt]["sDPName"].ToString();
                    SubBroker = dtDirectExport.Rows[cnt]["SubBrokerCode"].ToString();

                    // Known status codes get readable names; any other code is written as it came.
                    switch (BidStatus.ToString())
                    {
                        case "P":
                            BidStatus = "Pending";
                            break;

                        case "CF":
                            BidStatus = "Confirmed";
                            break;

                        case "C":
                            BidStatus = "Cancelled";
                            break;

                        case "REJ":
                            BidStatus = "Rejected";
                            break;
                    }
                    ManualClient = dtDirectExport.Rows[cnt]["bManualClient"].ToString();


                    // The BankName column is filled from sChequeBankBranch, Qty from nNoOfBonds,
                    // and ClientType from the mapped code rather than the raw one. Every value
                    // goes through CSVField.
                    objExpFile.WriteLine(CSVField(BondCode) + strDelimit + CSVField(SeriesName) + strDelimit + CSVField(BondName) + strDelimit + CSVField(ApplicationNo)
                        + strDelimit + CSVField(GroupId) + strDelimit + CSVField(ClientId) + strDelimit + CSVField(ClientName) + strDelimit + CSVField(MappedClientType)
                        + strDelimit + CSVField(PanNo) + strDelimit + CSVField(DPName) + strDelimit + CSVField(DPID) + strDelimit + CSVField(BeneficiaryId) + strDelimit
                        + CSVField(ChequeBankBranch1) + strDelimit + CSVField(ChequeNo) + strDelimit + CSVField(ChequeDate) + strDelimit + CSVField(NoOfBonds)
                        + strDelimit + CSVField(strPrice) + strDelimit + CSVField(BidStatus) + strDelimit + CSVField(SubBroker) + strDelimit + CSVField(ManualClient));
                }

                if (!objResponse.ResponseStatus)
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));

                objExpFile.Close();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOTransaction.cs", "ExportFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                // The exception is rethrown after logging, and the finally block still closes the
                // file, which may then hold only part of the rows.
                throw;
            }
            finally
            {
                if (objExpFile != null)
                    objExpFile.Close();
            }
            return objResponse;
        }

        /// <summary>
        /// Get mapped client type values
        /// </summary>
        /// <param name="strClientType">Client Type</param>
        /// <returns>Mapped client type for clearing (11/...)</returns>
        private static string GetMappedClientType(string strClientType, string strPrice)
        {
            string strMappedClientType = string.Empty;

            // Fixed mapping from client type code to a two-digit export code; any code not listed
            // falls through to "25".
            if (strClientType == "BC")
                strMappedClientType = "21";
            else if (strClientType == "FI")
                strMappedClientType = "11";
            else if (strClientType == "BNK")
                strMappedClientType = "12";
            else if (strClientType == "EMP" || strClientType == "IND")
            {
                // EMP and IND split at 500000 inclusive: "500000.00" maps to "41" and "500000.01"
                // to "31". HUF uses the same threshold with "42" and "32".
                if (Convert.ToDouble(strPrice) <= 500000)
                    strMappedClientType = "41";
                else
                    strMappedClientType = "31";
            }
            else if (strClientType == "HUF")
            {
                if (Convert.ToDouble(strPrice) <= 500000)
                    strMappedClientType = "42";
                else
                    strMappedClientType = "32";
            }
            else if (strClientType == "IC")
                strMappedClientType = "15";
            else if (strClientType == "MF")
                strMappedClientType = "17";
            else if (strClientType == "VC")
                strMappedClientType = "14";
            else
                strMappedClientType = "25";

            return strMappedClientType;
        }

        /// <summary>
        /// A field of a CSV line: quoted, its quotes doubled, when it holds the delimiter, a quote or a line break
        /// </summary>
        /// <param name="strField">Field value</param>
        /// <returns>Field as written to the file</returns>
        private static string CSVField(string strField)
        {
            // A field with no comma, quote or line break is written as it is, so ABC stays ABC.
            // Smith, J becomes "Smith, J", and 5" ring becomes "5"" ring". A null argument throws.
            if (strField.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) == -1)
                return strField;
            return "\"" + strField.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Export Bids with all details
        /// </summary>
        /// <param name="dtDirectExport">Dataset to be exported(Bids with all details)</param>
        /// <param name="strFilePath">File path for exporting the file</param>
        /// <returns>GenericResponse</returns>
        public GenericResponse ExportConfirmedBidsCSVFile(DataTable dtDirectExport, string strFilePath)
        {
            GenericResponse objResponse = new GenericResponse();
            System.IO.StreamWriter objExpFile = null;
            try
            {
                string strDelimit = ",";
                string BrokerCode = string.Empty;
                string SubBrokerCode = string.Empty;
                string ApplicationNo = string.Empty;
                string FirstApplicantName = string.Empty;
                string DateofBirth = string.Empty;
                string GuardianName = string.Empty;
                string ApplicantAddress = string.Empty;
                string ApplicantPincode = string.Empty;
                string ApplicantMobileNo = string.Empty;
                string Email = string.Empty;
                string SecondApplicantName = string.Empty;
                string ThirdApplicantName = string.Empty;
                string PANofFirstApplicant = string.Empty;
                string PANofSecondApplicant = string.Empty;
                string PANofThirdApplicant = string.Empty;
                string Category = string.Empty;
                string SubCategory = string.Empty;
                string DematPhysical = string.Empty;
                string NSDLCDSL = string.Empty;
                string BeneficiaryAccountNo = string.Empty;
                string NameoftheNominee = string.Empty;
                string GurdianNameifNomineeisMinor = string.Empty;
                string BankName = string.Empty;
                string MICR = string.Empty;
                string AccountNumber = string.Empty;
                string IFSC = string.Empty;
                string SeriesWiseBuyBack = string.Empty;
                string IssuePriceforSeries = string.Empty;
                string NoofSerieswisebondsApplied = string.Empty;
                string AmountPayableSeries = string.Empty;
                string TotalBonds = string.Empty;
                string TotalAmountPayable = string.Empty;
                string TotalPayableAmountinWords = string.Empty;
                string ChequeASBA = string.Empty;
                string BankAccno = string.Empty;
                string ASBAHoldersName = string.Empty;
                string ASBABankName = string.Empty;
                string ASBABranchName = string.Empty;
                string ChequeorDraftNo = string.Empty;
                string ChequeDated = string.Empty;
                string ChequeBankBranch = string.Empty;
                string Date = string.Empty;
                string ExportStatus = string.Empty;

                // Overwrites any file at the path. The header and each row write the same fields
                // in the same order.
                objExpFile = System.IO.File.CreateText(strFilePath);

                objExpFile.WriteLine("Broker Code" + strDelimit + "Sub Broker Code" + strDelimit
                                                + "Application No" + strDelimit + "First Applicant Name" + strDelimit + "Date of Birth" + strDelimit + "Guardian Name" + strDelimit
                                                + "Applicant Address" + strDelimit + "Applicant Pincode" + strDelimit + "Applicant Mobile No" + strDelimit + "Email" + strDelimit
                                                + "Second Applicant Name" + strDelimit + "Third Applicant Name" + strDelimit + "PAN of First Applicant" + strDelimit + "PAN of Second Applicant" + strDelimit + "PAN of Third Applicant" + strDelimit
                                                + "Category" + strDelimit + "Sub Category" + strDelimit + "Demat/Physical" + strDelimit + "NSDL/CDSL" + strDelimit + "Beneficiary Account No" + strDelimit
                                                + "Name Of the Nominee" + strDelimit + "GurdianName if Nominee is Minor" + strDelimit + "Bank Name" + strDelimit + "MICR" + strDelimit + "Account Number" + strDelimit
                                                + "IFSC" + strDelimit + "Series Wise Buy Back" + strDelimit + "Issue Price for Series" + strDelimit + "No. of Series wise bonds Applied" + strDelimit + "Amount Payable Series" + strDelimit
                                                + "Total Bonds" + strDelimit + "Total Amount Payable" + strDelimit + "Total payable amount in Words" + strDelimit + "Cheque/ASBA" + strDelimit + "Bank acc no" + strDelimit
                                                + "ASBA Holders name" + strDelimit + "ASBA Bank Name" + strDelimit + "ASBA branch Name" + strDelimit + "Cheque or Draft No" + strDelimit + "Cheque Dated" + strDelimit
                                                + "Cheque Bank - Branch " + strDelimit + "Date" + strDelimit + "Export status");

                for (int cnt = 0; cnt < dtDirectExport.Rows.Count; cnt++)
                {
                    BrokerCode = dtDirectExport.Rows[cnt]["BrokerCode"].ToString();
                    SubBrokerCode = dtDirectExport.Rows[cnt]["SubBrokerCode"].ToString();
                    ApplicationNo = dtDirectExport.Rows[cnt]["ApplicationNo"].ToString();
                    FirstApplicantName = dtDirectExport.Rows[cnt]["FirstApplicantName"].ToString();
                    DateofBirth = dtDirectExport.Rows[cnt]["DateofBirth"].ToString();
                    GuardianName = dtDirectExport.Rows[cnt]["GuardianName"].ToString();
                    ApplicantAddress = dtDirectExport.Rows[cnt]["ApplicantAddress"].ToString();
                    ApplicantPincode = dtDirectExport.Rows[cnt]["ApplicantPincode"].ToString();
                    // Mobile number and email are stored compressed as byte arrays and are
                    // expanded with GenericMethods.UnCompress. A null column makes the byte[] cast
                    // throw, which is logged and rethrown.
                    ApplicantMobileNo = GenericMethods.UnCompress((byte[])dtDirectExport.Rows[cnt]["ApplicantMobileNo"]);
                    Email = GenericMethods.UnCompress((byte[])dtDirectExport.Rows[cnt]["Email"]);
                    SecondApplicantName = dtDirectExport.Rows[cnt]["SecondApplicantName"].ToString();
                    ThirdApplicantName = dtDirectExport.Rows[cnt]["ThirdApplicantName"].ToString();
                    PANofFirstApplicant = dtDirectExport.Rows[cnt]["PANofFirstApplicant"].ToString();
                    PANofSecondApplicant = dtDirectExport.Rows[cnt]["PANofSecondApplicant"].ToString();
                    PANofThirdApplicant = dtDirectExport.Rows[cnt]["PANofThirdApplicant"].ToString();
                    Category = dtDirectExport.Rows[cnt]["Category"].ToString();
                    SubCategory = dtDirectExport.Rows[cnt]["SubCategory"].ToString();
                    DematPhysical = dtDirectExport.Rows[cnt]["DematPhysical"].ToString();
                    NSDLCDSL = dtDirectExport.Rows[cnt]["NSDLCDSL"].ToString();
                    BeneficiaryAccountNo = dtDirectExport.Rows[cnt]["BeneficiaryAccountNo"].ToString();
                    NameoftheNominee = dtDirectExport.Rows[cnt]["NameoftheNominee"].ToString();
                    GurdianNameifNomineeisMinor = dtDirectExport.Rows[cnt]["GurdianNameifNomineeisMinor"].ToString();
                    BankName = dtDirectExport.Rows[cnt]["BankName"].ToString();
                    MICR = dtDirectExport.Rows[cnt]["MICR"].ToString();
                    AccountNumber = dtDirectExport.Rows[cnt]["AccountNumber"].ToString();
                    IFSC = dtDirectExport.Rows[cnt]["IFSC"].ToString();
                    SeriesWiseBuyBack = dtDirectExport.Rows[cnt]["SeriesWiseBuyBack"].ToString();
                    IssuePriceforSeries = dtDirectExport.Rows[cnt]["IssuePriceforSeries"].ToString();
                    NoofSerieswisebondsApplied = dtDirectExport.Rows[cnt]["NoofSerieswisebondsApplied"].ToString();
                    AmountPayableSeries = dtDirectExport.Rows[cnt]["AmountPayableSeries"].ToString();
                    TotalBonds = dtDirectExport.Rows[cnt]["TotalBonds"].ToString();
                    TotalAmountPayable = dtDirectExport.Rows[cnt]["TotalAmountPayable"].ToString();
                    TotalPayableAmountinWords = dtDirectExport.Rows[cnt]["TotalPayableAmountinWords"].ToString();
                    ChequeASBA = dtDirectExport.Rows[cnt]["ChequeASBA"].ToString();
                    BankAccno = dtDirectExport.Rows[cnt]["BankAccno"].ToString();
                    ASBAHoldersName = dtDirectExport.Rows[cnt]["ASBAHoldersName"].ToString();
                    ASBABankName = dtDirectExport.Rows[cnt]["ASBABankName"].ToString();
                    ASBABranchName = dtDirectExport.Rows[cnt]["ASBABranchName"].ToString();
                    ChequeorDraftNo = dtDirectExport.Rows[cnt]["ChequeorDraftNo"].ToString();
                    ChequeDated = dtDirectExport.Rows[cnt]["ChequeDated"].ToString();
                    ChequeBankBranch = dtDirectExport.Rows[cnt]["ChequeBankBranch"].ToString();
                    Date = dtDirectExport.Rows[cnt]["Date"].ToString();
                    ExportStatus = dtDirectExport.Rows[cnt]["ExportStatus"].ToString();


                    // Every field goes through CSVField, so names or addresses containing commas
                    // stay in one column.
                    objExpFile.WriteLine(CSVField(BrokerCode) + strDelimit + CSVField(SubBrokerCode) + strDelimit
                                                    + CSVField(ApplicationNo) + strDelimit + CSVField(FirstApplicantName) + strDelimit + CSVField(DateofBirth) + strDelimit + CSVField(GuardianName) + strDelimit
                                                    + CSVField(ApplicantAddress) + strDelimit + CSVField(ApplicantPincode) + strDelimit + CSVField(ApplicantMobileNo) + strDelimit + CSVField(Email) + strDelimit
                                                    + CSVField(SecondApplicantName) + strDelimit + CSVField(ThirdApplicantName) + strDelimit + CSVField(PANofFirstApplicant) + strDelimit + CSVField(PANofSecondApplicant) + strDelimit + CSVField(PANofThirdApplicant) + strDelimit
                                                    + CSVField(Category) + strDelimit + CSVField(SubCategory) + strDelimit + CSVField(DematPhysical) + strDelimit + CSVField(NSDLCDSL) + strDelimit + CSVField(BeneficiaryAccountNo) + strDelimit
                                                    + CSVField(NameoftheNominee) + strDelimit + CSVField(GurdianNameifNomineeisMinor) + strDelimit + CSVField(BankName) + strDelimit + CSVField(MICR) + strDelimit + CSVField(AccountNumber) + strDelimit
                                                    + CSVField(IFSC) + strDelimit + CSVField(SeriesWiseBuyBack) + strDelimit + CSVField(IssuePriceforSeries) + strDelimit + CSVField(NoofSerieswisebondsApplied) + strDelimit + CSVField(AmountPayableSeries) + strDelimit
                                                    + CSVField(TotalBonds) + strDelimit + CSVField(TotalAmountPayable) + strDelimit + CSVField(TotalPayableAmountinWords) + strDelimit + CSVField(ChequeASBA) + strDelimit + CSVField(BankAccno) + strDelimit
                                                    + CSVField(ASBAHoldersName) + strDelimit + CSVField(ASBABankName) + strDelimit + CSVField(ASBABranchName) + strDelimit + CSVField(ChequeorDraftNo) + strDelimit + CSVField(ChequeDated) + strDelimit
                                                    + CSVField(ChequeBankBranch) + strDelimit + CSVField(Date) + strDelimit + CSVField(ExportStatus));
                }

                if (!objResponse.ResponseStatus)
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));

                objExpFile.Close();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOTransaction.cs", "ExportFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
            finally
            {
                if (objExpFile != null)
                    objExpFile.Close();
            }
            return objResponse;
        }

        /// <summary>
        /// Update order status
        /// </summary>
        /// <param name="strIPOConnString">Database connection string</param>
        /// <param name="strTranID">Transaction ID</param>
        public static void UpdateConfirmedOrdersStatus(string strIPOConnString, string strTranID)
        {
            try
            {
                Database dbIPO = DatabaseFactory.CreateDatabase(strIPOConnString, true);
                // Failures are logged and swallowed, and the method returns nothing, so callers
                // cannot tell whether the status changed.
                dbIPO.ExecuteNonQuery("stp_UpdateConfirmedOrdersStatus", strTranID);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOTransaction.cs", "ExportFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }

        /// <summary>
        /// Checks is the Amt available for the modification
        /// </summary>
        /// <param name="objUser">User object</param>
        /// <param name="BidAmt">Bid amount</param>
        /// <param name="PrevMargin">Previous margin amount</param>
        /// <returns>True or False</returns>
        private bool IsAmtAvailableForMod(string strPGReferenceNo, User objUser, string sIPOCode, double BidAmt,double PrevMargin)
        {
            bool Amt_Valid = true;
            GenericResponse objResponse = new GenericResponse();
            int nProdCode = 0;
            string strPGConnection = objUser.UserInfo.PGWDBConString;
            string strOMConnection = objUser.UserInfo.OMConString;
            string strWAConnection = objUser.UserInfo.WEBADMINConString;
            string strUserId = objUser.UserId;
            string strGroupId = objUser.GroupId;
            double TransactionAmt = BidAmt;
            RMSComp.clsFundAllocation objFund = new RMSComp.clsFundAllocation();            
            double TotalAvailableBalance = 0;
            double ProdAvailableAmt = 0;
            
            // Unlike PGRMSFundTransfer, every priority product counts here, product 7 included,
            // and no reserve is deducted.
            DataTable dtProd = objFund.PGPrioritySettings(strPGConnection, strUserId, "Y", strGroupId);
            if (dtProd.Rows.Count > 0)
            {
                double dProdBalance = 0;
                for (int i = 0; i < dtProd.Rows.Count; i++)
                {
                    nProdCode = Convert.ToInt32(dtProd.Rows[i]["nProductCode"]);
                    dProdBalance = objFund.ProductBalance(strOMConnection, strUserId, nProdCode, strGroupId, strPGConnection, objUser.ManagerVersion);
                    TotalAvailableBalance = TotalAvailableBalance + dProdBalance;
                }
                // Scaling the summed balance by 100 puts it in the units of BidAmt and PrevMargin.
                // Example: balances of 4000 and 3000 give 700000; with a margin of 300000 the
                // available amount is 1000000, which is below a bid of 1200000, so the check
                // fails.
                TotalAvailableBalance = TotalAvailableBalance * 100;
            }
            // With no priority products the balance stays 0, and only the previous margin counts.
            ProdAvailableAmt = TotalAvailableBalance + PrevMargin;

            if (ProdAvailableAmt < BidAmt)
                Amt_Valid = false;

            return Amt_Valid;
        }
      
        #endregion Public methods        


    }//End of class

}//End of namespace
