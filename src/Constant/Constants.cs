namespace FT.Constant
{
    /// <summary>
    /// Constants of the exchange requests: the depositories that a demat account is held with (a DP id starting with IN is NSDL's)
    /// </summary>
    public static class Constants
    {
        #region "Depositories"
        public const string C_S_NSDL = "NSDL";
        public const string C_S_CDSL = "CDSL";
        #endregion
    }
}
