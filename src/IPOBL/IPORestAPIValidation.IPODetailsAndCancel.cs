/*
 * Validates REST request parameters for fetching IPO details and for cancelling an IPO order. Each
 * validator returns a list of readable messages, and an empty list means the request passed. Each
 * instance method first copies caller identity values from the dynamic request into fields shared
 * with the rest of the partial class. It then resets the shared isValid flag, which every failed
 * check clears. A static helper checks a type code.
 */
using LORVETRO.GenericBL;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace LORVETRO.IPOBL
{
    public partial class IPORestAPIValidation
    {
        #region IPO IPOFetchIPODetailsValidation
        public List<string> IPOFetchIPODetailsValidation(dynamic queryParameters)
        {
            List<string> validation = new List<string>();
            // isValid is reset here so a result left by an earlier call on the same instance does
            // not carry into this one.
            isValid = true;
            string iPOCode = string.Empty;
            strJSessionId = queryParameters.strOCToken;
            strUserID = queryParameters.strUserId;
            strGroupID = queryParameters.strGroupId;
            strUCCClientId = queryParameters.strUCCUserId;
            strUCCGroupId = queryParameters.strUCCGroupId;
            iPOCode = queryParameters.Request.IPOCode;

            try
            {
                if (string.IsNullOrEmpty(iPOCode))
                {
                    isValid = false;
                    validation.Add("IPO Code is not provided");
                }
                else if (!string.IsNullOrEmpty(iPOCode))
                {
                    // The limit is 20, so a 21-character code adds "IPO Code contains more than 20
                    // characters. " and a 20-character code passes.
                    if (iPOCode.Length > 20)
                    {
                        isValid = false;
                        validation.Add("IPO Code contains more than " + 20 + " characters. ");
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, so the messages collected so far are returned.
                ErrorLog.WriteLog("IPORestAPIValidation.cs", "IPOFetchIPOListValidation", ex.ToString());
            }

            return validation;
        }
        #endregion

        #region IPO ValidateType
        public static Boolean isValidType(String Type) {
            Boolean isValid = false;
            // The match is exact and case-sensitive, so "c" or a null Type matches no case and
            // returns false.
            switch (Type) {
                #region Details
                case "ALL":
                case "C":
                case "F":
                case "P":
                    isValid = true;
                    break;
                #endregion
            }
            return isValid;
        }

        #endregion

        #region IPOCancelOrderValidation
        public List<string> IPOCancelOrderValidation(dynamic queryParameters)
        {
            string TransactionNumber = Convert.ToString(queryParameters.Request.TransactionNo);
            strUserID = queryParameters.strUserId;
            strGroupID = queryParameters.strGroupId;

            isValid = true;
            List<string> validation = new List<string>();

            try
            {
                string strUserType = "";
                strUserType = queryParameters.objUserInfo.CFT;

                // A disabled IPO flag adds its message but the transaction number checks still
                // run, so both failures can be reported together.
                if (!GenericConfigManager.IPO_ACTIVE_STATUS)
                {
                    isValid = false;
                    validation.Add("Basic NetNet license not procured");
                }

                if (string.IsNullOrEmpty(TransactionNumber))
                {
                    isValid = false;
                    validation.Add("Transaction number not provided");
                }
                else
                {
                    // The else-if chain reports only the first failing rule; for example, "0" is
                    // numeric and so gets only the greater-than-0 message.
                    if (!GenericMethods.IsNumeric(TransactionNumber))
                    {
                        isValid = false;
                        validation.Add("Transaction number should be numeric");
                    }
                    else if (Convert.ToInt32(TransactionNumber) <= 0)
                    {
                        isValid = false;
                        validation.Add("Transaction number should be greater than 0");
                    }
                    else if (!IPOCommonMethods.ContainSpecialCharacters(TransactionNumber, "N"))
                    {
                        isValid = false;
                        validation.Add("Transaction number contains invalid characters.");
                    }
                }


            }
            catch (Exception ex)
            {
                // Any exception in the checks, including a failed read of the user info, marks the
                // request invalid with a generic message.
                isValid = false;
                validation.Add("Error occured. Kindly contact administrator");
                ErrorLog.WriteLog("IPORestAPIValidation.cs", "IPOBidEntryValidation", ex.ToString());
            }

            return validation;
        }

        #endregion
    }
}
