namespace LORVETRO.IPOBL
{
    /// <summary>
    /// The answer for one bid of a cancelled application (IPODataFetcher.CancelPOOrder)
    /// </summary>
    public class CancelResponseObject
    {
        #region "Properties"
        /// <summary>
        /// True when the exchange cancelled the bid
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Serial of the bid in the application (1-3)
        /// </summary>
        public int Serial { get; set; }

        /// <summary>
        /// The bid id the exchange gave
        /// </summary>
        public object BidRefNo { get; set; }

        /// <summary>
        /// Why the exchange refused, else empty
        /// </summary>
        public string Reason { get; set; }
        #endregion

        #region "Constructor"
        /// <summary>
        /// The answer for a bid: status, serial, bid id and reason
        /// </summary>
        public CancelResponseObject(bool bStatus, int nSerial, object objBidRefNo, string strReason)
        {
            Status = bStatus;
            Serial = nSerial;
            BidRefNo = objBidRefNo;
            Reason = strReason;
        }
        #endregion
    }
}
