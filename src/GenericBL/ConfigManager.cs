namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Settings of the IPO modules: the exchange gateway
    /// </summary>
    public static class ConfigManager
    {
        #region "Exchange gateway"
        public static string IPO_EXCHANGE_GATEWAY_URL { get { return GenericConfigManager.GetSetting("IPO_EXCHANGE_GATEWAY_URL", string.Empty); } }
        public static string IPO_EXCHANGE_TENANTAUTHKEY { get { return GenericConfigManager.GetSetting("IPO_EXCHANGE_TENANTAUTHKEY", string.Empty); } }
        public static string IPO_EXCHANGE_TENANTID { get { return GenericConfigManager.GetSetting("IPO_EXCHANGE_TENANTID", string.Empty); } }
        #endregion
    }
}
