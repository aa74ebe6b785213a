/*
 * Validates the query parameters of a request to fetch an IPO list and gathers every problem as a
 * readable message instead of stopping at the first one. The method first copies session, user,
 * group and product identifiers from the dynamic input into instance fields, then checks the list
 * type, offer name, offer type and a start/end date pair. Each failed check both appends a message
 * and clears isValid, so callers can use either signal. Exceptions inside the checks are logged,
 * and whatever messages exist so far are returned.
 */
using LORVETRO.GenericBL;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace LORVETRO.IPOBL
{
    public partial class IPORestAPIValidation
    {
        /// <summary>
        /// Indicates whether the last validation passed
        /// </summary>
        public bool isValid { get; set; } = true;

        /// <summary>
        /// Returns an empty list when every check passes; callers should read isValid after this
        /// call, since it reflects only the latest run.
        /// </summary>
        public List<string> IPOFetchIPOListValidation(dynamic queryParameters)
        {
            List<string> lstFetchIPOListErorr = new List<string>();
            // Reset here because isValid is shared instance state, and a failure from an earlier
            // call would otherwise carry over.
            isValid = true;
            string strType = string.Empty;
            string strOfferName = string.Empty;
            string strOfferType = string.Empty;
            string strStartDate = string.Empty;
            string strEndDate = string.Empty;
            // These dynamic reads run before the try block, so a binding or conversion failure
            // here reaches the caller rather than the error log.
            strJSessionId = queryParameters.strOCToken;
            strUserID = queryParameters.strUserId;
            strGroupID = queryParameters.strGroupId;
            strUCCClientId = queryParameters.strUCCUserId;
            strUCCGroupId = queryParameters.strUCCGroupId;
            strType = queryParameters.Request.Type;
            strOfferName = queryParameters.Request.OfferName;
            strOfferType = queryParameters.Request.OfferType;
            strStartDate = queryParameters.Request.StartDate;
            strEndDate = queryParameters.Request.EndDate;
            strProductCode = queryParameters.strProductCode;
            try
            {
                if (string.IsNullOrEmpty(strType))
                {
                    isValid = false;
                    lstFetchIPOListErorr.Add("Types of IPO list is not provided");
                }
                else if (!string.IsNullOrEmpty(strType))
                {
                    List<string> validTypeOfIPOList = new List<string>() { "-1", "C" ,"P","F"};

                    // The comparison is case-insensitive, so "c" passes as "C"; "-1" is unchanged
                    // by ToUpper.
                    if (!validTypeOfIPOList.Contains(strType.ToUpper()))
                    {
                        isValid = false;
                        lstFetchIPOListErorr.Add("Types of IPO list should be -1 or C or P or F");
                    }
                }
                if (!string.IsNullOrEmpty(strOfferName))
                {
                    // The limit is strict: a name of exactly 50 characters is accepted and 51 is
                    // rejected.
                    if (strOfferName.Length > 50)
                    {
                        isValid = false;
                        lstFetchIPOListErorr.Add("Offer Name contains more than " + 50 + " characters.");
                    }
                }

                if (!string.IsNullOrEmpty(strOfferType))
                {
                    List<string> validOfferType = new List<string>() { "IPO", "FPO" };
                    if (!validOfferType.Contains(strOfferType.ToUpper()))
                    {
                        isValid = false;
                        lstFetchIPOListErorr.Add("Offer Type should be IPO or FPO");
                    }
                }
                if (!string.IsNullOrEmpty(strStartDate))
                {
                    DateTime dtIPODate;

                    // Only the exact yyyy-MM-dd pattern parses, so a month or day written without
                    // its leading zero fails.
                    bool bDateParsing = DateTime.TryParseExact(strStartDate, "yyyy-MM-dd", null,
                                                System.Globalization.DateTimeStyles.None, out dtIPODate);
                    if (!bDateParsing)
                    {
                        isValid = false;
                        lstFetchIPOListErorr.Add("Incorrect Date Format in Start Date");
                    }
                    string strReturnDate = DateTime.Now.ToString("yyyy-MM-dd");
                    // The raw string, not the parsed value, is passed on, so this comparison still
                    // runs even when parsing just failed. A true result is reported as the start
                    // date being later than today.
                    if (IPOCommonMethods.DateComparisionForAPI(strStartDate, strReturnDate))
                    {
                        isValid = false;
                        lstFetchIPOListErorr.Add("Start Date should not be greater than Current Date ");
                    }
                    // A start date requires an end date; the matching check below requires a start
                    // date for an end date, so giving only one yields one message, and giving
                    // neither skips all date checks.
                    if (string.IsNullOrEmpty(strEndDate))
                    {
                        isValid = false;
                        lstFetchIPOListErorr.Add("End Date is not provided");
                    }
                }
                if (!string.IsNullOrEmpty(strEndDate))
                {
                    DateTime dtIPODate;
                    bool bDateParsing = DateTime.TryParseExact(strEndDate, "yyyy-MM-dd", null,
                                               System.Globalization.DateTimeStyles.None, out dtIPODate);
                    string strReturnDate = DateTime.Now.ToString("yyyy-MM-dd");
                    if (string.IsNullOrEmpty(strStartDate))
                    {
                        isValid = false;
                        lstFetchIPOListErorr.Add("Start Date is not provided");
                    }
                    if (!bDateParsing)
                    {
                        isValid = false;
                        lstFetchIPOListErorr.Add("Incorrect Date Format in End Date");
                    }
                    if (IPOCommonMethods.DateComparisionForAPI(strEndDate, strReturnDate))
                    {
                        isValid = false;
                        lstFetchIPOListErorr.Add("End date should not be greater than Current Date ");
                    }
                    if (!string.IsNullOrEmpty(strStartDate) && !string.IsNullOrEmpty(strEndDate))
                    {
                        // Reached only when both dates were supplied; a true result is reported as
                        // the start date falling after the end date.
                        if (IPOCommonMethods.DateComparisionForAPI(strStartDate, strEndDate))
                        {
                            isValid = false;
                            lstFetchIPOListErorr.Add("Start date should not be greater than End Date ");
                        }
                    }

                }

            }
            catch (Exception ex)
            { ErrorLog.WriteLog("IPORestAPIValidation.cs", "IPOFetchIPOListValidation", ex.ToString()); }
            // After a caught exception this list may be incomplete, and isValid can still be true
            // if no check had failed before the exception.
            return lstFetchIPOListErorr;
        }


    }
}
