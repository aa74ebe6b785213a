using System;
using System.Configuration;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Settings of the host: connection strings and appSettings
    /// </summary>
    public static class GenericConfigManager
    {
        #region "Helpers"
        internal static string GetConnectionString(string strName)
        {
            ConnectionStringSettings objSetting = ConfigurationManager.ConnectionStrings[strName];
            return objSetting == null ? string.Empty : objSetting.ConnectionString;
        }

        internal static string GetSetting(string strKey, string strDefault)
        {
            string strValue = ConfigurationManager.AppSettings[strKey];
            return string.IsNullOrEmpty(strValue) ? strDefault : strValue;
        }
        #endregion

        #region "Connection strings"
        /// <summary>The IPO database (connection string IPO)</summary>
        public static string IPO_CONN_STRING { get { return GetConnectionString("IPO"); } }
        /// <summary>The WebAdmin database: users, clients, members (connection string WebAdmin)</summary>
        public static string WEBADMIN_CONN_STRING { get { return GetConnectionString("WebAdmin"); } }
        /// <summary>The PowerGate database: the clients' fund ledger (connection string PowerGate)</summary>
        public static string PG_CONN_STRING { get { return GetConnectionString("PowerGate"); } }
        /// <summary>The ODIN manager database of the ODIN clients' funds (connection string OM)</summary>
        public static string OM_CONN_STRING { get { return GetConnectionString("OM"); } }
        #endregion

        #region "Settings"
        /// <summary>True when the error log takes the stack trace of an exception</summary>
        public static bool EXCEPTION_STACKTRACE_STATUS { get { return Convert.ToBoolean(GetSetting("EXCEPTION_STACKTRACE_STATUS", "false")); } }
        /// <summary>The timeout of a call to the exchange gateway, in milliseconds</summary>
        public static int OCRESTCALL_TIMEOUTVALUE { get { return Convert.ToInt32(GetSetting("OCRESTCALL_TIMEOUTVALUE", "30000")); } }
        /// <summary>The folder of the error log (default: Logs under the application folder)</summary>
        public static string ERROR_LOG_PATH { get { return GetSetting("ERROR_LOG_PATH", AppDomain.CurrentDomain.BaseDirectory + "Logs"); } }
        #endregion

        #region "Exchange gateway"
        /// <summary>
        /// The exchanges by their ids (tblIPOExchangeMaster)
        /// </summary>
        public enum etxExchange
        {
            NSE = 1,
            BSE = 3
        }

        /// <summary>
        /// The NSE issue types (upper case) whose offers the offer-master download keeps: appSetting IssueType_NSE, comma-separated
        /// </summary>
        public static string[] allowedIssueTypesForNSE { get { return Array.ConvertAll(GetSetting("IssueType_NSE", string.Empty).ToUpper().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), s => s.Trim()); } }

        /// <summary>
        /// The BSE issue types (upper case) whose offers the offer-master download keeps: appSetting IssueType, comma-separated
        /// </summary>
        public static string[] configIssueType { get { return Array.ConvertAll(GetSetting("IssueType", string.Empty).ToUpper().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), s => s.Trim()); } }
        #endregion

        #region "Bulk bids"
        /// <summary>
        /// How a bulk bid is paid (its nPaymentMode): BROKER through the client's funds at the broker (PowerGate, online), CHEQUE, ASBA
        /// </summary>
        public enum PAYMENTMODE
        {
            BROKER = 1,
            CHEQUE = 2,
            ASBA = 3
        }

        /// <summary>
        /// How a bid comes in: MANUAL = keyed in or uploaded by the back office, placed as a new bid (IPOEnums.BidAction.Add)
        /// </summary>
        public enum BID_MODE
        {
            MANUAL = 1
        }
        #endregion

        #region "Mail"
        /// <summary>The sender of the mails to clients (TRS, password reset)</summary>
        public static string SMTP_RESETPASSMAIL_FROM { get { return GetSetting("SMTP_RESETPASSMAIL_FROM", "ipo@localhost"); } }
        #endregion

        #region "Licence and further connections"
        /// <summary>
        /// The NetNet licence flag. No NetNet licence is procured: false on every run, whatever the settings say
        /// </summary>
        public static bool IPO_ACTIVE_STATUS { get { return false; } }

        /// <summary>
        /// The ODIN (trading) database, where the funds of ODIN clients are
        /// </summary>
        public static string ODIN_CONN_STRING { get { return GetConnectionString("ODIN"); } }
        #endregion
    }
}
