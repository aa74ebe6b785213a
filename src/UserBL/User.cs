using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.UserBL
{
    /// <summary>
    /// A client of the back office, loaded from its WebAdmin user record
    /// </summary>
    public class User : BaseUser
    {
        #region "Properties"
        /// <summary>The client's group</summary>
        public string GroupId { get; private set; }
        /// <summary>True when the client trades through ODIN (its funds are in the ODIN database)</summary>
        public bool OdinUser { get; private set; }
        /// <summary>The address of the client's order manager, as its record holds it</summary>
        public string ManagerIP { get; private set; }
        /// <summary>The version of the client's order manager, as its record holds it</summary>
        public string ManagerVersion { get; private set; }
        #endregion

        #region "Constructor"
        /// <summary>
        /// Loads the user record of the client; a client without one keeps its ids and no flags
        /// </summary>
        public User(string strClientId, string strGroupId)
        {
            UserId = strClientId;
            GroupId = strGroupId;
            ManagerIP = string.Empty;
            ManagerVersion = string.Empty;
            string strCFT = string.Empty;
            try
            {
                Database dbWebAdmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataTable dtUser = dbWebAdmin.ExecuteDataSet("stp_WAGetUserDetails", strClientId, strGroupId).Tables[0];
                if (dtUser.Rows.Count > 0)
                {
                    OdinUser = Convert.ToBoolean(dtUser.Rows[0]["bODINUser"]);
                    ManagerIP = dtUser.Rows[0]["sManagerIP"].ToString();
                    ManagerVersion = dtUser.Rows[0]["sManagerVersion"].ToString();
                    strCFT = dtUser.Rows[0]["sCFT"].ToString();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("User.cs", "User", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            UserInfo = new UserInfo(strClientId, strGroupId, strCFT);
        }
        #endregion

        #region "Public Methods"
        /// <summary>
        /// Checks a registered client for a product: "-1" no such client, "-2" product not allowed, "-3" inactive client,
        /// else the client's WebAdmin user id. The table of the caller's look-ups is not needed here.
        /// </summary>
        public static string ValidateClientIdAndProductAllowed(string strClientId, string strGroupId, int nProductId, DataTable dtClientDetails)
        {
            string strStatus = "-1";
            try
            {
                Database dbWebAdmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                strStatus = dbWebAdmin.ExecuteScalar("stp_WAValidateClientIdAndProduct", strClientId, strGroupId, nProductId).ToString();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("User.cs", "ValidateClientIdAndProductAllowed", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return strStatus;
        }
        #endregion
    }
}
