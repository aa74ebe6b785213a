/*
 * Static helpers for the IPO order flow, sharing no state between calls. One group cleans and
 * checks user text: apostrophes for SQL literals, letters-only input, special characters, amounts,
 * date patterns and UPI ids. A second group parses day-first date strings and compares dates and
 * times. A third runs stored procedures through Enterprise Library and wraps the results in
 * GenericResponse, usually setting ResponseStatus from whether a DataSet came back.
 * SendRequestToNodeRestAPI posts to a configured exchange gateway: its authenticate call returns a
 * tenant token in strResponse, and the other calls send whatever JToken they receive as a Basic
 * authorization header.
 */
using System;
using System.Data;
using LORVETRO.GenericBL;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections;
using System.Web.Script.Serialization;
using System.Collections.Generic;

namespace LORVETRO.IPOBL
{
    /// <summary>
    /// Stateless static class, so every method can be called in any order from any thread without
    /// setup; each database helper opens its own Database from the connection string it is given or
    /// from a configured one.
    /// </summary>
    public static class IPOCommonMethods
    {
        /// <summary>
        /// Makes text usable inside a single-quoted SQL literal by trimming it and doubling each
        /// apostrophe, e.g. " O'Neil " becomes "O''Neil"; null and empty input both come back as an
        /// empty string.
        /// </summary>
        public static string ReplaceApostrophe(string strString)
        {
            // Without this guard a null argument would throw at the Trim call below.
            if (string.IsNullOrEmpty(strString))
                strString = string.Empty;

            return strString.Trim().Replace("'", "''");
        }

        /// <summary>
        /// Method to Change Date from the DB format (dd-mm-yyyy) to user format (dd-mon-yyyy)
        /// </summary>
        /// <param name="strInputDate"></param>
        /// <returns></returns>
        public static string ConvertToNormalDate(string strInputDate)
        {
            // Worked example: "5/03/2021" becomes "5-03-2021", giving day "5", month "03" and year
            // "2021", and the result is "05-Mar-2021"; null or empty input returns an empty
            // string.
            string strRetValue = string.Empty;
            if (string.IsNullOrEmpty(strInputDate))
            {
                strRetValue = string.Empty;
            }
            else
            {
                // Slashes and dashes are both accepted as separators by turning every slash into a
                // dash before the positional parsing.
                strInputDate = strInputDate.Replace("/", "-");

                string day = strInputDate.Substring(0, strInputDate.IndexOf("-"));
                // The month is read as exactly two characters after the first dash, so a one-digit
                // month such as "5-3-2021" yields "3-" and Convert.ToInt32 throws a
                // FormatException.
                string month = strInputDate.Substring(strInputDate.IndexOf("-") + 1, 2);
                // The year is everything after the last dash, so any trailing time or text after
                // it is passed to Convert.ToInt32 as well.
                string year = strInputDate.Substring(strInputDate.LastIndexOf("-") + 1);

                // The DateTime constructor throws ArgumentOutOfRangeException for impossible dates
                // such as 31-02-2021, and that exception reaches the caller.
                DateTime dtDate = new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
                // The month abbreviation in "MMM" comes from the current thread culture, so the
                // text differs between cultures.
                strRetValue = dtDate.ToString("dd-MMM-yyyy");
            }

            return strRetValue;
        }

        /// <summary>
        /// Method to Change Date from the format (dd-mm-yyyy) to DateTime
        /// </summary>
        /// <param name="strInputDate"></param>
        /// <returns></returns>
        public static DateTime ConvertToDateTime(string strInputDate)
        {
            DateTime dtTime = Convert.ToDateTime("01/01/1980");

            //  dd-MM-yyyy OR dd/MM/yyyy
            strInputDate = strInputDate.Replace("/", "-");
            // After the split, element 0 is the day, element 1 the month and element 2 the year;
            // for example "07/11/2022" gives 7 November 2022.
            string[] dayMonthyear = strInputDate.Split('-');
            // An input with fewer than three parts throws IndexOutOfRangeException, and an
            // impossible date throws from the DateTime constructor; neither is caught here.
            dtTime = new DateTime(Convert.ToInt16(dayMonthyear[2]), Convert.ToInt16(dayMonthyear[1]), Convert.ToInt16(dayMonthyear[0]));
            return dtTime;
        }

        /// <summary>
        /// Method to validate the time (hh:mm) against the configured time (hh:mm)
        /// </summary>
        /// <param name="strInputTime"></param>
        /// <returns></returns>
        public static bool ConvertToNormalTime(string strInputTime, string DBStartTime, bool time)
        {
            // Both strings must be in fixed "hh:mm" layout, because hours are read from characters
            // 0-1 and minutes from characters 3-4 with no separator check.
            bool isValid = true;

            int nInputHrs = Convert.ToInt32(strInputTime.Substring(0, 2));  // orderEndtimehrs
            int nInputMins = Convert.ToInt32(strInputTime.Substring(3, 2)); // orderEndtimemins
            int nDBHrs = Convert.ToInt32(DBStartTime.Substring(0, 2));      //Endtimehrs
            int nDBMins = Convert.ToInt32(DBStartTime.Substring(3, 2));     //Endtimemins

            // With time false, the input must not be earlier than the configured time: DB "09:15"
            // and input "09:10" share the hour, and 15 > 10 makes the result false.
            if (!time)
            {
                // The 24 > hours and 60 > minutes conditions let the rejection fire only when the
                // input lies inside the normal clock range.
                if (nDBHrs > nInputHrs && 24 > nInputHrs) { isValid = false; }              // Hours comparision
                else if (nDBHrs == nInputHrs && nDBMins > nInputMins && 60 > nInputMins) { isValid = false; }         // minits comparison
            }

            // With time true, the rule is reversed and the input must not be later than the
            // configured time; only one of the two branches runs for a given flag.
            if (time)                                                   // to check the configured time
            {
                TimeSpan tsDb = new TimeSpan(nDBHrs, nDBMins, 0);                          //Configurable time
                TimeSpan ts = new TimeSpan(nInputHrs, nInputMins, 0);                            //Evaluted time
                // TimeSpan.Compare returns 1 when the first span is longer, so DB "15:30" with
                // input "15:45" gives false, while equal times stay valid.
                if (TimeSpan.Compare(ts, tsDb) == 1) { isValid = false; }       // Evaluated time is greater than configs time
            }

            return isValid;
        }

        /// <summary>
        /// To Get Tranasaction PG Ref No
        /// </summary>
        /// <param name="strTransactionNo"></param>
        /// <param name="strMFConnectionString"></param>
        /// <returns></returns>
        public static string GetTransactionPGRefNo(string strTransactionNo, string strMFConnectionString)
        {
            string strPGRefNo = string.Empty;
            // The connection string argument is a configuration name that DatabaseFactory
            // resolves, not raw connection text.
            Database db = DatabaseFactory.CreateDatabase(strMFConnectionString);
            // The transaction number, an empty string and 'P' go to the stored procedure as
            // positional parameter values in declared order; the scalar it returns is cast
            // straight to string.
            strPGRefNo = (string)db.ExecuteScalar("stp_MFGetPlacedTransactionDetails", strTransactionNo, "", 'P');
            return strPGRefNo;
        }

        /// <summary>
        /// Divides by 100 to convert the smaller unit into rupees, e.g. 12550 becomes 125.5; zero
        /// is returned unchanged.
        /// </summary>
        public static Double ConvertToRupee(Double dblAmount)
        {
            if (dblAmount == 0)
                return dblAmount;

            return dblAmount / 100.0;
        }

        /// <summary>
        /// Split CSV
        /// </summary>
        /// <param name="strValues"></param>
        /// <returns></returns>
        public static string[] SplitCsv(String values)
        {
            // The lookahead accepts a comma only when an even number of double quotes follows it
            // up to the end, so commas inside quoted fields do not split.
            var r = new Regex(",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
            // Regex.Split keeps empty fields, so "a,,b" yields three elements, and a null argument
            // throws ArgumentNullException.
            String[] result = r.Split(values);

            // Example: a,"b,c","d""e" splits into a, "b,c" and "d""e"; the quoted fields lose
            // their outer quotes and the doubled quote collapses, giving a, b,c and d"e.
            return Array.ConvertAll(result, s =>
            {
                // A field that starts with a quote is assumed to end with one too, because the
                // last character is removed without being checked.
                if (s.StartsWith("\""))
                    s = s.Substring(1, s.Length - 2);

                return s.Replace("\"\"", "\"");
            });
        }

        /// <summary>
        /// Find whether string contains any numeric values or not
        /// </summary>
        /// <param name="strSource"></param>
        /// <param name="boolApostrophe"></param>
        /// <returns></returns>
        public static bool IsAlpha(string strSource, bool boolApostrophe)
        {
            // ToCharArray runs outside the try block, so a null argument throws
            // NullReferenceException to the caller instead of returning false.
            char[] op = strSource.ToCharArray();
            bool flag = true;
            try
            {
                // An empty string never enters the loop and returns true.
                for (int i = 0; i < strSource.Length; i++)
                {
                    // Any ASCII digit ends the scan with false, which is the main case this check
                    // is meant to catch.
                    if (op[i] >= '0' && op[i] <= '9')
                    {
                        flag = false;
                        break;
                    }
                    else if ((op[i] >= 'A' && op[i] <= 'Z') || (op[i] >= 'a' && op[i] <= 'z'))
                    {
                        continue;
                    }
                    else if (op[i] == '\'' && boolApostrophe)
                        continue;
                    else if (op[i] == ' ')
                        continue;
                    else
                    {
                        flag = false;
                        break;
                    }
                }
                return flag;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Find whether the string contains any special character
        /// </summary>
        /// <param name="strFieldValue"></param>
        /// <param name="strSpace"></param>
        /// <returns></returns>
        public static bool ContainSpecialCharacters(string strFieldValue, string strSpace)
        {
            try
            {
                int noOfChar = 0;
                // With strSpace "Y" the list stops at 31 entries and leaves out the space; any
                // other value, including null, adds a space at index 31.
                if (strSpace == "Y")
                    noOfChar = 31;
                else
                    noOfChar = 32;

                // An apostrophe is not in the list, so it never counts as a special character
                // here.
                string[] specialChar = new string[noOfChar];
                specialChar[0] = "!";
                specialChar[1] = "#";
                specialChar[2] = "$";
                specialChar[3] = "%";
                specialChar[4] = "^";
                specialChar[5] = "+";
                specialChar[6] = "|";
                specialChar[7] = "=";
                specialChar[8] = "-";
                specialChar[9] = "~";
                specialChar[10] = "`";
                specialChar[11] = "*";
                specialChar[12] = "_";
                specialChar[13] = "\\";
                specialChar[14] = "/";
                specialChar[15] = "?";
                specialChar[16] = "\"";
                specialChar[17] = ":";
                specialChar[18] = ";";
                specialChar[19] = ",";
                specialChar[20] = "@";
                specialChar[21] = "&";
                specialChar[22] = "(";
                specialChar[23] = ")";
                specialChar[24] = "{";
                specialChar[25] = "}";
                specialChar[26] = "[";
                specialChar[27] = "]";
                specialChar[28] = "<";
                specialChar[29] = ">";
                specialChar[30] = ".";
                if (strSpace != "Y")
                {
                    specialChar[31] = " ";
                }

                // Returns false on the first listed character found and true when none appear, so
                // true means the value is acceptable; an empty value returns true.
                for (int i = 0; i < strFieldValue.Length; i++)
                {
                    string sz = strFieldValue.Substring(i, 1);
                    for (int j = 0; j < specialChar.Length; j++)
                    {
                        if (specialChar[j] == sz)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            catch
            {
                // A null field value throws inside the try and ends up here, so null input returns
                // false.
                return false;
            }
        }

        /// <summary>
        /// convert date for sql format
        /// </summary>
        /// <param name="strInput"></param>
        /// <param name="strSeparator"></param>
        /// <returns></returns>
        public static string DateConvForSQL(string strInput, string strSeparator)
        {
            string strRetVal = "";
            string strTemp = "";
            string d = "";
            string m = "";
            string yyyy = "";
            // Splits around the first and last separator: the part before the first separator
            // starts as the day, the part between them as the month, and four characters after the
            // last one as the year.
            d = strInput.Substring(0, strInput.IndexOf(strSeparator));

            int lastIndex = strInput.LastIndexOf(strSeparator) - (strInput.IndexOf(strSeparator) + 1);
            m = strInput.Substring(strInput.IndexOf(strSeparator) + 1, lastIndex);

            // Exactly four characters must follow the last separator, otherwise Substring throws
            // ArgumentOutOfRangeException; extra characters such as a time part are dropped.
            yyyy = strInput.Substring(strInput.LastIndexOf(strSeparator) + 1, 4);

            // A leading month name such as "Mar-05-2021" is moved into the month slot by swapping
            // day and month.
            if (IsAlpha(d.Trim(), false))
            {
                strTemp = d.Trim();
                d = m.Trim();
                m = strTemp.Trim();
            }
            // A numeric month above 12 but at most 31 must really be the day, so the two are
            // swapped: "12/25/2021" gives m "12" and d "25", while "25/12/2021" already has m
            // "12".
            if (!IsAlpha(m.Trim(), false))
            {
                // A month part that is neither letters-only nor an integer, such as "3a", makes
                // Convert.ToInt32 throw a FormatException, which this method does not catch.
                if (Convert.ToInt32(m.Trim()) > 12 && Convert.ToInt32(m.Trim()) <= 31)
                {
                    strTemp = m.Trim();
                    m = d.Trim();
                    d = strTemp.Trim();
                }
            }
            else if (IsAlpha(m.Trim(), false))
            {
                // Month names in lower, title or upper case, short or full, become two-digit
                // numbers; any other spelling is left as it is and carried into the output.
                switch (m)
                {
                    case "jan":
                    case "Jan":
                    case "JAN":
                    case "january":
                    case "January":
                    case "JANUARY":
                        m = "01";
                        break;
                    case "feb":
                    case "Feb":
                    case "FEB":
                    case "february":
                    case "February":
                    case "FEBRUARY":
                        m = "02";
                        break;
                    case "mar":
                    case "Mar":
                    case "MAR":
                    case "march":
                    case "March":
                    case "MARCH":
                        m = "03";
                        break;
                    case "apr":
                    case "Apr":
                    case "APR":
                    case "april":
                    case "April":
                    case "APRIL":
                        m = "04";
                        break;
                    case "may":
                    case "May":
                    case "MAY":
                        m = "05";
                        break;
                    case "jun":
                    case "Jun":
                    case "JUN":
                    case "june":
                    case "June":
                    case "JUNE":
                        m = "06";
                        break;
                    case "jul":
                    case "Jul":
                    case "JUL":
                    case "july":
                    case "July":
                    case "JULY":
                        m = "07";
                        break;
                    case "aug":
                    case "Aug":
                    case "AUG":
                    case "august":
                    case "August":
                    case "AUGUST":
                        m = "08";
                        break;
                    case "sep":
                    case "Sep":
                    case "SEP":
                    case "sept":
                    case "Sept":
                    case "SEPT":
                    case "september":
                    case "September":
                    case "SEPTEMBER":
                        m = "09";
                        break;
                    case "oct":
                    case "Oct":
                    case "OCT":
                    case "october":
                    case "October":
                    case "OCTOBER":
                        m = "10";
                        break;
                    case "Nov":
                    case "nov":
                    case "NOV":
                    case "november":
                    case "November":
                    case "NOVEMBER":
                        m = "11";
                        break;
                    case "dec":
                    case "Dec":
                    case "DEC":
                    case "december":
                    case "December":
                    case "DECEMBER":
                        m = "12";
                        break;
                }
            }
            // The output is always month first, e.g. "05-Mar-2021" with "-" becomes "03-05-2021";
            // one-digit parts are padded to two characters.
            strRetVal = m.PadLeft(2, '0').Trim() + strSeparator + d.PadLeft(2, '0').Trim() + strSeparator + yyyy.Trim();
            return strRetVal;
        }

        /// <summary>
        /// convert amount. Null - replace by 0.0 etc
        /// </summary>
        /// <param name="strAmount"></param>
        /// <returns></returns>
        public static string ConvertAmountDBFormat(string strAmount)
        {
            Double tmp;
            string strRetVal = "0";
            // A "/-" suffix is removed, so "1500/-" becomes "1500" before parsing.
            strAmount = strAmount.Replace("/-", "");
            // TryParse uses the current culture, and on success the stripped input text is
            // returned rather than the parsed number, so grouping characters that the culture
            // accepts stay in the output.
            if (Double.TryParse(strAmount, out tmp))
            {
                strRetVal = strAmount;
            }

            return strRetVal;
        }

        /// <summary>
        /// Whether the value passed as a parameter contains maximum allowed decimal digits
        /// if the amount Contains integers value then validation will return true
        /// </summary>
        /// <param name="dblAmount">Amount value need to valiadte</param>
        /// <param name="intNoOfDecimals">Maximum allowed decimal digits</param>
        /// <returns></returns>
        public static bool IsDecimalDigits(double dblAmount, int intNoOfDecimals)
        {
            try
            {
                // Counts the characters after the "." in the default ToString text; for example
                // 12.345 with a limit of 2 finds 3 decimals and returns false.
                int decimalPart = dblAmount.ToString().IndexOf(".");
                // When the text has no ".", such as a whole number or a culture that uses a comma
                // as decimal separator, the value passes.
                if (decimalPart != -1)
                {
                    decimalPart = dblAmount.ToString().Length - decimalPart - 1;
                    if (decimalPart > intNoOfDecimals) return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// To check the passed amount crossed max allowed integer length
        /// </summary>
        /// <param name="strValueToCheck"></param>
        /// <param name="intNoOfDigit"></param>
        /// <returns></returns>
        public static bool IsValidAmount(string strValueToCheck, int intNoOfDigit)
        {
            try
            {
                // Only the characters before the first '.' are counted, e.g. "123456.78" with a
                // limit of 5 has six and returns false; signs and grouping characters count toward
                // the length.
                int dotindex = strValueToCheck.IndexOf('.');
                if (dotindex != -1)
                {
                    string strnumber = strValueToCheck.Substring(0, strValueToCheck.IndexOf('.'));
                    if (strnumber.Length > intNoOfDigit)
                    {
                        return false;
                    }
                }
                else
                {
                    if (strValueToCheck.Length > intNoOfDigit)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                // A null string throws inside the try and is reported as invalid here.
                return false;
            }
        }

        /// <summary>
        /// check whether passed value is having an integer value
        /// </summary>
        /// <param name="sData"></param>
        /// <returns></returns>
        public static bool IsInteger(string sData)
        {
            int n;
            try
            {
                // Convert.ToInt32 on a null string returns 0, so null counts as an integer;
                // decimals such as "1.5" throw FormatException and values outside Int32 throw
                // OverflowException, and both return false.
                n = Convert.ToInt32(sData);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// convert dd/mm/yyyy to mm/dd/yyyy
        /// </summary>
        /// <param name="strInputDate"></param>
        /// <returns></returns>
        public static string ConvertToNDate(string strInputDate)
        {
            string strTemp = "";

            // Expects day/month/year split by slashes; for example "5/3/2021" becomes
            // "03/05/2021", and input with fewer than three parts throws IndexOutOfRangeException.
            string[] tmp = strInputDate.Split('/');

            strTemp = tmp[1].PadLeft(2, '0').Trim() + "/" + tmp[0].PadLeft(2, '0').Trim() + "/" + tmp[2].Trim();
            return strTemp;
        }

        /// <summary>
        /// Check whether the date matches the passed format (dd-MMM-yyyy or MM/dd/yyyy)
        /// </summary>
        /// <param name="strSource"></param>
        /// <param name="strDateFormat"></param>
        /// <returns></returns>
        public static bool IsValidDateFormat(string strSource, string strDateFormat)
        {
            string pattern = string.Empty;
            // The check is only syntactic: "31-Feb-2021" matches, days such as "00" or "39"-like
            // values are limited only by the [012]?\d or 3[01] rule, and years must fall between
            // 1900 and 2099.
            if (strDateFormat == "dd-MMM-yyyy")
                pattern = @"^([012]?\d|3[01])-([Jj][Aa][Nn]|[Ff][Ee][bB]|[Mm][Aa][Rr]|[Aa][Pp][Rr]|[Mm][Aa][Yy]|[Jj][Uu][Nn]|[Jj][Uu][Ll]|[aA][Uu][gG]|[Ss][eE][pP]|[oO][Cc][Tt]|[Nn][oO][Vv]|[Dd][Ee][Cc])-(19|20)\d\d$";
            else if (strDateFormat == "MM/dd/yyyy")
                pattern = @"^(0?[1-9]|1[0-2])/([012]?\d|3[01])/(19|20)\d\d$";

            // A format string other than the two listed leaves the pattern empty.
            Regex rg = new Regex(pattern);
            if (rg.IsMatch(strSource))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Check whether the string contains only letters, digits, spaces and & . ' ( ) -
        /// </summary>
        /// <param name="strSource"></param>
        /// <returns></returns>
        public static bool IsValidAlphaNumeric(string strSource)
        {
            // The + quantifier requires at least one character, so an empty string fails, while a
            // string made only of spaces passes; a null argument makes IsMatch throw.
            string pattern = @"^([A-Za-z0-9 &.'()-]+)$";
            Regex rg = new Regex(pattern);
            if (rg.IsMatch(strSource))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Format amount with 2 decimals
        /// </summary>
        /// <param name="dblAmount"></param>
        /// <returns></returns>
        public static string FormatAmount(double dblAmount)
        {
            // Math.Round rounds halves to even by default, so 1.125 becomes 1.12, and ToString
            // uses the current culture's decimal separator.
            return Math.Round(dblAmount, 2).ToString("0.00");
        }

        /// <summary>
        /// Format units with 4 decimals
        /// </summary>
        /// <param name="dblUnits"></param>
        /// <returns></returns>
        public static string FormatUnits(double dblUnits)
        {
            // Same rule as FormatAmount with four places, e.g. 3.14159265 becomes "3.1416".
            return Math.Round(dblUnits, 4).ToString("0.0000");
        }

        /// <summary>
        /// This method and the other lookups below follow one pattern: run a parameterless or
        /// positional stored procedure, set ResponseStatus from whether a DataSet came back, and
        /// add message WA5 on failure.
        /// </summary>
        public static GenericResponse GetExchanges(string strWAConnection)
        {
            GenericResponse objGERes = new GenericResponse();

            Database db = DatabaseFactory.CreateDatabase(strWAConnection);
            objGERes.ResponseDataset = db.ExecuteDataSet("stp_IPOGetExchangeList");

            // Messages is created before the check so that callers always get a list, even when
            // the call succeeds.
            objGERes.Messages = new List<string>();
            if (objGERes.ResponseDataset == null)
            {
                objGERes.ResponseStatus = false;
                objGERes.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objGERes.ResponseStatus = true;
            }

            return objGERes;
        }

        /// <summary>
        /// Only ResponseDataset is set here; ResponseStatus and Messages keep whatever values
        /// GenericResponse starts with.
        /// </summary>
        public static GenericResponse GetBrokerRecoList(string strWAConnection)
        {
            GenericResponse objGERes = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strWAConnection);
            objGERes.ResponseDataset = db.ExecuteDataSet("stp_GetIPOMasterBrokerReco");
            return objGERes;
        }

        /// <summary>
        /// Same pattern as GetExchanges, with the stored procedure that lists exchanges by client
        /// type.
        /// </summary>
        public static GenericResponse GetExchangesForClientType(string strWAConnection)
        {
            GenericResponse objGERes = new GenericResponse();

            Database db = DatabaseFactory.CreateDatabase(strWAConnection);
            objGERes.ResponseDataset = db.ExecuteDataSet("stp_IPOGetExchangeListForClientType");

            objGERes.Messages = new List<string>();

            if (objGERes.ResponseDataset == null)
            {
                objGERes.ResponseStatus = false;
                objGERes.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objGERes.ResponseStatus = true;
            }

            return objGERes;
        }

        /// <summary>
        /// Same pattern as GetExchanges, returning the bank details DataSet.
        /// </summary>
        public static GenericResponse GetActivebanks(string strWAConnection)
        {
            GenericResponse objGERes = new GenericResponse();

            Database db = DatabaseFactory.CreateDatabase(strWAConnection);
            objGERes.ResponseDataset = db.ExecuteDataSet("stp_IPOGetBankDetails");

            objGERes.Messages = new List<string>();

            if (objGERes.ResponseDataset == null)
            {
                objGERes.ResponseStatus = false;
                objGERes.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objGERes.ResponseStatus = true;
            }

            return objGERes;
        }

        /// <summary>
        /// Parameterless form of the IPO code lookup; the overload below passes an offer type to
        /// the same procedure.
        /// </summary>
        public static GenericResponse GetIPOCodes(string strWAConnection)
        {
            GenericResponse objGERes = new GenericResponse();

            Database db = DatabaseFactory.CreateDatabase(strWAConnection);
            objGERes.ResponseDataset = db.ExecuteDataSet("stp_IPOGetIPOCodes");

            objGERes.Messages = new List<string>();

            if (objGERes.ResponseDataset == null)
            {
                objGERes.ResponseStatus = false;
                objGERes.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objGERes.ResponseStatus = true;
            }

            return objGERes;
        }

        /// <summary>
        /// iOfferType goes to stp_IPOGetIPOCodes as its first positional parameter value.
        /// </summary>
        public static GenericResponse GetIPOCodes(string strWAConnection, int iOfferType)
        {
            GenericResponse objGERes = new GenericResponse();

            Database db = DatabaseFactory.CreateDatabase(strWAConnection);
            objGERes.ResponseDataset = db.ExecuteDataSet("stp_IPOGetIPOCodes", iOfferType);

            objGERes.Messages = new List<string>();

            if (objGERes.ResponseDataset == null)
            {
                objGERes.ResponseStatus = false;
                objGERes.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objGERes.ResponseStatus = true;
            }

            return objGERes;
        }

        /// <summary>
        /// Same pattern as GetExchanges, returning the order status list.
        /// </summary>
        public static GenericResponse GetOrderStatus(string strWAConnection)
        {
            GenericResponse objGERes = new GenericResponse();

            Database db = DatabaseFactory.CreateDatabase(strWAConnection);
            objGERes.ResponseDataset = db.ExecuteDataSet("stp_IPOGetOrderStatus");

            objGERes.Messages = new List<string>();

            if (objGERes.ResponseDataset == null)
            {
                objGERes.ResponseStatus = false;
                objGERes.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objGERes.ResponseStatus = true;
            }

            return objGERes;
        }

        /// <summary>
        /// Reads from the configured web-admin connection rather than a caller-supplied one, and
        /// returns the SessionId of the first row or an empty string when there is no DataSet or no
        /// row.
        /// </summary>
        public static string GetSessionId(string strUserId, string strGroupID, string strOCProifleString)
        {
            GenericResponse objGERes = new GenericResponse();
            string strSessionId = string.Empty;
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
            objGERes.ResponseDataset = db.ExecuteDataSet("stp_WAGetSessionId", strUserId, strGroupID);

            if (objGERes.ResponseDataset != null)
            {
                // Tables[0] is read without a table count check, so a DataSet with no tables
                // throws here.
                DataTable dtResTbl = objGERes.ResponseDataset.Tables[0];
                if (dtResTbl.Rows.Count > 0)
                {
                    strSessionId = dtResTbl.Rows[0]["SessionId"].ToString();
                }
            }

            return strSessionId;
        }


        /// <summary>
        /// ResponseStatus ends true only when the first table has at least one row; a database
        /// error or a null DataSet is logged and reported as false.
        /// </summary>
        public static GenericResponse GetBidEntryConfigurableTime(string strClientId, string strGroupId, string strIPOConnString)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            objGenericResponse.ResponseStatus = true;
            try
            {
                Database db = DatabaseFactory.CreateDatabase(strIPOConnString);
                objGenericResponse.ResponseDataset = db.ExecuteDataSet("stp_IPOGetBidEntryConfigurableTime", strClientId, strGroupId);
                // When this is false, ResponseDataset is still set and returned to the caller.
                if (objGenericResponse.ResponseDataset.Tables[0].Rows.Count > 0)
                    objGenericResponse.ResponseStatus = true;
                else
                    objGenericResponse.ResponseStatus = false;

            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOCommonMethods", "GetBidEntryConfigurableTime", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                objGenericResponse.ResponseStatus = false;
            }

            return objGenericResponse;
        }

        /// <summary>
        /// Day and month are not zero-padded and the time comes from ToLongTimeString, so 5 March
        /// 2021 14:07:09 gives "5/3/2021 2:07:09 PM" under en-US and other text under other
        /// cultures.
        /// </summary>
        public static string GetNormalDate(DateTime dtDate)
        {
            DateTime dt = dtDate.Date;
            string strDate = dt.Day.ToString();
            string strMonth = dt.Month.ToString();
            string strYear = dt.Year.ToString();

            return strDate + "/" + strMonth + "/" + strYear + " " + dtDate.ToLongTimeString();
        }

        /// <summary>
        /// ResponseStatus only shows whether a first table exists, not whether it has rows, and
        /// Messages is left unset.
        /// </summary>
        public static GenericResponse GetDPId(string strLoginId, string strGroupId, string strConnection)
        {
            GenericResponse objGERes = new GenericResponse();

            Database db = DatabaseFactory.CreateDatabase(strConnection);
            objGERes.ResponseDataset = db.ExecuteDataSet("stp_IPOGetDPID", strLoginId, strGroupId);
            // Indexing Tables[0] on a DataSet with no tables throws instead of returning null, so
            // only a present table reaches the true branch.
            if (objGERes.ResponseDataset.Tables[0] != null)
            {
                objGERes.ResponseStatus = true;
            }
            else
                objGERes.ResponseStatus = false;


            return objGERes;
        }

        /// <summary>
        /// Same pattern as GetExchanges; intType and strBankId go to the procedure in that order.
        /// </summary>
        public static GenericResponse GetASBAMastersForOrder(string strWAConnection, int intType, string strBankId)
        {
            GenericResponse objGERes = new GenericResponse();

            Database db = DatabaseFactory.CreateDatabase(strWAConnection);
            objGERes.ResponseDataset = db.ExecuteDataSet("stp_IPOGetASBAMastersForOrder", intType, strBankId);

            objGERes.Messages = new List<string>();

            if (objGERes.ResponseDataset == null)
            {
                objGERes.ResponseStatus = false;
                objGERes.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objGERes.ResponseStatus = true;
            }

            return objGERes;
        }

        /// <summary>
        /// Builds a string-typed DataTable from an array of JSON objects in two passes, so objects
        /// with different keys share one schema.
        /// </summary>
        public static DataTable toDataTable(JArray jarray)
        {
            DataTable data = new DataTable();
            try
            {
                // First pass: the union of all property names becomes columns in order of first
                // appearance, each created once thanks to the name lookup.
                foreach (JToken row in jarray)
                {
                    foreach (JToken token in row)
                    {
                        JProperty prop = token as JProperty;
                        // Tokens that are not properties, which is what appears when an element is
                        // not an object, are skipped in both passes.
                        if (prop == null)
                        {
                        }
                        else
                            if (data.Columns[prop.Name] == null)
                            data.Columns.Add(prop.Name, typeof(string));
                    }
                }

                // Second pass: each element becomes one row; properties absent from an element
                // stay DBNull in that row.
                foreach (JToken row in jarray)
                {
                    var dr = data.NewRow();
                    foreach (JToken token in row)
                    {
                        JProperty prop = token as JProperty;
                        if (prop == null)
                        {
                        }
                        else
                            dr[prop.Name] = prop.Value.ToString();
                    }
                    data.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                // On an error, such as a null array, the exception is logged and the table built
                // so far, possibly empty, is returned.
                ErrorLog.WriteLog("IPOCommonMethods.cs", "toDataTable", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return data;
        }


        /// <summary>
        /// Check whether the string is a valid UPI id
        /// </summary>
        /// <param name="strSource"></param>
        /// <returns></returns>
        public static bool IsValidUPIId(string strSource)
        {
            string pattern = @"^([\w\.\-]+)@([\w\-]+)$";
            Regex rg = new Regex(pattern);
            if (rg.IsMatch(strSource))
                return true;
            else
                return false;
        }

        /// <summary>
        /// To check whether Source Date is earlier than Destination Date
        /// </summary>
        /// <param name="strSourceDate"></param>
        ///  <param name="strDestinationDate"></param>
        ///  <param name="strOPerator"></param>
        /// <returns></returns>
        public static bool CompareDatebyOperator(string strSourceDate, string strDestinationDate, string strOPerator)
        {
            bool blnValid = false;
            try
            {
                DateTime dtSourceDate;
                DateTime dtDestinationDate;

                // Both dates are expected as day-month-year with "-" or "/" separators, trimmed
                // before splitting.
                strSourceDate = strSourceDate.Replace("/", "-");
                string[] dayMonthyear = strSourceDate.Trim().Split('-');
                dtSourceDate = new DateTime(Convert.ToInt16(dayMonthyear[2]), Convert.ToInt16(dayMonthyear[1]), Convert.ToInt16(dayMonthyear[0]));

                strDestinationDate = strDestinationDate.Replace("/", "-");
                string[] strDeatinationdayMonthyear = strDestinationDate.Trim().Split('-');
                dtDestinationDate = new DateTime(Convert.ToInt16(strDeatinationdayMonthyear[2]), Convert.ToInt16(strDeatinationdayMonthyear[1]), Convert.ToInt16(strDeatinationdayMonthyear[0]));

                // True only when the source is strictly earlier; equal dates, or any parse failure
                // that was logged in the catch, give false.
                if (dtSourceDate < dtDestinationDate)
                    blnValid = true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("IPOCommonMethods.cs", "CompareDatebyOperator", ex.ToString());
            }
            return blnValid;
        }

        /// <summary>
        /// Date Comparision 
        /// </summary>
        /// <param name="dateComapare"></param>
        /// <param name="dateWithCompare"></param>
        /// <returns></returns>
        public static bool DateComparision(string dateComapare, string dateWithCompare)
        {
            bool blnValid = false;

            // Each date is read as day before the first dash, a two-character month and a year
            // after the last dash, then joined as yyyy+mm+dd text and parsed as one integer.
            string day1 = dateComapare.Substring(0, dateComapare.IndexOf("-"));
            string month1 = dateComapare.Substring(dateComapare.IndexOf("-") + 1, 2);
            string year1 = dateComapare.Substring(dateComapare.LastIndexOf("-") + 1);
            // Example: "05-03-2021" becomes 20210305; the ordering relies on a two-digit day,
            // since "5-03-2021" gives 2021035.
            int nCompare = Convert.ToInt32(year1 + month1 + day1);


            string day2 = dateWithCompare.Substring(0, dateWithCompare.IndexOf("-"));
            string month2 = dateWithCompare.Substring(dateWithCompare.IndexOf("-") + 1, 2);
            string year2 = dateWithCompare.Substring(dateWithCompare.LastIndexOf("-") + 1);
            int nWithCompare = Convert.ToInt32(year2 + month2 + day2);

            // True only when the first date is strictly later than the second.
            if (nCompare > nWithCompare)
                blnValid = true;

            return blnValid;
        }

        /// <summary>
        /// Date Comparision 
        /// </summary>
        /// <param name="dateComapare"></param>
        /// <param name="dateWithCompare"></param>
        /// <returns></returns>
        public static bool DateComparisionForAPI(string dateComapare, string dateWithCompare)
        {
            bool blnValid = false;

            // Same parsing as DateComparision, but the parts are joined as day, month, year.
            string day1 = dateComapare.Substring(0, dateComapare.IndexOf("-"));
            string month1 = dateComapare.Substring(dateComapare.IndexOf("-") + 1, 2);
            string year1 = dateComapare.Substring(dateComapare.LastIndexOf("-") + 1);
            // Example: "05-03-2021" becomes 5032021, so the resulting integers are compared with
            // the day digits leading, then month, then year.
            int nCompare = Convert.ToInt32(day1 + month1 + year1);


            string day2 = dateWithCompare.Substring(0, dateWithCompare.IndexOf("-"));
            string month2 = dateWithCompare.Substring(dateWithCompare.IndexOf("-") + 1, 2);
            string year2 = dateWithCompare.Substring(dateWithCompare.LastIndexOf("-") + 1);
            int nWithCompare = Convert.ToInt32(day2 + month2 + year2);

            if (nCompare > nWithCompare)
                blnValid = true;

            return blnValid;
        }

        /// <summary>
        /// The method name selects the HTTP verb and body, the response is parsed per method into
        /// IPOResponse or strResponse, and true is returned only when a non-empty body was read and
        /// handled without an exception.
        /// </summary>
        public static bool SendRequestToNodeRestAPI(string strMethod, string strRequest, int nRevisionNo, out IPOResponse IPOResponse, out string strResponse, string JToken = "")
        {
            bool ReturnValue = false;
            strResponse = String.Empty;
            string data = string.Empty;
            string xml = string.Empty;
            string jsonResponse = string.Empty;
            string requesturl = string.Empty;
            // IPOResponse is assigned at the start because out parameters must be set on every
            // path, including the catch.
            IPOResponse = new IPOResponse();

            XmlDocument doc = null;
            XmlNode node = null;
            XmlNode subnode = null;

            try
            {
                // The endpoint is the configured gateway base URL with the method name appended,
                // e.g. base + "bidEntry".
                requesturl = ConfigManager.IPO_EXCHANGE_GATEWAY_URL + strMethod;
                ErrorLog.WriteLog("IPODaatfetcher.cs", "SendRequestToNodeRestAPI", "Node service url: " + requesturl + "\n");

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requesturl);
                request.Timeout = GenericConfigManager.OCRESTCALL_TIMEOUTVALUE;

                // strRequest is inserted into the body as raw text, so it must already be valid
                // JSON; it is wrapped as parameters.jData with appId "All".
                if (strMethod == "bidEntry")
                {
                    request.ContentType = "application/json";
                    request.Method = "POST";
                    data = "{\"parameters\" :{\"jData\":" + strRequest + ",\"appId\" : \"All\"}}";
                    request.PreAuthenticate = true;
                    request.Headers.Add("authorization", "Basic " + JToken.ToString());
                }
                else if (strMethod == "authenticate")
                {
                    request.ContentType = "application/json";
                    request.Method = "POST";
                    // Authentication sends the configured tenant key and tenant id and no
                    // authorization header; its JSON token comes back through strResponse.
                    data = "{\"parameters\" :{\"TenantAuthKey\" : \"" + ConfigManager.IPO_EXCHANGE_TENANTAUTHKEY + "\",\"jtenantid\" : \"" + ConfigManager.IPO_EXCHANGE_TENANTID + "\", \"appId\" : \"All\"}}";
                }
                else if (strMethod == "upidpstatus")
                {
                    request.ContentType = "application/json";
                    request.Method = "POST";
                    // UPI/DP status requests wrap jData the same way but without appId.
                    data = "{\"parameters\" :{\"jData\":" + strRequest + "}}";
                    request.PreAuthenticate = true;
                    request.Headers.Add("authorization", "Basic " + JToken.ToString());
                }
                else if (strMethod == "getApplicationNo")
                {
                    request.ContentType = "application/json";
                    request.Method = "POST";
                    data = "{\"parameters\" :{\"jData\":" + strRequest + ",\"appId\" : \"All\"}}";
                    request.PreAuthenticate = true;
                    request.Headers.Add("authorization", "Basic " + JToken.ToString());
                }
                else
                {
                    // Any other method name, including getexchangestatus, is sent as a GET with no
                    // body and only the Basic header.
                    request.Method = "GET";
                    request.PreAuthenticate = true;
                    request.Headers.Add("Authorization", "Basic " + JToken.ToString());
                }

                // The authenticate request and response are masked in the log because they carry
                // the tenant key and the token.
                ErrorLog.WriteLog("IPODaatfetcher.cs", "SendRequestToNodeRestAPI", "Request Json: " + (strMethod == "authenticate" ? "[masked]" : data) + "\n");
                if (request.Method == "POST")
                {
                    // The body must be written before GetResponse is called, and only the POST
                    // branches have one.
                    using (StreamWriter swJSONPayload = new StreamWriter(request.GetRequestStream()))
                    {
                        swJSONPayload.Write(data);

                        swJSONPayload.Flush();
                        swJSONPayload.Close();
                    }
                }

                // HttpWebRequest throws WebException for error status codes, which leads to the
                // catch; any other non-200 success status leaves jsonResponse empty so the method
                // returns false without an error.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                    {
                        jsonResponse = sr.ReadToEnd();
                    }
                }
                response.Close();
                // An empty body skips all parsing, leaving ReturnValue false and strResponse
                // empty.
                if (!string.IsNullOrEmpty(jsonResponse))
                {
                    ErrorLog.WriteLog("IPODaatfetcher.cs", "SendRequestToNodeRestAPI", "Response Json: " + (strMethod == "authenticate" ? "[masked]" : jsonResponse) + "\n");
                    JavaScriptSerializer js = new JavaScriptSerializer();

                    // Set before parsing; if parsing or the database update below throws, the
                    // catch puts it back to false.
                    ReturnValue = true;
                    if (strMethod == "bidEntry")
                    {
                        // The original request is read back so its reference number, application
                        // number and bids can fill gaps in the reply.
                        IPOExchangeRequestParametersJSON IPORequest = js.Deserialize<IPOExchangeRequestParametersJSON>(strRequest);
                        IPONSEExchangeResponePatametersJSON IPOResObj = js.Deserialize<IPONSEExchangeResponePatametersJSON>(jsonResponse);
                        IPOResponse = new IPOResponse();
                        // The status match ignores case, so "SUCCESS" and "success" both count.
                        IPOResponse.Status = IPOResObj.status.ToLower() == "Success".ToLower() ? true : false;
                        IPOResponse.TransactionNo = IPOResObj.referenceNumber;
                        IPOResponse.ApplicationNo = IPOResObj.applicationno;
                        // errorCode is used as the rejection reason, and the textual reason is
                        // used only when the call failed without an error code.
                        IPOResponse.RejectionReason = IPOResObj.errorCode;
                        if (!IPOResponse.Status && IPOResponse.RejectionReason == null)
                            IPOResponse.RejectionReason = IPOResObj.reason;
                        IPOResponse.bids = new ArrayList();
                        // With no rejection reason, each bid result comes from the reply;
                        // otherwise every bid from the request is reported as failed with the
                        // overall reason.
                        if (IPOResponse.RejectionReason == null)
                        {
                            int CountSuccessStatus = 0;
                            for (int i = 0; i < IPOResObj.bids.Count; i++)
                            {
                                // JavaScriptSerializer yields each bid as a Dictionary, and its
                                // keys are looked up case-sensitively, so a missing key throws
                                // KeyNotFoundException into the catch.
                                Dictionary<string, object> bidObj = (Dictionary<string, object>)IPOResObj.bids[i];

                                // Prc holds the cut-off flag and Price falls back to 0 when the
                                // rate is null; Serial numbers bids from 1.
                                IPOResponse.bids.Add(new
                                {
                                    Status = bidObj["status"].ToString().ToLower() == "Success".ToLower() ? true : false,
                                    Qty = bidObj["quantity"],
                                    Prc = bidObj["cuttoffflag"],
                                    Price = ((bidObj["rate"] == null) ? 0 : bidObj["rate"]),
                                    Serial = i + 1,
                                    BidRefNo = bidObj["bidid"],
                                    Reason = bidObj["reason"]
                                });
                                // Successful bids are counted only when a revision number is
                                // given, because the count is used only before the database
                                // update.
                                if (Convert.ToString(bidObj["status"]).ToLower() == "Success".ToLower() && nRevisionNo != -1)
                                    CountSuccessStatus++;

                                // A revision number of -1 skips the XML and the database update,
                                // so only the in-memory response is built.
                                if (nRevisionNo != -1)
                                {
                                    // Each bid gets its own XmlDocument, and its Details element
                                    // text is appended to xml; two bids give
                                    // "<Details>…</Details><Details>…</Details>", which is wrapped
                                    // in BidDetails later.
                                    doc = new XmlDocument();
                                    node = doc.CreateNode(XmlNodeType.Element, "Details", string.Empty);

                                    subnode = doc.CreateElement("status");
                                    // InnerText escapes XML special characters, so the reasons
                                    // from the reply cannot break the markup.
                                    subnode.InnerText = bidObj["status"].ToString().ToLower() == "Success".ToLower() ? "true" : "false";
                                    node.AppendChild(subnode);

                                    subnode = doc.CreateElement("bidNo");
                                    subnode.InnerText = Convert.ToString(i + 1);
                                    node.AppendChild(subnode);

                                    subnode = doc.CreateElement("qty");
                                    subnode.InnerText = Convert.ToString(bidObj["quantity"]);
                                    node.AppendChild(subnode);

                                    subnode = doc.CreateElement("price");
                                    subnode.InnerText = bidObj["rate"] == null ? "0" : Convert.ToString(bidObj["rate"]);
                                    node.AppendChild(subnode);

                                    subnode = doc.CreateElement("bidRefNo");
                                    subnode.InnerText = Convert.ToString(bidObj["bidid"]);
                                    node.AppendChild(subnode);

                                    subnode = doc.CreateElement("error");
                                    subnode.InnerText = Convert.ToString(bidObj["reason"]);
                                    node.AppendChild(subnode);

                                    doc.AppendChild(node);
                                    xml += doc.InnerXml;
                                }
                            }

                            // When a revision is tracked and no bid succeeded, the overall status
                            // becomes false even if the reply said success; an empty bid list also
                            // gives false.
                            if (CountSuccessStatus == 0 && nRevisionNo != -1)
                                IPOResponse.Status = false;

                            // When the reply has no reference number but the same application
                            // number as the request, the request's reference number is used as the
                            // transaction number.
                            if (string.IsNullOrEmpty(IPOResponse.TransactionNo) && IPOResObj.applicationno == IPORequest.applicationno)
                            {
                                IPOResponse.TransactionNo = IPORequest.referenceno;
                            }
                            xml = "<BidDetails>" + xml + "</BidDetails>";
                        }
                        else
                        {
                            for (int i = 0; i < IPORequest.bids.Count; i++)
                            {
                                // The request bid is copied into a case-insensitive dictionary so
                                // keys such as "Quantity" or "quantity" both resolve.
                                Dictionary<string, object> bidObj = new Dictionary<string, object>((Dictionary<string, object>)IPORequest.bids[i], StringComparer.OrdinalIgnoreCase);
                                IPOResponse.bids.Add(new
                                {
                                    Status = false,
                                    Qty = bidObj["quantity"],
                                    Prc = bidObj["cuttoffflag"],
                                    Price = bidObj["rate"],
                                    Serial = i + 1,
                                    BidRefNo = bidObj["bidid"],
                                    Reason = IPOResponse.RejectionReason
                                });

                                if (nRevisionNo != -1)
                                {
                                    doc = new XmlDocument();
                                    node = doc.CreateNode(XmlNodeType.Element, "Details", string.Empty);

                                    subnode = doc.CreateElement("status");
                                    subnode.InnerText = "false";
                                    node.AppendChild(subnode);

                                    subnode = doc.CreateElement("bidNo");
                                    subnode.InnerText = Convert.ToString(i + 1);
                                    node.AppendChild(subnode);

                                    subnode = doc.CreateElement("qty");
                                    subnode.InnerText = Convert.ToString(bidObj["quantity"]);
                                    node.AppendChild(subnode);

                                    subnode = doc.CreateElement("price");
                                    subnode.InnerText = bidObj["rate"] == null ? "0" : Convert.ToString(bidObj["rate"]);
                                    node.AppendChild(subnode);

                                    subnode = doc.CreateElement("bidRefNo");
                                    subnode.InnerText = Convert.ToString(bidObj["bidid"]);
                                    node.AppendChild(subnode);

                                    subnode = doc.CreateElement("error");
                                    subnode.InnerText = IPOResponse.RejectionReason;
                                    node.AppendChild(subnode);

                                    doc.AppendChild(node);
                                    xml += doc.InnerXml;
                                }
                            }
                            // In the rejection branch, both identifiers come from the request,
                            // since the reply may not carry them.
                            IPOResponse.TransactionNo = IPORequest.referenceno;
                            IPOResponse.ApplicationNo = IPORequest.applicationno;
                            xml = "<BidDetails>" + xml + "</BidDetails>";
                        }
                        if (nRevisionNo != -1)
                        {
                            string strStatus = string.Empty;
                            // Example: revision 0 records "P" on success and revision 2 records
                            // "M", while any failure records "REJ".
                            if (nRevisionNo == 0)
                            {
                                strStatus = IPOResponse.Status ? "P" : "REJ";
                            }
                            else
                                strStatus = IPOResponse.Status ? "M" : "REJ";

                            Database db = null;
                            db = DatabaseFactory.CreateDatabase(GenericConfigManager.IPO_CONN_STRING);

                            // TransactionNo must parse as an Int32, otherwise the update throws
                            // into the catch. The DP flag maps PENDING, SUCCESS and FAILED to P, S
                            // and F and passes other values through. When no blocked UPI amount is
                            // reported, payment status "P" and amount 0 are sent.
                            DataSet ds = db.ExecuteDataSet("stp_IPOUpdateTransactionDetails", Convert.ToInt32(IPOResponse.TransactionNo), strStatus, IPOResponse.Status ? "Y" : "N", IPOResObj.dpVerStatusFlag == "PENDING" ? "P" : IPOResObj.dpVerStatusFlag == "SUCCESS" ? "S" : IPOResObj.dpVerStatusFlag == "FAILED" ? "F" : IPOResObj.dpVerStatusFlag, IPOResObj.dpVerReason, IPOResObj.upiAmtBlocked == null ? "P" : IPOResObj.upiPaymentStatusFlag,

                                IPOResObj.upiStatusReason, IPOResObj.upiAmtBlocked == null ? 0 : Convert.ToInt32(IPOResObj.upiAmtBlocked), xml, nRevisionNo);
                        }
                    }
                    else if (strMethod == "authenticate")
                    {
                        // Newtonsoft is used here instead of JavaScriptSerializer; the token goes
                        // to strResponse only when Status is true, and IPOResponse is reset to a
                        // fresh instance.
                        Authetciation authResponse = JsonConvert.DeserializeObject<Authetciation>(jsonResponse);
                        if (authResponse.Status == true)
                            strResponse = authResponse.result.jTenantToken;
                        IPOResponse = new IPOResponse();
                    }
                    else if (strMethod == "getexchangestatus")
                    {
                        // getexchangestatus reuses the authentication reply type and returns its
                        // exchangeStatus value in strResponse.
                        Authetciation authResponse = JsonConvert.DeserializeObject<Authetciation>(jsonResponse);
                        if (authResponse.Status == true)
                            strResponse = authResponse.result.exchangeStatus;
                        IPOResponse = new IPOResponse();
                    }
                    else if (strMethod == "upidpstatus")
                    {
                        // A false status in the reply leaves strResponse empty and
                        // IPOResponse.Status at its default, but the method still returns true.
                        IPOAPIGatewayResponse UpiResponse = JsonConvert.DeserializeObject<IPOAPIGatewayResponse>(jsonResponse);
                        if (UpiResponse.status)
                        {
                            IPOResponse.Status = true;
                            strResponse = UpiResponse.result;
                        }

                    }
                    else if (strMethod == "getApplicationNo")
                    {
                        // Handled the same way as upidpstatus, with the result text returned in
                        // strResponse.
                        IPOAPIGatewayResponse UpiResponse = JsonConvert.DeserializeObject<IPOAPIGatewayResponse>(jsonResponse);
                        if (UpiResponse.status)
                        {
                            IPOResponse.Status = true;
                            strResponse = UpiResponse.result;
                        }

                    }
                    else
                    {
                        // Any other method returns the raw JSON body for the caller to parse.
                        strResponse = jsonResponse;
                    }
                }
            }
            catch (Exception ex)
            {
                ReturnValue = false;
                // The caller receives the full exception text, including the stack trace, in
                // strResponse.
                strResponse = ex.ToString();
                ErrorLog.WriteLog("IPOCommonMethods", "SendRequestToNodeRestAPI", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return ReturnValue;
        }

        /// <summary>
        /// Both times are "hh:mm…" strings: the hour comes before the first colon and the minutes
        /// are the two characters after it.
        /// </summary>
        public static bool TimeComparision(string startTime, string endTime)
        {
            bool blnValid = false;

            string hour1 = startTime.Substring(0, startTime.IndexOf(":"));
            string min1 = startTime.Substring(startTime.IndexOf(":") + 1, 2);
            string sec1 = startTime.Substring(startTime.LastIndexOf(":") + 1);

            string hour2 = endTime.Substring(0, endTime.IndexOf(":"));
            string min2 = endTime.Substring(endTime.IndexOf(":") + 1, 2);
            string sec2 = endTime.Substring(endTime.LastIndexOf(":") + 1);

            // True when the start hour is later, or the hours match and the start minute is later;
            // "14:05:00" against "13:59:59" gives true, and equal hh:mm gives false.
            if (Convert.ToInt32(hour1) > Convert.ToInt32(hour2))
            {
                blnValid = true;
            }
            else if (Convert.ToInt32(hour1) == Convert.ToInt32(hour2))
            {
                if (Convert.ToInt32(min1) > Convert.ToInt32(min2))
                    blnValid = true;
            }

            return blnValid;
        }

        /// <summary>
        /// Every failure path, including no table, no row, an Error value of "0" or an exception
        /// such as a missing Error column, reports "failed" with the same not-found reason.
        /// </summary>
        public static NetNetSL.IPOPushStatusResponse CheckIsValidApplicationNO(int nApplicationNo)
        {
            NetNetSL.IPOPushStatusResponse response = new NetNetSL.IPOPushStatusResponse();

            try
            {
                Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.IPO_CONN_STRING);
                DataSet ds = db.ExecuteDataSet("stp_IPOCheckApplicationNo", nApplicationNo);
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Any Error value other than "0", including an empty or DBNull value, is
                        // reported as success.
                        if (Convert.ToString(ds.Tables[0].Rows[0]["Error"]) == "0")
                        {
                            response.status = "failed";
                            response.reason = "Application no does not exist";
                        }
                        else
                        {
                            response.status = "success";
                        }
                    }
                    else
                    {
                        response.status = "failed";
                        response.reason = "Application no does not exist";
                    }
                }
                else
                {
                    response.status = "failed";
                    response.reason = "Application no does not exist";
                }
            }
            catch (Exception ex)
            {
                response.status = "failed";
                response.reason = "Application no does not exist";
                ErrorLog.WriteLog("CommonMethods.cs", "CheckIsValidApplicationNO", ex.ToString());
            }
            return response;
        }

        /// <summary>
        /// Maps 1 and 2 to display text; any other value returns an empty string.
        /// </summary>
        public static string GetOperationText(int intOperationType)
        {
            string strOperationType = string.Empty;
            switch (intOperationType)
            {
                case 1:
                    strOperationType = "IPO Master Auto download";
                    break;
                case 2:
                    strOperationType = "Update UPI Status";
                    break;
            }
            return strOperationType;
        }

        /// <summary>
        /// CFT List Check Facilities
        /// </summary>
        /// <param name="strCFTList"></param>
        /// <param name="strProductValue"></param>
        /// <param name="strProductName"></param>
        /// <returns></returns>
        public static bool IsAllowedClientFacility(string strCFTList, string strProductValue, string strProductName)
        {
            // The list holds "value$name" entries separated by "|", and true means one entry
            // matches both arguments exactly and case-sensitively; "1$IPO|2$MF" with "2" and "MF"
            // gives true.
            bool isAllowed = false;
            try
            {
                // A null or empty list means no facility is allowed.
                if (!string.IsNullOrEmpty(strCFTList))
                {
                    string[] cftList = strCFTList.Split('|');
                    if (cftList.Length > 0)
                    {
                        foreach (string cft in cftList)
                        {
                            string[] cftSplit = new string[2];
                            cftSplit = cft.Split('$');
                            // Entries without a "$" are skipped, and text after a second "$" is
                            // ignored, so "1$IPO$x" still matches "1" and "IPO".
                            if (cftSplit.Length > 1)
                            {
                                if (cftSplit[0] == strProductValue && cftSplit[1] == strProductName)
                                {
                                    isAllowed = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                isAllowed = false;
                ErrorLog.WriteLog("CommonMethods.cs", "IsAllowedClientFacility", ex.ToString());
            }
            return isAllowed;
        }



    }
}
