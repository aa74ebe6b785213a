namespace Constants
{
    /// <summary>
    /// The kind of offer that a report is made for; the value is the offer type of the offer master (tblIPOOfferTypeMaster)
    /// </summary>
    public enum ReportType
    {
        Offer_For_Sale = 3
    }
}
