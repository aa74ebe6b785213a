using System;
using System.Globalization;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Checks of the values that users key in or upload
    /// </summary>
    public static class GenericMethods
    {
        private static readonly string[] arrDateFormats = { "d/M/yyyy", "d/MMM/yyyy", "d/MMMM/yyyy" };

        /// <summary>
        /// True when the text is a date written day/month/year (the month in digits or by name)
        /// </summary>
        public static bool IsDate(string strValue)
        {
            DateTime dtValue;
            return DateTime.TryParseExact((strValue ?? string.Empty).Trim(), arrDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue);
        }

        /// <summary>
        /// True when the text is made of digits only
        /// </summary>
        public static bool IsNumeric(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
                return false;
            foreach (char c in strValue)
                if (c < '0' || c > '9')
                    return false;
            return true;
        }

        /// <summary>
        /// True when the amount has no more decimals than allowed (the same check as IPOCommonMethods.IsDecimalDigits)
        /// </summary>
        public static bool IsDecimalDigits(double dblAmount, int intNoOfDecimals)
        {
            return LORVETRO.IPOBL.IPOCommonMethods.IsDecimalDigits(dblAmount, intNoOfDecimals);
        }
    }
}
