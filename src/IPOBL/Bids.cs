using System;
using Newtonsoft.Json;

namespace LORVETRO.IPOBL
{
    /// <summary>
    /// One bid of an application as the exchange gateway takes it in a bidEntry request (the names the gateway and
    /// IPOCommonMethods.SendRequestToNodeRestAPI read back: bidid, quantity, rate, cuttoffflag)
    /// </summary>
    public class Bids
    {
        #region "Properties"
        /// <summary>
        /// The bid id the exchange gave
        /// </summary>
        [JsonProperty("bidid")]
        public string BidId { get; set; }

        /// <summary>
        /// Quantity in shares
        /// </summary>
        [JsonProperty("quantity")]
        public int Quantity { get; set; }

        /// <summary>
        /// Price in rupees (the bid table holds paise)
        /// </summary>
        [JsonProperty("rate")]
        public decimal Rate { get; set; }

        /// <summary>
        /// True for a bid at the cut-off price
        /// </summary>
        [JsonProperty("cuttoffflag")]
        public bool CutOffFlag { get; set; }

        /// <summary>
        /// Serial of the bid in the application (BSE), else empty
        /// </summary>
        [JsonProperty("orderno")]
        public string OrderNo { get; set; }

        /// <summary>
        /// What the exchange is to do with the bid (D delete at BSE, C cancel at NSE, ...)
        /// </summary>
        [JsonProperty("actioncode")]
        public string ActionCode { get; set; }

        /// <summary>
        /// Series of the offer (EQ)
        /// </summary>
        [JsonProperty("series")]
        public string Series { get; set; }
        #endregion

        #region "Constructor"
        /// <summary>
        /// A bid from a row of the bid lines: its bid id, quantity, price in paise and cut-off flag, the serial and the action
        /// </summary>
        public Bids(object objBidId, int nQuantity, object objPrice, bool bCutOff, string strOrderNo, string strActionCode, string strSeries)
        {
            BidId = Convert.ToString(objBidId);
            Quantity = nQuantity;
            Rate = Convert.ToDecimal(objPrice) / 100;
            CutOffFlag = bCutOff;
            OrderNo = strOrderNo;
            ActionCode = strActionCode;
            Series = strSeries;
        }
        #endregion
    }
}
