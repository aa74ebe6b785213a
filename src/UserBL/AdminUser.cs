using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.UserBL
{
    /// <summary>
    /// A back-office user, loaded from its WebAdmin record
    /// </summary>
    public class AdminUser : BaseUser
    {
        #region "Properties"
        /// <summary>The unique number of the admin's record (empty when it has none)</summary>
        public string UserUniqueId { get; private set; }
        #endregion

        #region "Constructor"
        /// <summary>Loads the admin's record; an admin without one keeps its id and an empty unique id</summary>
        public AdminUser(string strUserId)
        {
            UserId = strUserId;
            UserUniqueId = string.Empty;
            try
            {
                Database dbWebAdmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataTable dtAdmin = dbWebAdmin.ExecuteDataSet("stp_WAGetAdminUserDetails", strUserId).Tables[0];
                if (dtAdmin.Rows.Count > 0)
                    UserUniqueId = dtAdmin.Rows[0]["nAdminUniqueId"].ToString();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("AdminUser.cs", "AdminUser", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            UserInfo = new UserInfo(strUserId, string.Empty, string.Empty);
        }
        #endregion

        #region "Public Methods"
        /// <summary>
        /// The active registered clients of the client id and group given (empty = any): sLoginUserId, sLoginGroupId
        /// </summary>
        public static DataTable GetAllMappedRetailUsers(string strClientId, string strGroupId)
        {
            DataTable dtUsers = null;
            try
            {
                Database dbWebAdmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                dtUsers = dbWebAdmin.ExecuteDataSet("stp_WAGetAllMappedRetailUsers", strClientId, strGroupId).Tables[0];
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("AdminUser.cs", "GetAllMappedRetailUsers", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return dtUsers;
        }
        #endregion
    }
}
