namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Settings of the IPO modules: the exchange gateway
    /// </summary>
    public static class ConfigManager
    {
        #region "Exchange gateway"
        /// <summary>The base URL of the exchange gateway (REST)</summary>
        public static string IPO_EXCHANGE_GATEWAY_URL { get { return GenericConfigManager.GetSetting("IPO_EXCHANGE_GATEWAY_URL", string.Empty); } }
        /// <summary>The tenant key with which the exchange gateway is authenticated</summary>
        public static string IPO_EXCHANGE_TENANTAUTHKEY { get { return GenericConfigManager.GetSetting("IPO_EXCHANGE_TENANTAUTHKEY", string.Empty); } }
        /// <summary>The tenant id with which the exchange gateway is authenticated</summary>
        public static string IPO_EXCHANGE_TENANTID { get { return GenericConfigManager.GetSetting("IPO_EXCHANGE_TENANTID", string.Empty); } }
        #endregion

        #region "Fund allocation"
        /// <summary>The XPlaza status handed to the RMS fund allocation (clsFundAllocation)</summary>
        public static string XPLAZA_STATUS { get { return GenericConfigManager.GetSetting("XPLAZA_STATUS", "N"); } }
        /// <summary>Percentage of an auto-allocated product balance kept back as a reserve; empty = none</summary>
        public static string RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE { get { return GenericConfigManager.GetSetting("RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE", string.Empty); } }
        /// <summary>Absolute amount (rupees) of an auto-allocated product balance kept back as a reserve; empty = none</summary>
        public static string RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE { get { return GenericConfigManager.GetSetting("RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE", string.Empty); } }
        #endregion

        #region "Reports"
        /// <summary>The PDF page margins of the TRS: four numbers separated by '|', passed in order as left, right, top, bottom</summary>
        public static string PDF_MARGINS_RLTB { get { return GenericConfigManager.GetSetting("PDF_MARGINS_RLTB", "36|36|36|36"); } }
        /// <summary>The font of the TRS PDF: a font name of the tag map's fontfamily list</summary>
        public static string PDF_DOCUMENT_FONT { get { return GenericConfigManager.GetSetting("PDF_DOCUMENT_FONT", string.Empty); } }
        /// <summary>The folder of the font files, under the parent of the system directory</summary>
        public static string PDF_FONTS_DIRECTORY { get { return GenericConfigManager.GetSetting("PDF_FONTS_DIRECTORY", "Fonts"); } }
        /// <summary>ON when each group has its own member (XPlaza): the TRS shows the member of the client's group</summary>
        public static string XPLAZA_ACTIVE_STATUS { get { return GenericConfigManager.GetSetting("XPLAZA_ACTIVE_STATUS", "OFF"); } }
        #endregion

        #region "REST API"
        /// <summary>
        /// True when an offer's details tell the API caller that the client's consent is required
        /// </summary>
        public static bool IPO_CONSENT_REQUIRED { get { return System.Convert.ToBoolean(GenericConfigManager.GetSetting("IPO_CONSENT_REQUIRED", "false")); } }
        #endregion
    }
}
