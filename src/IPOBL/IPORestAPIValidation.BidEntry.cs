/*
 * Validates an IPO bid-entry request that arrives as a dynamic object and returns every failure as
 * a message instead of stopping at the first one. It first copies the request fields into local
 * strings. Then it checks the bid mode, offer code, series, application category, demat ids,
 * payment details, transaction and reference numbers, and each bid line, in a fixed order inside
 * one try block, so later checks still run after an earlier one fails. The class-level isValid
 * flag is reset to true and cleared by every failing check. An exception inside the try adds one
 * generic message and logs the details.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;

namespace LORVETRO.IPOBL
{
    public partial class IPORestAPIValidation
    {
        /// <summary>
        /// IPOBidEntryValidation
        /// </summary>
        public List<string> IPOBidEntryValidation(dynamic queryParameters)
        {
            // These locals hold each request field as text, so the checks below can test null or
            // empty, length and content with string methods. The four per-bid fields are
            // overwritten on every pass of the bid loop.
            string strBidMode = string.Empty;
            string strOfferCode = string.Empty;
            string strSeries = string.Empty;
            string strAppCategoryCode = string.Empty;
            string strDPID = string.Empty;
            string beneficiaryId = string.Empty;
            string strPaymentMode = string.Empty;
            string strUpiId = string.Empty;
            string strBankId = string.Empty;
            string strBankAccountNo = string.Empty;
            string strTransactionNo = string.Empty;
            string strReferenceNo = string.Empty;
            string strBidNo = string.Empty;
            string strActivityType = string.Empty;
            string strQuantity = string.Empty;
            string strCutOff = string.Empty;
            string strPrice = string.Empty;


            // These reads sit before the try block. If the dynamic object lacks a member here, the
            // exception reaches the caller instead of becoming the generic message.
            strUserID = queryParameters.strUserId;
            strGroupID = queryParameters.strGroupId;
            strBidMode = queryParameters.Request.BidMode;
            strOfferCode = queryParameters.Request.IPOCode;
            strSeries = queryParameters.Request.Series;
            strAppCategoryCode = queryParameters.Request.AppCategoryCode;
            strDPID = queryParameters.Request.DPId;
            beneficiaryId = queryParameters.Request.BeneficiaryId;
            strPaymentMode = queryParameters.Request.PaymentMode;
            strUpiId = queryParameters.Request.UpiId;
            strBankId = queryParameters.Request.BankId;
            strBankAccountNo = queryParameters.Request.BankAccountNo;
            // The transaction number goes through Convert.ToString, so a numeric JSON value is
            // accepted as well as a text one.
            strTransactionNo = Convert.ToString(queryParameters.Request.TransactionNo);
            strReferenceNo = queryParameters.Request.ReferenceNo;


            string strProductCode = queryParameters.strProductCode;
            // Bids stays dynamic; the loop below relies on it exposing Count and an indexer whose
            // items carry ActivityType, Qty, Cutoff, Price and BidNo.
            dynamic Bids = queryParameters.Request.Bids;



            // isValid is class state, not a local; it starts true on each call. Every failing
            // check pairs isValid = false with a message, so the flag ends true only when the
            // returned list is empty.
            isValid = true;
            List<string> lstResult = new List<string>();
            try
            {
                // CFT is only read and logged. Because the read is inside the try, a missing
                // objUserInfo member ends in the catch with the generic message.
                string CFT = "";
                CFT = queryParameters.objUserInfo.CFT;
                ErrorLog.WriteLog("IPORestAPIValidation.cs", "IPOBidEntryValidation", "CFT " + CFT);


                // A missing license adds a message but does not return, so field errors are still
                // reported alongside it.
                if (!GenericConfigManager.IPO_ACTIVE_STATUS)
                {
                    isValid = false;
                    lstResult.Add("Basic NetNet license not procured");
                }

                #region Bid mode, offer and category
                if (string.IsNullOrEmpty(strBidMode))
                {
                    isValid = false;
                    lstResult.Add("Bid Mode is not provided");
                }
                else
                {
                    // The input is upper-cased before the lookup, so "n" and "m" pass as well as
                    // "N" and "M".
                    List<string> lstBidMode = new List<string> { "N", "M" };
                    if (!lstBidMode.Contains(strBidMode.ToUpper()))
                    {
                        isValid = false;
                        lstResult.Add("Bid Mode should be N or M");
                    }
                }
                if (string.IsNullOrEmpty(strOfferCode))
                {
                    isValid = false;
                    lstResult.Add("Offer Code is not provided");
                }
                else if (!string.IsNullOrEmpty(strOfferCode))
                {
                    // The length test runs first and the content test only in the else branch, so
                    // the offer code gets at most one message. Before the content test, Replace
                    // removes every "N_" and "B_" anywhere in the code, not only a leading one;
                    // for example "N_ABC1" is checked as "ABC1". A false result from
                    // ContainSpecialCharacters with "N" counts as invalid here and in every later
                    // use.
                    if (strOfferCode.Length > 20)
                    {
                        isValid = false;
                        lstResult.Add("Offer code contains of more than " + 20 + " characters");
                    }
                    else if (!IPOCommonMethods.ContainSpecialCharacters(strOfferCode.Replace("N_", "").Replace("B_", ""), "N"))
                    {
                        isValid = false;
                        lstResult.Add("Offer Code contains invalid characters.");
                    }
                }
                // Series is optional: nothing is reported when it is null or empty.
                if (!string.IsNullOrEmpty(strSeries))
                {
                    if (strSeries.Length > 5)
                    {
                        isValid = false;
                        lstResult.Add("Series contains of more than " + 5 + " characters");
                    }
                    else if (!IPOCommonMethods.ContainSpecialCharacters(strSeries, "N"))
                    {
                        isValid = false;
                        lstResult.Add("Series contains invalid characters.");
                    }

                    // This reads the method-wide isValid, so the EQ comparison runs only when no
                    // check so far in the whole request has failed, not just the series checks.
                    // The comparison is case-sensitive, so "eq" is rejected.
                    if (isValid)
                    {
                        if (strSeries != "EQ")
                        {
                            isValid = false;
                            lstResult.Add("Inavlid series.");
                        }
                    }
                }



                if (string.IsNullOrEmpty(strAppCategoryCode))
                {
                    isValid = false;
                    lstResult.Add("App category code is not provided");
                }
                else
                {
                    // "Retail".ToUpper() gives "RETAIL", so all six entries are upper case and
                    // match the upper-cased input; "retail" and "Qib" both pass.
                    List<string> lstAppCategoryCode = new List<string> { "Retail".ToUpper(), "QIB", "NIB", "POL", "EMP", "SHA" };
                    if (!lstAppCategoryCode.Contains(strAppCategoryCode.ToUpper()))
                    {
                        isValid = false;
                        lstResult.Add("Invalid App category code");
                    }
                }
                #endregion
                #region Demat account, payment and references

                if (string.IsNullOrEmpty(strDPID))
                {
                    isValid = false;
                    lstResult.Add("DP Id is not provided");
                }
                else if (!string.IsNullOrEmpty(strDPID))
                {
                    // The DP id is required, may be at most 20 characters, and is content-checked
                    // only when the length is within range.
                    if (strDPID.Length > 20)
                    {
                        isValid = false;
                        lstResult.Add("DP Id contains more than " + 20 + " characters");
                    }
                    else if (!IPOCommonMethods.ContainSpecialCharacters(strDPID, "N"))
                    {
                        isValid = false;
                        lstResult.Add("DP Id  contains invalid characters.");
                    }
                }
                if (string.IsNullOrEmpty(beneficiaryId))
                {
                    isValid = false;
                    lstResult.Add("Beneficiary id is not provided");
                }
                else if (!string.IsNullOrEmpty(beneficiaryId))
                {
                    // The beneficiary id follows the DP id rules: required, at most 20 characters,
                    // then the content check.
                    if (beneficiaryId.Length > 20)
                    {
                        isValid = false;
                        lstResult.Add("Beneficiary id  more than " + 20 + " characters");
                    }
                    else if (!IPOCommonMethods.ContainSpecialCharacters(beneficiaryId, "N"))
                    {
                        isValid = false;
                        lstResult.Add("Beneficiary id  contains invalid characters.");
                    }
                }
                if (string.IsNullOrEmpty(strPaymentMode))
                {
                    isValid = false;
                    lstResult.Add("Payment mode is not provided");
                }
                else if (!string.IsNullOrEmpty(strPaymentMode))
                {
                    // The three tests are chained, so a payment mode reports at most one of
                    // length, characters or value; "upi" is accepted as UPI.
                    if (strPaymentMode.Length > 10)
                    {
                        isValid = false;
                        lstResult.Add("Payment mode contains  more than " + 10 + " characters.");
                    }
                    else if (!IPOCommonMethods.ContainSpecialCharacters(strPaymentMode, "N"))
                    {
                        isValid = false;
                        lstResult.Add("Payment mode  contains invalid characters.");
                    }
                    else if (strPaymentMode.ToUpper() != "ASBA" && strPaymentMode.ToUpper() != "UPI")
                    {
                        isValid = false;
                        lstResult.Add("Payment mode should be either UPI or ASBA.");
                    }
                }
                // The null-conditional call keeps a null payment mode from throwing:
                // null?.ToUpper() is null, which does not equal "UPI". This block and the ASBA
                // block are then skipped, and only the "not provided" message above stands.
                if (strPaymentMode?.ToUpper() == "UPI")
                {
                    if (string.IsNullOrEmpty(strUpiId))
                    {
                        isValid = false;
                        lstResult.Add("UPI id is not provided.");
                    }
                    else if (!string.IsNullOrEmpty(strUpiId))
                    {
                        // The format is tested before the length, so a UPI id over 50 characters
                        // is reported as too long only if IsValidUPIId accepts it.
                        if (IPOCommonMethods.IsValidUPIId(strUpiId) == false)
                        {
                            isValid = false;
                            lstResult.Add("Enter valid UPI Id.");
                        }
                        else if (strUpiId.Length > 50)
                        {
                            isValid = false;
                            lstResult.Add("UPI Id contains  more than " + 50 + " characters.");
                        }
                    }
                }
                if (strPaymentMode?.ToUpper() == "ASBA")
                {
                    // For ASBA, bank id and account number are both required and each gets its own
                    // message, so one request can report both.
                    if (string.IsNullOrEmpty(strBankId))
                    {
                        isValid = false;
                        lstResult.Add("Bank id is not provided");
                    }
                    else if (!string.IsNullOrEmpty(strBankId))
                    {
                        if (strBankId.Length > 20)
                        {
                            isValid = false;
                            lstResult.Add("Bank id contains  more than " + 20 + " characters.");
                        }
                        else if (!IPOCommonMethods.ContainSpecialCharacters(strBankId, "N"))
                        {
                            isValid = false;
                            lstResult.Add("Bank id  contains invalid characters.");
                        }
                    }
                    if (string.IsNullOrEmpty(strBankAccountNo))
                    {
                        isValid = false;
                        lstResult.Add("Bank Account No is not provided");
                    }
                    else if (!string.IsNullOrEmpty(strBankAccountNo))
                    {
                        // Account numbers may run to 40 characters, twice the limit used for the
                        // other ids.
                        if (strBankAccountNo.Length > 40)
                        {
                            isValid = false;
                            lstResult.Add("Bank Account No contains  more than " + 40 + " characters.");
                        }
                        else if (!IPOCommonMethods.ContainSpecialCharacters(strBankAccountNo, "N"))
                        {
                            isValid = false;
                            lstResult.Add("Bank Account No contains invalid characters.");
                        }
                    }
                }
                // The transaction number is checked only for bid mode M; for mode N it is ignored
                // even when supplied.
                if (strBidMode?.ToUpper() == "M")
                {
                    if (string.IsNullOrEmpty(strTransactionNo))
                    {
                        isValid = false;
                        lstResult.Add("Transaction number is not provided");
                    }
                    else
                    {
                        // Convert.ToInt64 runs only after IsNumeric passes. If it still throws,
                        // the catch below adds the generic message after the messages already
                        // gathered.
                        if (!GenericMethods.IsNumeric(strTransactionNo))
                        {
                            isValid = false;
                            lstResult.Add("Transaction number should be numeric.");
                        }
                        else if (!(Convert.ToInt64(strTransactionNo) > 0))
                        {
                            isValid = false;
                            lstResult.Add("Transaction number should be greater than 0");
                        }
                        else if (!IPOCommonMethods.ContainSpecialCharacters(strTransactionNo, "N"))
                        {
                            isValid = false;
                            lstResult.Add("Transaction number contains invalid characters.");
                        }
                    }
                }
                // Only product codes "11" and "12" require a reference number; any other code
                // skips these checks.
                if (strProductCode == "11" || strProductCode == "12")
                {
                    if (string.IsNullOrEmpty(strReferenceNo))
                    {
                        isValid = false;
                        lstResult.Add("Reference No is not provided");
                    }
                    else if (!string.IsNullOrEmpty(strReferenceNo))
                    {
                        // The 16-character cap keeps a digits-only reference within Int64, whose
                        // maximum has 19 digits, so the conversion below cannot overflow for such
                        // input.
                        if (strReferenceNo.Length > 16)
                        {
                            isValid = false;
                            lstResult.Add("Reference No contains  more than " + 16 + " characters.");
                        }
                        else
                        {
                            if (!GenericMethods.IsNumeric(strReferenceNo))
                            {
                                isValid = false;
                                lstResult.Add("Reference No should be numeric");
                            }
                            else if (!(Convert.ToInt64(strReferenceNo) > 0))
                            {
                                isValid = false;
                                lstResult.Add("Reference No should be greater than 0.");
                            }
                            else if (!IPOCommonMethods.ContainSpecialCharacters(strReferenceNo, "N"))
                            {
                                isValid = false;
                                lstResult.Add("Reference No contains invalid characters.");
                            }
                        }
                    }
                }
                #endregion
                #region Bid
                // An empty Bids array reports one message and skips the loop. A null Bids throws
                // on Count and ends in the catch.
                if (Bids.Count == 0)
                {
                    isValid = false;
                    lstResult.Add("Bid details is not provided");
                }
                else
                {
                    string strCutOffFlag = string.Empty;
                    // Messages add one to the index so bids are numbered from 1; the third bid, at
                    // i = 2, is reported as "of bid 3".
                    for (int i = 0; i < Bids.Count; i++)
                    {
                        // Each property is read through .Value and turned into text. A JSON
                        // boolean becomes "True" or "False", which the cutoff check accepts after
                        // upper-casing.
                        strActivityType = Convert.ToString(Bids[i].ActivityType.Value);
                        strQuantity = Convert.ToString(Bids[i].Qty.Value);
                        strCutOff = Convert.ToString(Bids[i].Cutoff.Value);
                        strPrice = Convert.ToString(Bids[i].Price.Value);

                        // Bid numbers are checked only for activity M. Any other activity,
                        // including an invalid one such as "X", sets strBidNo to "0" and skips the
                        // bid-number checks. The activity type itself is validated only
                        // afterwards.
                        if (strActivityType.ToUpper() == "M")
                        {
                            // When the bid number is missing under mode M, strBidNo is not
                            // assigned in this pass. The checks below then see the value an
                            // earlier bid left, or the empty starting value, which repeats the
                            // "not provided" message.
                            if (strBidMode.ToUpper() == "M" && Convert.ToString(Bids[i].BidNo) == null)
                            {
                                isValid = false;
                                lstResult.Add("Bid no is not provided of bid " + (i + 1));
                            }
                            else
                            {
                                if (strBidMode.ToUpper() == "M" && Convert.ToString(Bids[i].BidNo) != null)
                                {
                                    strBidNo = Convert.ToString(Bids[i].BidNo.Value);
                                }
                                else
                                {
                                    // With bid mode N and activity M, strBidNo becomes "0". It
                                    // passes IsNumeric, but Convert.ToInt64("0") = 0 fails the
                                    // greater-than-zero test, so such a bid always reports "Bid no
                                    // should be greater than 0".
                                    strBidNo = "0";
                                }
                            }
                            if (string.IsNullOrEmpty(strBidNo))
                            {
                                isValid = false;
                                lstResult.Add("Bid no is not provided of bid " + (i + 1));
                            }
                            else if (!GenericMethods.IsNumeric(strBidNo))
                            {
                                isValid = false;
                                lstResult.Add("Bid no should be numeric of bid " + (i + 1));
                            }
                            else if (Convert.ToInt64(strBidNo) <= 0)
                            {
                                isValid = false;
                                lstResult.Add("Bid no should be greater than 0 of bid " + (i + 1));
                            }
                        }
                        else
                        {
                            strBidNo = "0";
                        }
                        // Upper-casing makes "n" and "m" acceptable. The same test already ran
                        // above to pick the bid-number path, so an invalid value gets this message
                        // and no bid-number message.
                        if (string.IsNullOrEmpty(strActivityType))
                        {
                            isValid = false;
                            lstResult.Add("Activity type is not provided of bid " + (i + 1));
                        }
                        else if (!string.IsNullOrEmpty(strActivityType))
                        {
                            if (strActivityType.ToUpper() != "N" && strActivityType.ToUpper() != "M")
                            {
                                isValid = false;
                                lstResult.Add("Activity type should be either N or M of bid " + (i + 1));
                            }
                        }
                        // Quantity is converted with Convert.ToInt32, so beyond being numeric it
                        // must fit a 32-bit integer. Zero or a negative value gets the
                        // greater-than-zero message.
                        if (string.IsNullOrEmpty(strQuantity))
                        {
                            isValid = false;
                            lstResult.Add("Quantity is not provided of bid " + (i + 1));
                        }
                        else if (!GenericMethods.IsNumeric(strQuantity))
                        {
                            isValid = false;
                            lstResult.Add("Quantity should be numeric of bid " + (i + 1));
                        }
                        else if (!(Convert.ToInt32(strQuantity) > 0))
                        {
                            isValid = false;
                            lstResult.Add("Quantity should be greater than 0 of bid " + (i + 1));
                        }

                        // Cutoff must read true or false in any case. A true cutoff does not waive
                        // the price checks below, so every bid still needs a positive price.
                        if (string.IsNullOrEmpty(strCutOff))
                        {
                            isValid = false;
                            lstResult.Add("Cut Off is not provided of bid " + (i + 1));
                        }
                        else if (strCutOff.ToUpper() != "TRUE" && strCutOff.ToUpper() != "FALSE")
                        {
                            isValid = false;
                            lstResult.Add("Cutoff should be either true or false of bid " + (i + 1));
                        }
                        else
                        {
                            // strCutOffFlag keeps the text of a true cutoff and is not cleared
                            // between bids, so after the loop it is non-empty if any bid had
                            // cutoff true.
                            if (strCutOff.ToUpper() == "TRUE")
                                strCutOffFlag = strCutOff;
                        }

                        if (string.IsNullOrEmpty(strPrice))
                        {
                            isValid = false;
                            lstResult.Add("Price is not provided of bid " + (i + 1));
                        }

                        else if (!GenericMethods.IsPrice(strPrice, false))
                        {
                            isValid = false;
                            lstResult.Add("Price is not valid of bid " + (i + 1));
                        }
                        else if (Convert.ToDouble(strPrice) <= 0)
                        {
                            isValid = false;
                            lstResult.Add("Price should be greater than 0 of bid " + (i + 1));
                        }



                    }
                }
                #endregion
            }


            catch (Exception ex)
            {
                // The generic message is appended after any messages collected before the
                // exception, and the full exception text goes only to the log.
                isValid = false;
                lstResult.Add("Error occured. Kindly contact administrator");
                ErrorLog.WriteLog("IPORestAPIValidation.cs", "IPOBidEntryValidation", ex.ToString());
            }
            // An empty list means the request passed every check; otherwise the messages appear in
            // the order the checks ran.
            return lstResult;
        }
    }
}
