namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The exchanges of a bid (nExchange; tblIPOExchangeMaster)
    /// </summary>
    public enum enExchangeID
    {
        NSE = 1,
        BSE = 3
    }
}
