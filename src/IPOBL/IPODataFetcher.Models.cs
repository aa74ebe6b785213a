/*
 * Declares plain data classes for IPO work: an exchange order request, exchange success and
 * failure replies, an authentication reply carrying a tenant token, bid lines, IPO listing and
 * detail records, order-book rows, a cancel reply and a gateway envelope. The types hold no logic
 * and no shared state; they only carry values, so nothing here imposes a call order. The order
 * request and the failure reply's nested jData carry the same fields. The gateway envelope keeps
 * its request and result as plain strings, so any structure inside them must be parsed separately.
 * The partial IPODataFetcher declaration here adds no members.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LORVETRO.IPOBL
{
    public partial class IPODataFetcher
    {
    }

    // 20240306 Code Added For NSE-BSE-IPO-API-Changes
    /// <summary>
    ///  Class for Order Placement Request - changes as per technal doc NSE-BSE API changes dated 04-Mar-24
    /// </summary>
    public class IPOExchangeRequestParametersJSON
    {
        /// <summary>
        /// Property names are spelled exactly as they stand because a name-based serializer matches
        /// them to keys of the same spelling, so renaming one changes the key sent or read. Every
        /// value except bids is a string, so numbers, codes and timestamps must be formatted as
        /// text before assignment.
        /// </summary>
        public string exchange { get; set; }
        public string symbol { get; set; }
        public string clientName { get; set; }
        public string category { get; set; }
        public string action { get; set; }
        public string applicationno { get; set; }
        public string depository { get; set; }
        public string dpId { get; set; }
        public string clientBenId { get; set; }
        public string pan { get; set; }
        public string paymentmode { get; set; }
        public string upi { get; set; }
        public string bankcode { get; set; }
        public string locationCode { get; set; }
        public string accountNo { get; set; }
        public string ifsccode { get; set; }
        public string allotmentMode { get; set; }
        public string timestamp { get; set; }
        public string subBrokerCode { get; set; }
        public string referenceno { get; set; }
        /// <summary>
        /// bids is a non-generic ArrayList, so its elements are typed only as object and any reader
        /// must cast or convert them; nothing here ties them to bidDeatils.
        /// </summary>
        public ArrayList bids { get; set; }
        public string appId { get; set; }
    }

    /// <summary>
    /// Date: 20240306 for BSE NSE api changes
    /// </summary>
    public class IPONSEExchangeResponePatametersJSON
    {
        /// <summary>
        /// status is a string here but a bool in IPONSEFailureResponseParametersJSON, so code
        /// checking the outcome compares text in one shape and tests a flag in the other.
        /// </summary>
        public string status { get; set; }
        public string applicationno { get; set; }
        public string referenceNumber { get; set; }
        public string timestamp { get; set; }
        public string messageCode { get; set; }
        public string reason { get; set; }
        public string dpVerStatusFlag { get; set; }
        public string dpVerReason { get; set; }
        public string upiStatusReason { get; set; }
        /// <summary>
        /// upiAmtBlocked is text, so it must be parsed before it is used as an amount.
        /// </summary>
        public string upiAmtBlocked { get; set; }
        public string upiPaymentStatusFlag { get; set; }
        public ArrayList bids { get; set; }
        public string errorCode { get; set; }
    }

    /// <summary>
    /// The nested fields are read along the path failure.request.jData, for example
    /// failure.request.jData.applicationno. appId and errorCode sit at the top level, while jData
    /// also carries its own appId.
    /// </summary>
    public class IPONSEFailureResponseParametersJSON
    {
        public bool status { get; set; }
        public request request { get; set; }
        public string appId { get; set; }
        public string errorCode { get; set; }
    }

    public class request
    {
        public jData jData { get; set; }
    }

    /// <summary>
    /// Repeats every property name and type of IPOExchangeRequestParametersJSON one for one, 22
    /// members in each, so values can be copied member by member between the two shapes. A field
    /// added to one has no counterpart in the other until it is added there as well.
    /// </summary>
    public class jData
    {
        public string exchange { get; set; }
        public string symbol { get; set; }
        public string clientName { get; set; }
        public string category { get; set; }
        public string action { get; set; }
        public string applicationno { get; set; }
        public string depository { get; set; }
        public string dpId { get; set; }
        public string clientBenId { get; set; }
        public string pan { get; set; }
        public string paymentmode { get; set; }
        public string upi { get; set; }
        public string bankcode { get; set; }
        public string locationCode { get; set; }
        public string accountNo { get; set; }
        public string ifsccode { get; set; }
        public string allotmentMode { get; set; }
        public string timestamp { get; set; }
        public string subBrokerCode { get; set; }
        public string referenceno { get; set; }
        public ArrayList bids { get; set; }
        public string appId { get; set; }
    }

    /// <summary>
    /// Status is a bool while ApplicationNo and TransactionNo are strings; bids is again an untyped
    /// ArrayList whose entries need casting.
    /// </summary>
    public class IPOResponse
    {
        public bool Status { get; set; }
        public string RejectionReason { get; set; }
        public string TransactionNo { get; set; }
        public string ApplicationNo { get; set; }
        public string UPIPaymentStatusFlag { get; set; }
        public string UPIStatusReason { get; set; }/* 15-08-2022 UPI Status detail added in response */
        public ArrayList bids { get; set; }

    }

    /// <summary>
    /// The token is read as auth.result.jTenantToken. result is a reference-type property with no
    /// initializer, so it stays null unless it is set, and it must be checked before the token is
    /// read.
    /// </summary>
    public class Authetciation
    {
        public bool Status { get; set; }
        public result result { get; set; }

    }

    public class result
    {
        public string jTenantToken { get; set; }
        public string exchangeStatus { get; set; }

    }

    /// <summary>
    /// bidid and quantity are int and rate is decimal, unlike the request and reply classes, which
    /// keep their bids as untyped list entries.
    /// </summary>
    public class bidDeatils
    {
        public string status { get; set; }
        public int bidid { get; set; }
        public int quantity { get; set; }
        public bool cuttoffflag { get; set; }
        /// <summary>
        /// decimal keeps base-ten prices exact: 0.1 plus 0.2 gives 0.3, where double would give
        /// 0.30000000000000004.
        /// </summary>
        public decimal rate { get; set; }
        public string reason { get; set; }
    }

    public class IPODetailsResponse
    {
        public string IPOCode { get; set; }
        public string Name { get; set; }
        public string OfferType { get; set; }
        public string Series { get; set; }
        public string IssueType { get; set; }
        /// <summary>
        /// Prices, dates, sizes and times are strings, so comparing or summing them needs parsing
        /// first; compared as text, "100" sorts before "99".
        /// </summary>
        public string MinPrice { get; set; }
        public string MaxPrice { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string IssueSize { get; set; }
        public string FaceValue { get; set; }
        /// <summary>
        /// MinOrderQty is int while LotSize stays a string, so a quantity check against the lot
        /// size must parse LotSize first.
        /// </summary>
        public int MinOrderQty { get; set; }
        public string LotSize { get; set; }
        public string TickSize { get; set; }
        public string DailyBiddingStartTime { get; set; }
        public string DailyBiddingEndTime { get; set; }
        public string RegisterName { get; set; }
        public string RatingAgency { get; set; }
        public string Ratings { get; set; }
        public string ProspectusLink { get; set; }
        public string RTALink { get; set; }
        public string BrokerReco { get; set; }
        public string PaymentModes { get; set; }
        public string ExchangeName { get; set; }
        public int IPOType { get; set; }
        public bool PreApplyAllow { get; set; }
        /// <summary>
        /// CategoryWise is an untyped ArrayList whose entries are typed as object.
        /// </summary>
        public ArrayList CategoryWise { get; set; }
        public bool ConsentRequired { get; set; }
        public string ExgListing { get; set; }
        public string Type { get; set; }

    }

    /// <summary>
    /// Carries a subset of the IPODetailsResponse fields, partly under different names (OfferName
    /// here, Name there), and adds Exchange. A name-matching copy between the two would therefore
    /// skip the offer name.
    /// </summary>
    public class IPOListResponse
    {
        public string IPOCode { get; set; }
        public string OfferName { get; set; }
        public string OfferType { get; set; }
        public string MinPrice { get; set; }
        public string MaxPrice { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string IssueSize { get; set; }
        public string FaceValue { get; set; }
        public int MinOrderQty { get; set; }
        public string LotSize { get; set; }
        public string IssueType { get; set; }
        public string ExgListing { get; set; }
        public string Exchange { get; set; } //This field is added for BSE IPO API
        public bool PreApplyAllow { get; set; } // added 15-Feb-2022
        public string Type { get; set; }
    }

    /// <summary>
    /// Unlike the exchange-facing classes, this bid uses PascalCase names with int and decimal
    /// types, so no parsing is needed to total Price and Quantity.
    /// </summary>
    public class IPOOrderBid
    {
        public string Status { get; set; }
        public int Quantity { get; set; }
        public bool CutOffFlag { get; set; }
        public decimal Price { get; set; }
        public int BidNo { get; set; }
        public string BidRefNo { get; set; }
        public string RejectionReason { get; set; }
        public decimal AmountPayble { get; set; }
    }

    /// <summary>
    /// TransactionNo is int here but string in IPOResponse, and LotSize is long here but string in
    /// the listing types. Values moved between them need conversion, for example "25" parsed to 25.
    /// </summary>
    public class IPOOrderBook
    {
        public string ClientId { get; set; }
        public string GroupId { get; set; }
        public string IPOCode { get; set; }
        public string OfferName { get; set; }
        public string OfferType { get; set; }
        public string AppCategoryCode { get; set; }
        public int TransactionNo { get; set; }
        public string ApplicationNo { get; set; }
        public string Series { get; set; }
        public string Status { get; set; }
        public string BidDateTime { get; set; }
        public string DPId { get; set; }
        public string BeneficiaryId { get; set; }
        public string PaymentMode { get; set; }
        public string UPIId { get; set; }
        public string BankId { get; set; }
        public string BankAccountNo { get; set; }
        public string LastModifiedDateTime { get; set; }
        public string RejectionReason { get; set; }
        public int AllocatedQty { get; set; }
        public decimal BestBidAmount { get; set; }
        public decimal AmountPayble { get; set; }
        public decimal RefundAmount { get; set; }
        public string PaymentStatus { get; set; }
        public long LotSize { get; set; }
        public string ReferenceNO { get; set; }
        public string upiStatusReason { get; set; }/* 15-08-2022 UPI Status detail added in response */
        /// <summary>
        /// Bids is a typed List&lt;IPOOrderBid&gt;, so entries need no casting. With no
        /// initializer, a row whose Bids is never set holds null rather than an empty list.
        /// </summary>
        public List<IPOOrderBid> Bids { get; set; }
        public string Exchange { get; set; } //This field is added for BSE IPO API
        public string Type { get; set; }
        public string IssueType { get; set; }
        public string InitiatedFrom { get; set; }
        public string ModifiedFrom { get; set; }
        public string AppCategoryName { get; set; }
    }

    public class IPOCancelResponse
    {
        public bool Status { get; set; }
        public string RejectionReason { get; set; }
        public ArrayList bids { get; set; }

    }

    /// <summary>
    /// request and result are plain strings rather than nested objects, so any structure inside
    /// them must be deserialized from that text in a separate step.
    /// </summary>
    public class IPOAPIGatewayResponse
    {
        public bool status { get; set; }
        public string request { get; set; }
        public string result { get; set; }
        public string errorCode { get; set; }

    }
}
