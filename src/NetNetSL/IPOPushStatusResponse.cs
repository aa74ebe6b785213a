namespace NetNetSL
{
    /// <summary>
    /// The answer to a status that the exchange pushes, or to an application-number check
    /// </summary>
    public class IPOPushStatusResponse
    {
        public string status { get; set; }
        public string reason { get; set; }
    }
}
