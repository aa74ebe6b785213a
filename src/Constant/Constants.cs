namespace FT.Constant
{
    /// <summary>
    /// Constants of the exchange requests: the depositories that a demat account is held with (a DP id starting with IN is NSDL's)
    /// </summary>
    public static class Constants
    {
        #region "Depositories"
        /// <summary>
        /// National Securities Depository Ltd (DP ids starting with IN)
        /// </summary>
        public const string C_S_NSDL = "NSDL";

        /// <summary>
        /// Central Depository Services Ltd (numeric DP ids)
        /// </summary>
        public const string C_S_CDSL = "CDSL";
        #endregion
    }
}
