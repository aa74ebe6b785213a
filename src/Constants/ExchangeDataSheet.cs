namespace Constants
{
    /// <summary>
    /// The exchange whose data sheet (file layout and client categories) an export follows; the value is the exchange id
    /// (tblIPOExchangeMaster) under which the client categories and the export are kept
    /// </summary>
    public enum ExchangeDataSheet
    {
        NSE = 1,
        BSE = 3,
        /// <summary>The BSE offer-for-sale file: it takes the BSE client categories</summary>
        OFSBSE = 3
    }
}
