namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The codes of the IPO back office, as the bid, export and import code compares them (cast to int)
    /// </summary>
    public static class IPOEnums
    {
        #region "Enums"
        /// <summary>
        /// A new bid or the modification of a bid (BidMode)
        /// </summary>
        public enum BidAction
        {
            Add = 1,
            Update = 2
        }

        /// <summary>
        /// How a bid is paid (nPaymentMode; tblIPOPaymentModeMaster)
        /// </summary>
        public enum IPOPaymentMode
        {
            Online = 1,
            Cheque = 2,
            ASBA = 3
        }

        /// <summary>
        /// The outcome of a bid in an exchange response file: 3 accepted (bid id given), 4 rejected (error text given)
        /// </summary>
        public enum FailSuccessBid
        {
            SUCCESS = 3,
            FAILED = 4
        }

        /// <summary>
        /// The type of an offer (nOfferType; tblIPOOfferTypeMaster)
        /// </summary>
        public enum enOfferType
        {
            IPO = 1,
            FPO = 2,
            OFS = 3
        }

        /// <summary>
        /// The application category of a bid (nAppCategoryCode; tblIPOAppCategoryMaster)
        /// </summary>
        public enum enCategory
        {
            RetailMember = 1,
            Others = 2,
            Employee = 4,
            Shareholder = 5,
            Corporate = 6,
            RetailNonmember = 99
        }
        #endregion
    }
}
