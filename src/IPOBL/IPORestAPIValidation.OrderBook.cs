/*
 * Validates the query parameters of an order-book fetch request and collects every failure as a
 * readable message instead of stopping at the first. The single method first copies session, user,
 * group, client and product identifiers from the dynamic request into fields shared across the
 * partial class, then checks the date range, offer type, offer name and status in turn. Each
 * failed check clears the shared isValid flag and appends one message, so callers can read the
 * flag and the returned list together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using LORVETRO.GenericBL;
using System.Data.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.IO.IsolatedStorage;
using System.Net.Sockets;
using static LORVETRO.IPOBL.IPOCommonMethods;
using System.Net.Mail;
using System.Globalization;

namespace LORVETRO.IPOBL
{
    public partial class IPORestAPIValidation
    {
        #region Validation Methods
        

        /// <summary>
        /// Returns an empty list when every check passes; any failure leaves isValid false and adds
        /// one message per failed rule, so one request can yield several messages.
        /// </summary>
        public List<string> IPOFetchOrderBookValidation(dynamic queryParameters)
        {
            #region Initialize
            List<string> lstValidation = new List<string>();
            isValid = true;
            string OfferStartDate = string.Empty;
            string OfferEndDate = string.Empty;
            string OfferType = string.Empty;
            string OfferName = string.Empty;
            string OrderStatus = string.Empty;

            #endregion
            // These dynamic reads sit outside the try block, so a missing or mistyped member on
            // queryParameters throws to the caller instead of being logged here.
            strJSessionId = queryParameters.strOCToken;
            strUserID = queryParameters.strUserId;
            strGroupID = queryParameters.strGroupId;
            strUCCClientId = queryParameters.strUCCUserId;
            strUCCGroupId = queryParameters.strUCCGroupId;
            OfferStartDate = queryParameters.Request.StartDate;
            OfferEndDate = queryParameters.Request.EndDate;
            OfferType = queryParameters.Request.OfferType;
            OfferName = queryParameters.Request.OfferName;
            OrderStatus = queryParameters.Request.Status;
            strProductCode= queryParameters.strProductCode;
            try
            {
                if(!string.IsNullOrEmpty(OfferStartDate))
                {
                    DateTime parsedDate;

                    // Only the exact yyyy-MM-dd pattern is accepted, so a value without zero
                    // padding fails this check.
                    bool isValidDateFormat = DateTime.TryParseExact(OfferStartDate, "yyyy-MM-dd", null, DateTimeStyles.None, out parsedDate);

                    if (!isValidDateFormat)
                    {
                        isValid = false;
                        lstValidation.Add("Incorrect Date Format in Start Date");
                    }

                    string currentDate = System.DateTime.Now.ToString("yyyy-MM-dd");

                    // The comparison still runs when the format check above failed, so a malformed
                    // start date can add both a format message and a comparison message; a true
                    // result is reported as the first date being later than the second.
                    if (DateComparisionForAPI(OfferStartDate,currentDate))
                    {
                        isValid = false;
                        lstValidation.Add("Start Date should not be greater than Current Date ");
                    }

                    // A start date without an end date is rejected; the end-date block below
                    // rejects the reverse, so a range is accepted only when both dates or neither
                    // are given.
                    if (string.IsNullOrEmpty(OfferEndDate))
                    {
                        isValid = false;
                        lstValidation.Add("End Date is not provided");
                    }

                }

                if (!string.IsNullOrEmpty(OfferEndDate))
                {
                    DateTime parsedDate;

                    bool isValidDateFormat = DateTime.TryParseExact(OfferEndDate, "yyyy-MM-dd", null, DateTimeStyles.None, out parsedDate);

                    string currentDate = System.DateTime.Now.ToString("yyyy-MM-dd");

                    if(string.IsNullOrEmpty(OfferStartDate))
                    {
                        isValid = false;
                        lstValidation.Add("Start Date is not provided");
                    }
                    
                    if (!isValidDateFormat)
                    {
                        isValid = false;
                        lstValidation.Add("Incorrect Date Format in End Date");
                    }

                    if (DateComparisionForAPI(OfferEndDate, currentDate))
                    {
                        isValid = false;
                        lstValidation.Add("End date should not be greater than Current Date ");
                    }

                    // OfferEndDate is always non-empty inside this block, so in effect only the
                    // start date is tested before ordering the two dates.
                    if(!string.IsNullOrEmpty(OfferStartDate) && !string.IsNullOrEmpty(OfferEndDate))
                    {
                        if (DateComparisionForAPI(OfferStartDate, OfferEndDate))
                        {
                            isValid = false;
                            lstValidation.Add("Start date should not be greater than End Date ");
                        }
                    }
                }



                if(!string.IsNullOrEmpty(OfferType))
                {
                    List<string> OfferTypes = new List<string> { "IPO", "FPO" };

                    // The match is exact and case-sensitive, so "ipo" is rejected.
                    if(!OfferTypes.Contains(OfferType))
                    {
                        isValid=false;
                        lstValidation.Add("Offer Type should be IPO or FPO");
                    }

                }

                if(!string.IsNullOrEmpty(OfferName))
                {
                    // The limit is inclusive: a name of 50 characters passes, while 51 adds a
                    // message.
                    if (OfferName.Length > 50)
                    {
                        isValid = false;
                        lstValidation.Add("Offer Name contains more than " + 50 + " characters. ");
                    }
                }


                // Status is the one required field; an empty or null value fails even when every
                // other field is empty.
                if(string.IsNullOrEmpty(OrderStatus))
                {
                    isValid=false;
                    lstValidation.Add("Status is not provided");
                }
                else
                {
                    //-1 is for All
                    //A-Accepted, C-Confirm, M-Modify, CF-CancellationFailed, REJ-Reject, PRK-Park
                    List<string> Ordersatuses = new List<string> { "-1", "P", "A", "C", "M", "CF", "REJ", "PRK" };
                    // Matching is exact and case-sensitive, so "rej" or " A" fails.
                    if (!Ordersatuses.Contains(OrderStatus))
                    {
                        isValid = false;
                        lstValidation.Add("Satus should be -1 or P or A or C or M or CF or REJ or PRK");
                    }
                }
             
            }
            catch (Exception ex)
            {
                // The exception is only logged; the messages gathered before it are returned, and
                // isValid may still be true if no earlier check had failed.
                ErrorLog.WriteLog("IPORestAPIValidation.cs", "IPOFetchIPOListValidation", ex.ToString());
            }

            return lstValidation;
        }
        #endregion

    }
}
