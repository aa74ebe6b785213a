namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Names shared by the business classes
    /// </summary>
    public static class CommonConstants
    {
        #region "Stored procedures"
        /// <summary>
        /// Re-prices the pending cut-off bids of an offer: (offer code, new price in rupees)
        /// </summary>
        public const string SP_UPDATEBIDPRICE = "stp_IPOUpdatePendingBidPrice";
        #endregion
    }
}
