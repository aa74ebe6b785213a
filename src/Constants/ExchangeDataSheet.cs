namespace Constants
{
    /// <summary>
    /// The exchange whose data sheet (file layout and client categories) an export follows; the value is the exchange id
    /// (tblIPOExchangeMaster) under which the client categories and the export are kept
    /// </summary>
    public enum ExchangeDataSheet
    {
        /// <summary>The NSE file and client categories</summary>
        NSE = 1,
        /// <summary>The BSE file and client categories</summary>
        BSE = 3,
        /// <summary>The BSE offer-for-sale file: it takes the BSE client categories</summary>
        OFSBSE = 3
    }
}
