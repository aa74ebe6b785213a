/*
 * Loads, saves and checks bond issues and their series categories by calling stored procedures
 * through Enterprise Library `Database` objects, and wraps each result in a `GenericResponse`.
 * Instance methods work on the bond held in the fields. `GetBondSeriesDetails` fills the header
 * fields and detail tables from one multi-table result. `AddUpdateBond`, `AddUpdateSeriesCategry`
 * and `RemoveBondCategory` send the current field values back, so callers set the properties and
 * `Mode` first. Those instance methods share one `Database`, created on first use from the
 * constructor's connection setting. The static methods, and the instance methods that take a
 * connection argument, build a fresh `Database` on every call.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using LORVETRO.GenericBL;
using System.Data.Common;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LORVETRO.IPOBL
{
    public class Bond
    {
        #region PRIVATE VARIABLES

        /// <summary>
        /// Connection setting stored by the constructor and handed to
        /// `DatabaseFactory.CreateDatabase` the first time an instance method needs `dbWebAdmin`.
        /// </summary>
        private string strConnection = string.Empty;
        /// <summary>
        /// Created lazily by the first instance method that needs it and reused by later calls on
        /// the same object. The static methods never touch it.
        /// </summary>
        private Database dbWebAdmin = null;

        private string strBondCode = string.Empty;
        private string strBondName = string.Empty;
        private string strStatus = string.Empty;
        private int iRegistrarId;
        private string strLeadManager = string.Empty;
        private string strRating = string.Empty;
        private string strRatingAgency = string.Empty;
        private string strInvestDetails = string.Empty;
        private string strOtherDetails = string.Empty;
        private string strProspectus = string.Empty;
        /// <summary>
        /// Each of these tables is assigned from a result table of `stp_BondGetBondSeriesDetails`.
        /// All except `dtSeries` are replaced only when that result table has rows, so they can
        /// keep an earlier call's value or stay null.
        /// </summary>
        private DataTable dtSeries;
        private DataTable dtApplicationNo;
        private DataTable dtChequeInFav;
        private DataTable dtExchange;
        private DataTable dtCollBankMapper;

        /// <summary>
        /// Text sent as parameters to `stp_BondInsertUpdateBond` by `AddUpdateBond`.
        /// `GetBondSeriesDetails` does not fill them, so the caller must set them before saving.
        /// </summary>
        private string strApplnNosDetails = string.Empty;
        private string strChequeInFavourDetails = string.Empty;
        private string strExchangeDetails = string.Empty;
        private string strBankDetails = string.Empty;
        private string strSeriesDetails = string.Empty;

        /// <summary>
        /// Compared with "A" and "E" to choose the success and failure messages after an insert or
        /// update. Any other value leaves the response without a status change or message.
        /// </summary>
        private string strMode = string.Empty;
        private string strLastModifiedBy = string.Empty;
        private string strClientType = string.Empty;

        /// <summary>
        /// This field and the ones below up to `iSeriesId` feed `stp_BondInsertUpdateSeriesCatgry`.
        /// `iAppCategory` also picks the category that `RemoveBondCategory` deletes.
        /// </summary>
        private int iAppCategory;
        /// <summary>
        /// Both dates default to the moment the object was constructed, not to the moment they are
        /// saved.
        /// </summary>
        private DateTime dtStartDate = DateTime.Now;
        private DateTime dtEndDate = DateTime.Now;
        private long lMinBonds;
        private long lMultipleOf;
        private DataTable dtSeriesCategry;
        private string strSeriesCategry;
        private int iSeriesId;

        /// <summary>
        /// Read from the `bGoldBond` column of the header row, with a database null treated as
        /// false. Sent as the last argument to `stp_BondInsertUpdateBond`.
        /// </summary>
        private bool bGoldBond;


        #endregion



        #region PUBLIC PROPERTIES

        public string BondCode
        {
            get { return strBondCode; }
            set { strBondCode = value; }
        }
        public string BondName
        {
            get { return strBondName; }
            set { strBondName = value; }
        }
        public string Status
        {
            get { return strStatus; }
            set { strStatus = value; }
        }
        public int RegistrarId 
        { 
            get { return iRegistrarId; }
            set { iRegistrarId = value; } 
        }
        public string LeadManager
        {
            get { return strLeadManager; }
            set { strLeadManager = value; }
        }
        public string Rating 
        {
            get { return strRating; }
            set { strRating = value; }
        }
        public string RatingAgency
        {
            get { return strRatingAgency; }
            set { strRatingAgency = value; }
        }
        public string InvestDetails 
        {
            get { return strInvestDetails; }
            set { strInvestDetails = value; }
        }
        public string OtherDetails 
        {
            get { return strOtherDetails; }
            set { strOtherDetails = value; }
        }
        public string Prospectus
        {
            get { return strProspectus; }
            set { strProspectus = value; }
        }
        public DataTable Series 
        { 
            get { return dtSeries; }
            set { dtSeries = value; }
        }
        public DataTable ApplicationNo 
        { 
            get { return dtApplicationNo; }
            set { dtApplicationNo = value; }
        }
        public DataTable ChequeInFav 
        { 
            get { return dtChequeInFav; }
            set { dtChequeInFav = value; }
        }
        public DataTable ExchangeMapper 
        { 
            get { return dtExchange; }
            set { dtExchange = value; }
        }
        public DataTable CollectionBank
        {
            get { return dtCollBankMapper; }
            set { dtCollBankMapper = value; }
        }
        public string ApplnNosDetails
        {
            get { return strApplnNosDetails; }
            set { strApplnNosDetails = value; }
        }
        public string ChequeInFavourDetails 
        {
            get { return strChequeInFavourDetails; }
            set { strChequeInFavourDetails = value; }
        }
        public string ExchangeDetails 
        {
            get { return strExchangeDetails; }
            set { strExchangeDetails = value; }
        }
        public string BankDetails
        {
            get { return strBankDetails; }
            set { strBankDetails = value; }
        }
        public string SeriesDetails 
        {
            get { return strSeriesDetails; }
            set { strSeriesDetails = value; }
        }
        public string Mode 
        {
            get { return strMode; }
            set { strMode = value; }
        }
        /// <summary>
        /// Backs the last-modified-by value passed to `stp_BondInsertUpdateBond`.
        /// </summary>
        public string Modifiedby
        {
            get { return strLastModifiedBy; }
            set { strLastModifiedBy = value; }
        }
        /// <summary>
        /// Backs `strClientType`, passed to `stp_BondInsertUpdateBond` just before the gold-bond
        /// flag.
        /// </summary>
        public string ClientTypeList 
        { 
            get { return strClientType; }
            set { strClientType = value; }
        }
        public int AppCategry 
        { 
            get { return iAppCategory; }
            set { iAppCategory = value; }
        }
        public DateTime StartDateTime 
        { 
            get { return dtStartDate; }
            set { dtStartDate = value; }
        }
        public DateTime EndDateTime
        { 
            get { return dtEndDate; }
            set { dtEndDate = value; }
        }
        public long MinBonds 
        { 
            get { return lMinBonds; }
            set { lMinBonds = value; }
        }
        public long MultipleOf 
        { 
            get { return lMultipleOf; }
            set { lMultipleOf = value; }
        }
        public DataTable SeriesCategry 
        { 
            get { return dtSeriesCategry; }
            set { dtSeriesCategry = value; }
        }
        /// <summary>
        /// Same field that `AddUpdateSeriesCategry` passes as the category details argument.
        /// </summary>
        public string SeriesCategryDetails 
        {
            get { return strSeriesCategry; }
            set { strSeriesCategry = value; }
        }
        public int SeriesId 
        { 
            get { return iSeriesId; }
            set { iSeriesId = value; }
        }

        public bool IsGoldBond 
        {
            get { return bGoldBond; }
            set { bGoldBond= value; } 
        }   

        #endregion
   
      
        /// <summary>
        /// Only stores the connection setting; no database object is created until an instance
        /// method first needs one.
        /// </summary>
        public Bond(string strConnString)
        {
            strConnection = strConnString;
        }



        
        public GenericResponse AddUpdateBondDetails()
        {
            GenericResponse gResponse = new GenericResponse();

            return gResponse;
        }


        /// <summary>
        /// Runs `stp_BondGetCurrentPastFutureBond` with the filter text and numeric status. The
        /// response is successful whenever a dataset comes back, even an empty one; a null dataset
        /// adds the BOND11 message.
        /// </summary>
        public static GenericResponse GetPastPrFutureBond(string strBondConnection, string strBondFilter, int intBondStatus)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbIPOConnect = null;
            DataSet dsResult = null;
            dbIPOConnect = DatabaseFactory.CreateDatabase(strBondConnection, true);
            dsResult = dbIPOConnect.ExecuteDataSet("stp_BondGetCurrentPastFutureBond", strBondFilter, intBondStatus);
            gResponse.ResponseDataset = dsResult;
            // Created before the null check so callers always find a list, empty on success.
            gResponse.Messages = new List<string>();

            if (gResponse.ResponseDataset == null)
            {
                gResponse.ResponseStatus = false;
                gResponse.Messages.Add(MsgManager.GetMsgCodeValue("BOND11"));
            }
            else
            {
                gResponse.ResponseStatus = true;
            }

            return gResponse;
        }

        /// <summary>
        /// Tables in the `stp_BondGetBondSeriesDetails` result are read by position: 6 holds the
        /// bond header, 1 series, 2 application-number ranges, 3 cheque-in-favour rows, 4 exchange
        /// rows and 5 collection banks. Table 0 is not read here but stays in the returned dataset.
        /// `ResponseStatus` is true only when table 6 has a header row. With no dataset at all, the
        /// status is false and the BOND5 message is added.
        /// </summary>
        public GenericResponse GetBondSeriesDetails(string strBondCode)
        {
            GenericResponse gResponse = new GenericResponse();
            gResponse.Messages = new List<string>();
            bool bBondDetailsStatus = false;
            bool bSeriesStatus = false;
            bool bAppRangeStatus = false;
            bool bChequeInFavourStatus = false;
            bool bCollBankStatus = false;
            bool bExchangeStatus = false;
            bool bBankAccountsStatus = false;

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // The argument `strBondCode` is sent, not the field of the same name; the field is
            // overwritten from the result below.
            gResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_BondGetBondSeriesDetails", strBondCode);

            if (gResponse.ResponseDataset != null)
            {
                // Only the first row is used. With no row, the header fields keep their earlier
                // values and the response reports failure.
                if (gResponse.ResponseDataset.Tables[6].Rows.Count > 0)
                {
                    // `this.` is needed because the parameter `strBondCode` hides the field.
                    this.strBondCode = gResponse.ResponseDataset.Tables[6].Rows[0]["sBondCode"].ToString();
                    strBondName = gResponse.ResponseDataset.Tables[6].Rows[0]["sBondName"].ToString();
                    strStatus = gResponse.ResponseDataset.Tables[6].Rows[0]["sStatus"].ToString();
                    // The column must hold an integer. The value goes through its string form, so
                    // a database null becomes an empty string and `Convert.ToInt32` throws a
                    // `FormatException`.
                    iRegistrarId = Convert.ToInt32(gResponse.ResponseDataset.Tables[6].Rows[0]["nRegistrarID"].ToString());
                    strLeadManager = gResponse.ResponseDataset.Tables[6].Rows[0]["sLeadManager"].ToString();
                    strRating = gResponse.ResponseDataset.Tables[6].Rows[0]["sRating"].ToString();
                    strRatingAgency = gResponse.ResponseDataset.Tables[6].Rows[0]["sRatingAgency"].ToString();
                    strInvestDetails = gResponse.ResponseDataset.Tables[6].Rows[0]["sInvesmentDetails"].ToString();
                    strOtherDetails = gResponse.ResponseDataset.Tables[6].Rows[0]["sOtherDetails"].ToString();
                    strProspectus = gResponse.ResponseDataset.Tables[6].Rows[0]["sProspectusLink"].ToString();
                    bBondDetailsStatus = true;
                    
                    // The `DBNull` test comes first because `Convert.ToBoolean(DBNull.Value)`
                    // throws; a null therefore reads as false.
                    IsGoldBond = gResponse.ResponseDataset.Tables[6].Rows[0]["bGoldBond"] != DBNull.Value && Convert.ToBoolean(gResponse.ResponseDataset.Tables[6].Rows[0]["bGoldBond"]); 
                }

                // Assigned even when empty, unlike tables 2 to 5 below, so `Series` always
                // reflects the latest call.
                dtSeries = gResponse.ResponseDataset.Tables[1];
                if (dtSeries.Rows.Count > 0)
                {
                    bSeriesStatus = true;
                }

                // Replaced only when rows exist; an empty result leaves the previous table or null
                // in place.
                if (gResponse.ResponseDataset.Tables[2].Rows.Count > 0)
                {
                    dtApplicationNo = gResponse.ResponseDataset.Tables[2];                    
                    bAppRangeStatus = true;
                }
                if (gResponse.ResponseDataset.Tables[3].Rows.Count > 0)
                {
                    dtChequeInFav = gResponse.ResponseDataset.Tables[3];
                    bChequeInFavourStatus = true;
                }
                if (gResponse.ResponseDataset.Tables[4].Rows.Count > 0)
                {
                    dtExchange = gResponse.ResponseDataset.Tables[4];
                    bExchangeStatus = true;
                }
                if (gResponse.ResponseDataset.Tables[5].Rows.Count > 0)
                {
                    dtCollBankMapper = gResponse.ResponseDataset.Tables[5];
                    bCollBankStatus = true;
                }                                
                
                // The series and mapping tables do not affect the status; only the header row
                // does.
                if (bBondDetailsStatus)
                    gResponse.ResponseStatus = true;
                else
                    gResponse.ResponseStatus = false;
            }
            else
            {
                gResponse.ResponseStatus = false;
                gResponse.Messages.Add(MsgManager.GetMsgCodeValue("BOND5"));
            }

            return gResponse;
        }

        /// <summary>
        /// Returns false when the number stored for the bond (first cell of
        /// `stp_BondApplicationStatus`) falls inside the inclusive range from `strFromApplnNo` to
        /// `strToApplnNo`, and true otherwise or when no row comes back. For example, a stored
        /// value of 150 against the range 100–200 gives 150 ≥ 100 and not 150 &gt; 200, so false;
        /// against 200–300 it gives true. All three numbers must parse as `Int32`.
        /// </summary>
        public static bool CheckApplicationNo(string strBondCode, string strFromApplnNo, string strToApplnNo, string strIPOConnection, int nId)
        {
            bool bStatus = false;
            Database dbConfig = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            DataSet dsApplicationNo = dbConfig.ExecuteDataSet("stp_BondApplicationStatus", strBondCode, nId);
            string sToApplnNo = string.Empty;

            // If the table is missing, `bStatus` keeps its initial false.
            if (dsApplicationNo.Tables[0] != null)
            {
                if (dsApplicationNo.Tables[0].Rows.Count > 0)
                {
                    sToApplnNo = dsApplicationNo.Tables[0].Rows[0][0].ToString();                    

                    if (Convert.ToInt32(sToApplnNo) >= Convert.ToInt32(strFromApplnNo) && !(Convert.ToInt32(sToApplnNo)>Convert.ToInt32(strToApplnNo)))
                        bStatus = false;
                    else
                        bStatus = true;
                }
                else
                    bStatus = true;
            }

            return bStatus;
        }
        /// <summary>
        /// `stp_BondAppRangeEditionAllowed` answers with a scalar; only 1 means the range may be
        /// edited. Any other value makes the status false and is copied as text into
        /// `ResponseString`, so callers can see which code was returned.
        /// </summary>
        public static GenericResponse IsEditionAllowed(string strIPOConnection, string strBondID, string strGroupID, string strFromNo, string strToNo, string strFlag)
        {
            GenericResponse gResponse = new GenericResponse();

            Database dbConfig = DatabaseFactory.CreateDatabase(strIPOConnection, true);            
            object oStatus=dbConfig.ExecuteScalar("stp_BondAppRangeEditionAllowed",strBondID, strGroupID, strFromNo, strToNo, strFlag);

            if (Convert.ToInt32(oStatus) == 1)
            {
                gResponse.ResponseStatus = true;
            }
            else
            {
                gResponse.ResponseStatus = false;
                gResponse.ResponseString = oStatus.ToString();
            }                      

            return gResponse;
        }

        /// <summary>
        /// Saves the bond held in the fields. For mode "A", result 0 gives success with BOND1 and
        /// -1 gives failure with BOND9; any other result adds no message and leaves
        /// `ResponseStatus` as `GenericResponse` starts it. For mode "E", 0 gives success with
        /// BOND3 and any other value gives failure with BOND4.
        /// </summary>
        public GenericResponse AddUpdateBond()
        {
            GenericResponse gResponse = new GenericResponse();
            string sContent = string.Empty;

            gResponse.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            
            // Enterprise Library assigns these values to the procedure's parameters by position,
            // so this argument order must match the procedure's parameter list exactly.
            object oStatus = dbWebAdmin.ExecuteScalar("stp_BondInsertUpdateBond", strBondCode, strBondName, strStatus, 
                iRegistrarId, strLeadManager, strRating, strRatingAgency, strInvestDetails, strOtherDetails, strProspectus, strChequeInFavourDetails, strExchangeDetails, 
                strBankDetails, strApplnNosDetails, strSeriesDetails, strMode, strLastModifiedBy, strClientType, bGoldBond);


            if (strMode == "A")
            {
                if (Convert.ToInt32(oStatus) == 0)
                {
                    gResponse.ResponseStatus = true;
                    gResponse.Messages.Add(MsgManager.GetMsgCodeValue("BOND1"));
                }
                else if (Convert.ToInt32(oStatus) == -1)
                {
                    gResponse.ResponseStatus = false;
                    gResponse.Messages.Add(MsgManager.GetMsgCodeValue("BOND9"));
                }
            }
            else if (strMode == "E")
            {
                if (Convert.ToInt32(oStatus) == 0)
                {
                    gResponse.ResponseStatus = true;
                    gResponse.Messages.Add(MsgManager.GetMsgCodeValue("BOND3"));
                }
                else
                {
                    gResponse.ResponseStatus = false;
                    gResponse.Messages.Add(MsgManager.GetMsgCodeValue("BOND4"));
                }
            }

            return gResponse;
        }

        /// <summary>
        /// Only the dataset from `stp_BondValidateExchangeCodes` is returned; neither
        /// `ResponseStatus` nor `Messages` is set, so callers must read the tables themselves.
        /// </summary>
        public static GenericResponse ValidateExchangeCodes(string strBondConnection, string strNSECode, string strBSECode, string strMCXCode)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbIPOConnect = null;
            dbIPOConnect = DatabaseFactory.CreateDatabase(strBondConnection, true);
            gResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_BondValidateExchangeCodes", strNSECode, strBSECode, strMCXCode);
            return gResponse;
        }
        
        /// <summary>
        /// A scalar of 0 means the bond code is not found and any other number means it exists; for
        /// example, 2 still gives true.
        /// </summary>
        public static GenericResponse IsBondExists(string strBondConnection, string strBondCode)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbBondConnect = null;
            object objBondExist = null;
            dbBondConnect = DatabaseFactory.CreateDatabase(strBondConnection, true);
            objBondExist = dbBondConnect.ExecuteScalar("stp_BondIsBondExist", strBondCode);
            if (Convert.ToInt32(objBondExist) == 0)
                gResponse.ResponseStatus = false;
            else
                gResponse.ResponseStatus = true;
            return gResponse;
        }

        /// <summary>
        /// True only when `stp_BondIsPastBond` returns exactly 1 for the given end date; any other
        /// number gives false.
        /// </summary>
        public static GenericResponse IsBondExpired(string strBondConnection, string strEndDateTime)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbBondConnect = null;
            object objBondPast = null;
            dbBondConnect = DatabaseFactory.CreateDatabase(strBondConnection, true);
            objBondPast = dbBondConnect.ExecuteScalar("stp_BondIsPastBond", strEndDateTime);
            if (Convert.ToInt32(objBondPast) == 1)
                gResponse.ResponseStatus = true;
            else
                gResponse.ResponseStatus = false;
            return gResponse;
        }

        /// <summary>
        /// True only when `stp_BondIsFutureBond` returns exactly 1 for the given start date.
        /// </summary>
        public static GenericResponse IsBondForthComing(string strBondConnection, string strStartDateTime)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbBondConnect = null;
            object objBondFuture = null;
            dbBondConnect = DatabaseFactory.CreateDatabase(strBondConnection, true);
            objBondFuture = dbBondConnect.ExecuteScalar("stp_BondIsFutureBond", strStartDateTime);
            if (Convert.ToInt32(objBondFuture) == 1)
                gResponse.ResponseStatus = true;
            else
                gResponse.ResponseStatus = false;

            return gResponse;
        }

        /// <summary>
        /// An empty date string is replaced with a fixed 01/01/1990 value, passed through
        /// `IPOCommonMethods.ConvertToNormalDate`, before calling `stp_ValidateBondDates`. A null
        /// string is not replaced, because it does not equal `string.Empty`. Success only means a
        /// first result table exists; the rows are left for the caller to interpret.
        /// </summary>
        public static GenericResponse ValidateBondDatesWithTransaction(string strBondCode, string strEndDateTime, string strStartDateTime, int iFlag, string strBondConnection)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbBondConnect = null;
            dbBondConnect = DatabaseFactory.CreateDatabase(strBondConnection, true);
            if (strStartDateTime == string.Empty)
                strStartDateTime = IPOCommonMethods.ConvertToNormalDate("01/01/1990");
            if (strEndDateTime == string.Empty)
                strEndDateTime = IPOCommonMethods.ConvertToNormalDate("01/01/1990");

            gResponse.ResponseDataset = dbBondConnect.ExecuteDataSet("stp_ValidateBondDates", strBondCode, strEndDateTime, strStartDateTime, iFlag);
            if (gResponse.ResponseDataset.Tables[0] != null)
            {
                gResponse.ResponseStatus = true;
            }
            else
                gResponse.ResponseStatus = false;

            return gResponse;
        }

        /// <summary>
        /// Lists bonds matching the name, code and date filters; a null dataset gives failure with
        /// the IPO11 message.
        /// </summary>
        public static GenericResponse ListBonds(string strIPOConnection, string strBondName, string strBondCode, string strFromDate, string strToDate)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbIPOConnect = null;
            DataSet dsResult = null;
            dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            dsResult = dbIPOConnect.ExecuteDataSet("stp_BondGetBondList", strBondName, strBondCode, strFromDate, strToDate);
            gResponse.ResponseDataset = dsResult;
            gResponse.Messages = new List<string>();

            if (gResponse.ResponseDataset == null)
            {
                gResponse.ResponseStatus = false;
                gResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));

            }
            else
            {
                gResponse.ResponseStatus = true;
            }

            return gResponse;
            
        }

        

        /// <summary>
        /// Same pattern as `ListBonds` for `stp_BondGetBondCodes`, with the WA5 message when
        /// nothing comes back.
        /// </summary>
        public static GenericResponse GetBondCodes(string strWAConnection)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbWAConnection = null;
            DataSet dsResult = null;
            dbWAConnection = DatabaseFactory.CreateDatabase(strWAConnection, true);
            dsResult = dbWAConnection.ExecuteDataSet("stp_BondGetBondCodes");
            gResponse.ResponseDataset = dsResult;
            gResponse.Messages = new List<string>();

            if (gResponse.ResponseDataset == null)
            {
                gResponse.ResponseStatus = false;
                gResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));

            }
            else
            {
                gResponse.ResponseStatus = true;
            }

            return gResponse;

        }

        /// <summary>
        /// Returns the series rows from `stp_GetSerieslist` for one bond code, with the IPO11
        /// message on a null dataset.
        /// </summary>
        public static GenericResponse GetSeriesList(string strIPOConnection, string strBondCode)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbIPOConnect = null;
            DataSet dsResult = null;
            dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            dsResult = dbIPOConnect.ExecuteDataSet("stp_GetSerieslist", strBondCode);
            gResponse.ResponseDataset = dsResult;
            gResponse.Messages = new List<string>();

            if (gResponse.ResponseDataset == null)
            {
                gResponse.ResponseStatus = false;
                gResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));

            }
            else
            {
                gResponse.ResponseStatus = true;
            }

            return gResponse;
        }

        /// <summary>
        /// Saves one series category from the fields; `strBondCode`, `iAppCategory`, the dates,
        /// `lMinBonds`, `lMultipleOf`, the category details, `strMode` and `iSeriesId` must be set
        /// first. The result is mapped as in `AddUpdateBond`, except that -1 in mode "A" gives
        /// BOND27.
        /// </summary>
        public GenericResponse AddUpdateSeriesCategry()
        {
            GenericResponse gResponse = new GenericResponse();
            string sContent = string.Empty;

            gResponse.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            object oStatus = dbWebAdmin.ExecuteScalar("stp_BondInsertUpdateSeriesCatgry", strBondCode, 
                iAppCategory, dtStartDate, dtEndDate, lMinBonds, lMultipleOf, SeriesCategryDetails, strMode, iSeriesId);

            if (strMode == "A")
            {
                if (Convert.ToInt32(oStatus) == 0)
                {
                    gResponse.ResponseStatus = true;
                    gResponse.Messages.Add(MsgManager.GetMsgCodeValue("BOND1"));
                }
                else if (Convert.ToInt32(oStatus) == -1)
                {
                    gResponse.ResponseStatus = false;
                    gResponse.Messages.Add(MsgManager.GetMsgCodeValue("BOND27"));
                }
            }
            else if (strMode == "E")
            {
                if (Convert.ToInt32(oStatus) == 0)
                {
                    gResponse.ResponseStatus = true;
                    gResponse.Messages.Add(MsgManager.GetMsgCodeValue("BOND3"));
                }
                else
                {
                    gResponse.ResponseStatus = false;
                    gResponse.Messages.Add(MsgManager.GetMsgCodeValue("BOND4"));
                }
            }

            return gResponse;
        }

        /// <summary>
        /// Overload told apart by the integer category in second place. It calls
        /// `stp_ValidateBondCategryDates` with the same empty-date replacement as the bond-level
        /// version.
        /// </summary>
        public static GenericResponse ValidateBondDatesWithTransaction(string strBondCode, int iAppCategry, string strEndDateTime, string strStartDateTime, int iFlag, string strIPOConnection)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbBondConnect = null;
            dbBondConnect = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            if (strStartDateTime == string.Empty)
                strStartDateTime = IPOCommonMethods.ConvertToNormalDate("01/01/1990");
            if (strEndDateTime == string.Empty)
                strEndDateTime = IPOCommonMethods.ConvertToNormalDate("01/01/1990");

            gResponse.ResponseDataset = dbBondConnect.ExecuteDataSet("stp_ValidateBondCategryDates", strBondCode,
                iAppCategry, strEndDateTime, strStartDateTime, iFlag);
            if (gResponse.ResponseDataset.Tables[0] != null)
            {
                gResponse.ResponseStatus = true;
            }
            else
                gResponse.ResponseStatus = false;

            return gResponse;
        }

        /// <summary>
        /// Returns the client-type rows from `stp_BondGetClientTypeForBond`; the status is true
        /// whenever a first table exists.
        /// </summary>
        public static GenericResponse GetClientTypeforBond(string strWebAdminConnect, string strBondCode)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbWebAdminConnect = DatabaseFactory.CreateDatabase(strWebAdminConnect, true);
            gResponse.ResponseDataset = dbWebAdminConnect.ExecuteDataSet("stp_BondGetClientTypeForBond", strBondCode);
            if (gResponse.ResponseDataset.Tables[0] != null)
            {
                gResponse.ResponseStatus = true;
                gResponse.ResponseDataset = gResponse.ResponseDataset;
            }
            else
            {
                gResponse.ResponseStatus = false;
            }
            return gResponse;
        }

        /// <summary>
        /// Takes its own connection setting and does not use `strConnection` or `dbWebAdmin`, so no
        /// bond state is needed on the instance.
        /// </summary>
        public GenericResponse GetTransactionSeries(string strBondCode, string strIPOConnection)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbIPOConnection = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            gResponse.ResponseDataset = dbIPOConnection.ExecuteDataSet("stp_GetBondSeriesTransaction", strBondCode);
            if (gResponse.ResponseDataset.Tables[0] != null)
            {
                gResponse.ResponseStatus = true;
            }
            else
                gResponse.ResponseStatus = false;
            return gResponse;
        }

        /// <summary>
        /// Looks up category rows for one bond and series name through `stp_GetBondSeriesCategry`.
        /// Success only means a first table came back, which may be empty.
        /// </summary>
        public GenericResponse ValidateSeriesCategry(string strBondCode, string strSeriesName, string strIPOConnection)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbIPOConnection = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            gResponse.ResponseDataset = dbIPOConnection.ExecuteDataSet("stp_GetBondSeriesCategry", strBondCode, strSeriesName);
            if (gResponse.ResponseDataset.Tables[0] != null)
            {
                gResponse.ResponseStatus = true;
            }
            else
                gResponse.ResponseStatus = false;
            return gResponse;
        }

        /// <summary>
        /// Returns the category transaction rows from `stp_GetBondCategryTransaction`; like the two
        /// methods above, it ignores the instance's connection.
        /// </summary>
        public GenericResponse GetTransactionSeriesCategry(string strBondCode, string strIPOConnection)
        {
            GenericResponse gResponse = new GenericResponse();
            Database dbIPOConnection = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            gResponse.ResponseDataset = dbIPOConnection.ExecuteDataSet("stp_GetBondCategryTransaction", strBondCode);
            if (gResponse.ResponseDataset.Tables[0] != null)
            {
                gResponse.ResponseStatus = true;
            }
            else
                gResponse.ResponseStatus = false;
            return gResponse;
        }

        /// <summary>
        /// Deletes the category given by the `strBondCode` and `iAppCategory` fields, which must be
        /// set first. Result 0 gives success; -1 gives failure with IPO4; any other value leaves
        /// the default status and no message.
        /// </summary>
        public GenericResponse RemoveBondCategory()
        {
            GenericResponse gResponse = new GenericResponse();            

            gResponse.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            
            object oStatus = dbWebAdmin.ExecuteScalar("stp_BondRemoveBondCategory", strBondCode, iAppCategory);

            if (Convert.ToInt32(oStatus) == 0)
            {
                gResponse.ResponseStatus = true;                
            }
            else if(Convert.ToInt32(oStatus) == -1)
            {
                gResponse.ResponseStatus = false;
                gResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO4"));
            }                


            return gResponse;
        }
    }
}
