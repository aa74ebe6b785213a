/*
 * Holds the settings of one application category of a follow-on offer and saves them through
 * stored procedures. It also offers static lookups that test application-number and cheque ranges
 * and read modification and lot settings. Callers set the properties first and then call
 * AddUpdateFPO, which sends the backing fields positionally and reads the outcome from an nSuccess
 * column. GetTransBidDetails and RemoveFPOCategory likewise depend on OfferCode and OfferCategory
 * already being set. Instance methods share one lazily created Database built from the
 * constructor's connection string, while the static methods, GetFPOTransaction and UpdateIPOType
 * open their own from a connection string argument.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.IPOBL
{
    public class FPOCategory
    {
        string strConnection = string.Empty;
        Database dbWebAdmin = null;

        /// <summary>
        /// GetTransBidDetails and RemoveFPOCategory read this field. AddUpdateFPO and
        /// UpdatePendingOrdersBidPrice take their own strOfferCode parameter, which hides it inside
        /// those methods.
        /// </summary>
        private string strOfferCode = string.Empty;
        public string OfferCode { get { return strOfferCode; } set { strOfferCode = value; } }

        private string strOfferName = string.Empty;
        public string OfferName { get { return strOfferName; } set { strOfferName = value; } }

        /// <summary>
        /// Sent as the application category code to the insert/update, bid details and remove
        /// procedures.
        /// </summary>
        private int iAppCategory;
        public int OfferCategory { get { return iAppCategory; } set { iAppCategory = value; } }

        private string strIssueType;
        public string IssueType { get { return strIssueType; } set { strIssueType = value; } }

        /// <summary>
        /// All four date/time fields default to the moment the object is created. The insert/update
        /// call sends dtStartDate and dtEndDate but not dtStartTime or dtEndTime.
        /// </summary>
        private DateTime dtStartDate = DateTime.Now;
        public DateTime StartDate { get { return dtStartDate; } set { dtStartDate = value; } }

        private DateTime dtEndDate = DateTime.Now;
        public DateTime EndDate { get { return dtEndDate; } set { dtEndDate = value; } }

        private DateTime dtStartTime = DateTime.Now;
        public DateTime StartTime { get { return dtStartTime; } set { dtStartTime = value; } }

        private DateTime dtEndTime = DateTime.Now;
        public DateTime EndTime { get { return dtEndTime; } set { dtEndTime = value; } }

        private double dblFloorPrice;
        public double CapPrice { get { return dblCapPrice; } set { dblCapPrice = value; } }

        private double dblCapPrice;
        public double FloorPrice { get { return dblFloorPrice; } set { dblFloorPrice = value; } }

        private double dblMinPrice;
        public double MinPrice { get { return dblMinPrice; } set { dblMinPrice = value; } }

        private double dblMaxPrice;
        public double MaxPrice { get { return dblMaxPrice; } set { dblMaxPrice = value; } }

        private double dblMinAmt;
        public double MinAmt { get { return dblMinAmt; } set { dblMinAmt = value; } }

        private double dblMaxAmt;
        public double MaxAmt { get { return dblMaxAmt; } set { dblMaxAmt = value; } }

        private int iMaxBidQtyLots;
        public int MaxBidQtyLots { get { return iMaxBidQtyLots; } set { iMaxBidQtyLots = value; } }

        /// <summary>
        /// AddUpdateFPO sends "0" in place of a null MinMarginFlag or DiscountFlag.
        /// </summary>
        private string strMinMarginFlag;
        public string MinMarginFlag { get { return strMinMarginFlag; } set { strMinMarginFlag = value; } }

        private double dblMinMargin;
        public double MinMargin { get { return dblMinMargin; } set { dblMinMargin = value; } }

        private string strDiscountFlag;
        public string DiscountFlag { get { return strDiscountFlag; } set { strDiscountFlag = value; } }

        private double dblDiscount;
        public double Discount { get { return dblDiscount; } set { dblDiscount = value; } }

        private int iBidModification;
        public int BidModification { get { return iBidModification; } set { iBidModification = value; } }

        private int iBidPriceModification;
        public int BidPriceModification { get { return iBidPriceModification; } set { iBidPriceModification = value; } }

        private int iBidQtyModification;
        public int BidQtyModification { get { return iBidQtyModification; } set { iBidQtyModification = value; } }

        private int iBidCancellation;
        public int BidCancellation { get { return iBidCancellation; } set { iBidCancellation = value; } }

        private bool bPartPriceFlag;
        public bool PartPriceFlag { get { return bPartPriceFlag; } set { bPartPriceFlag = value; } }

        private bool bBidTypeManual;
        public bool BidTypeManual { get { return bBidTypeManual; } set { bBidTypeManual = value; } }

        private bool bBidTypeCutOff;
        public bool BidTypeCutOff { get { return bBidTypeCutOff; } set { bBidTypeCutOff = value; } }

        private double dblPartialPrice;
        public double PartialPrice { get { return dblPartialPrice; } set { dblPartialPrice = value; } }

        /// <summary>
        /// AddUpdateFPO sends this to the procedure and then interprets the result only for the
        /// values "A" and "E".
        /// </summary>
        private string strMode;
        public string Mode { get { return strMode; } set { strMode = value; } }

        private string strLastModifiedBy;
        public string Modifiedby { get { return strLastModifiedBy; } set { strLastModifiedBy = value; } }

        /// <summary>
        /// Passed unchanged to the insert/update procedure, and defaults to an empty string rather
        /// than null.
        /// </summary>
        private string strApplnNoDetails = string.Empty;
        public string ApplnNoDetails { get { return strApplnNoDetails; } set { strApplnNoDetails = value; } }

        private int iDiscFloorPrice;
        public int DiscFloorPrice { get { return iDiscFloorPrice; } set { iDiscFloorPrice = value; } }

        private int iDiscCapPrice;
        public int DiscCapPrice { get { return iDiscCapPrice; } set { iDiscCapPrice = value; } }

        private int iDiscMinAmt;
        public int DiscMinAmt { get { return iDiscMinAmt; } set { iDiscMinAmt = value; } }

        private int iDiscMaxAmt;
        public int DiscMaxAmt { get { return iDiscMaxAmt; } set { iDiscMaxAmt = value; } }

        private int iProOrderAllowed;
        public int ProOrderAllowed { get { return iProOrderAllowed; } set { iProOrderAllowed = value; } }

        private int iBidModificationWalkin;
        public int BidModificationWalkin { get { return iBidModificationWalkin; } set { iBidModificationWalkin = value; } }

        private int iBidPriceModificationWalkin;
        public int BidPriceModificationWalkin { get { return iBidPriceModificationWalkin; } set { iBidPriceModificationWalkin = value; } }

        private int iBidQtyModificationWalkin;
        public int BidQtyModificationWalkin { get { return iBidQtyModificationWalkin; } set { iBidQtyModificationWalkin = value; } }

        private int iWalkinModify;
        public int WalkinModifyAllowed { get { return iWalkinModify; } set { iWalkinModify = value; } }

        private int iWalkinRevision;
        public int WalkinRevisionAllowed { get { return iWalkinRevision; } set { iWalkinRevision = value; } }

        private bool bUpdatePrice;
        public bool UpdatePrice { get { return bUpdatePrice; } set { bUpdatePrice = value; } }

        #region "Constructor"
        /// <summary>
        /// Initalizes the connection string
        /// </summary>
        /// <param name="strConnString">Connection String</param>
        public FPOCategory(string strConnString)
        {
            // Only stores the connection string; the Database is created on first use by an
            // instance method.
            strConnection = strConnString;
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Update data in FPO Category and Application Category
        /// </summary>
        /// <returns>Response</returns>
        public GenericResponse AddUpdateFPO(string strOfferCode)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            string strHTML = string.Empty;
            objGenericResponse.Messages = new List<string>();

            if (dbWebAdmin == null) dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // Values are passed positionally, so their order must match the procedure's parameters
            // exactly. The walk-in settings are read through properties that return the same
            // backing fields. The offer code sent is the method's parameter, not the OfferCode
            // property.
            DataSet objDataSetResponse = dbWebAdmin.ExecuteDataSet("stp_IPOInsertUpdateFPOCategory", strOfferCode, iAppCategory, dtStartDate, dtEndDate, (strMinMarginFlag == null) ? "0" : strMinMarginFlag, (strDiscountFlag == null) ? "0" : strDiscountFlag, dblFloorPrice, dblCapPrice, dblMinAmt, dblMaxAmt, dblMinMargin, iMaxBidQtyLots, dblDiscount, iBidModification, iBidPriceModification, iBidQtyModification, bBidTypeManual, bBidTypeCutOff, bPartPriceFlag, dblPartialPrice, strLastModifiedBy, strMode, iBidCancellation, iDiscFloorPrice, iDiscCapPrice, iDiscMinAmt, iDiscMaxAmt, iProOrderAllowed, strApplnNoDetails, this.BidModificationWalkin, BidQtyModificationWalkin, BidPriceModificationWalkin, WalkinModifyAllowed, WalkinRevisionAllowed, UpdatePrice);
            // The procedure has already run before Mode is checked. Any value other than "A" or
            // "E" returns a response with no status set and no messages. Example: Mode "E" with
            // nSuccess 0 gives ResponseStatus true and the single message IPO3. Mode "A" with
            // nSuccess 1 gives false and message IPO29.
            if (strMode == "A")
            {
                // Success is nSuccess on the first row of the first table, compared as text with
                // "0". With no rows, Rows[0] throws IndexOutOfRangeException.
                if (Convert.ToString(objDataSetResponse.Tables[0].Rows[0]["nSuccess"]) == "0")
                {
                    objGenericResponse.ResponseStatus = true;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO1"));
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO30"));
                }
                else
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO29"));
                }
            }
            else if (strMode == "E")
            {
                if (Convert.ToString(objDataSetResponse.Tables[0].Rows[0]["nSuccess"]) == "0")
                {
                    objGenericResponse.ResponseStatus = true;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO3"));
                }
                else
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO4"));
                }
            }
            return objGenericResponse;
        }


        /// <summary>
        /// Gets client details corresponding to the given Username
        /// </summary>
        /// <returns>Result got from database corresponding to the given Username</returns>
        public GenericResponse GetClientDetails(string UserId)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            objGenericResponse.Messages = new List<string>();

            if (dbWebAdmin == null) dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // UserId is passed straight through and no ResponseStatus is set, so callers judge the
            // outcome from the dataset.
            objGenericResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOGetClientDetails", UserId);

            return objGenericResponse;
        }


        public GenericResponse GetTransBidDetails()
        {
            GenericResponse objGenericResponse = new GenericResponse();
            string strHTML = string.Empty;
            objGenericResponse.Messages = new List<string>();

            if (dbWebAdmin == null) dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // Uses the OfferCode and OfferCategory values already set on this instance.
            objGenericResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOGetTransactionBidDetails", strOfferCode, iAppCategory);
            return objGenericResponse;
        }


        public void UpdatePendingOrdersBidPrice(string strOfferCode, string strNewPrice)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            string strHTML = string.Empty;
            objGenericResponse.Messages = new List<string>();

            if (dbWebAdmin == null) dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // The procedure name comes from CommonConstants, and the new price is sent as the
            // string given. The returned scalar is not examined, so the method reports nothing
            // back to its caller.
            var objDataSetResponse = dbWebAdmin.ExecuteScalar(CommonConstants.SP_UPDATEBIDPRICE, strOfferCode, strNewPrice);

        }

        /// <summary>
        /// Removes FPO Offer corresponding to the given OfferCode and Appcategorycode
        /// </summary>
        /// <returns>Result got from database corresponding to the given OfferCode and AppCategory</returns>
        public GenericResponse RemoveFPOCategory()
        {
            GenericResponse objGenericResponse = new GenericResponse();
            string strHTML = string.Empty;
            objGenericResponse.Messages = new List<string>();

            if (dbWebAdmin == null) dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // Targets the category identified by this instance's OfferCode and OfferCategory.
            var objDataSetResponse = dbWebAdmin.ExecuteScalar("stp_FPORemoveFPOCategory", strOfferCode, iAppCategory);
            // 0 means success. -1 means failure and adds message IPO4. Any other scalar leaves
            // ResponseStatus as constructed with no message.
            if (Convert.ToInt32(objDataSetResponse) == 0)
            {
                objGenericResponse.ResponseStatus = true;
            }
            else if (Convert.ToInt32(objDataSetResponse) == -1)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO4"));
            }
            return objGenericResponse;
        }

        /// <summary>
        /// Gets FPO transactions corresponding to the given OfferCode
        /// </summary>
        /// <returns>Result got from database corresponding to the given OfferCode</returns>
        public GenericResponse GetFPOTransaction(string strOfferCode, string strIPOConnection)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            // This local Database hides the instance field. The query therefore runs on the
            // connection string argument rather than the constructor's, and nothing is cached
            // between calls.
            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strIPOConnection, true);

            objGenericResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetFPOTransaction", strOfferCode);
            if (objGenericResponse.ResponseDataset.Tables[0] != null)
            {
                objGenericResponse.ResponseStatus = true;
            }
            else
                objGenericResponse.ResponseStatus = false;

            return objGenericResponse;
        }
        /// <summary>
        /// Changes the cap price corresponding to the given OfferCode 
        /// </summary>

        public void UpdateIPOType(string strIPOConnection, string strOfferCode)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            string strHTML = string.Empty;
            objGenericResponse.Messages = new List<string>();
            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            // Sends only the offer code. The scalar result is discarded, and the method returns
            // nothing.
            var objDataSetResponse = dbWebAdmin.ExecuteScalar("stp_FPOChangeCapPrice", strOfferCode);

        }
        /// <summary>
        /// Validates the FPO category dates against the transactions
        /// </summary>
        /// <returns>Result got from database</returns>
        public static GenericResponse ValidateFPODatesWithTransaction(string strOfferCode, int iAppCategry, string strEndDateTime, string strStartDateTime, int iFlag, string strIPOConnection)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strIPOConnection, true);

            // An empty start or end value is replaced with whatever
            // IPOCommonMethods.ConvertToNormalDate returns for "01/01/1990". A null value is
            // passed on unchanged, since only string.Empty is tested.
            if (strStartDateTime == string.Empty)
                strStartDateTime = IPOCommonMethods.ConvertToNormalDate("01/01/1990");
            if (strEndDateTime == string.Empty)
                strEndDateTime = IPOCommonMethods.ConvertToNormalDate("01/01/1990");
            // The procedure receives the end value before the start value, and iFlag is passed
            // through untouched.
            objGenericResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_ValidateFPOCategryDates", strOfferCode, iAppCategry, strEndDateTime, strStartDateTime, iFlag);
            if (objGenericResponse.ResponseDataset.Tables[0] != null)
            {
                objGenericResponse.ResponseStatus = true;
            }
            else
                objGenericResponse.ResponseStatus = false;

            return objGenericResponse;
        }
        /// <summary>
        /// Gets max. Application Number and validates the given Application Number
        /// </summary>
        /// <returns>Boolean value showing Application Number</returns>
        public static bool CheckApplicationNo(string strIPOCode, string strFromApplnNo, string strToApplnNo, string strIPOConnection, int iIPOCat)
        {
            bool blStatus = false;
            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strIPOConnection, true);

            // The first cell of the first returned row is read as an application number already on
            // record for this offer and category.
            DataSet objSetResponse = dbWebAdmin.ExecuteDataSet("stp_IPOApplicationStatus", strIPOCode, iIPOCat);
            string strApplicationNo = string.Empty;
            if (objSetResponse.Tables[0] != null)
            {
                if (objSetResponse.Tables[0].Rows.Count > 0)
                {
                    strApplicationNo = objSetResponse.Tables[0].Rows[0][0].ToString();
                    // The range test is inclusive. Example: with a range of 1000 to 1999, a stored
                    // 1500 gives false and a stored 2500 gives true. No rows also gives true.
                    // Every value goes through Convert.ToInt32, so non-numeric text throws
                    // FormatException.
                    if ((Convert.ToInt32(strApplicationNo) >= Convert.ToInt32(strFromApplnNo)) && (Convert.ToInt32(strApplicationNo) <= Convert.ToInt32(strToApplnNo)))
                        blStatus = false;
                    else
                        blStatus = true;
                }
                else
                    blStatus = true;
            }

            return blStatus;
        }

        public static bool CheckCheqNo(string strIPOCode, string strFromCheqNo, string strToCheqNo, string strBankName, string strIPOConnection)
        {
            bool blStatus = false;
            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strIPOConnection, true);

            // The range bounds are converted to int before the call, so non-numeric input throws
            // before the query runs.
            DataSet objSetResponse = dbWebAdmin.ExecuteDataSet("stp_IPOGetChequeDetails", strIPOCode, strBankName, Convert.ToInt32(strFromCheqNo), Convert.ToInt32(strToCheqNo));

            string strChequeNo = string.Empty;
            if (objSetResponse.Tables[0] != null)
            {
                if (objSetResponse.Tables[0].Rows.Count > 0)
                {
                    // The third column of the first row is taken as the cheque number and given
                    // the same inclusive test as CheckApplicationNo. Example: with a range of
                    // 500100 to 500199, a returned 500150 gives false, while 500250, or no rows,
                    // gives true.
                    strChequeNo = objSetResponse.Tables[0].Rows[0][2].ToString();
                    if ((Convert.ToInt32(strChequeNo) >= Convert.ToInt32(strFromCheqNo)) && (Convert.ToInt32(strChequeNo) <= Convert.ToInt32(strToCheqNo)))
                        blStatus = false;
                    else
                        blStatus = true;
                }
                else
                    blStatus = true;
            }
            return blStatus;
        }
        public static GenericResponse GetAssignedBankDetails(string strIPOCode, string strFromCheqNo, string strToCheqNo, string strBankName, string strIPOConnection)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strIPOConnection, true);

            // Uses the same procedure and arguments as CheckCheqNo, but returns the raw DataSet
            // instead of reducing it to a bool.
            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOGetChequeDetails", strIPOCode, strBankName, Convert.ToInt32(strFromCheqNo), Convert.ToInt32(strToCheqNo));

            return objResponse;
        }
        /// <summary>
        /// Gets applcation no's assigned to bank
        /// </summary>
        /// <returns>Cheque details assigned to the bank</returns>
        public static GenericResponse GetSelectedBankDetails(string strIPOCode, string strBankName, string strIPOConnection)
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            // Lists cheque details for the offer and bank with no number range applied.
            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOGetAllChequeDetails", strIPOCode, strBankName);
            return objResponse;
        }
        /// <summary>
        /// Gets bid priceand bid quantity modification
        /// </summary>
        /// <returns>Boolean value as enable modify link or not</returns>
        public static bool EnableModifyLink(string strCode, string strAppCategoryCode, string strIPOConnection)
        {
            // Starts true, so an empty result leaves the link enabled.
            bool enableModifyLink = true;
            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            DataSet objSetResponse = dbWebAdmin.ExecuteDataSet("stp_GetIPOBidQtyPriceModification", strCode, strAppCategoryCode);
            if (objSetResponse.Tables[0] != null && objSetResponse.Tables[0].Rows.Count > 0)
            {
                // The link is disabled only when the first two columns of the first row both equal
                // 3. Example: 3 and 2 keeps it enabled.
                if ((Convert.ToInt32(objSetResponse.Tables[0].Rows[0][0]) == 3) && (Convert.ToInt32(objSetResponse.Tables[0].Rows[0][1]) == 3))
                    enableModifyLink = false;
                else
                    enableModifyLink = true;
            }
            return enableModifyLink;
        }
        public static string GetMinLot(string strCode, string strIPOConnection)
        {
            string strTargetPrice = null;
            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            DataSet objSetResponse = dbWebAdmin.ExecuteDataSet("stp_GetIPOMinLot", strCode);
            if (objSetResponse.Tables[0] != null && objSetResponse.Tables[0].Rows.Count > 0)
            {
                // Returns the first cell of the first row as text. When the procedure returns no
                // rows the result is null, so callers must handle null.
                strTargetPrice = objSetResponse.Tables[0].Rows[0][0].ToString();
            }
            return strTargetPrice;
        }
        #endregion
    }
}
