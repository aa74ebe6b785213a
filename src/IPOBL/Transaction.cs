using System;
using System.Collections;
using System.Web;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using ConfigManager = LORVETRO.GenericBL.IPOConfigManager;
using System.Linq;

namespace LORVETRO.IPOBL
{
    /// <summary>
    /// Holds one IPO bid of up to three price levels with its payment details. Instance methods
    /// read and write the fields. Static methods work from database rows and a User built per
    /// client.
    /// </summary>
    public class Transaction
    {
        private string strIPOConnection = string.Empty;

        /// <summary>
        /// Created on first use by each instance method and then reused for the instance's
        /// lifetime.
        /// </summary>
        private Database dbIPOConnect = null;

        private string strIPOCode = string.Empty;
        private long lApplicationNo;
        private string strTransactionNo;
        private int intModificationNo = 0;
        private int intRevisionNo = 0;
        private int intBidType;
        private string strBidStatus = string.Empty;
        private string strBidExportStatus = string.Empty;
        private string strBidImportStatus = string.Empty;
        private string strEnteredByClientId;
        private string strEnteredByGroupId;
        private DateTime dtEnteredDate;
        private string strBidId1 = string.Empty;
        private string strBidId2 = string.Empty;
        private string strBidId3 = string.Empty;
        private double dblBestBidAmount;
        private double dblMarginAmount;
        private int intPaymentMode;
        private string strPGReferenceNo;
        private string strChequeNo;
        private string strChequeMICRNo;
        private DateTime dtChequeDate;
        private string strChequeDrawnBranch;
        private string strChequeDrawnBranch1;
        private double dblBidAmount;
        private double dblModifiedAmount;
        private double dblPayableAmount;
        private int intBidMode;
        private string strhdSearch = string.Empty;

        private long lQuantity1;
        private long lQuantity2;
        private long lQuantity3;
        private double dblPrice1;
        private double dblPrice2;
        private double dblPrice3;
        private double dblDiscount1;
        private double dblDiscount2;
        private double dblDiscount3;
        private double dblPayAmt1;
        private double dblPayAmt2;
        private double dblPayAmt3;

        private int intTotalBids;
        private UserDetails objUserDetails = null;
        private bool bManualClient;
        private bool bExternalApplication;
        private int intPreviousPaymentMode;
        private string strPreviousPGRefNo;
        private double dblPreviousMrgnAmt;

        private int intBestBid;

        private string strPan = string.Empty;
        private string strBeneficiaryID = string.Empty;
        private string strClientType = string.Empty;
        private string strClientDetails = string.Empty;
        private string strRRAllowed = string.Empty;

        /// <summary>
        /// Defaults to true, so modifications made through the five-argument SaveTransaction send
        /// true unless a caller sets it.
        /// </summary>
        private bool bUpModification = true;

        private string strASBALocationCode = string.Empty;
        private string strASBABankCode = string.Empty;
        private string strASBALocationName = string.Empty;
        private string strASBABankName = string.Empty;
        private string strASBABranchName = string.Empty;
        private string strASBAAccountNo = string.Empty;
        private string strUPIId = string.Empty;

        private string strReferenceNo = string.Empty;

        private int iExchange;

        private string strrevision;

        private string strBidIdCutOffFlag1 = string.Empty;
        private string strBidIdCutOffFlag2 = string.Empty;
        private string strBidIdCutOffFlag3 = string.Empty;

        /// <summary>
        /// Nullable, but starts at 0 rather than null, so 0 is sent unless a caller clears it.
        /// </summary>
        private long? nBidRefNum1 = 0;
        private long? nBidRefNum2 = 0;
        private long? nBidRefNum3 = 0;

        private bool bParkedOrder = false;

        private string sRemark=string.Empty;
        private string sReqProduct = string.Empty;

        #region "Properties"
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

        public string TransactionNo
        {
            get
            {
                return strTransactionNo;
            }
            set
            {
                strTransactionNo = value;
            }
        }

        public string IPOCode
        {
            get
            {
                return strIPOCode;
            }
            set
            {
                strIPOCode = value;
            }
        }

        public int BidType
        {
            get
            {
                return intBidType;
            }
            set
            {
                intBidType = value;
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

        public long Quantity1
        {
            get
            {
                return lQuantity1;
            }
            set
            {
                lQuantity1 = value;
            }
        }

        public long Quantity2
        {
            get
            {
                return lQuantity2;
            }
            set
            {
                lQuantity2 = value;
            }
        }

        public long Quantity3
        {
            get
            {
                return lQuantity3;
            }
            set
            {
                lQuantity3 = value;
            }
        }

        public double Price1
        {
            get
            {
                return dblPrice1;
            }
            set
            {
                dblPrice1 = value;
            }
        }

        public double Price2
        {
            get
            {
                return dblPrice2;
            }
            set
            {
                dblPrice2 = value;
            }
        }

        public double Price3
        {
            get
            {
                return dblPrice3;
            }
            set
            {
                dblPrice3 = value;
            }
        }

        public double Discount1
        {
            get
            {
                return dblDiscount1;
            }
            set
            {
                dblDiscount1 = value;
            }
        }

        public double Discount2
        {
            get
            {
                return dblDiscount2;
            }
            set
            {
                dblDiscount2 = value;
            }
        }

        public double Discount3
        {
            get
            {
                return dblDiscount3;
            }
            set
            {
                dblDiscount3 = value;
            }
        }

        public double PayableAmt1
        {
            get
            {
                return dblPayAmt1;
            }
            set
            {
                dblPayAmt1 = value;
            }
        }

        public double PayableAmt2
        {
            get
            {
                return dblPayAmt2;
            }
            set
            {
                dblPayAmt2 = value;
            }
        }

        public double PayableAmt3
        {
            get
            {
                return dblPayAmt3;
            }
            set
            {
                dblPayAmt3 = value;
            }
        }

        public string BidId1
        {
            get
            {
                return strBidId1;
            }
            set
            {
                strBidId1 = value;
            }
        }

        public string BidId2
        {
            get
            {
                return strBidId2;
            }
            set
            {
                strBidId2 = value;
            }
        }

        public string BidId3
        {
            get
            {
                return strBidId3;
            }
            set
            {
                strBidId3 = value;
            }
        }

        public int TotalBids
        {
            get
            {
                return intTotalBids;
            }
            set
            {
                intTotalBids = value;
            }
        }

        public double BestBidAmount
        {
            get
            {
                return dblBestBidAmount;
            }
            set
            {
                dblBestBidAmount = value;
            }
        }

        public double MarginAmount
        {
            get
            {
                return dblMarginAmount;
            }
            set
            {
                dblMarginAmount = value;
            }
        }

        public double PayableAmount
        {
            get
            {
                return dblPayableAmount;
            }
            set
            {
                dblPayableAmount = value;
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

        public double BidAmount
        {
            get
            {
                return dblBidAmount;
            }
            set
            {
                dblBidAmount = value;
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

        public string Revision
        {
            get
            {
                return strrevision;
            }
            set
            {
                strrevision = value;
            }
        }

        public string BidStatus
        {
            get
            {
                return strBidStatus;
            }
            set
            {
                strBidStatus = value;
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

        /// <summary>
        /// Sent to stp_IPOUpdateTransaction. The three-argument SaveTransaction sets it to whether
        /// the new margin exceeds the previous one.
        /// </summary>
        public bool UpwordModification
        {
            get
            {
                return bUpModification;
            }
            set
            {
                bUpModification = value;
            }
        }
        public int Exchange
        {
            get
            {
                return iExchange;
            }
            set
            {
                iExchange = value;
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

        public int BestBid
        {
            get
            {
                return intBestBid;
            }
            set
            {
                intBestBid = value;
            }
        }

        public string sHdSearch
        {
            get
            {
                return strhdSearch;
            }
            set
            {
                strhdSearch = value;
            }
        }

        public UserDetails User
        {
            get
            {
                return objUserDetails;
            }
        }

        public string Pan
        {
            get
            {
                return strPan;
            }
            set
            {
                strPan = value;
            }
        }
        public string BeneficiaryID
        {
            get
            {
                return strBeneficiaryID;
            }
            set
            {
                strBeneficiaryID = value;
            }
        }

        public string ClientType
        {
            get
            {
                return strClientType;
            }
            set
            {
                strClientType = value;
            }
        }

        public string ClientDetails
        {
            get
            {
                return strClientDetails;
            }
            set
            {
                strClientDetails = value;
            }
        }
        public string RRflag
        {
            get
            {
                return strRRAllowed;
            }
            set
            {
                strRRAllowed = value;
            }
        }
        public string ASBALocationCode
        {
            get
            {
                return strASBALocationCode;
            }
            set
            {
                strASBALocationCode = value;
            }
        }

        public string ASBABankCode
        {
            get
            {
                return strASBABankCode;
            }
            set
            {
                strASBABankCode = value;
            }
        }

        public string ASBALocationName
        {
            get
            {
                return strASBALocationName;
            }
            set
            {
                strASBALocationName = value;
            }
        }

        public string ASBABankName
        {
            get
            {
                return strASBABankName;
            }
            set
            {
                strASBABankName = value;
            }
        }

        public string ASBABranchName
        {
            get
            {
                return strASBABranchName;
            }
            set
            {
                strASBABranchName = value;
            }
        }

        public string ASBAAccountNo
        {
            get
            {
                return strASBAAccountNo;
            }
            set
            {
                strASBAAccountNo = value;
            }
        }

        public string UPIId
        {
            get
            {
                return strUPIId;
            }
            set
            {
                strUPIId = value;
            }
        }

        public string ReferenceNo
        {
            get
            {
                return strReferenceNo;
            }
            set
            {
                strReferenceNo = value;
            }
        }

        public string BidIdCutOffFlag1
        {
            get
            {
                return strBidIdCutOffFlag1;
            }
            set
            {
                strBidIdCutOffFlag1 = value;
            }
        }

        public string BidIdCutOffFlag2
        {
            get
            {
                return strBidIdCutOffFlag2;
            }
            set
            {
                strBidIdCutOffFlag2 = value;
            }
        }

        public string BidIdCutOffFlag3
        {
            get
            {
                return strBidIdCutOffFlag3;
            }
            set
            {
                strBidIdCutOffFlag3 = value;
            }
        }

        public long? BidRefNum1
        {
            get
            {
                return nBidRefNum1;
            }
            set
            {
                nBidRefNum1 = value;
            }
        }

        public long? BidRefNum2
        {
            get
            {
                return nBidRefNum2;
            }
            set
            {
                nBidRefNum2 = value;
            }
        }

        public long? BidRefNum3
        {
            get
            {
                return nBidRefNum3;
            }
            set
            {
                nBidRefNum3 = value;
            }
        }

        public bool ParkedOrder
        {
            get
            {
                return bParkedOrder;
            }
            set
            {
                bParkedOrder = value;
            }
        }
        public string Remark
        {
            get
            {
                return sRemark;
            }
            set
            {
                sRemark = value;
            }
        }
        public string ReqProduct
        {
            get
            {
                return sReqProduct;
            }
            set
            {
                sReqProduct = value;
            }
        }
        #endregion
        #region "Constructor"

        /// <summary>
        /// The database handle is created lazily on first use from this connection string. The same
        /// string also builds the UserDetails that User returns.
        /// </summary>
        public Transaction(string strConnString)
        {
            strIPOConnection = strConnString;
            objUserDetails = new UserDetails(strConnString);
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// Counts existing orders for this IPO by WA user, PAN and category, for the per-category
        /// limit. Returns 0 when no row comes back.
        /// </summary>
        private int GetNoOfTransaction()
        {
            DataSet objApplication = null;
            if (dbIPOConnect == null)
                dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection);
            int nNoOfOrders = 0;

            objApplication = dbIPOConnect.ExecuteDataSet("stp_IPOGetNoOfTransaction",
                strIPOCode,
                objUserDetails.WAUserId,
                objUserDetails.PAN,
                objUserDetails.IPOCategoryCode);

            if (objApplication != null)
            {
                if (objApplication.Tables[0].Rows.Count > 0)
                    nNoOfOrders = Convert.ToInt32(objApplication.Tables[0].Rows[0]["nOrderCount"].ToString());
            }
            return nNoOfOrders;
        }

        /// <summary>
        /// Moves a pending order to a new price. The client's old hold is released, a new one is
        /// funded under a fresh reference, and then price, payable, best-bid and margin amounts are
        /// written.
        /// </summary>
        public GenericResponse SavePendingOrders(string strUserId, string strPrevPGRefNo, string strIPOCode)
        {
            GenericResponse hdResponse = new GenericResponse();

            hdResponse.ResponseStatus = true;
            FPOCategory objIPOMaster = new FPOCategory(strIPOConnection);
            GenericResponse objClientIdDetails = objIPOMaster.GetClientDetails(strUserId);
            // If no login row is found for strUserId, nothing is changed and the response keeps
            // its true status.
            if (objClientIdDetails.ResponseDataset.Tables[0].Rows.Count > 0)
            {
                string strODINClientID = objClientIdDetails.ResponseDataset.Tables[0].Rows[0]["sLoginUserId"].ToString();
                string strODINGroupID = objClientIdDetails.ResponseDataset.Tables[0].Rows[0]["sLoginGroupId"].ToString();
                User objmainUser = new User(strODINClientID, strODINGroupID);
                // The previous hold is released before a new reference is created and funded. The
                // release uses the entered-by client id as the admin id.
                PGDeleteTransactions(strPrevPGRefNo, objmainUser, strEnteredByClientId, strIPOCode, "Fund Released for price modification");

                RMSComp.clsFundAllocation objFO = new RMSComp.clsFundAllocation();
                // The fresh reference is stored in the field, so PGReferenceNo reflects the new
                // hold after this call.
                strPGReferenceNo = objFO.UniqueRefrenceNo(objmainUser.UserInfo.PGWDBConString);
                GenericResponse objGenericResponse = new GenericResponse();
               
                // OdinUser clients go through PGRMSFundTransfer, which can pull from other
                // products. Everyone else goes through PGFundTransfer, which debits product 7
                // directly.
                if (objmainUser.OdinUser)
                {
                    objGenericResponse = PGRMSFundTransfer(strPGReferenceNo, objmainUser, strIPOCode);
                }
                else
                {
                    objGenericResponse = PGFundTransfer(strPGReferenceNo, objmainUser, strIPOCode);
                }
                if (!objGenericResponse.ResponseStatus)
                {
                    hdResponse.ResponseStatus = false;
                    hdResponse.AddMessages(objGenericResponse.Messages);
                }
                // The price update runs only when the new transfer succeeded. Otherwise the
                // pending order keeps its stored price and reference.
                if (hdResponse.ResponseStatus)
                {
                    hdResponse = UpdatePendingOrdersPrice(TransactionNo, strPGReferenceNo, Convert.ToString(Price1), PayableAmount, BestBidAmount, MarginAmount, BidEnteredByClientId, BidEnteredByGroupId);
                }
            }
            return hdResponse;
        }
        /// <summary>
        /// Counts forms on this ASBA bank and account for the IPO. It passes whether BidMode is 2
        /// and the application number along with them.
        /// </summary>
        private int GetNoOfASBATransaction()
        {
            DataSet objApplication = null;
            if (dbIPOConnect == null)
                dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection);
            int nNoOfOrders = 0;

            objApplication = dbIPOConnect.ExecuteDataSet("stp_IPOGetNoOfASBATransaction",
                strIPOCode,
                ASBABankCode,
                ASBAAccountNo,
                BidMode == 2,
                ApplicationNo);

            if (objApplication != null)
            {
                if (objApplication.Tables[0].Rows.Count > 0)
                    nNoOfOrders = Convert.ToInt32(objApplication.Tables[0].Rows[0]["nOrderCount"].ToString());
            }
            return nNoOfOrders;
        }

        /// <summary>
        /// Saves an Add or Update. Walk-in clients skip fund handling. For others, the order is:
        /// ASBA limit, order-count or fund checks, blocking Online funds, then writing the bid.
        /// </summary>
        public GenericResponse SaveTransaction(bool bWalkinClient, bool bAdminUser, bool bValidated, string strOfferType, string sApplNo = "")
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.ResponseStatus = true;
            try
            {
                if (PaymentMode == (int)IPOEnums.IPOPaymentMode.ASBA)
                {
                    int iNoOfTransaction = GetNoOfASBATransaction();
                    // This check runs before any Add/Update branching and returns at once. A count
                    // equal to the configured limit already blocks the save: with a limit of 5,
                    // the sixth form is refused.
                    if (iNoOfTransaction >= Convert.ToInt32(ConfigManager.IPO_ASBA_APP_ACC_NUMBER_RESTRICTION))
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Not more than " + ConfigManager.IPO_ASBA_APP_ACC_NUMBER_RESTRICTION + " ASBA Forms can be submitted when utilizing an ASBA Account");
                        return objResponse;
                    }
                }
                // A supplied application number is parsed through double and truncated, so
                // "1001.0" and "1001.9" both become 1001. The check result lands in objResponse;
                // the walk-in branch replaces it, while the non-walk-in branch checks its status
                // before any funds are moved.
                if (!string.IsNullOrEmpty(sApplNo))
                {
                    ApplicationNo = (long)Convert.ToDouble(sApplNo);
                    objResponse = CheckManualClientApplicationNo();
                }
                // BidMode values other than Add and Update do nothing and return the current
                // response.
                if (BidMode == (int)IPOEnums.BidAction.Add || BidMode == (int)IPOEnums.BidAction.Update)
                {
                    if (bWalkinClient)
                    {
                        switch (BidMode)
                        {
                            case (int)IPOEnums.BidAction.Add:
                                objResponse = CheckManualClientApplicationNo();
                                if (objResponse.ResponseStatus)
                                {
                                    objResponse = AddTransaction(string.Empty, true, bAdminUser);
                                }
                                break;
                            case (int)IPOEnums.BidAction.Update:
                                objResponse = UpdateTransaction(string.Empty, bAdminUser);
                                break;
                        }
                    }
                    else
                    {
                        string strPGRefNo = string.Empty;
                        User objUser = new User(User.ClientId, User.GroupId);

                        // For a modification of an Online bid, the previous hold is released
                        // before the new funds are taken further down. When bValidated is set, the
                        // fund check is done by IsAmtAvailableForMod instead of ValidateFund.
                        if (intBidMode == (int)IPOEnums.BidAction.Update && PreviousPaymentMode == (int)IPOEnums.IPOPaymentMode.Online)
                        {
                            if (!bValidated)
                            {
                                objResponse = ValidateFund(objUser);
                                if (objResponse.ResponseStatus)
                                {
                                    objResponse = PGDeleteTransactions(PreviousPGRefNo, objUser, strEnteredByClientId, IPOCode, "Fund Released for Modification");
                                }
                            }
                            else
                            {
                                if (IsAmtAvailableForMod(strPGRefNo, objUser, IPOCode, BidAmount, PreviousMarginAmt))
                                    objResponse = PGDeleteTransactions(PreviousPGRefNo, objUser, strEnteredByClientId, IPOCode, "Fund Released for Modification");
                            }
                        }
                        else if (intBidMode == (int)IPOEnums.BidAction.Add)
                        {
                            int iNoOfTransaction = GetNoOfTransaction();
                            // OFS and non-OFS offers use separate limits. The OFS limit is
                            // converted from its config value, and the other limit is compared
                            // directly. A count equal to the limit refuses the bid: with a limit
                            // of 1, the first bid passes and the second fails.
                            if (strOfferType == ((int)IPOEnums.enOfferType.OFS).ToString())
                            {
                                if (iNoOfTransaction >= Convert.ToInt32(GenericBL.IPOConfigManager.OFS_NO_OF_TRANSACTIONS_ALLOWED))
                                {
                                    objResponse.ResponseStatus = false;
                                    objResponse.Messages.Add("Only " + GenericBL.IPOConfigManager.OFS_NO_OF_TRANSACTIONS_ALLOWED + " Transaction allowed for an IPO under same category.");
                                }

                            }
                            else
                            {
                                if (iNoOfTransaction >= ConfigManager.IPO_NO_OF_TRANSACTIONS_ALLOWED)
                                {
                                    objResponse.ResponseStatus = false;
                                    objResponse.Messages.Add("Only " + ConfigManager.IPO_NO_OF_TRANSACTIONS_ALLOWED + " Transaction allowed for an IPO under same category.");
                                }
                            }

                        }

                        // Funds are blocked only if every check above passed. The bid is then
                        // written only if blocking succeeded, and AddTransaction/UpdateTransaction
                        // release the new hold if the write fails.
                        if (objResponse.ResponseStatus)
                        {
                            if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Online)
                            {
                                RMSComp.clsFundAllocation objFO = new RMSComp.clsFundAllocation();
                                // A fresh PG reference is created for each save. It is both the
                                // fund-allocation key and the value stored on the bid.
                                strPGRefNo = objFO.UniqueRefrenceNo(objUser.UserInfo.PGWDBConString);
                                if (!bValidated)
                                    objResponse = ValidateFund(objUser);
                                if (objResponse.ResponseStatus)
                                {
                                    GenericResponse objGenericResponse = new GenericResponse();
                                    if (objUser.OdinUser)
                                    {
                                        objGenericResponse = PGRMSFundTransfer(strPGRefNo, objUser, IPOCode);
                                    }
                                    else
                                    {
                                        objGenericResponse = PGFundTransfer(strPGRefNo, objUser, IPOCode);
                                    }
                                    if (!objGenericResponse.ResponseStatus)
                                    {
                                        objResponse.ResponseStatus = false;
                                        objResponse.AddMessages(objGenericResponse.Messages);
                                    }
                                }
                            }
                            if (objResponse.ResponseStatus)
                            {
                                switch (BidMode)
                                {
                                    case (int)IPOEnums.BidAction.Add:
                                        if (objResponse.ResponseStatus)
                                            objResponse = AddTransaction(strPGRefNo, false, bAdminUser);
                                        break;
                                    case (int)IPOEnums.BidAction.Update:
                                        objResponse = UpdateTransaction(strPGRefNo, bAdminUser);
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
        /// Variant that decides per modification whether new funds are needed. For an Add, the
        /// application number is checked after funds are blocked, and the hold is released if the
        /// check fails.
        /// </summary>
        public GenericResponse SaveTransaction(bool bWalkinClient, bool bAdminUser, string strOfferType)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.ResponseStatus = true;
            bool blFundTransfer = true;
            try
            {
                if (PaymentMode == (int)IPOEnums.IPOPaymentMode.ASBA)
                {
                    int iNoOfTransaction = GetNoOfASBATransaction();
                    if (iNoOfTransaction >= Convert.ToInt32(ConfigManager.IPO_ASBA_APP_ACC_NUMBER_RESTRICTION))
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Not more than " + ConfigManager.IPO_ASBA_APP_ACC_NUMBER_RESTRICTION + " ASBA Forms can be submitted when utilizing an ASBA Account");
                        return objResponse;
                    }
                }
                if (BidMode == (int)IPOEnums.BidAction.Add || BidMode == (int)IPOEnums.BidAction.Update)
                {
                    if (bWalkinClient)
                    {
                        switch (BidMode)
                        {
                            case (int)IPOEnums.BidAction.Add:
                                objResponse = CheckManualClientApplicationNo();
                                if (objResponse.ResponseStatus)
                                {
                                    objResponse = AddTransaction(string.Empty, true, bAdminUser);
                                }
                                break;
                            case (int)IPOEnums.BidAction.Update:
                                objResponse = UpdateTransaction(string.Empty, bAdminUser);
                                break;
                        }
                    }
                    else
                    {
                        string strPGRefNo = string.Empty;
                        User objUser = new User(User.ClientId, User.GroupId);

                        if (intBidMode == (int)IPOEnums.BidAction.Update && PreviousPaymentMode == (int)IPOEnums.IPOPaymentMode.Online)
                        {
                            // UpwordModification is sent to stp_IPOUpdateTransaction. Example: a
                            // previous margin of 20000 and a new margin of 25000 set it to true;
                            // equal or lower margins set it to false.
                            if (PreviousMarginAmt < MarginAmount)
                                UpwordModification = true;
                            else
                                UpwordModification = false;
                            // For an Online modification, new funds are blocked only when the bid
                            // is still pending ("P") or the margin has risen. Otherwise the
                            // existing hold is reused and strPGRefNo is set to PreviousPGRefNo
                            // further down.
                            blFundTransfer = false;
                            objResponse = ValidateFund(objUser);
                            if (objResponse.ResponseStatus)
                            {
                                if (BidStatus == "P" || PreviousMarginAmt < MarginAmount)
                                {
                                    blFundTransfer = true;
                                    // The previous hold is released before the new transfer only
                                    // when Revision is "N". For any other Revision value, the new
                                    // funds are blocked without releasing the previous reference
                                    // here.
                                    if (Revision == "N")
                                        objResponse = PGDeleteTransactions(PreviousPGRefNo, objUser, strEnteredByClientId, IPOCode, "Fund Released for Modification");
                                }
                            }
                            else
                            {
                                // When product 7 cannot cover the change, the other products plus
                                // the previous margin are checked against the new MarginAmount. If
                                // that also fails, the save stops with "Insufficient Funds".
                                if (IsAmtAvailableForMod(strPGRefNo, objUser, IPOCode, MarginAmount, PreviousMarginAmt))
                                {
                                    if (BidStatus == "P" || PreviousMarginAmt < MarginAmount)
                                    {
                                        blFundTransfer = true;
                                        if (Revision == "N")
                                            objResponse = PGDeleteTransactions(PreviousPGRefNo, objUser, strEnteredByClientId, IPOCode, "Fund Released for Modification");
                                    }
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
                            int iNoOfTransaction = GetNoOfTransaction();
                            if (strOfferType != ((int)IPOEnums.enOfferType.OFS).ToString())
                            {
                                if (iNoOfTransaction >= ConfigManager.IPO_NO_OF_TRANSACTIONS_ALLOWED)
                                {
                                    objResponse.ResponseStatus = false;

                                    if (strOfferType == ((int)IPOEnums.enOfferType.IPO).ToString())
                                        objResponse.Messages.Add("Only " + ConfigManager.IPO_NO_OF_TRANSACTIONS_ALLOWED + " Transaction allowed for an IPO");
                                    else if (strOfferType == ((int)IPOEnums.enOfferType.FPO).ToString())
                                        objResponse.Messages.Add("Only " + ConfigManager.IPO_NO_OF_TRANSACTIONS_ALLOWED + " Transaction allowed for an FPO");
                                    else
                                        objResponse.Messages.Add("Only " + ConfigManager.IPO_NO_OF_TRANSACTIONS_ALLOWED + " Transaction allowed");
                                }
                            }
                            else
                            {
                                if (iNoOfTransaction >= Convert.ToInt32(GenericBL.IPOConfigManager.OFS_NO_OF_TRANSACTIONS_ALLOWED))
                                {
                                    objResponse.ResponseStatus = false;
                                    objResponse.Messages.Add("Only " + GenericBL.IPOConfigManager.OFS_NO_OF_TRANSACTIONS_ALLOWED + " Transaction allowed for an OFS");
                                }
                            }
                        }

                        if (objResponse.ResponseStatus)
                        {
                            if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Online)
                            {
                                RMSComp.clsFundAllocation objFO = new RMSComp.clsFundAllocation();
                                // ValidateFund runs again here whenever a transfer is due, even
                                // after it already ran above. The latest result decides whether
                                // funds move.
                                if (blFundTransfer)
                                {
                                    strPGRefNo = objFO.UniqueRefrenceNo(objUser.UserInfo.PGWDBConString);
                                    objResponse = ValidateFund(objUser);
                                    if (objResponse.ResponseStatus)
                                    {
                                        GenericResponse objGenericResponse = new GenericResponse();
                                        if (objUser.OdinUser)
                                        {
                                            objGenericResponse = PGRMSFundTransfer(strPGRefNo, objUser, IPOCode);
                                        }
                                        else
                                        {
                                            objGenericResponse = PGFundTransfer(strPGRefNo, objUser, IPOCode);
                                        }
                                        if (!objGenericResponse.ResponseStatus)
                                        {
                                            objResponse.ResponseStatus = false;
                                            objResponse.AddMessages(objGenericResponse.Messages);
                                        }
                                    }
                                }
                                else
                                {
                                    // No new transfer was made, so the existing reference goes to
                                    // UpdateTransaction. That equality stops its failure cleanup
                                    // from releasing the live hold.
                                    strPGRefNo = PreviousPGRefNo;
                                }
                            }
                            if (objResponse.ResponseStatus)
                            {
                                switch (BidMode)
                                {
                                    case (int)IPOEnums.BidAction.Add:
                                        if (objResponse.ResponseStatus)
                                        {
                                            // In this overload, the application number is checked
                                            // after the funds have been blocked. A rejected number
                                            // therefore releases those funds straight away (Online
                                            // only).
                                            objResponse = CheckManualClientApplicationNo();
                                            if (objResponse.ResponseStatus)
                                            {
                                                objResponse = AddTransaction(strPGRefNo, false, bAdminUser);
                                            }
                                            else if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Online)
                                                PGDeleteTransactions(strPGRefNo, objUser, strEnteredByClientId, IPOCode, "Error in placing bid - Fund Released");
                                        }
                                        break;
                                    case (int)IPOEnums.BidAction.Update:
                                        objResponse = UpdateTransaction(strPGRefNo, bAdminUser);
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
        /// Writes a new bid through stp_IPOAddTransaction and maps nSuccess to messages.
        /// bManualClient selects the walk-in argument list.
        /// </summary>
        private GenericResponse AddTransaction(string strPGRefNo, bool bManualClient, bool bAdminUser)
        {
            int nRetVal = -1;
            GenericResponse objResponse = new GenericResponse();
            try
            {
                objResponse.ResponseStatus = true;
                if (dbIPOConnect == null)
                    dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection);
                // An empty reference is stored as "0". The same "0" is then used by the failure
                // cleanup in the finally block.
                if (strPGRefNo == string.Empty)
                    strPGRefNo = "0";
                DateTime? dtChequeDate = null;

                if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Cheque)
                    dtChequeDate = ChequeDate;

                // The client type is derived only when it is blank. Example: the Shareholder
                // category gives "SHA", and both retail categories give "IND". Categories not
                // listed here leave it blank for the procedure.
                if (User.ClientType.Length == 0)
                {

                    if (User.IPOCategoryCode == (int)IPOEnums.enCategory.Corporate)
                    {
                        User.ClientType = "POL";
                    }
                    else if (User.IPOCategoryCode == (int)IPOEnums.enCategory.Shareholder)
                    {
                        User.ClientType = "SHA";
                    }
                    else if (User.IPOCategoryCode == (int)IPOEnums.enCategory.Employee)
                    {
                        User.ClientType = "EMP";
                    }
                    else if (User.IPOCategoryCode == (int)IPOEnums.enCategory.RetailMember
                        || User.IPOCategoryCode == (int)IPOEnums.enCategory.RetailNonmember)
                    {
                        User.ClientType = "IND";
                    }
                    else if (User.IPOCategoryCode == (int)IPOEnums.enCategory.Others)
                    {
                        User.ClientType = "OTH";
                    }
                }

                if (!bManualClient)
                {
                    if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Online)
                    {
                        // Enterprise Library assigns these values to the procedure's parameters by
                        // position. The order of this list must therefore match
                        // stp_IPOAddTransaction exactly, and all three calls below must keep the
                        // same order. The Online call sends the PG reference and nulls the cheque
                        // fields.
                        objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOAddTransaction",
                                                                System.Convert.ToInt64(User.WAUserId),   //WAUserId
                                                                null,
                                                                User.IPOCategoryCode,
                                                                User.DPId,
                                                                User.BeneficiaryId,   //client beni id
                                                                BidType, //noffertype
                                                                ApplicationNo,
                                                                IPOCode,
                                                                BidEnteredByClientId,
                                                                BidEnteredByGroupId,
                                                                BestBidAmount,
                                                                MarginAmount,
                                                                PaymentMode,
                                                                strPGRefNo,
                                                                null,
                                                                null,
                                                                null,
                                                                PayableAmount,
                                                                null,
                                                                Quantity1,
                                                                Price1,
                                                                Discount1,
                                                                Quantity2,
                                                                Price2,
                                                                Discount2,
                                                                Quantity3,
                                                                Price3,
                                                                Discount3,
                                                                TotalBids,
                                                                BestBid,
                                                                bManualClient,
                                                                User.ClientId,
                                                                User.GroupId,
                                                                User.FirstName,
                                                                User.LastName,
                                                                User.ClientType,
                                                                User.BranchCode,
                                                                User.BrokerCode,
                                                                User.PAN,
                                                                User.SubBrokerCode,
                                                                User.Address1,
                                                                User.CustodianCode,
                                                                bAdminUser,
                                                                bExternalApplication,
                                                                User.UCC,
                                                                iExchange,
                                                                ASBALocationCode,
                                                                ASBABankCode,
                                                                ASBABranchName,
                                                                ASBAAccountNo,
                                                                UPIId,
                                                                ReferenceNo,
                                                                BidIdCutOffFlag1,
                                                                BidIdCutOffFlag2,
                                                                BidIdCutOffFlag3,
                                                                ParkedOrder,
                                                                Remark,
                                                                ReqProduct);
                    }
                    else
                    {
                        // Non-online payment. The PG reference slot is null, and the cheque
                        // number, MICR, branch and date go in its place. dtChequeDate is non-null
                        // only for Cheque mode.
                        objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOAddTransaction",
                                                                System.Convert.ToInt64(User.WAUserId),   //WAUserId
                                                                null,
                                                                User.IPOCategoryCode,
                                                                User.DPId,
                                                                User.BeneficiaryId,   //client beni id
                                                                BidType, //noffertype
                                                                ApplicationNo,
                                                                IPOCode,
                                                                BidEnteredByClientId,
                                                                BidEnteredByGroupId,
                                                                BestBidAmount,
                                                                MarginAmount,
                                                                PaymentMode,
                                                                null,
                                                                ChequeNo,
                                                                MICRCode,
                                                                ChequeBranch,
                                                                PayableAmount,
                                                                dtChequeDate,
                                                                Quantity1,
                                                                Price1,
                                                                Discount1,
                                                                Quantity2,
                                                                Price2,
                                                                Discount2,
                                                                Quantity3,
                                                                Price3,
                                                                Discount3,
                                                                TotalBids,
                                                                BestBid,
                                                                bManualClient,
                                                                User.ClientId,
                                                                User.GroupId,
                                                                User.FirstName,
                                                                User.LastName,
                                                                User.ClientType,
                                                                User.BranchCode,
                                                                User.BrokerCode,
                                                                User.PAN,
                                                                User.SubBrokerCode,
                                                                User.Address1,
                                                                User.CustodianCode,
                                                                bAdminUser,
                                                                bExternalApplication,
                                                                User.UCC,
                                                                iExchange,
                                                                ASBALocationCode,
                                                                ASBABankCode,
                                                                ASBABranchName,
                                                                ASBAAccountNo,
                                                                UPIId,
                                                                ReferenceNo,
                                                                BidIdCutOffFlag1,
                                                                BidIdCutOffFlag2,
                                                                BidIdCutOffFlag3,
                                                                 ParkedOrder,
                                                                 Remark,
                                                                ReqProduct);
                    }
                }
                else
                {
                    // Manual (walk-in) clients have no WAUserId, so that slot is null. This call
                    // also sends the first name trimmed. Every other position must stay aligned
                    // with the two calls above.
                    objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOAddTransaction",
                                                                null,   //WAUserId
                                                                null,
                                                                User.IPOCategoryCode,
                                                                User.DPId,
                                                                User.BeneficiaryId,   //client beni id
                                                                BidType, //noffertype
                                                                ApplicationNo,
                                                                IPOCode,
                                                                BidEnteredByClientId,
                                                                BidEnteredByGroupId,
                                                                BestBidAmount,
                                                                MarginAmount,
                                                                PaymentMode,
                                                                null,
                                                                ChequeNo,
                                                                MICRCode,
                                                                ChequeBranch,
                                                                PayableAmount,
                                                                dtChequeDate,
                                                                Quantity1,
                                                                Price1,
                                                                Discount1,
                                                                Quantity2,
                                                                Price2,
                                                                Discount2,
                                                                Quantity3,
                                                                Price3,
                                                                Discount3,
                                                                TotalBids,
                                                                BestBid,
                                                                bManualClient,
                                                                User.ClientId,
                                                                User.GroupId,
                                                                User.FirstName.Trim(),
                                                                User.LastName,
                                                                User.ClientType,
                                                                User.BranchCode,
                                                                User.BrokerCode,
                                                                User.PAN,
                                                                User.SubBrokerCode,
                                                                User.Address1,
                                                                User.CustodianCode,
                                                                bAdminUser,
                                                                bExternalApplication,
                                                                User.UCC,
                                                                iExchange,
                                                                ASBALocationCode,
                                                                ASBABankCode,
                                                                ASBABranchName,
                                                                ASBAAccountNo,
                                                                UPIId,
                                                                ReferenceNo,
                                                                BidIdCutOffFlag1,
                                                                BidIdCutOffFlag2,
                                                                BidIdCutOffFlag3,
                                                                ParkedOrder,
                                                                Remark,
                                                                ReqProduct);
                }
                if (objResponse.ResponseDataset.Tables[0].Rows.Count > 0)
                {
                    nRetVal = Convert.ToInt32(objResponse.ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());

                    // nSuccess codes: 0 means added; -1 means the bid is not active; -2 means
                    // outside the bid window; -4 means no application number is available; -6
                    // means a duplicate reference. -3 and any other code get the generic retry
                    // message.
                    if (nRetVal == 0)
                    {
                        objResponse.ResponseStatus = true;
                        // The message reads "applicationNo|transactionNo", for example
                        // "100234|55".
                        string strApplNo = objResponse.ResponseDataset.Tables[0].Rows[0]["nApplicationNo"].ToString()
                                                          + "|" + objResponse.ResponseDataset.Tables[0].Rows[0]["nTransactionNo"].ToString();
                        objResponse.Messages.Add("Bid successfully entered in the system. Please note the bid application number " + strApplNo + " generated for all future references of the bid");
                    }
                    else if (nRetVal == -1)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Bid entry allowed only for active bid");
                    }
                    else if (nRetVal == -2)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Bid Transaction allowed only between bid start date and end date");
                    }
                    else if (nRetVal == -3)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Error occured while placing new bid. Please try after sometime");
                    }
                    else if (nRetVal == -4)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Application No not available for the IPO");
                    }                    
                    else if (nRetVal == -6)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Reference number should be unique");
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
                ErrorLog.WriteLog("IPOTransaction", "AddTransaction", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            finally
            {
                // Any result other than nSuccess 0 counts as failure here. That covers an empty
                // result set and an exception thrown before the result is read, because nRetVal
                // starts at -1. On that failure, for Online payment, the funds just held under
                // strPGRefNo are released again, so a rejected bid does not keep the client's
                // money blocked.
                if (nRetVal != 0)
                {
                    if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Online)
                    {
                        User objUser = new User(objUserDetails.ClientId, objUserDetails.GroupId);
                        GenericResponse objGenericResponse = new GenericResponse();
                        objGenericResponse = PGDeleteTransactions(strPGRefNo, objUser, strEnteredByClientId, IPOCode, "Error in placing bid - Fund Released");
                    }
                }
            }
            return objResponse;
        }

        public GenericResponse UpdatePendingOrdersPrice(string strTransactionNo, string strPGReferenceNo, string strnewPrice, double dblPayableAmt, double dblBestBidAmt, double dblMarginAmt,string strModifiedby,string strGroupId)
        {
            GenericResponse hdResponse = new GenericResponse();
            try
            {
                hdResponse.ResponseStatus = true;
                // An empty reference is sent as "0". The status stays true whatever the procedure
                // returns; only an exception sets it to false.
                if (strPGReferenceNo == string.Empty)
                    strPGReferenceNo = "0";
                if (dbIPOConnect == null)
                    dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection);
                hdResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOUpdatePriceDetails",
                    strTransactionNo, strPGReferenceNo, strnewPrice, dblPayableAmt, dblBestBidAmt, dblMarginAmt);

            }
            catch (Exception ex)
            {
                hdResponse.ResponseStatus = false;
                hdResponse.Messages.Add("Error occured while performing Bid Modification");
                ErrorLog.WriteLog("IPOTransaction", "UpdatePendingOrdersPrice", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return hdResponse;
        }

        /// <summary>
        /// Writes a modification through stp_IPOUpdateTransaction and maps nSuccess codes to
        /// messages.
        /// </summary>
        public GenericResponse UpdateTransaction(string strPGRefNo, bool bAdminUser)
        {
            GenericResponse objResponse = new GenericResponse();
            int nRetVal = -1;
            try
            {
                objResponse.ResponseStatus = true;
                // An empty reference becomes "0" before both the update call and the finally-block
                // comparison with PreviousPGRefNo.
                if (strPGRefNo == string.Empty)
                    strPGRefNo = "0";
                if (dbIPOConnect == null)
                    dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection);

                if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Cheque)
                {
                    // Positional binding again: this list must keep the parameter order of
                    // stp_IPOUpdateTransaction. The Cheque branch sends the cheque fields with a
                    // null PG reference. The other branch sends the PG reference with null cheque
                    // fields.
                    objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOUpdateTransaction",
                                                        TransactionNo,
                                                        IPOCode,
                                                        BidType,
                                                        BestBidAmount,
                                                        MarginAmount,
                                                        PaymentMode,
                                                        null,
                                                        ChequeNo,
                                                        MICRCode,
                                                        ChequeBranch,
                                                        PayableAmount,
                                                        ChequeDate,
                                                        Quantity1,
                                                        Price1,
                                                        Discount1,
                                                        Quantity2,
                                                        Price2,
                                                        Discount2,
                                                        Quantity3,
                                                        Price3,
                                                        Discount3,
                                                        BidEnteredByClientId,
                                                        BidEnteredByGroupId,
                                                        TotalBids,
                                                        BestBid,
                                                        bAdminUser,
                                                        UpwordModification,
                                                        User.UCC,
                                                        this.Exchange,
                                                        Pan,
                                                        BeneficiaryID,
                                                        this.ClientType,
                                                        ClientDetails,
                                                        RRflag,
                                                        ASBALocationCode,
                                                        ASBABankCode,
                                                        ASBABranchName,
                                                        ASBAAccountNo,
                                                        UPIId,
                                                        ReferenceNo,
                                                        BidIdCutOffFlag1,
                                                        BidIdCutOffFlag2,
                                                        BidIdCutOffFlag3,
                                                        BidRefNum1,
                                                        BidRefNum2,
                                                        BidRefNum3,
                                                        ParkedOrder,
                                                        Remark,
                                                        ReqProduct);
                }
                else
                {
                    objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOUpdateTransaction",
                                                        TransactionNo,
                                                        IPOCode,
                                                        BidType,
                                                        BestBidAmount,
                                                        MarginAmount,
                                                        PaymentMode,
                                                        strPGRefNo,
                                                        null,
                                                        null,
                                                        null,
                                                        PayableAmount,
                                                        null,
                                                        Quantity1,
                                                        Price1,
                                                        Discount1,
                                                        Quantity2,
                                                        Price2,
                                                        Discount2,
                                                        Quantity3,
                                                        Price3,
                                                        Discount3,
                                                        BidEnteredByClientId,
                                                        BidEnteredByGroupId,
                                                        TotalBids,
                                                        BestBid,
                                                        bAdminUser,
                                                        UpwordModification,
                                                        User.UCC,
                                                        this.Exchange,
                                                        Pan,
                                                        BeneficiaryID,
                                                        this.ClientType,
                                                        ClientDetails,
                                                        RRflag,
                                                        ASBALocationCode,
                                                        ASBABankCode,
                                                        ASBABranchName,
                                                        ASBAAccountNo,
                                                        UPIId,
                                                        ReferenceNo,
                                                        BidIdCutOffFlag1,
                                                        BidIdCutOffFlag2,
                                                        BidIdCutOffFlag3,
                                                        BidRefNum1,
                                                        BidRefNum2,
                                                        BidRefNum3,
                                                        ParkedOrder,
                                                        Remark,
                                                        ReqProduct);
                }
                if (objResponse.ResponseDataset.Tables[0].Rows.Count > 0)
                {
                    nRetVal = Convert.ToInt32(objResponse.ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());

                    if (nRetVal == 0)
                    {
                        objResponse.ResponseStatus = true;
                        // The success string is "transaction|application|revision", for example
                        // "55|100234|2". This order differs from the "application|transaction"
                        // text that AddTransaction puts in its message, so callers that split it
                        // must not share parsing.
                        objResponse.ResponseString = Convert.ToString(objResponse.ResponseDataset.Tables[0].Rows[0]["nTransactionNo"]) + "|" + Convert.ToString(objResponse.ResponseDataset.Tables[0].Rows[0]["nApplicationNo"]) + "|" + Convert.ToString(objResponse.ResponseDataset.Tables[0].Rows[0]["nRevisionNo"]);
                        objResponse.Messages.Add("Bid successfully modified in the system");
                    }
                    else if (nRetVal == -1)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Bid Modification allowed only for active bid");
                    }
                    else if (nRetVal == -2)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Bid Modification allowed only between bid start date and end date");
                    }
                    else if (nRetVal == -3)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Error occured while performing Bid Modification");
                    }
                    else if (nRetVal == -4)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Bid Modification not allowed for the transaction");
                    }
                    else if (nRetVal == -5)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Bid details not available in the system");
                    }
                    else if (nRetVal == -6)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Invalid Reference number  provided");
                    }
                    else if (nRetVal == -7)
                    {
                        objResponse.ResponseStatus = false;
                        // For -7 and -8, the message text comes from the procedure's sMessage
                        // column instead of a fixed string.
                        objResponse.Messages.Add(Convert.ToString(objResponse.ResponseDataset.Tables[0].Rows[0]["sMessage"]));
                    }
                    else if (nRetVal == -8)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add(Convert.ToString(objResponse.ResponseDataset.Tables[0].Rows[0]["sMessage"]));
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
                ErrorLog.WriteLog("IPOTransaction", "UpdateTransaction", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            finally
            {
                // As in AddTransaction, nRetVal stays -1 unless the procedure returns 0, so
                // exceptions and empty results also reach the release below.
                if (nRetVal != 0)
                {
                    // The release is skipped when strPGRefNo equals PreviousPGRefNo. The
                    // three-argument SaveTransaction passes the previous reference straight
                    // through when it makes no new transfer, and that hold still backs the
                    // existing bid, so it must survive a failed modification.
                    if (PaymentMode == (int)IPOEnums.IPOPaymentMode.Online && strPGRefNo != PreviousPGRefNo)
                    {
                        User objUser = new User(objUserDetails.ClientId, objUserDetails.GroupId);
                        GenericResponse objGenericResponse = new GenericResponse();
                        objGenericResponse = PGDeleteTransactions(strPGRefNo, objUser, strEnteredByClientId, IPOCode, "Error in Placing Bid - Fund Released");
                    }
                }
            }
            return objResponse;
        }

        /// <summary>
        /// Cancels through stp_IPODeleteTransaction, then releases Online funds for each cancelled
        /// pending row. Returns true unless the database call throws.
        /// </summary>
        public static GenericResponse CancelTransaction(bool bAdminUser, string strCancelIPO, string strIPOConnString, string strLoginUserId, string strLoginGroupId)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.ResponseStatus = true;

           
            Database dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnString);
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPODeleteTransaction",
                strCancelIPO, strLoginUserId, strLoginGroupId, bAdminUser);
            DataTable dtResult = objResponse.ResponseDataset.Tables[0];

            if (dtResult.Rows.Count > 0)
            {
                foreach (DataRow  drRow in dtResult.Rows)
                {
                    // Here success is nSuccess "1", unlike the 0 used by the add and update
                    // procedures. Only Online rows still in status "P" have funds to release.
                    if (drRow["nSuccess"].ToString() == "1")
                    {
                        if (drRow["nPaymentMode"].ToString() == ((int)(IPOEnums.IPOPaymentMode.Online)).ToString() && drRow["sStatus"].ToString() == "P")
                        {
                            string strClientID = drRow["sClientId"].ToString();
                            string strNewGroupId = drRow["sGroupId"].ToString();
                            User objmainUser = new User(strClientID, strNewGroupId);
                            string pgRefNo = drRow["nPGRefNo"].ToString();
                            string strIPOCode = drRow["sIPOCode"].ToString();
                            // The release uses the client and group from each row, not the
                            // caller's, with the login user recorded as admin. Release outcomes do
                            // not change the returned status.
                            PGDeleteTransactions(pgRefNo, objmainUser, strLoginUserId, strIPOCode, "Cancelled");
                        }
                    }
                }
            }

            return objResponse;
        }

        /// <summary>
        /// Checks the application number against stp_IPOCheckManualApplicationNo for this IPO.
        /// </summary>
        public GenericResponse CheckManualClientApplicationNo()
        {
            string strOfferType = string.Empty;
            GenericResponse objResponse = new GenericResponse();
            if (dbIPOConnect == null)
                dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection);
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOCheckManualApplicationNo", ApplicationNo, IPOCode);
            if (objResponse.ResponseDataset.Tables[0].Rows.Count > 0)
            {
                int nofferType = Convert.ToInt32(objResponse.ResponseDataset.Tables[0].Rows[0]["nOfferType"].ToString());
                if (nofferType == (int)IPOEnums.enOfferType.IPO)
                    strOfferType = "IPO";
                else if (nofferType == (int)IPOEnums.enOfferType.FPO)
                    strOfferType = "FPO";
                // nResult 0 accepts the number. -1 means it falls in the internally assigned
                // range. Any other non-zero value is treated as a duplicate. Offer types other
                // than IPO and FPO leave the name blank in that message.
                int nRetVal = Convert.ToInt32(objResponse.ResponseDataset.Tables[0].Rows[0]["nResult"].ToString());
                if (nRetVal == 0)
                {
                    objResponse.ResponseStatus = true;
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    if (nRetVal == -1)
                        objResponse.Messages.Add("External Application Number cannot be in the range of internally assigned application number.");
                    else
                        objResponse.Messages.Add("Application No " + ApplicationNo + " already exists for this " + strOfferType);
                }

            }
            return objResponse;

        }

        /// <summary>
        /// Status is true exactly when the procedure returns at least one row.
        /// </summary>
        public GenericResponse CheckWalkinModifyRevisionFlag(string strIPOCode, string strAppCategorycode)
        {
            GenericResponse objResponse = new GenericResponse();
            if (dbIPOConnect == null)
                dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection);
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOGetWalkinModificationRevisionFlag", strIPOCode, strAppCategorycode);

            if (objResponse.ResponseDataset.Tables[0].Rows.Count > 0)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;

            return objResponse;

        }

        /// <summary>
        /// Loads a bid and its client from stp_IPOGetBidDetails into this instance and its User.
        /// Any failure is reported as one generic message.
        /// </summary>
        public GenericResponse GetTransactionDetails(string strApplnNo,
            string strIPOCode,
            string strOMConnstring,
            string strPGConnString)
        {
            GenericResponse objResponse = new GenericResponse();
            bool bIPODetailsFound = false, bUserFound = false;
            try
            {
                if (dbIPOConnect == null)
                    dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection);

                objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOGetBidDetails", strApplnNo, strIPOCode);

                if (objResponse.ResponseDataset != null)
                {
                    DataTable dtIPODetails = objResponse.ResponseDataset.Tables[0];

                    // Tables[0] holds one row per bid level. Header fields come from row 0, and
                    // levels 2 and 3 come from rows 1 and 2 when present. TotalBids is the row
                    // count.
                    if (dtIPODetails.Rows.Count > 0)
                    {
                        lApplicationNo = Convert.ToInt64(dtIPODetails.Rows[0]["nApplicationNo"].ToString());
                        this.strIPOCode = dtIPODetails.Rows[0]["sIPOCode"].ToString();
                        intBidType = Convert.ToInt32(dtIPODetails.Rows[0]["nBidType"].ToString());
                        // Amounts are stored multiplied by 100, so 1234550 loads as 12345.5.
                        // Quantities are not scaled.
                        dblBestBidAmount = Convert.ToDouble(dtIPODetails.Rows[0]["nBestBidAmount"].ToString()) / 100.00;
                        dblMarginAmount = Convert.ToDouble(dtIPODetails.Rows[0]["nMarginAmount"].ToString()) / 100.00;
                        intPaymentMode = Convert.ToInt32(dtIPODetails.Rows[0]["nPaymentMode"].ToString());
                        strPGReferenceNo = dtIPODetails.Rows[0]["nPGRefNo"].ToString();
                        strChequeNo = dtIPODetails.Rows[0]["sChequeNo"].ToString();
                        strChequeMICRNo = dtIPODetails.Rows[0]["sChequeMICRNo"].ToString();

                        // DBNull converts to an empty string, so a missing cheque date leaves
                        // dtChequeDate unchanged.
                        if (dtIPODetails.Rows[0]["dtChequeDate"].ToString() != string.Empty)
                            dtChequeDate = Convert.ToDateTime(dtIPODetails.Rows[0]["dtChequeDate"].ToString());

                        strChequeDrawnBranch = dtIPODetails.Rows[0]["sChequeBankBranch"].ToString();
                        strChequeDrawnBranch1 = dtIPODetails.Rows[0]["sChequeBankBranch1"].ToString();
                        dblBidAmount = Convert.ToDouble(dtIPODetails.Rows[0]["nAmountToPay"].ToString()) / 100.00;
                        intRevisionNo = Convert.ToInt32(dtIPODetails.Rows[0]["nRevisionNo"].ToString());
                        strBidStatus = dtIPODetails.Rows[0]["sBidStatus"].ToString();
                        lQuantity1 = Convert.ToInt64(dtIPODetails.Rows[0]["nQuantity"].ToString());
                        dblPrice1 = Convert.ToDouble(dtIPODetails.Rows[0]["nPrice"].ToString()) / 100.00;
                        if (dtIPODetails.Rows.Count > 1)
                        {
                            lQuantity2 = Convert.ToInt64(dtIPODetails.Rows[1]["nQuantity"].ToString());
                            dblPrice2 = Convert.ToDouble(dtIPODetails.Rows[1]["nPrice"].ToString()) / 100.00;
                        }
                        if (dtIPODetails.Rows.Count > 2)
                        {
                            lQuantity3 = Convert.ToInt64(dtIPODetails.Rows[2]["nQuantity"].ToString());
                            dblPrice3 = Convert.ToDouble(dtIPODetails.Rows[2]["nPrice"].ToString()) / 100.00;
                        }

                        iExchange = Convert.ToInt32(dtIPODetails.Rows[0]["nExchange"].ToString());
                        User.UCC = dtIPODetails.Rows[0]["sUCCCode"].ToString();

                        intTotalBids = dtIPODetails.Rows.Count;
                        User.BeneficiaryId = dtIPODetails.Rows[0]["sBeneficiaryId"].ToString();
                        User.DPRemark = dtIPODetails.Rows[0]["sRemark"].ToString();
                        User.DPId = dtIPODetails.Rows[0]["sDPId"].ToString();
                        User.DPIdName = dtIPODetails.Rows[0]["sDPName"].ToString();
                        User.DPIdnName = dtIPODetails.Rows[0]["sDPId"].ToString() + "-" + dtIPODetails.Rows[0]["sDPName"].ToString();
                        User.DPType = dtIPODetails.Rows[0]["sDPType"].ToString();
                        User.ClientType = dtIPODetails.Rows[0]["sClientTypeCode"].ToString();
                        User.IPOCategoryCode = Convert.ToInt32(dtIPODetails.Rows[0]["nClientIPOCategory"].ToString());
                        bManualClient = Convert.ToBoolean(dtIPODetails.Rows[0]["bManualClient"].ToString());
                        // A blank bExternalApplication column falls back to bManualClient, so
                        // manual clients default to external.
                        if (!string.IsNullOrEmpty(dtIPODetails.Rows[0]["bExternalApplication"].ToString())) bExternalApplication = Convert.ToBoolean(dtIPODetails.Rows[0]["bExternalApplication"].ToString());
                        else if (bManualClient) bExternalApplication = true; else bExternalApplication = false;
                        bIPODetailsFound = true;

                        ASBALocationCode = dtIPODetails.Rows[0]["sASBALocationCode"].ToString();
                        ASBABankCode = dtIPODetails.Rows[0]["sASBABankCode"].ToString();
                        ASBABranchName = dtIPODetails.Rows[0]["sASBABranchName"].ToString();
                        ASBAAccountNo = dtIPODetails.Rows[0]["sASBAAccountNumber"].ToString();

                    }

                    // Tables[1] must exist in the result. Indexing a missing table throws, and
                    // that lands in the catch below.
                    DataTable dtUserDetails = objResponse.ResponseDataset.Tables[1];

                    if (dtUserDetails.Rows.Count > 0)
                    {
                        User.ClientId = dtUserDetails.Rows[0]["sLoginUserId"].ToString();
                        User.GroupId = dtUserDetails.Rows[0]["sLoginGroupId"].ToString();
                        User.BranchCode = User.GroupId;
                        User.WAUserId = dtUserDetails.Rows[0]["nWAUserId"].ToString();
                        User.FirstName = dtUserDetails.Rows[0]["sFName"].ToString();
                        User.LastName = dtUserDetails.Rows[0]["sLName"].ToString();
                        User.BrokerCode = dtUserDetails.Rows[0]["sBrokerCode"].ToString();
                        User.Address1 = dtUserDetails.Rows[0]["sAddress1"].ToString();
                        User.Address2 = dtUserDetails.Rows[0]["sAddress2"].ToString();
                        User.Address3 = dtUserDetails.Rows[0]["sAddress3"].ToString();
                        User.SubBrokerCode = Convert.ToString(dtUserDetails.Rows[0]["sSubBrokerCode"]);
                        User.CustodianCode = Convert.ToString(dtUserDetails.Rows[0]["sCustodianCode"]);
                        // An unparsable bODINUser value is treated as false rather than failing
                        // the whole load.
                        try
                        {
                            User.ODINUser = Convert.ToBoolean(dtUserDetails.Rows[0]["bODINUser"].ToString());
                        }
                        catch
                        {
                            User.ODINUser = false;
                        }

                        User.PAN = dtUserDetails.Rows[0]["sPAN"].ToString();
                        bUserFound = true;
                    }

                    // Fund details are fetched only for non-manual clients. Manual clients keep
                    // whatever IPOBalance they had.
                    if (!bManualClient)
                        User.IPOBalance = UserDetails.GetFundDetails(User.ClientId,
                                                                        User.GroupId,
                                                                        User.ODINUser,
                                                                        strOMConnstring,
                                                                        strPGConnString);
                }
                // Success requires a row in both the bid table and the user table.
                if (bUserFound && bIPODetailsFound)
                    objResponse.ResponseStatus = true;
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("Error occured while fetching Bid details");
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("Error occured while fetching Bid details");
                ErrorLog.WriteLog("IPOTransaction", "GetTransactionDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        public static GenericResponse GetIPOClientType(string strIPOConnect)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnect);
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOGetClientTypeCode");
            if (objResponse.ResponseDataset.Tables[0] != null)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;
            return objResponse;
        }

        public static GenericResponse GetIPOApplicationCategory(string strIPOConnect)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnect);
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOGetAppCategory");
            if (objResponse.ResponseDataset.Tables[0] != null)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;
            return objResponse;
        }
        public static GenericResponse GetBondApplicationCategory(string strIPOConnect, string strBondCode)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnect);
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_BondGetAppCategory", strBondCode);
            if (objResponse.ResponseDataset.Tables[0] != null)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;
            return objResponse;
        }
        public static GenericResponse GetClientDPId(string strWebAdminConnect, string strDPType)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbIPOConnect = DatabaseFactory.CreateDatabase(strWebAdminConnect);
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOGetDPIds", strDPType);
            if (objResponse.ResponseDataset.Tables[0] != null)
            {
                objResponse.ResponseStatus = true;
            }
            else
                objResponse.ResponseStatus = false;
            return objResponse;
        }
        /// <summary>
        /// Checks whether product 7 alone covers the bid amount. The status is set only on failure.
        /// </summary>
        public GenericResponse ValidateFund(User objUser)
        {
            GenericResponse objResponse = new GenericResponse();
            double dblAvailableBal = 0;
            double dblPreBalance = 0;
            double dblPaybleAmount = 0;
            RMSComp.clsFundAllocation objFundAllocation = new RMSComp.clsFundAllocation();
            string strUserConString = string.Empty;
            string strPGDBConString = String.Empty;
            strPGDBConString = objUser.UserInfo.PGWDBConString;
            if (objUser.OdinUser)
                strUserConString = objUser.UserInfo.OMConString;
            else
                strUserConString = objUser.UserInfo.PGWDBConString;
            dblAvailableBal = objFundAllocation.ProductBalance(strUserConString, objUser.UserId, 7, objUser.GroupId, strPGDBConString, objUser.ManagerVersion);
            if (BidMode == (int)IPOEnums.BidAction.Update)
            {
                // For a modification, the margin already held by the existing bid is added back to
                // the available balance, so only the increase has to be covered. The balance is
                // scaled by 100 before adding and divided afterwards. Example: a balance of 1200
                // and a previous margin of 30000 give (120000 + 30000) / 100 = 1500.
                dblAvailableBal = dblAvailableBal * 100;
                dblAvailableBal += dblPreviousMrgnAmt;
                dblAvailableBal = dblAvailableBal / 100;
            }
            // The required amount is dblBidAmount / 100. For example, 150000 needs 1500. Any
            // negative remainder fails the check.
            dblPaybleAmount = (dblBidAmount) / 100;
            dblPreBalance = dblAvailableBal - dblPaybleAmount;
            if (dblPreBalance < 0)
            {
                // OdinUser clients get message IPO24 or IPO26 depending on the auto-allocation
                // default for product 7, where -1 means no setting was found or the read failed.
                // All other users always get IPO24.
                if (objUser.OdinUser)
                {
                    int nAutoAllocation = GetAutoAllocationDefault(GenericConfigManager.PG_CONN_STRING, 7);
                    if (nAutoAllocation == -1)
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
            return objResponse;
        }

        /// <summary>
        /// Debits dblBidAmount / 100 from product 7 under the given reference, then labels the
        /// transaction "Order Placed".
        /// </summary>
        public GenericResponse PGFundTransfer(string strPGReferenceNo, User objUser,string sIPOCode)
        {
            GenericResponse objResponse = new GenericResponse();
           
            string strPGDBConnection = objUser.UserInfo.PGWDBConString;
            string strUserDBConnection = objUser.UserInfo.OMConString;
            string strWebAdminDBConnection = objUser.UserInfo.WEBADMINConString;

            RMSComp.clsFundAllocation objFundAllocation = new RMSComp.clsFundAllocation();
            // The sign is flipped and then removed by Math.Abs, so FundAllocation gets a positive
            // value. Example: 150000 becomes 1500, moved from product 7 to product 7 under
            // strPGReferenceNo.
            double dblBidAmountToPay = -1 * dblBidAmount / 100;
            string strResult = objFundAllocation.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserDBConnection,
                            strPGDBConnection,
                            strWebAdminDBConnection,
                            objUser.UserId,
                            objUser.GroupId,
                            "7",
                            "7",
                            Math.Abs(dblBidAmountToPay),
                            "IPO",
                            objUser.OdinUser,
                            GenericBL.ConfigManager.XPLAZA_STATUS);

            // Only "N" counts as failure. The description update below still runs after a failed
            // allocation.
            if (strResult == "N")
            {
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                objResponse.ResponseStatus = false;
            }
            string strIPOName = GetIPOName(sIPOCode, strIPOConnection);
            string strOrderStatus = "IPO - " + strIPOName + " - Order Placed";
            Database objDatabase = DatabaseFactory.CreateDatabase(strUserDBConnection);
            Database objDbase = DatabaseFactory.CreateDatabase(strPGDBConnection);

            if (objUser.OdinUser)
            {
                objDatabase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strOrderStatus);
                objDbase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strOrderStatus);
            }
            else
            {
                objDbase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strOrderStatus);
            }
            return objResponse;
        }

        /// <summary>
        /// Static so the reversal and DP paths can call it without a loaded bid.
        /// </summary>
        private static GenericResponse PGFundTransfer_New(string strPGReferenceNo, User objUser, double amount ,string sIPOCode)
        {
            GenericResponse objResponse = new GenericResponse();

            string strPGDBConnection = objUser.UserInfo.PGWDBConString;
            string strUserDBConnection = objUser.UserInfo.OMConString;
            string strWebAdminDBConnection = objUser.UserInfo.WEBADMINConString;

            RMSComp.clsFundAllocation objFundAllocation = new RMSComp.clsFundAllocation();
            // The amount comes from the caller, not from the instance, so this method can run from
            // static reversal paths. Example: 150000 becomes 1500.
            double dblBidAmountToPay = -1 * amount / 100;
            string strResult = objFundAllocation.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserDBConnection,
                                strPGDBConnection,
                                strWebAdminDBConnection,
                                objUser.UserId,
                                objUser.GroupId,
                                "7",
                                "7",
                                Math.Abs(dblBidAmountToPay),
                                "IPO",
                                objUser.OdinUser,
                                GenericBL.ConfigManager.XPLAZA_STATUS);

            if (strResult == "N")
            {
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                objResponse.ResponseStatus = false;
            }
            // This is static, so there is no instance connection. The IPO name is read through the
            // user's IPOWEBConString.
            string strIPOName = GetIPOName(sIPOCode, objUser.UserInfo.IPOWEBConString);
            string strOrderStatus = "IPO - " + strIPOName + " - Order Placed";
            Database objDatabase = DatabaseFactory.CreateDatabase(strUserDBConnection);
            Database objDbase = DatabaseFactory.CreateDatabase(strPGDBConnection);

            if (objUser.OdinUser)
            {
                objDatabase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strOrderStatus);
                objDbase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strOrderStatus);
            }
            else
            {
                objDbase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strOrderStatus);
            }
            return objResponse;
        }

        /// <summary>
        /// Processes the rows returned for strData: holds are released for cancelled, rejected and
        /// modified bids, and blocked again for modified ones. Failures are accumulated and the
        /// remaining rows are still handled.
        /// </summary>
        public static GenericResponse FundReverse(string strData, string strAdmin, string nExchangeId, string strIPOConnString)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.ResponseStatus = true;
            Database objDatabase = DatabaseFactory.CreateDatabase(strIPOConnString);

            objResponse.ResponseDataset = objDatabase.ExecuteDataSet("stp_IPOPGFundReverse", strData, nExchangeId);
            DataTable dtResult = objResponse.ResponseDataset.Tables[0];
            if (dtResult.Rows.Count > 0)
            {
                foreach (DataRow drRow in dtResult.Rows)
                {
                    // Only Online rows have PG holds. All other payment modes are ignored.
                    if (drRow["nPaymentMode"].ToString() == ((int)(IPOEnums.IPOPaymentMode.Online)).ToString())
                    {
                        // C, REJ and PIR only release funds. RREJ on a modified bid releases the
                        // old hold and then blocks nPreAmount again under a new reference.
                        if ((drRow["sStatus"].ToString() == "C") ||
                            (drRow["sStatus"].ToString() == "REJ") ||
                            (drRow["sStatus"].ToString() == "PIR") ||
                            (drRow["sStatus"].ToString() == "RREJ" && drRow["bModification"].ToString().ToLower() == "true"))
                        {
                            string strIPOCode = drRow["sIPOCode"].ToString();
                            string strApplicationNo = drRow["nApplicationNo"].ToString();
                            string strClientID = drRow["sClientId"].ToString();
                            string strNewGroupId = drRow["sGroupId"].ToString();
                            User objmainUser = new User(strClientID, strNewGroupId);
                            string pgRefNo = drRow["nPGRefNo"].ToString();
                            double dblBidAmount;
                            string strStatus = "";
                            if (drRow["sStatus"].ToString() == "C")
                                strStatus = "Cancelled";
                            if (drRow["sStatus"].ToString() == "REJ")
                                strStatus = "Rejected";
                            if (drRow["sStatus"].ToString() == "PIR")
                                strStatus = "Post Issues Rejection";
                            if (drRow["sStatus"].ToString() == "RREJ")
                                strStatus = "Fund Released for Modification";
                            PGDeleteTransactions(pgRefNo, objmainUser, strAdmin, strIPOCode, strStatus);
                            // The new hold is recorded on the application only if the transfer
                            // succeeded. A failure adds its messages and sets the overall status
                            // to false, but later rows are still processed.
                            if (drRow["sStatus"].ToString() == "RREJ" && drRow["bModification"].ToString().ToLower() == "true")
                            {
                                dblBidAmount = Convert.ToDouble(drRow["nPreAmount"].ToString());

                                RMSComp.clsFundAllocation objFO = new RMSComp.clsFundAllocation();
                                string strnewPGReferenceNo = String.Empty;
                                strnewPGReferenceNo = objFO.UniqueRefrenceNo(objmainUser.UserInfo.PGWDBConString);
                                GenericResponse objGenericResponse = new GenericResponse();
                                if (objmainUser.OdinUser)
                                {
                                    objGenericResponse = PGRMSFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                                }
                                else
                                {
                                    objGenericResponse = PGFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                                }

                                if (objGenericResponse.ResponseStatus)
                                    UpdatePGReference(strIPOCode, strApplicationNo, strnewPGReferenceNo, strIPOConnString);
                                else
                                {
                                    objResponse.ResponseStatus = false;
                                    objResponse.AddMessages(objGenericResponse.Messages);
                                }
                            }
                        }
                        else if (drRow["sStatus"].ToString() == "M" && drRow["bModification"].ToString().ToLower() == "false")
                        {
                            // A modification with bModification false releases the current hold
                            // and blocks nAmount again under a fresh reference, then stores that
                            // reference on the application.
                            string strModifiedClientID = drRow["sClientId"].ToString();
                            string strIPOCode = drRow["sIPOCode"].ToString();
                            string strApplicationNo = drRow["nApplicationNo"].ToString();
                            string strNewGroupId = drRow["sGroupId"].ToString();
                            User objmainUser = new User(strModifiedClientID, strNewGroupId);
                            string strPGRefNo = drRow["nPGRefNo"].ToString();
                            double dblBidAmount = Convert.ToDouble(drRow["nAmount"].ToString());
                            string strStatus = "Fund Released for Modification";
                            PGDeleteTransactions(strPGRefNo, objmainUser, strAdmin, strIPOCode, strStatus);
                            RMSComp.clsFundAllocation objFO = new RMSComp.clsFundAllocation();
                            string strnewPGReferenceNo = String.Empty;
                            strnewPGReferenceNo = objFO.UniqueRefrenceNo(objmainUser.UserInfo.PGWDBConString);
                            GenericResponse objGenericResponse = new GenericResponse();
                            if (objmainUser.OdinUser)
                            {
                                objGenericResponse = PGRMSFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                            }
                            else
                            {
                                objGenericResponse = PGFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                            }

                            if (objGenericResponse.ResponseStatus)
                                UpdatePGReference(strIPOCode, strApplicationNo, strnewPGReferenceNo, strIPOConnString);
                            else
                            {
                                objResponse.ResponseStatus = false;
                                objResponse.AddMessages(objGenericResponse.Messages);
                            }
                        }

                    }
                }
            }
            return objResponse;
        }

        public static GenericResponse FundReverseOFS(string strData, string strAdmin, string nExchangeId, string strIPOConnString)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.ResponseStatus = true;
            Database objDatabase = DatabaseFactory.CreateDatabase(strIPOConnString);

            // For BSE, the OFS procedure is used and its rows identify an order by UCC, quantity
            // and price. Other exchanges use the IPO procedure, keyed by application number.
            if (nExchangeId == ((int)enExchangeID.BSE).ToString())
                objResponse.ResponseDataset = objDatabase.ExecuteDataSet("stp_OFSPGFundReverse", strData, nExchangeId);
            else
                objResponse.ResponseDataset = objDatabase.ExecuteDataSet("stp_IPOPGFundReverse", strData, nExchangeId);

            DataTable dtResult = objResponse.ResponseDataset.Tables[0];
            if (dtResult.Rows.Count > 0)
            {
                foreach (DataRow drRow in dtResult.Rows)
                {
                    if (drRow["nPaymentMode"].ToString() == ((int)(IPOEnums.IPOPaymentMode.Online)).ToString())
                    {
                        if ((drRow["sStatus"].ToString() == "C") ||
                            (drRow["sStatus"].ToString() == "REJ") ||
                            (drRow["sStatus"].ToString() == "RREJ" && drRow["bModification"].ToString().ToLower() == "true"))
                        {
                            // BSE rows are updated through UpdatePGReferenceOFS because they are
                            // matched by UCC, quantity and price rather than by application
                            // number.
                            if (nExchangeId == ((int)enExchangeID.BSE).ToString())
                            {
                                string strIPOCode = drRow["sIPOCode"].ToString();
                                string strUCCCode = drRow["sUCCCode"].ToString();
                                int nNoofShares = Convert.ToInt32(drRow["nQty"].ToString());
                                double dblPrice = Convert.ToDouble(drRow["nPrice"].ToString());
                                string strClientID = drRow["sClientId"].ToString();
                                string strNewGroupId = drRow["sGroupId"].ToString();
                                User objmainUser = new User(strClientID, strNewGroupId);
                                string pgRefNo = drRow["nPGRefNo"].ToString();
                                double dblBidAmount;
                                string strStatus = "";
                                if (drRow["sStatus"].ToString() == "C")
                                    strStatus = "Cancelled";
                                if (drRow["sStatus"].ToString() == "REJ")
                                    strStatus = "Rejected";
                                if (drRow["sStatus"].ToString() == "RREJ")
                                    strStatus = "Fund Released for Modification";

                                PGDeleteTransactions(pgRefNo, objmainUser, strAdmin, strIPOCode, strStatus);
                                if (drRow["sStatus"].ToString() == "RREJ" && drRow["bModification"].ToString().ToLower() == "true")
                                {
                                    dblBidAmount = Convert.ToDouble(drRow["nPreAmount"].ToString());

                                    RMSComp.clsFundAllocation objFO = new RMSComp.clsFundAllocation();
                                    string strnewPGReferenceNo = String.Empty;
                                    strnewPGReferenceNo = objFO.UniqueRefrenceNo(objmainUser.UserInfo.PGWDBConString);
                                    GenericResponse objGenericResponse = new GenericResponse();
                                    if (objmainUser.OdinUser)
                                    {
                                        objGenericResponse = PGRMSFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                                    }
                                    else
                                    {
                                        objGenericResponse = PGFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                                    }

                                    if (objGenericResponse.ResponseStatus)
                                        UpdatePGReferenceOFS(strIPOCode, strUCCCode, nNoofShares, dblPrice, strnewPGReferenceNo, strIPOConnString);
                                    else
                                    {
                                        objResponse.ResponseStatus = false;
                                        objResponse.AddMessages(objGenericResponse.Messages);
                                    }
                                }
                            }
                            else
                            {
                                // For NSE, reversal works as in FundReverse, keyed by application
                                // number.
                                if (nExchangeId == ((int)enExchangeID.NSE).ToString())
                                {
                                    string strIPOCode = drRow["sIPOCode"].ToString();
                                    string strApplicationNo = drRow["nApplicationNo"].ToString();
                                    string strClientID = drRow["sClientId"].ToString();
                                    string strNewGroupId = drRow["sGroupId"].ToString();
                                    User objmainUser = new User(strClientID, strNewGroupId);
                                    string pgRefNo = drRow["nPGRefNo"].ToString();
                                    double dblBidAmount;
                                    string strStatus = "";
                                    if (drRow["sStatus"].ToString() == "C")
                                        strStatus = "Cancelled";
                                    if (drRow["sStatus"].ToString() == "REJ")
                                        strStatus = "Rejected";
                                    if (drRow["sStatus"].ToString() == "PIR")
                                        strStatus = "Post Issues Rejection";
                                    if (drRow["sStatus"].ToString() == "RREJ")
                                        strStatus = "Fund Released for Modification";

                                    PGDeleteTransactions(pgRefNo, objmainUser, strAdmin, strIPOCode, strStatus);
                                    if (drRow["sStatus"].ToString() == "RREJ" && drRow["bModification"].ToString().ToLower() == "true")
                                    {
                                        dblBidAmount = Convert.ToDouble(drRow["nPreAmount"].ToString());

                                        RMSComp.clsFundAllocation objFO = new RMSComp.clsFundAllocation();
                                        string strnewPGReferenceNo = String.Empty;
                                        strnewPGReferenceNo = objFO.UniqueRefrenceNo(objmainUser.UserInfo.PGWDBConString);
                                        GenericResponse objGenericResponse = new GenericResponse();
                                        if (objmainUser.OdinUser)
                                        {
                                            objGenericResponse = PGRMSFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                                        }
                                        else
                                        {
                                            objGenericResponse = PGFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                                        }

                                        if (objGenericResponse.ResponseStatus)
                                            UpdatePGReference(strIPOCode, strApplicationNo, strnewPGReferenceNo, strIPOConnString);
                                        else
                                        {
                                            objResponse.ResponseStatus = false;
                                            objResponse.AddMessages(objGenericResponse.Messages);
                                        }
                                    }
                                }
                                else
                                {
                                    string strModifiedClientID = drRow["sClientId"].ToString();
                                    string strIPOCode = drRow["sIPOCode"].ToString();
                                    string strApplicationNo = drRow["nApplicationNo"].ToString();
                                    string strNewGroupId = drRow["sGroupId"].ToString();
                                    User objmainUser = new User(strModifiedClientID, strNewGroupId);
                                    string strPGRefNo = drRow["nPGRefNo"].ToString();
                                    double dblBidAmount = Convert.ToDouble(drRow["nAmount"].ToString());
                                    string strStatus = "Fund Released for Modification";
                                    PGDeleteTransactions(strPGRefNo, objmainUser, strAdmin, strIPOCode, strStatus);
                                    RMSComp.clsFundAllocation objFO = new RMSComp.clsFundAllocation();
                                    string strnewPGReferenceNo = String.Empty;
                                    strnewPGReferenceNo = objFO.UniqueRefrenceNo(objmainUser.UserInfo.PGWDBConString);
                                    GenericResponse objGenericResponse = new GenericResponse();
                                    if (objmainUser.OdinUser)
                                    {
                                        objGenericResponse = PGRMSFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                                    }
                                    else
                                    {
                                        objGenericResponse = PGFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                                    }

                                    if (objGenericResponse.ResponseStatus)
                                        UpdatePGReference(strIPOCode, strApplicationNo, strnewPGReferenceNo, strIPOConnString);
                                    else
                                    {
                                        objResponse.ResponseStatus = false;
                                        objResponse.AddMessages(objGenericResponse.Messages);
                                    }
                                }
                            }
                        }
                        else if (drRow["sStatus"].ToString() == "M" && drRow["bModification"].ToString().ToLower() == "false")
                        {
                            if (nExchangeId == ((int)enExchangeID.BSE).ToString())
                            {
                                string strClientID = drRow["sClientId"].ToString();
                                string strIPOCode = drRow["sIPOCode"].ToString();
                                string strUCCCode = drRow["sUCCCode"].ToString();
                                int nNoofShares = Convert.ToInt32(drRow["nQty"].ToString());
                                double dblPrice = Convert.ToDouble(drRow["nPrice"].ToString());

                                string strNewGroupId = drRow["sGroupId"].ToString();
                                User objmainUser = new User(strClientID, strNewGroupId);
                                string pgRefNo = drRow["nPGRefNo"].ToString();
                                double dblBidAmount = Convert.ToDouble(drRow["nAmount"].ToString());
                                string strStatus = "Fund Released for Modification";

                                PGDeleteTransactions(pgRefNo, objmainUser, strAdmin, strIPOCode, strStatus);
                                RMSComp.clsFundAllocation objFO = new RMSComp.clsFundAllocation();
                                string strnewPGReferenceNo = String.Empty;
                                strnewPGReferenceNo = objFO.UniqueRefrenceNo(objmainUser.UserInfo.PGWDBConString);
                                GenericResponse objGenericResponse = new GenericResponse();
                                if (objmainUser.OdinUser)
                                {
                                    objGenericResponse = PGRMSFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                                }
                                else
                                {
                                    objGenericResponse = PGFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                                }

                                if (objGenericResponse.ResponseStatus)
                                    UpdatePGReferenceOFS(strIPOCode, strUCCCode, nNoofShares, dblPrice, strnewPGReferenceNo, strIPOConnString);
                                else
                                {
                                    objResponse.ResponseStatus = false;
                                    objResponse.AddMessages(objGenericResponse.Messages);
                                }
                            }
                            else
                            {
                                string strModifiedClientID = drRow["sClientId"].ToString();
                                string strIPOCode = drRow["sIPOCode"].ToString();
                                string strApplicationNo = drRow["nApplicationNo"].ToString();
                                string strNewGroupId = drRow["sGroupId"].ToString();
                                User objmainUser = new User(strModifiedClientID, strNewGroupId);
                                string strPGRefNo = drRow["nPGRefNo"].ToString();
                                double dblBidAmount = Convert.ToDouble(drRow["nAmount"].ToString());
                                string strStatus = "Fund Released for Modification";
                                PGDeleteTransactions(strPGRefNo, objmainUser, strAdmin, strIPOCode, strStatus);
                                RMSComp.clsFundAllocation objFO = new RMSComp.clsFundAllocation();
                                string strnewPGReferenceNo = String.Empty;
                                strnewPGReferenceNo = objFO.UniqueRefrenceNo(objmainUser.UserInfo.PGWDBConString);
                                GenericResponse objGenericResponse = new GenericResponse();
                                if (objmainUser.OdinUser)
                                {
                                    objGenericResponse = PGRMSFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                                }
                                else
                                {
                                    objGenericResponse = PGFundTransfer_New(strnewPGReferenceNo, objmainUser, dblBidAmount, strIPOCode);
                                }

                                if (objGenericResponse.ResponseStatus)
                                    UpdatePGReference(strIPOCode, strApplicationNo, strnewPGReferenceNo, strIPOConnString);
                                else
                                {
                                    objResponse.ResponseStatus = false;
                                    objResponse.AddMessages(objGenericResponse.Messages);
                                }
                            }
                        }

                    }
                }
            }
            return objResponse;
        }

        /// <summary>
        /// The procedure takes application number, IPO code and reference, in an order different
        /// from this method's parameters. The result is discarded.
        /// </summary>
        private static void UpdatePGReference(string strIPOCode, string strApplicationNo, string strPGReferenceNo, string strIPOConnString)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objDatabase = DatabaseFactory.CreateDatabase(strIPOConnString);

            objResponse.ResponseDataset = objDatabase.ExecuteDataSet("stp_UpdatePGReference", strApplicationNo, strIPOCode, strPGReferenceNo);
        }

        private static void UpdatePGReferenceOFS(string strIPOCode, string sUCCCode, int nQty, double nPrice, string strPGReferenceNo, string strIPOConnString)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objDatabase = DatabaseFactory.CreateDatabase(strIPOConnString);

            // Positional order for the procedure is UCC, quantity, price, IPO code, reference.
            objResponse.ResponseDataset = objDatabase.ExecuteDataSet("stp_UpdatePGReferenceOFS", sUCCCode, nQty, nPrice, strIPOCode, strPGReferenceNo);
        }

        /// <summary>
        /// This releases what was debited under strPGReferenceNo by crediting product 7 back under
        /// one new reference shared by all matching rows. The returned response never has its
        /// status set here, so callers cannot detect failure from it.
        /// </summary>
        public static GenericResponse PGDeleteTransactions(string strPGReferenceNo, User objUser, string strAdminId,string sIPOCode,string strStatus)
        {
            GenericResponse objResponse = new GenericResponse();

            string strPGConnection = objUser.UserInfo.PGWDBConString;
            string strUserConnection = objUser.UserInfo.OMConString;
            string strWebAdminConnection = objUser.UserInfo.WEBADMINConString;
            string strUserId = objUser.UserId;
            string strGroupId = objUser.GroupId;

            RMSComp.clsFundAllocation objFundAllocation = new RMSComp.clsFundAllocation();

            Database objDatabase = null, objUserDatabase = null;
            bool bIsODIN = false;
            if (objUser.OdinUser)
            {
                objUserDatabase = DatabaseFactory.CreateDatabase(strUserConnection);
                objDatabase = DatabaseFactory.CreateDatabase(strPGConnection);
                bIsODIN = true;
            }
            else
                objDatabase = DatabaseFactory.CreateDatabase(strPGConnection);

            DataSet objDS = null;
            objDS = objDatabase.ExecuteDataSet("stp_GetOrderTxnDetails", strUserId, strPGReferenceNo, strGroupId);
            // A new reference is taken even when no rows match. Every credit and description in
            // this call uses it.
            string strnewPGReferenceNo = objFundAllocation.UniqueRefrenceNo(strPGConnection);
            if (objDS != null && objDS.Tables[0].Rows.Count > 0)
            {

                for (int nCounter = 0; nCounter < objDS.Tables[0].Rows.Count; nCounter++)
                {
                    // Rows are matched on client, group and reference after trimming, so rows for
                    // another client under the same reference are left alone.
                    if (objDS.Tables[0].Rows[nCounter]["sClientId"].ToString().Trim() == strUserId.Trim() &&
                            objDS.Tables[0].Rows[nCounter]["sGroupId"].ToString().Trim() == strGroupId.Trim() &&
                            objDS.Tables[0].Rows[nCounter]["sTxnRefNo"].ToString().Trim() == strPGReferenceNo.Trim())
                    {

                        string sAmounttmp = String.Empty;
                        String strProductId = String.Empty;
                        double amount = 0;
                        sAmounttmp = objDS.Tables[0].Rows[nCounter]["nAmount"].ToString();
                        if (!string.IsNullOrEmpty(sAmounttmp))
                        {
                            amount = Convert.ToDouble(sAmounttmp);
                        }
                        // Stored debits are negative, so after negation only positive values, the
                        // original debits, are credited back. For example, -150000 becomes 150000.
                        amount = amount * -1;
                        strProductId = objDS.Tables[0].Rows[nCounter]["nProductCode"].ToString();
                        if (amount > 0)
                        {
                            if (strProductId == "7")
                            {
                                double dbAmt = amount;
                                int iRefund = 0;
                                int nSuccess = 0;

                                // OdinUser clients get the credit request in both the user
                                // database and the PG database. Others get it only in the PG
                                // database.
                                if (bIsODIN)
                                    iRefund = objUserDatabase.ExecuteNonQuery("stp_PGInsertFundAllocationRequest", "7", strUserId, dbAmt, strnewPGReferenceNo, "IPO", strAdminId, strGroupId);

                                nSuccess = objDatabase.ExecuteNonQuery("stp_PGInsertFundAllocationRequest", "7", strUserId, dbAmt, strnewPGReferenceNo, "IPO", strAdminId, strGroupId);

                            }
                        }
                        // The description is written for every matched row, including rows whose
                        // amount was not positive, and carries the caller's status text.
                        string strIPOName = GetIPOName(sIPOCode, objUser.UserInfo.IPOWEBConString);
                        string strOrderStatus = "IPO - " + strIPOName + " - " + strStatus;

                        if (objUser.OdinUser)
                        {
                            objUserDatabase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strnewPGReferenceNo, strOrderStatus);
                            objDatabase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strnewPGReferenceNo, strOrderStatus);
                        }
                        else
                        {
                            objDatabase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strnewPGReferenceNo, strOrderStatus);
                        }
                    }
                }
            }
            return objResponse;
        }

        private static GenericResponse PGDeleteTransactions(string strPGReferenceNo, User objUser, string strAdminId, string sIPOCode)
        {
            GenericResponse objResponse = new GenericResponse();

            string strPGConnection = objUser.UserInfo.PGWDBConString;
            string strUserConnection = objUser.UserInfo.OMConString;
            string strWebAdminConnection = objUser.UserInfo.WEBADMINConString;
            string strUserId = objUser.UserId;
            string strGroupId = objUser.GroupId;

            RMSComp.clsFundAllocation objFundAllocation = new RMSComp.clsFundAllocation();

            Database objDatabase = null, objUserDatabase = null;
            bool bIsODIN = false;
            if (objUser.OdinUser)
            {
                objUserDatabase = DatabaseFactory.CreateDatabase(strUserConnection);
                objDatabase = DatabaseFactory.CreateDatabase(strPGConnection);
                bIsODIN = true;
            }
            else
                objDatabase = DatabaseFactory.CreateDatabase(strPGConnection);

            DataSet objDS = null;
            // For OdinUser clients, the transaction rows are read from the user database instead
            // of the PG database.
            if (bIsODIN)
                objDS = objUserDatabase.ExecuteDataSet("stp_GetOrderTxnDetails", strUserId, strPGReferenceNo, strGroupId);
            else
                objDS = objDatabase.ExecuteDataSet("stp_GetOrderTxnDetails", strUserId, strPGReferenceNo, strGroupId);
            string strnewPGReferenceNo = objFundAllocation.UniqueRefrenceNo(strPGConnection);
            if (objDS != null && objDS.Tables[0].Rows.Count > 0)
            {

                for (int nCounter = 0; nCounter < objDS.Tables[0].Rows.Count; nCounter++)
                {
                    if (objDS.Tables[0].Rows[nCounter]["sClientId"].ToString().Trim() == strUserId.Trim() &&
                            objDS.Tables[0].Rows[nCounter]["sGroupId"].ToString().Trim() == strGroupId.Trim() &&
                            objDS.Tables[0].Rows[nCounter]["sTxnRefNo"].ToString().Trim() == strPGReferenceNo.Trim())
                    {
                        string sAmounttmp = String.Empty;
                        String strProductId = String.Empty;
                        double amount = 0;
                        sAmounttmp = objDS.Tables[0].Rows[nCounter]["nAmount"].ToString();
                        if (!string.IsNullOrEmpty(sAmounttmp))
                        {
                            amount = Convert.ToDouble(sAmounttmp);
                        }
                        amount = amount * -1;
                        strProductId = objDS.Tables[0].Rows[nCounter]["nProductCode"].ToString();
                        if (amount > 0)
                        {
                            // Products other than 7 and 8 are refunded through FundAllocation
                            // after conversion to rupees. Products 7 and 8 get a direct credit
                            // request, as in the public overload.
                            if (strProductId != "7" && strProductId != "8")
                            {
                                amount = IPOCommonMethods.ConvertToRupee(amount);

                                string str1 = objFundAllocation.FundAllocation(strnewPGReferenceNo, objUser.ManagerIP, strUserConnection,
                                                strPGConnection,
                                                strWebAdminConnection,
                                                strUserId,
                                                strGroupId,
                                                "1",
                                                strProductId,
                                                Math.Abs(amount),
                                                "FA",
                                                objUser.OdinUser,
                                                GenericBL.ConfigManager.XPLAZA_STATUS);
                                if (str1 == "N")
                                {
                                    objResponse.ResponseStatus = false;
                                }
                            }
                            else
                            {
                                double dbAmt = amount;
                                int iRefund = 0;
                                int nSuccess = 0;

                                if (bIsODIN)
                                    iRefund = objUserDatabase.ExecuteNonQuery("stp_PGInsertFundAllocationRequest", strProductId, strUserId, dbAmt, strnewPGReferenceNo, "IPO", strAdminId, strGroupId);

                                nSuccess = objDatabase.ExecuteNonQuery("stp_PGInsertFundAllocationRequest", strProductId, strUserId, dbAmt, strnewPGReferenceNo, "IPO", strAdminId, strGroupId);

                            }
                        }

                        string strIPOName = GetIPOName(sIPOCode, objUser.UserInfo.IPOWEBConString);
                        
                        // This overload labels the new reference "Order Placed" rather than with a
                        // caller-supplied status.
                        string strOrderStatus = "IPO - " + strIPOName + " - Order Placed";
                        if (objUser.OdinUser)
                        {
                            objUserDatabase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strnewPGReferenceNo, strOrderStatus);
                            objDatabase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strnewPGReferenceNo, strOrderStatus);
                        }
                        else
                        {
                            objDatabase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strnewPGReferenceNo, strOrderStatus);
                        }

                    }
                }
            }

           
            return objResponse;
            
        }
        /// <summary>
        /// Returns whether the other products, plus the margin already held, cover BidAmt. The
        /// comparison is made in the ×100 scale.
        /// </summary>
        private bool IsAmtAvailableForMod(string strPGReferenceNo, User objUser, string sIPOCode, double BidAmt, double PrevMargin)
        {
            bool bAmtAvailble = true;
            GenericResponse objResponse = new GenericResponse();

            int nProductID = 0;

            string strUserDBConnection = objUser.UserInfo.PGWDBConString;
            string strUserConnection = objUser.UserInfo.OMConString;
            string strWebAdminDBConnection = objUser.UserInfo.WEBADMINConString;
            string strUserId = objUser.UserId;
            string strGroupId = objUser.GroupId;
            double dPayableAmt = dblPayableAmount / 100;
            RMSComp.clsFundAllocation objFundAllocation = new RMSComp.clsFundAllocation();
            double dblAvailableBal = 0;
            double dblTotalFund = 0;
            DataTable dtProducts = objFundAllocation.PGPrioritySettings(strUserDBConnection, strUserId, "Y", strGroupId);
            if (dtProducts.Rows.Count > 0)
            {
                double dblBalance = 0;
                for (int cnt = 0; cnt < dtProducts.Rows.Count; cnt++)
                {
                    nProductID = Convert.ToInt32(dtProducts.Rows[cnt]["nProductCode"]);

                    // Product 7 is left out of the sum. This check asks whether the other products
                    // could cover the amount, not whether product 7 can.
                    if (nProductID != 7)
                    {
                        dblBalance = objFundAllocation.ProductBalance(strUserConnection, strUserId, nProductID, strGroupId, strUserDBConnection, objUser.ManagerVersion);
                        dblTotalFund = dblTotalFund + dblBalance;
                    }
                }
                // The summed balances are multiplied by 100 before they are compared with BidAmt
                // and PrevMargin. Example: products holding 500 and 250 give 75000. A previous
                // margin of 20000 makes 95000, so a BidAmt of 100000 returns false.
                dblTotalFund = dblTotalFund * 100;
            }

            // If no priority products are configured, the total stays 0 and only PrevMargin counts
            // towards BidAmt.
            dblAvailableBal = dblTotalFund + PrevMargin;
            if (dblAvailableBal < BidAmt)
                bAmtAvailble = false;

            return bAmtAvailble;
        }

        /// <summary>
        /// Debits the bid from product 7 for OdinUser clients, first topping up product 7 from
        /// other products in priority order when it is short.
        /// </summary>
        public GenericResponse PGRMSFundTransfer(string strPGReferenceNo, User objUser, string sIPOCode)
        {
            GenericResponse objResponse = new GenericResponse();
            int nProductID = 0;
            
            string strUserDBConnection = objUser.UserInfo.PGWDBConString;
            string strUserConnection = objUser.UserInfo.OMConString;
            string strWebAdminDBConnection = objUser.UserInfo.WEBADMINConString;
            ArrayList arrList = new ArrayList();
            ArrayList arrItem;
            string strUserId = objUser.UserId;
            string strGroupId = objUser.GroupId;
            double dPayableAmt = dblPayableAmount / 100;
            RMSComp.clsFundAllocation objFundAllocation = new RMSComp.clsFundAllocation();
            double dblAvailableCashBal = 0;
            double dblTotalAvailableProductsBal = 0;
            double dblAvailableBal = 0;
            double dblTransferAllocation = 0;
            double dblRemainingAmount = 0;
            bool bValidationFailed = false;
            dblAvailableCashBal = objFundAllocation.ProductBalance(strUserConnection, strUserId, 7, strGroupId, strUserDBConnection, objUser.ManagerVersion);
            double dblCashBalance = dblAvailableCashBal - (dblBidAmount / 100);

            // A negative value here is the shortfall in product 7. Only then are other products
            // drawn on. Otherwise product 7 alone is debited in the else branch.
            if (dblCashBalance < 0)
            {
                DataTable dtProducts = objFundAllocation.PGPrioritySettings(strUserDBConnection, strUserId, "Y", strGroupId);
                if (dtProducts.Rows.Count > 0)
                {
                    double dblBalance = 0;
                    for (int cnt = 0; cnt < dtProducts.Rows.Count; cnt++)
                    {
                        nProductID = Convert.ToInt32(dtProducts.Rows[cnt]["nProductCode"]);

                        if (nProductID != 7)
                        {
                            dblBalance = objFundAllocation.ProductBalance(strUserConnection, strUserId, nProductID, strGroupId, strUserDBConnection, objUser.ManagerVersion);
                            
                            //Trading Reserve Block
                            if (nProductID != 7 && nProductID != 8)
                            {
                                // Products other than 7 and 8 offer only what is left after the
                                // trading reserve block is deducted (see
                                // TradingReserveBlockBalance). Product 8 offers its full balance.
                                dblBalance = Convert.ToDouble(TradingReserveBlockBalance(dblBalance).ResponseObject);
                            }

                            dblTotalAvailableProductsBal += dblBalance;


                            // Each entry is [product id, offerable balance, amount to allocate,
                            // note]. The entries keep the priority order returned by
                            // PGPrioritySettings, which decides which product is drawn first.
                            arrItem = new ArrayList(4);
                            arrItem.Add(nProductID);
                            arrItem.Add(dblBalance);
                            arrItem.Add(0);
                            arrItem.Add("");
                            arrList.Add(arrItem);
                        }
                    }
                    // This is the shortfall after product 7's own cash. For example, a bid of
                    // 150000 needs 1500; with 1000 in product 7, 500 must come from other
                    // products.
                    dblRemainingAmount = (dblBidAmount / 100) - dblAvailableCashBal;
                    // The allocation goes ahead only if product 7 plus all offerable product
                    // balances cover the whole bid. Otherwise nothing is moved and IPO24 is
                    // returned.
                    if (dblAvailableCashBal + dblTotalAvailableProductsBal >= (dblBidAmount / 100))
                    {
                        // The allocation is greedy in priority order. Each product gives the
                        // smaller of the remaining shortfall and its balance, and the loop stops
                        // when nothing remains. Example: with a shortfall of 500 and products
                        // offering 300 then 400, the first gives 300 and the second gives 200.
                        for (int i = 0; i <= arrList.Count - 1 && dblRemainingAmount > 0; i++)
                        {
                            arrItem = (ArrayList)(arrList[i]);
                            dblTransferAllocation = Math.Min(dblRemainingAmount, (double)arrItem[1]);
                            dblRemainingAmount = dblRemainingAmount - dblTransferAllocation;
                            arrItem[2] = dblTransferAllocation;
                            arrItem[3] = "To IPO";
                        }

                        
                    }
                    else
                    {
                        objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO24"));
                        objResponse.ResponseStatus = false;
                        bValidationFailed = true;
                    }
                    if (bValidationFailed == false)
                    {
                        string strRes = "";
                        string strdisp = "";
                        double dblTotalAllocAmt = 0;
                        bool bAutoAllocationFailed = false;
                        // Products with a zero allocation are skipped. The loop stops at the first
                        // "N" from AutoFundAllocation. Transfers completed before that point are
                        // not reversed within this method.
                        for (int i = 0; i <= arrList.Count - 1; i++)
                        {
                            arrItem = (ArrayList)(arrList[i]);
                            dblTransferAllocation = Convert.ToDouble(arrItem[2]);
                            dblTotalAllocAmt += dblTransferAllocation;
                            if (dblTransferAllocation > 0)
                            {
                                arrItem[3] = "To IPO";
                                strdisp = strdisp + ", " + Convert.ToString(arrItem[0]);
                                strRes = objFundAllocation.AutoFundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserConnection,
                                                strUserDBConnection,
                                                strWebAdminDBConnection,
                                                strUserId,
                                                strGroupId,
                                            Convert.ToString(arrItem[0]),
                            "7",
                                                Convert.ToDouble(arrItem[2]),
                                                "AA",
                objUser.OdinUser,
                                                 GenericBL.ConfigManager.XPLAZA_STATUS);
                                if (strRes == "N")
                                {
                                    bAutoAllocationFailed = true;
                                    break;
                                }
                            }
                        }
                        if (bAutoAllocationFailed)
                        {
                            objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                            objResponse.ResponseStatus = false;
                        }
                        else
                        {
                            // Only after every auto-allocation has succeeded is the full bid
                            // debited from product 7. The amount is passed as a negative value,
                            // dblBidAmount / 100 * -1.
                            string strres = objFundAllocation.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserConnection,
                                                strUserDBConnection,
                                                strWebAdminDBConnection,
                                                strUserId,
                                                strGroupId,
                                                "7",
                                                "7",
                                                dblBidAmount / 100 * -1,
                                                "IPO",
                                                objUser.OdinUser,
                                                 GenericBL.ConfigManager.XPLAZA_STATUS);
                            if (strres == "N")
                            {
                                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                                objResponse.ResponseStatus = false;
                            }
                        }
                    }
                }
                else
                {
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO24"));
                    objResponse.ResponseStatus = false;
                }
            }
            else
            {
                // When product 7 alone suffices, the debit is based on dblPayableAmount / 100,
                // negated, rather than on dblBidAmount. For example, 150000 is sent as -1500.
                dPayableAmt = -1 * dPayableAmt;

                string str1 = objFundAllocation.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserConnection,
                                            strUserDBConnection,
                                            strWebAdminDBConnection,
                                            strUserId,
                                            strGroupId,
                                            "7",
                                            "7",
                                            dPayableAmt,
                                            "IPO",
                                            objUser.OdinUser,
                                                 GenericBL.ConfigManager.XPLAZA_STATUS);
                if (str1 == "N")
                {
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                    objResponse.ResponseStatus = false;
                }
            }

            // The order description is written whether or not the transfer succeeded. For OdinUser
            // clients it goes to both the OM and PG databases, otherwise only to PG.
            string strIPOName = GetIPOName(sIPOCode, strIPOConnection);
            string strOrderStatus = "IPO - " + strIPOName + " - Order Placed";
            Database objDatabase = DatabaseFactory.CreateDatabase(strUserConnection);
            Database objDbase = DatabaseFactory.CreateDatabase(strUserDBConnection);

            if (objUser.OdinUser)
            {
                objDatabase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strOrderStatus);
                objDbase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strOrderStatus);
            }
            else
            {
                objDbase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strOrderStatus);
            }

            return objResponse;
        }
        /// <summary>
        /// Returns the part of a product balance that may be allocated after the reserve is held
        /// back. The value is in ResponseObject as a double.
        /// </summary>
        private GenericResponse TradingReserveBlockBalance(double TradingAvaliableFund)
        {
            GenericResponse objResponse = new GenericResponse();
            string TDPercentage = GenericBL.ConfigManager.RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE.ToString().Trim();
            string TDAbsolute = GenericBL.ConfigManager.RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE.ToString().Trim();

            double dblReserveBlockPercentage = 0;
            int iReserveBlockAbsolute = 0;
            double dblReserveBalance = 0;
            double ReminingAmount = TradingAvaliableFund;

            // A blank setting counts as 0. A non-numeric setting makes Convert throw, and this
            // method does not catch it.
            if (TDPercentage.Length != 0)
            {
                dblReserveBlockPercentage = Convert.ToDouble(TDPercentage);
                // The reserve is the larger of the percentage share and the absolute setting. The
                // result is floored at 0. Example: for 10000 with 10% and an absolute of 500, the
                // share is 1000 and 9000 remains. For 2000, the share of 200 is below 500, so 1500
                // remains. For 300, the result is 0.
                dblReserveBalance = (dblReserveBlockPercentage * ReminingAmount) / 100;
            }

            if (TDAbsolute.Length != 0)
            {
                iReserveBlockAbsolute = Convert.ToInt32(TDAbsolute);
            }


            // When the two are equal, the absolute value is subtracted; since the values are
            // equal, the result is the same either way.
            if (dblReserveBalance > iReserveBlockAbsolute)
            {
                ReminingAmount = ReminingAmount - dblReserveBalance;
            }
            else
            {
                ReminingAmount = ReminingAmount - iReserveBlockAbsolute;
            }

            if (ReminingAmount < 0)
            {
                ReminingAmount = 0;
            }

            objResponse.ResponseObject = ReminingAmount;
            return objResponse;
        }

        /// <summary>
        /// Static counterpart of the transfer used by reversal and DP paths. It takes the amount as
        /// a parameter and draws on at most one other product.
        /// </summary>
        private static GenericResponse PGRMSFundTransfer_New(string strPGReferenceNo, User objUser, double amount, string sIPOCode)
        {
            GenericResponse objResponse = new GenericResponse();
            int nProductID = 0;

            string strUserDBConnection = objUser.UserInfo.PGWDBConString;
            string strUserConnection = objUser.UserInfo.OMConString;
            string strWebAdminDBConnection = objUser.UserInfo.WEBADMINConString;

            string strUserId = objUser.UserId;
            string strGroupId = objUser.GroupId;
            // Both the requested amount and the product 7 balance are divided by 100 before
            // comparison. Example: an amount of 150000 against a balance of 100000 gives 1500
            // against 1000, a cash balance of -500.
            double dPayableAmt = amount / 100;
            RMSComp.clsFundAllocation objFundAllocation = new RMSComp.clsFundAllocation();
            double dblAvailableCashBal = 0;

            if (objUser.OdinUser)
                dblAvailableCashBal = objFundAllocation.ProductBalance(strUserConnection, strUserId, 7, strGroupId);
            else
                dblAvailableCashBal = objFundAllocation.ProductBalance(strUserDBConnection, strUserId, 7, strGroupId);

            dblAvailableCashBal = dblAvailableCashBal / 100;

            double dblCashBalance = dblAvailableCashBal - (amount / 100);
            double dblAvailableBal = 0;
            double dblTransferAllocation = 0;
            DataTable dtProducts = objFundAllocation.PGPrioritySettings(strUserDBConnection, strUserId, "Y", strGroupId);
            if (dblCashBalance < 0)
            {
                if (dtProducts.Rows.Count > 0)
                {
                    for (int cnt = 0; cnt < dtProducts.Rows.Count; cnt++)
                    {
                        if ("7" != dtProducts.Rows[cnt]["nProductCode"].ToString())
                        {
                            DataTable dtAlloconfig = new DataTable();
                            double dblBalance = 0;
                            bool bValidated = false;
                            bool bIsODIN = false;
                            bool bAbletoDebit = false;
                            if (objUser.OdinUser)
                            {
                                string strAdmin = "odinuser";
                                dtAlloconfig = GetProducts(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, strAdmin);
                                for (int cnt1 = 0; cnt1 < dtAlloconfig.Rows.Count; cnt1++)
                                {

                                    // For OdinUser clients, a product can be drawn on only if the
                                    // allocation config allows a transfer from it to product "3".
                                    // Only then is bAbletoDebit set.
                                    if (dtAlloconfig.Rows[cnt1]["nFromProductId"].ToString() == Convert.ToString(dtProducts.Rows[cnt]["nProductCode"]) && dtAlloconfig.Rows[cnt1]["nToProductId"].ToString() == "3")
                                    {
                                        nProductID = Convert.ToInt32(dtProducts.Rows[cnt]["nProductCode"]);
                                        dblBalance = objFundAllocation.ProductBalance(strUserConnection, strUserId, nProductID, strGroupId);
                                        bAbletoDebit = true;
                                        dblBalance = dblBalance / 100;
                                        dblAvailableBal = dblBalance + dblCashBalance;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                dblBalance = objFundAllocation.ProductBalance(strUserDBConnection, strUserId, nProductID, strGroupId);
                                dblBalance = dblBalance / 100;
                                dblAvailableBal = dblBalance + dblCashBalance;
                            }
                            // The shortfall, |dblCashBalance|, is moved within the chosen product.
                            // For product 1, the move must be confirmed by CheckResponse before
                            // product 7 is debited. The loop then stops after this first attempt.
                            if (dblAvailableBal >= 0 & bAbletoDebit)
                            {
                                string strtmp = strPGReferenceNo;
                                string strres = objFundAllocation.FundAllocation(strtmp, objUser.ManagerIP, strUserConnection,
                                        strUserDBConnection,
                                        strWebAdminDBConnection,
                                        strUserId,
                                        strGroupId,
                                        nProductID.ToString(),
                                        nProductID.ToString(),
                                        Math.Abs(dblCashBalance),
                                        "IPO",
                                        objUser.OdinUser,
                                        GenericBL.ConfigManager.XPLAZA_STATUS);
                                if (strres == "Y")
                                {
                                    if (nProductID == 1)
                                    {
                                        String strResponse = objFundAllocation.CheckResponse(strtmp, strUserConnection, strUserDBConnection);
                                        if (strResponse == "Y")
                                        {
                                            dblAvailableCashBal = -1 * dblAvailableCashBal;
                                            string res2 = objFundAllocation.FundAllocation(strtmp, objUser.ManagerIP, strUserConnection,
                                                    strUserDBConnection,
                                                    strWebAdminDBConnection,
                                                    strUserId,
                                                    strGroupId,
                                                    "7",
                                                    "7",
                                                    Math.Abs(dblAvailableCashBal),
                                                    "IPO",
                                                    objUser.OdinUser,
                                                    GenericBL.ConfigManager.XPLAZA_STATUS);

                                            if (res2 == "N")
                                            {
                                                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                                                objResponse.ResponseStatus = false;
                                            }
                                        }
                                        else
                                        {
                                            objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                                            objResponse.ResponseStatus = false;
                                        }
                                    }
                                    else
                                    {
                                        dblAvailableCashBal = -1 * dblAvailableCashBal;
                                        string res2 = objFundAllocation.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserConnection,
                                                strUserDBConnection,
                                                strWebAdminDBConnection,
                                                strUserId,
                                                strGroupId,
                                                "7",
                                                "7",
                                                Math.Abs(dblAvailableCashBal),
                                                "IPO",
                                                objUser.OdinUser,
                                                GenericBL.ConfigManager.XPLAZA_STATUS);

                                        if (res2 == "N")
                                        {
                                            objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                                            objResponse.ResponseStatus = false;
                                        }
                                    }
                                }
                                else
                                {
                                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                                    objResponse.ResponseStatus = false;
                                }
                                break;
                            }
                            else
                            {
                                if (objUser.OdinUser)
                                {
                                    // A following product 7 entry is skipped before the next
                                    // priority product is examined.
                                    if (cnt + 1 < dtProducts.Rows.Count && "7" == dtProducts.Rows[cnt + 1]["nProductCode"].ToString())
                                    {
                                        cnt = cnt + 1;
                                    }
                                    for (int cnt1 = 0; cnt + 1 < dtProducts.Rows.Count && cnt1 < dtAlloconfig.Rows.Count; cnt1++)
                                    {
                                        if (dtAlloconfig.Rows[cnt1]["nFromProductId"].ToString() == Convert.ToString(dtProducts.Rows[cnt + 1]["nProductCode"]) && dtAlloconfig.Rows[cnt1]["nToProductId"].ToString() == "3")
                                        {
                                            bValidated = true;
                                            if (bAbletoDebit)
                                            {
                                                double dblBalance2 = objFundAllocation.ProductBalance(strUserConnection, strUserId, Convert.ToInt32(dtProducts.Rows[cnt + 1]["nProductCode"]), strGroupId);
                                                dblBalance2 = dblBalance2 / 100;
                                                dblTransferAllocation = dblBalance2 + dblAvailableBal;
                                            }
                                            else
                                            {
                                                nProductID = Convert.ToInt32(dtProducts.Rows[cnt + 1]["nProductCode"]);
                                                dblBalance = objFundAllocation.ProductBalance(strUserConnection, strUserId, Convert.ToInt32(dtProducts.Rows[cnt + 1]["nProductCode"]), strGroupId);
                                                dblBalance = dblBalance / 100;
                                                dblTransferAllocation = dblBalance + dblCashBalance;
                                                bIsODIN = true;
                                            }

                                            break;
                                        }
                                    }
                                    // The next product is used only if it is allowed by the config
                                    // and its balance, together with what is already available,
                                    // covers the shortfall. Otherwise IPO24 is returned and the
                                    // loop ends.
                                    if (dblTransferAllocation >= 0 & bValidated)
                                    {
                                        dblBalance = -1 * dblBalance;
                                        string strres = String.Empty;

                                        if (nProductID == 1)
                                        {
                                            if (bIsODIN)
                                                strres = objFundAllocation.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserConnection,
                                                strUserDBConnection,
                                                strWebAdminDBConnection,
                                                strUserId,
                                                strGroupId,
                                                "1",
                                                "1",
                                                Math.Abs(dblCashBalance),
                                                "IPO",
                                                objUser.OdinUser,
                                                GenericBL.ConfigManager.XPLAZA_STATUS);
                                            else
                                                strres = objFundAllocation.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserConnection,
                                               strUserDBConnection,
                                               strWebAdminDBConnection,
                                               strUserId,
                                               strGroupId,
                                               "1",
                                               "1",
                                               Math.Abs(dblBalance),
                                               "IPO",
                                               objUser.OdinUser,
                                               GenericBL.ConfigManager.XPLAZA_STATUS);
                                        }
                                        else if (nProductID == 2)
                                        {                                            
                                            strres = objFundAllocation.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserConnection,
                                                strUserDBConnection,
                                                strWebAdminDBConnection,
                                                strUserId,
                                                strGroupId,
                                                "1",
                                                "1",
                                                Math.Abs(dblAvailableBal),
                                                "IPO",
                                                objUser.OdinUser,
                                                GenericBL.ConfigManager.XPLAZA_STATUS);
                                        }
                                        if (strres == "Y")
                                        {

                                            // Product 7 is debited only after CheckResponse
                                            // confirms the earlier move under the same reference.
                                            // A further product 8 allocation follows for products
                                            // 1 and 2.
                                            if (objFundAllocation.CheckResponse(strPGReferenceNo, strUserConnection, strUserDBConnection) == "Y")
                                            {
                                                dblAvailableCashBal = -1 * dblAvailableCashBal;
                                                string strres1 = objFundAllocation.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserConnection,
                                                    strUserDBConnection,
                                                    strWebAdminDBConnection,
                                                    strUserId,
                                                    strGroupId,
                                                    "7",
                                                    "7",
                                                    Math.Abs(dblAvailableCashBal),
                                                    "IPO",
                                                    objUser.OdinUser,
                                                    GenericBL.ConfigManager.XPLAZA_STATUS);

                                                if (strres1 == "N")
                                                {
                                                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                                                    objResponse.ResponseStatus = false;
                                                }
                                                else
                                                {
                                                    string res2 = String.Empty;
                                                    if (nProductID == 2)
                                                    {
                                                        if(bIsODIN)
                                                        res2 = objFundAllocation.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserConnection,
                                                                strUserDBConnection,
                                                                strWebAdminDBConnection,
                                                                strUserId,
                                                                strGroupId,
                                                                "8",
                                                                "8",
                                                                Math.Abs(dblCashBalance),
                                                                "IPO",
                                                                objUser.OdinUser,
                                                                GenericBL.ConfigManager.XPLAZA_STATUS);
                                                        else
                                                            res2 = objFundAllocation.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserConnection,
                                                                strUserDBConnection,
                                                                strWebAdminDBConnection,
                                                                strUserId,
                                                                strGroupId,
                                                                "8",
                                                                "8",
                                                                Math.Abs(dblBalance),
                                                                "IPO",
                                                                objUser.OdinUser,
                                                                GenericBL.ConfigManager.XPLAZA_STATUS);
                                                    }
                                                    else if (nProductID == 1)
                                                    {
                                                        res2 = objFundAllocation.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserConnection,
                                                                strUserDBConnection,
                                                                strWebAdminDBConnection,
                                                                strUserId,
                                                                strGroupId,
                                                                "8",
                                                                "8",
                                                                Math.Abs(dblAvailableBal),
                                                                "IPO",
                                                                objUser.OdinUser,
                                                                GenericBL.ConfigManager.XPLAZA_STATUS);
                                                    }
                                                    if (res2 == "N")
                                                    {
                                                        objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                                                        objResponse.ResponseStatus = false;
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                                                objResponse.ResponseStatus = false;
                                            }

                                        }
                                        else
                                        {
                                            objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                                            objResponse.ResponseStatus = false;
                                        }
                                        break;
                                    }

                                    else
                                    {
                                        objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO24"));
                                        objResponse.ResponseStatus = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO24"));
                                    objResponse.ResponseStatus = false;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // When product 7 covers the amount, it alone is debited by |amount / 100|.
                dPayableAmt = -1 * dPayableAmt;

                string str1 = objFundAllocation.FundAllocation(strPGReferenceNo, objUser.ManagerIP, strUserConnection,
                                            strUserDBConnection,
                                            strWebAdminDBConnection,
                                            strUserId,
                                            strGroupId,
                                            "7",
                                            "7",
                                            Math.Abs(dPayableAmt),
                                            "IPO",
                                            objUser.OdinUser,
                                                 GenericBL.ConfigManager.XPLAZA_STATUS);
                if (str1 == "N")
                {
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO23"));
                    objResponse.ResponseStatus = false;
                }
            }

            string strIPOName = GetIPOName(sIPOCode, objUser.UserInfo.IPOWEBConString);
            string strOrderStatus = "IPO - " + strIPOName + " - Order Placed";
            Database objDatabase = DatabaseFactory.CreateDatabase(strUserConnection);
            Database objDbase = DatabaseFactory.CreateDatabase(strUserDBConnection);

            if (objUser.OdinUser)
            {
                objDatabase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strOrderStatus);
                objDbase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strOrderStatus);
            }
            else
            {
                objDbase.ExecuteNonQuery("stp_PGUpdateTransactionDesc", strPGReferenceNo, strOrderStatus);
            }

            return objResponse;
        }

        public static GenericResponse GetClientTypeforIPO(string strWebAdminConnect, string strIPOCode)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbIPOConnect = DatabaseFactory.CreateDatabase(strWebAdminConnect);
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOGetClientTypeForIPO", strIPOCode);
            if (objResponse.ResponseDataset.Tables[0] != null)
            {
                objResponse.ResponseStatus = true;
            }
            else
                objResponse.ResponseStatus = false;
            return objResponse;
        }

        /// <summary>
        /// Returns null when no row comes back. Concatenating null gives an empty name in
        /// descriptions.
        /// </summary>
        public static string GetIPOName(string strIPOCode, string strIPOConnString)
        {
            string sIPOName = string.Empty;
            Database objDatabase = DatabaseFactory.CreateDatabase(strIPOConnString);
            sIPOName = (string)objDatabase.ExecuteScalar("stp_GetIPOName", strIPOCode);
            return sIPOName;
        }

        /// <summary>
        /// Returns -1 when the value is empty or the call fails, including a null scalar whose
        /// ToString throws.
        /// </summary>
        public static int GetAutoAllocationDefault(string strPGConnection, int nProductId)
        {
            int atoallocation = -1;
            try
            {
                Database objDatabase = DatabaseFactory.CreateDatabase(strPGConnection);
                string Atoalloc = objDatabase.ExecuteScalar("stp_GetAutoAllocationDefault", nProductId).ToString();
                if (!string.IsNullOrEmpty(Atoalloc))
                {
                    atoallocation = Convert.ToInt32(Atoalloc);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("Transaction.cs", "GetProducts", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return atoallocation;
            }
            return atoallocation;
        }

        /// <summary>
        /// Returns null on any error, so callers must expect null as well as an empty table.
        /// </summary>
        public static System.Data.DataTable GetProducts(string strMFConnection, string strUser)
        {
            DataTable dtProducts = null;
            try
            {
                Database objDatabase = DatabaseFactory.CreateDatabase(strMFConnection);
                dtProducts = objDatabase.ExecuteDataSet("stp_FundAllocConfigGetAllowedProductsAllocation", strUser).Tables[0];
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("Transaction.cs", "GetProducts", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return null;
            }
            return dtProducts;
        }
        #endregion

        #region "DP Modification"

        /// <summary>
        /// Saves new DP details for the bid. For PIR bids that are not ASBA, funds are blocked
        /// again under a fresh reference after the DP change succeeds.
        /// </summary>
        public GenericResponse SaveDPModification(string sIPOCode, string nApplicationNo, double dblbidAmount, string strBidStatus, string strClientId, string strGroupId,string strIPOConnString, int intPaymentMode)
        {
            int nRetVal = -1;
            GenericResponse objResponse = new GenericResponse();
            try
            {
                objResponse.ResponseStatus = true;
                if (dbIPOConnect == null)
                    dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection);

                objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOSaveDPModification",
                                                                            User.DPId,
                                                                            User.BeneficiaryId,
                                                                            ApplicationNo,
                                                                            IPOCode);

                // Funds are blocked again only after a successful DP change (nSuccess "0") on a
                // PIR bid that is not ASBA. The new reference is then stored on the application.
                if (strBidStatus == "PIR" && intPaymentMode != (int)IPOEnums.IPOPaymentMode.ASBA
                    && objResponse.ResponseDataset.Tables[0].Rows.Count > 0 && objResponse.ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString() == "0")
                {
                    User objmainUser = new User(strClientId, strGroupId);
                    double dblAmount = dblbidAmount;

                    RMSComp.clsFundAllocation objFO = new RMSComp.clsFundAllocation();
                    string strnewPGReferenceNo = String.Empty;
                    strnewPGReferenceNo = objFO.UniqueRefrenceNo(objmainUser.UserInfo.PGWDBConString);
                    GenericResponse objGenericResponse = new GenericResponse();
                    if (objmainUser.OdinUser)
                    {
                        objGenericResponse = PGRMSFundTransfer_New(strnewPGReferenceNo, objmainUser, dblAmount, sIPOCode);
                    }
                    else
                    {
                        objGenericResponse = PGFundTransfer_New(strnewPGReferenceNo, objmainUser, dblAmount, sIPOCode);
                    }

                    if (objGenericResponse.ResponseStatus)
                        UpdatePGReference(sIPOCode, nApplicationNo, strnewPGReferenceNo, strIPOConnString);
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.AddMessages(objGenericResponse.Messages);
                    }
                }

                if (objResponse.ResponseDataset.Tables[0].Rows.Count > 0)
                {
                    nRetVal = Convert.ToInt32(objResponse.ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());

                    // If blocking the funds failed, nSuccess can still be 0, but the status is
                    // already false. The success message is withheld and only the transfer
                    // messages are returned.
                    if (nRetVal == 0 && objResponse.ResponseStatus)
                    {
                        objResponse.ResponseStatus = true;
                        objResponse.Messages.Add("DP Details successfully modified in the system");
                    }
                    else if (nRetVal == -1)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Error Occured while change the DP Details");
                    }
                    else if (nRetVal == -2)
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("DP Details are not available in the system");
                    }
                    
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("Error occured while changing the DP Details");
                ErrorLog.WriteLog("IPOTransaction", "SaveDPModification", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        #endregion
        #region "API Related Methods"
        /// <summary>
        /// Errors are only logged; an empty response is returned.
        /// </summary>
        public static GenericResponse CancelTransactionFromAPI(int nTransactionNo, string strLoginUserId, string strLoginGroupId,string strIPOConnString)
        {
            GenericResponse objResponse = new GenericResponse();

            try
            {
                Database dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnString);
                objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOCancelTransaction",
                    nTransactionNo,
                    strLoginUserId,
                    strLoginGroupId);

            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOTransaction", "CancelTransactionFromAPI", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        public static GenericResponse WriteDeleteTransactionLogs(int nTransactionNo, string strUserID, string strGroupID, string strIPOConnString)
        {
            GenericResponse objResponse = new GenericResponse();

            try
            {
                objResponse.ResponseStatus = true;

                Database objTransactionDB =
                    DatabaseFactory.CreateDatabase(strIPOConnString);

                objResponse.ResponseDataset = objTransactionDB.ExecuteDataSet("stp_IPOWriteDeleteTransactionLogs",
                    nTransactionNo,
                    strUserID,
                    strGroupID);
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLog.WriteLog("IPOTransaction", "CancelTransactionFromAPI", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// The procedure's result is discarded, and errors are only logged.
        /// </summary>
        public static void UpdateCancelTransactionStatus(int nTransactionNo, int nRevisionNo, string strIPOConnString, string strModifiedFrom = "")
        {
            try
            {
                Database dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnString);
                DataSet oDSTemp = dbIPOConnect.ExecuteDataSet("stp_IPOUpdateCancelTransaction",
                    nTransactionNo,
                    nRevisionNo,
                    strModifiedFrom);

            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOTransaction", "CancelTransactionFromAPI", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }
        #endregion
    }
}
