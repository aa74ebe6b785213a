namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The IPO and bond settings of the host (appSettings), with the defaults of the back office
    /// </summary>
    public static class IPOConfigManager
    {
        #region "Bids"
        /// <summary>How many bids a client may place in one offer and category</summary>
        public static int IPO_NO_OF_TRANSACTIONS_ALLOWED { get { return System.Convert.ToInt32(GenericConfigManager.GetSetting("IPO_NO_OF_TRANSACTIONS_ALLOWED", "1")); } }
        /// <summary>How many bids a client may place in one OFS</summary>
        public static string OFS_NO_OF_TRANSACTIONS_ALLOWED { get { return GenericConfigManager.GetSetting("OFS_NO_OF_TRANSACTIONS_ALLOWED", "1"); } }
        /// <summary>The digits of an application number</summary>
        public static int IPO_APPLICATION_NUMBER_LENGTH { get { return System.Convert.ToInt32(GenericConfigManager.GetSetting("IPO_APPLICATION_NUMBER_LENGTH", "8")); } }
        /// <summary>The payment modes offered: 1 online, 2 cheque, 3 ASBA</summary>
        public static string IPO_PAYMENT_MODES { get { return GenericConfigManager.GetSetting("IPO_PAYMENT_MODES", "1"); } }
        /// <summary>ON when the ASBA branch field is shown</summary>
        public static string IPO_ASBA_BRANCH_FIELD_DISPLAY { get { return GenericConfigManager.GetSetting("IPO_ASBA_BRANCH_FIELD_DISPLAY", "ON"); } }
        /// <summary>How many ASBA forms one ASBA account may carry in one offer</summary>
        public static string IPO_ASBA_APP_ACC_NUMBER_RESTRICTION { get { return GenericConfigManager.GetSetting("IPO_ASBA_APP_ACC_NUMBER_RESTRICTION", "5"); } }
        #endregion

        #region "Exchange files"
        /// <summary>The field separator of the NSE IPO files</summary>
        public static string IPO_NSE_FILESEPERATOR { get { return GenericConfigManager.GetSetting("IPO_NSE_FILESEPERATOR", "|"); } }
        /// <summary>The field separator of the BSE IPO files</summary>
        public static string IPO_BSE_FILESEPERATOR { get { return GenericConfigManager.GetSetting("IPO_BSE_FILESEPERATOR", "|"); } }
        /// <summary>The field separator of the NSE OFS export</summary>
        public static string OFS_NSE_EXPORTSEPERATOR { get { return GenericConfigManager.GetSetting("OFS_NSE_EXPORTSEPERATOR", ","); } }
        /// <summary>The field separator of the BSE OFS export</summary>
        public static string OFS_BSE_EXPORTSEPERATOR { get { return GenericConfigManager.GetSetting("OFS_BSE_EXPORTSEPERATOR", "|"); } }
        /// <summary>The most bids that one BSE OFS export file holds</summary>
        public static string OFS_NO_OF_RECORDS_BSE_EXPORT_ALLOWED { get { return GenericConfigManager.GetSetting("OFS_NO_OF_RECORDS_BSE_EXPORT_ALLOWED", "10000"); } }
        /// <summary>The clearing participant code of the OFS files</summary>
        public static string OFS_CP_CODE { get { return GenericConfigManager.GetSetting("OFS_CP_CODE", string.Empty); } }
        /// <summary>The bank code that the NSE file carries for a bid that is not ASBA</summary>
        public static string IPO_NON_ASBA_BANK_CODE_FOR_NSE { get { return GenericConfigManager.GetSetting("IPO_NON_ASBA_BANK_CODE_FOR_NSE", string.Empty); } }
        /// <summary>The bank code that the BSE file carries for a bid that is not ASBA</summary>
        public static string IPO_NON_ASBA_BANK_CODE_FOR_BSE { get { return GenericConfigManager.GetSetting("IPO_NON_ASBA_BANK_CODE_FOR_BSE", string.Empty); } }
        /// <summary>The location code that the NSE file carries for a bid that is not ASBA</summary>
        public static string IPO_NON_ASBA_LOCATION_CODE_FOR_NSE { get { return GenericConfigManager.GetSetting("IPO_NON_ASBA_LOCATION_CODE_FOR_NSE", string.Empty); } }
        /// <summary>The location code that the BSE file carries for a bid that is not ASBA</summary>
        public static string IPO_NON_ASBA_LOCATION_CODE_FOR_BSE { get { return GenericConfigManager.GetSetting("IPO_NON_ASBA_LOCATION_CODE_FOR_BSE", string.Empty); } }
        /// <summary>How many days after the issue a post-issue modification is allowed</summary>
        public static string IPO_PIMODIFICATION_ALLOWED_DAYS { get { return GenericConfigManager.GetSetting("IPO_PIMODIFICATION_ALLOWED_DAYS", "3"); } }
        #endregion

        #region "Bonds"
        /// <summary>How many days back a closed bond stays listed</summary>
        public static string BOND_PAST_BONDS_NOOFDAYS { get { return GenericConfigManager.GetSetting("BOND_PAST_BONDS_NOOFDAYS", "30"); } }
        #endregion
    }
}
