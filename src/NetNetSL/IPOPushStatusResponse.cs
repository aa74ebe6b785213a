namespace NetNetSL
{
    /// <summary>
    /// The answer to a status that the exchange pushes, or to an application-number check
    /// </summary>
    public class IPOPushStatusResponse
    {
        #region "Properties"
        /// <summary>
        /// "success" or "failed"
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// Why it failed, else empty
        /// </summary>
        public string reason { get; set; }
        #endregion
    }
}
