/*
 * Loads an IPO client's profile from stored procedures into this object's fields and reports the
 * outcome as a GenericResponse of status plus message codes, never as a thrown exception. The
 * constructor only stores a connection string; the first method call builds an Enterprise Library
 * Database from it, and that Database is reused by every later call on the same instance. The two
 * lookup methods expect the procedure to return a client table first and a beneficiary table
 * second, and they fill the properties from the first row. GetRegisteredClientDetails also asks
 * GetFundDetails for an available balance, whose source depends on the ODIN flag just read from
 * that row.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;


using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using LORVETRO.RMSComp;

namespace LORVETRO.IPOBL
{
    public class UserDetails
    {
        /// <summary>
        /// Created lazily by whichever method runs first and then shared by all of them, so any
        /// connection string supplied after that point has no effect on this instance.
        /// </summary>
        Database dbIPOConnect = null;

        /// <summary>
        /// Connection string given to the constructor; used to build the shared Database unless
        /// GetClientUCCDetails runs first with its own argument.
        /// </summary>
        private string strIPOConnection;

        private string strClientId;
        private string strGroupId;
        private string strWAUserId;
        /// <summary>
        /// Fields with an empty-string initializer read as "" before any lookup, while the
        /// uninitialized ones read as null until a method or setter assigns them.
        /// </summary>
        private string strFirstName = string.Empty;
        private string strLastName = string.Empty;
        private string strClientType;
        private int intIPOCategoryCode;
        private string strBranch = string.Empty;
        private string strBrokerCode = string.Empty;
        private string strSubBrokerCode = string.Empty;
        private string strPANNo;
        private string strCustodianCode = string.Empty;
        private string strAddress1 = string.Empty;
        private string strAddress2 = string.Empty;
        private string strAddress3 = string.Empty;
        private bool bODINClient;
        /// <summary>
        /// Filled only by GetRegisteredClientDetails through GetFundDetails; it stays 0 after a
        /// manual lookup or a failed fund query.
        /// </summary>
        private double dbIPOAvailableBalance;
        /// <summary>
        /// DPId, BeneficiaryId, DPRemark, DPIdName, DPIdnName, DPType, IPOCategoryCode, UCC and
        /// BSEUCC are not assigned by any method here, only through their property setters.
        /// </summary>
        private string strDPId;
        private string strBeneficiaryId;
        private string strDPRemark;
        private string strDPIdName;
        private string strDPIdnName;
        private string strDPType;
        /// <summary>
        /// Holds the second result table of a lookup, and only when that table has rows, so on a
        /// reused instance a lookup that finds no beneficiaries leaves the previous table in place.
        /// </summary>
        private DataTable dtBeneficiaryId;
        private string strUCC = string.Empty;
        private string strBSEUCC = string.Empty;
        private string strBSECode = string.Empty;
        private string strNSECode = string.Empty;
        private int nProductAllowed;
        /// <summary>
        /// Set by GetRegisteredClientDetails and by the beneficiary-id branch of
        /// GetManualClientDetails; the PAN branch leaves whatever value it already had.
        /// </summary>
        public bool bMFIPOOrdersValidationStatus = false;
        public string ClientId
        {
            get { return strClientId; }
            set { strClientId = value; }
        }

        public string GroupId
        {
            get { return strGroupId; }
            set { strGroupId = value; }
        }

        public string WAUserId
        {
            get { return strWAUserId; }
            set { strWAUserId = value; }
        }

        public string FirstName
        {
            get { return strFirstName; }
            set { strFirstName = value; }
        }

        public string LastName
        {
            get { return strLastName; }
            set { strLastName = value; }
        }

        public string ClientType
        {
            get { return strClientType; }
            set { strClientType = value; }
        }

        public int IPOCategoryCode
        {
            get { return intIPOCategoryCode; }
            set { intIPOCategoryCode = value; }
        }

        public string BranchCode
        {
            get { return strBranch; }
            set { strBranch = value; }
        }

        public string BrokerCode
        {
            get { return strBrokerCode; }
            set { strBrokerCode = value; }
        }

        public string SubBrokerCode
        {
            get { return strSubBrokerCode; }
            set { strSubBrokerCode = value; }
        }

        public string PAN
        {
            get { return strPANNo; }
            set { strPANNo = value; }
        }

        public string CustodianCode
        {
            get { return strCustodianCode; }
            set { strCustodianCode = value; }
        }

        public string Address1
        {
            get { return strAddress1; }
            set { strAddress1 = value; }
        }

        public string Address2
        {
            get { return strAddress2; }
            set { strAddress2 = value; }
        }

        public string Address3
        {
            get { return strAddress3; }
            set { strAddress3 = value; }
        }

        public bool ODINUser
        {
            get { return bODINClient; }
            set { bODINClient = value; }
        }

        public double IPOBalance
        {
            get { return dbIPOAvailableBalance; }
            set { dbIPOAvailableBalance = value; }
        }

        public string DPId
        {
            get { return strDPId; }
            set { strDPId = value; }
        }

        public string BeneficiaryId
        {
            get { return strBeneficiaryId; }
            set { strBeneficiaryId = value; }
        }

        public string DPRemark
        {
            get { return strDPRemark; }
            set { strDPRemark = value; }
        }

        public string DPIdName
        {
            get { return strDPIdName; }
            set { strDPIdName = value; }
        }

        public string DPIdnName
        {
            get { return strDPIdnName; }
            set { strDPIdnName = value; }
        }

        public string DPType
        {
            get { return strDPType; }
            set { strDPType = value; }
        }

        /// <summary>
        /// Read-only to callers; it changes only when a lookup method assigns the beneficiary
        /// table.
        /// </summary>
        public DataTable BeneficiaryDetails
        {
            get { return dtBeneficiaryId; }
        }

        public string UCC
        {
            get { return strUCC; }
            set { strUCC = value; }
        }

        public string BSEUCC
        {
            get { return strBSEUCC; }
            set { strBSEUCC = value; }
        }

        public string BSECode
        {
            get { return strBSECode; }
            set { strBSECode = value; }
        }

        public string NSECode
        {
            get { return strNSECode; }
            set { strNSECode = value; }
        }

        public int ProductAllowed
        {
            get { return nProductAllowed; }
            set { nProductAllowed = value; }
        }

        /// <summary>
        /// No connection is opened here; the string is consumed on the first database call.
        /// </summary>
        public UserDetails(string strConnstring)
        {
            strIPOConnection = strConnstring;
        }

        /// <summary>
        /// strAppCatCode is passed as the procedure's third argument and defaults to "". Checks do
        /// not stop at the first problem, so a client with no PAN and no beneficiary rows gets both
        /// IPO19 and IPO15 in Messages, with ResponseStatus false, while the fields are still
        /// filled.
        /// </summary>
        public GenericResponse GetRegisteredClientDetails(string strClientId, string strGroupId, string strODINConnString, string strPGConnString, string strAppCatCode = "")
        {
            GenericResponse objGenResponse = new GenericResponse();

            objGenResponse.ResponseStatus = true;
            objGenResponse.Messages = new System.Collections.Generic.List<string>();

            try
            {
                // Lazy creation: only the first call on an instance builds the Database.
                if (dbIPOConnect == null)
                    dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection, true);

                // Enterprise Library matches these values to the stored procedure's parameters by
                // position, so their order must follow the procedure's parameter list.
                objGenResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOGetRegisteredClientDetails", strClientId, strGroupId, strAppCatCode);

                // If the procedure returns no tables, this index throws and the outer catch
                // reports IPO16.
                DataTable dtResult = objGenResponse.ResponseDataset.Tables[0];

                // Only row 0 is read; any further rows are ignored.
                if (dtResult.Rows.Count > 0)
                {
                    ClientId = strClientId;
                    GroupId = strGroupId;

                    strWAUserId = dtResult.Rows[0]["nWAUserId"].ToString();
                    strFirstName = dtResult.Rows[0]["sFName"].ToString();
                    strLastName = dtResult.Rows[0]["sLName"].ToString();
                    BrokerCode = dtResult.Rows[0]["sBrokerCode"].ToString();
                    SubBrokerCode = dtResult.Rows[0]["sSubBrokerCode"].ToString();
                    strAddress1 = dtResult.Rows[0]["sAddress1"].ToString();
                    strAddress2 = dtResult.Rows[0]["sAddress2"].ToString();
                    strAddress3 = dtResult.Rows[0]["sAddress3"].ToString();
                    // The branch is taken from the group id argument rather than from a column.
                    BranchCode = GroupId;
                    CustodianCode = dtResult.Rows[0]["sCustodianCode"].ToString();
                    strBSECode = dtResult.Rows[0]["sBSECode"].ToString();
                    strNSECode = dtResult.Rows[0]["sNSECode"].ToString();
                    // Convert.ToInt32 throws on a DBNull value; the outer catch then reports
                    // IPO16, and the fields assigned above keep their new values.
                    ProductAllowed = Convert.ToInt32(dtResult.Rows[0]["nProductAllowed"]);
                    // Convert.ToBoolean accepts only "True" or "False" in any letter case, so "1",
                    // "" (which is what a DBNull gives) or any other text throws and is treated as
                    // false.
                    try
                    {
                        bODINClient = Convert.ToBoolean(dtResult.Rows[0]["bODINUser"].ToString());
                    }
                    catch
                    {
                        bODINClient = false;
                    }
                    strPANNo = dtResult.Rows[0]["sPAN"].ToString();
                    bool _bMFIPOOrdersValidationStatus = false;
                    // TryParse leaves the flag false when the text is not a boolean, including the
                    // "" produced by a DBNull value.
                    bool.TryParse(dtResult.Rows[0]["bMFIPOOrdersValidationStatus"].ToString(), out _bMFIPOOrdersValidationStatus);
                    bMFIPOOrdersValidationStatus = _bMFIPOOrdersValidationStatus;

                    // A missing PAN marks the response as failed but does not return early, so the
                    // client type, beneficiary table and balance are still loaded.
                    if (string.IsNullOrEmpty(dtResult.Rows[0]["sPAN"].ToString()))
                    {
                        objGenResponse.ResponseStatus = false;
                        objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO19"));
                    }

                    strClientType = dtResult.Rows[0]["sClientTypeCode"].ToString();

                    // The procedure must return a second table; without one this index throws and
                    // the whole call reports IPO16.
                    if (objGenResponse.ResponseDataset.Tables[1].Rows.Count > 0)
                    {
                        dtBeneficiaryId = objGenResponse.ResponseDataset.Tables[1];
                    }
                    else
                    {
                        objGenResponse.ResponseStatus = false;
                        objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO15"));
                    }

                    // Must run after the ODIN flag is parsed, because ODINUser selects which
                    // connection GetFundDetails uses. It runs even when ResponseStatus is already
                    // false.
                    dbIPOAvailableBalance = GetFundDetails(strClientId, strGroupId, ODINUser, strODINConnString, strPGConnString);
                }
                else
                {
                    // No matching client: no field is changed and the dataset is still returned to
                    // the caller.
                    objGenResponse.ResponseStatus = false;
                    objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO18"));
                }
            }
            catch (Exception ex)
            {
                // Any exception adds IPO16 to messages already collected; fields assigned before
                // the failure are not rolled back.
                objGenResponse.ResponseStatus = false;
                objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO16"));
                ErrorLog.WriteLog("IPOUserDetails", "GetRegisteredClientDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return objGenResponse;
        }

        /// <summary>
        /// Static, so it touches no instance state, and it returns 0 on any exception after logging
        /// it. For example, with bODINUser true the ODIN string becomes the first ProductBalance
        /// argument, while the PG string is still passed as the fifth argument in both cases.
        /// </summary>
        public static double GetFundDetails(string strClientId, string strGroupId, bool bODINUser, string strODINConnString, string strPGConnString)
        {
            double dbIPOAvailableBalance = 0;

            try
            {
                string strConnString = string.Empty;

                if (bODINUser)
                {
                    strConnString = strODINConnString;
                }
                else
                {
                    strConnString = strPGConnString;
                }

                clsFundAllocation objFund = new clsFundAllocation();
                // A User built from the same client and group ids supplies ManagerVersion, which
                // goes to ProductBalance as its last argument along with the fixed value 7.
                LORVETRO.UserBL.User objUser = new User(strClientId, strGroupId);
                string managerVersion = objUser.ManagerVersion;
                dbIPOAvailableBalance = objFund.ProductBalance(strConnString, strClientId, 7, strGroupId, strPGConnString, managerVersion);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOUserDetails", "GetFundDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return dbIPOAvailableBalance;
        }

        /// <summary>
        /// Two modes share the same procedure: with bBeneficiaryId false both the PAN and the
        /// beneficiary id are sent, and with it true the PAN is sent as "" so the match depends on
        /// the beneficiary id alone. Unlike the registered lookup, ClientId and GroupId come from
        /// the row, and the exchange codes, client type, product count and balance are not loaded.
        /// </summary>
        public GenericResponse GetManualClientDetails(string strPANNo, string strClientBeneficiaryId, bool bBeneficiaryId)
        {
            GenericResponse objGenResponse = new GenericResponse();

            objGenResponse.ResponseStatus = true;
            objGenResponse.Messages = new System.Collections.Generic.List<string>();

            try
            {
                if (dbIPOConnect == null)
                    dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection, true);

                if (!bBeneficiaryId)
                {
                    objGenResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOManualClientDetails", strPANNo, strClientBeneficiaryId);

                    DataTable dtResult = objGenResponse.ResponseDataset.Tables[0];

                    if (dtResult.Rows.Count > 0)
                    {
                        // Login ids are taken from the result, so they can replace whatever
                        // ClientId and GroupId held before.
                        ClientId = dtResult.Rows[0]["sLoginUserId"].ToString();
                        GroupId = dtResult.Rows[0]["sLoginGroupId"].ToString();
                        strWAUserId = dtResult.Rows[0]["nWAUserId"].ToString();
                        strFirstName = dtResult.Rows[0]["sFName"].ToString();
                        strLastName = dtResult.Rows[0]["sLName"].ToString();
                        BrokerCode = dtResult.Rows[0]["sBrokerCode"].ToString();
                        SubBrokerCode = dtResult.Rows[0]["sSubBrokerCode"].ToString();
                        strAddress1 = dtResult.Rows[0]["sAddress1"].ToString();
                        strAddress2 = dtResult.Rows[0]["sAddress2"].ToString();
                        strAddress3 = dtResult.Rows[0]["sAddress3"].ToString();
                        BranchCode = GroupId;
                        CustodianCode = dtResult.Rows[0]["sCustodianCode"].ToString();
                        try
                        {
                            // Same parsing rule as the registered lookup: any text other than True
                            // or False leaves the client marked as non-ODIN.
                            bODINClient = Convert.ToBoolean(dtResult.Rows[0]["bODINUser"].ToString());
                        }
                        catch
                        {
                            bODINClient = false;
                        }
                        // this. is needed because the strPANNo parameter hides the field of the
                        // same name.
                        this.strPANNo = dtResult.Rows[0]["sPAN"].ToString();

                        // The check uses the PAN returned by the database, not the strPANNo
                        // argument.
                        if (string.IsNullOrEmpty(dtResult.Rows[0]["sPAN"].ToString()))
                        {
                            objGenResponse.ResponseStatus = false;
                            objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO19"));
                        }

                        // As in the registered lookup, a second result table is required, and an
                        // empty one adds IPO15 without clearing an earlier beneficiary table.
                        if (objGenResponse.ResponseDataset.Tables[1].Rows.Count > 0)
                        {
                            dtBeneficiaryId = objGenResponse.ResponseDataset.Tables[1];
                        }
                        else
                        {
                            objGenResponse.ResponseStatus = false;
                            objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO15"));
                        }
                    }
                    else
                    {
                        objGenResponse.ResponseStatus = false;
                        objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO18"));
                    }
                }
                else
                {
                    // Sending "" in place of the PAN makes the beneficiary id the only search
                    // value, whatever PAN the caller passed.
                    objGenResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOManualClientDetails", "", strClientBeneficiaryId);

                    DataTable dtResult = objGenResponse.ResponseDataset.Tables[0];

                    if (dtResult.Rows.Count > 0)
                    {
                        ClientId = dtResult.Rows[0]["sLoginUserId"].ToString();
                        GroupId = dtResult.Rows[0]["sLoginGroupId"].ToString();
                        strWAUserId = dtResult.Rows[0]["nWAUserId"].ToString();
                        strFirstName = dtResult.Rows[0]["sFName"].ToString();
                        strLastName = dtResult.Rows[0]["sLName"].ToString();
                        BrokerCode = dtResult.Rows[0]["sBrokerCode"].ToString();
                        SubBrokerCode = dtResult.Rows[0]["sSubBrokerCode"].ToString();
                        strAddress1 = dtResult.Rows[0]["sAddress1"].ToString();
                        strAddress2 = dtResult.Rows[0]["sAddress2"].ToString();
                        strAddress3 = dtResult.Rows[0]["sAddress3"].ToString();
                        BranchCode = GroupId;
                        CustodianCode = dtResult.Rows[0]["sCustodianCode"].ToString();
                        try
                        {
                            bODINClient = Convert.ToBoolean(dtResult.Rows[0]["bODINUser"].ToString());
                        }
                        catch
                        {
                            bODINClient = false;
                        }
                        this.strPANNo = dtResult.Rows[0]["sPAN"].ToString();
                        // Only this branch refreshes the order-validation flag.
                        bool _bMFIPOOrdersValidationStatus = false;
                        bool.TryParse(dtResult.Rows[0]["bMFIPOOrdersValidationStatus"].ToString(), out _bMFIPOOrdersValidationStatus);
                        bMFIPOOrdersValidationStatus = _bMFIPOOrdersValidationStatus;

                        if (string.IsNullOrEmpty(dtResult.Rows[0]["sPAN"].ToString()))
                        {
                            objGenResponse.ResponseStatus = false;
                            objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO19"));
                        }

                        if (objGenResponse.ResponseDataset.Tables[1].Rows.Count > 0)
                        {
                            dtBeneficiaryId = objGenResponse.ResponseDataset.Tables[1];
                        }
                        else
                        {
                            objGenResponse.ResponseStatus = false;
                            objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO15"));
                        }
                    }
                    else
                    {
                        objGenResponse.ResponseStatus = false;
                        objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO18"));
                    }
                }
            }
            catch (Exception ex)
            {
                objGenResponse.ResponseStatus = false;
                objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO16"));
                ErrorLog.WriteLog("IPOManualUserDetails", "GetManualClientDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return objGenResponse;
        }

        /// <summary>
        /// The eleven values go to the update procedure by position, so their order must match its
        /// parameter list. The returned dataset is not inspected: ResponseStatus stays true
        /// whenever the call does not throw, and an exception sets it false with IPO4. No field of
        /// this object is changed.
        /// </summary>
        public GenericResponse UpdateManualClientDetails(string sWAUserId, string strPANNo, string strBeneficiaryId, string strDPId, string sClientTypeCode, string nCategoryId, 
            string sName, string sBrokerCode, string nSubBrokerCode, string sAddress,  string sCustodianCode)
        {
            GenericResponse objGenResponse = new GenericResponse();

            objGenResponse.ResponseStatus = true;
            objGenResponse.Messages = new System.Collections.Generic.List<string>();

            try
            {
                if (dbIPOConnect == null)
                    dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection, true);

                objGenResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_UpdateIPOManualClientDetails", sWAUserId, strPANNo,
                    strBeneficiaryId, strDPId, sClientTypeCode, nCategoryId, sName, sBrokerCode, nSubBrokerCode, sAddress, sCustodianCode);
            }
            catch (Exception ex)
            {
                objGenResponse.ResponseStatus = false;
                objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO4"));
                ErrorLog.WriteLog("IPOManualUserDetails", "UpdateManualClientDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return objGenResponse;
        }

        /// <summary>
        /// The strIPOConnection parameter hides the field, so it is used only if no Database exists
        /// yet on this instance; if an earlier call already built one, that Database is reused and
        /// the argument is ignored. A found row sets only ClientId and GroupId, and no column
        /// values are copied into fields.
        /// </summary>
        public GenericResponse GetClientUCCDetails(string strUserId, string strGroupId, string strIPOConnection)
        {
            GenericResponse objGenResponse = new GenericResponse();

            objGenResponse.ResponseStatus = true;
            objGenResponse.Messages = new System.Collections.Generic.List<string>();

            try
            {
                if (dbIPOConnect == null)
                    dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection, true);

                objGenResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOClientUCCDetails", strUserId, strGroupId);

                var dt = objGenResponse.ResponseDataset.Tables[0];

                // A null table and an empty table both give ResponseStatus false and the message
                // IPO33.
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        ClientId = strUserId;
                        GroupId = strGroupId;
                    }
                    else
                    {
                        objGenResponse.ResponseStatus = false;
                        objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO33"));
                    }
                }
                else
                {
                    objGenResponse.ResponseStatus = false;
                    objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO33"));
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a result with no tables at all, are reported as IPO16
                // rather than IPO33.
                objGenResponse.ResponseStatus = false;
                objGenResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO16"));
                ErrorLog.WriteLog("IPOUserDetails", "GetClientUCCDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return objGenResponse;
        }
    }
}
