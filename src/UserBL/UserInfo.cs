using LORVETRO.GenericBL;

namespace LORVETRO.UserBL
{
    /// <summary>
    /// The session data of a user: its ids, client facilities and the connections of its databases
    /// </summary>
    public class UserInfo
    {
        #region "Properties"
        /// <summary>The login id</summary>
        public string UserId { get; private set; }
        /// <summary>The group of the login</summary>
        public string GroupId { get; private set; }
        /// <summary>Client facilities, "value$name|value$name..."</summary>
        public string CFT { get; private set; }
        /// <summary>The PowerGate database</summary>
        public string PGWDBConString { get { return GenericConfigManager.PG_CONN_STRING; } }
        /// <summary>The WebAdmin database</summary>
        public string WEBADMINConString { get { return GenericConfigManager.WEBADMIN_CONN_STRING; } }
        /// <summary>The ODIN manager database</summary>
        public string OMConString { get { return GenericConfigManager.OM_CONN_STRING; } }
        /// <summary>The IPO database</summary>
        public string IPOWEBConString { get { return GenericConfigManager.IPO_CONN_STRING; } }
        #endregion

        /// <summary>The session data of the login and group, with its client facilities</summary>
        public UserInfo(string strUserId, string strGroupId, string strCFT)
        {
            UserId = strUserId;
            GroupId = strGroupId;
            CFT = strCFT;
        }
    }
}
