using LORVETRO.GenericBL;

namespace LORVETRO.UserBL
{
    /// <summary>
    /// The session data of a user: its ids, client facilities and the connections of its databases
    /// </summary>
    public class UserInfo
    {
        #region "Properties"
        public string UserId { get; private set; }
        public string GroupId { get; private set; }
        /// <summary>Client facilities, "value$name|value$name..."</summary>
        public string CFT { get; private set; }
        public string PGWDBConString { get { return GenericConfigManager.PG_CONN_STRING; } }
        public string WEBADMINConString { get { return GenericConfigManager.WEBADMIN_CONN_STRING; } }
        public string OMConString { get { return GenericConfigManager.OM_CONN_STRING; } }
        public string IPOWEBConString { get { return GenericConfigManager.IPO_CONN_STRING; } }
        #endregion

        public UserInfo(string strUserId, string strGroupId, string strCFT)
        {
            UserId = strUserId;
            GroupId = strGroupId;
            CFT = strCFT;
        }
    }
}
