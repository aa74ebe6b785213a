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

        #region "Checks"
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
        /// The text of a value kept GZip-compressed (UTF-8) in the database; empty when there is none
        /// </summary>
        public static string UnCompress(byte[] arrCompressed)
        {
            if (arrCompressed == null || arrCompressed.Length == 0)
                return string.Empty;
            using (System.IO.MemoryStream msInput = new System.IO.MemoryStream(arrCompressed))
            using (System.IO.Compression.GZipStream gzStream = new System.IO.Compression.GZipStream(msInput, System.IO.Compression.CompressionMode.Decompress))
            using (System.IO.StreamReader srText = new System.IO.StreamReader(gzStream, System.Text.Encoding.UTF8))
                return srText.ReadToEnd();
        }

        /// <summary>
        /// True when the amount has no more decimals than allowed (the same check as IPOCommonMethods.IsDecimalDigits)
        /// </summary>
        public static bool IsDecimalDigits(double dblAmount, int intNoOfDecimals)
        {
            return LORVETRO.IPOBL.IPOCommonMethods.IsDecimalDigits(dblAmount, intNoOfDecimals);
        }
        #endregion

        #region "Bulk bids and exports"
        /// <summary>
        /// True when the text holds no pipe and (with strCheckComma "Y") no comma, so that it can stand in a separated file
        /// </summary>
        public static bool ContainPipeOrComma(string strValue, string strCheckComma)
        {
            string strText = strValue ?? string.Empty;
            return !(strText.Contains("|") || (strCheckComma == "Y" && strText.Contains(",")));
        }

        /// <summary>
        /// True when the text is a PAN: five letters, four digits, one letter
        /// </summary>
        public static bool IsValidPANFormat(string strPAN)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(strPAN ?? string.Empty, "^[A-Za-z]{5}[0-9]{4}[A-Za-z]$");
        }

        /// <summary>
        /// True when the text is made of letters and digits only
        /// </summary>
        public static bool IsAlphaAndNumeric(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
                return false;
            foreach (char c in strValue)
                if (!((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z')))
                    return false;
            return true;
        }

        /// <summary>
        /// True when the text is a price: digits with at most one decimal point (a leading minus only when bAllowNegative)
        /// </summary>
        public static bool IsPrice(string strPrice, bool bAllowNegative)
        {
            string strPattern = bAllowNegative ? "^-?([0-9]+(\\.[0-9]*)?|\\.[0-9]+)$" : "^([0-9]+(\\.[0-9]*)?|\\.[0-9]+)$";
            return System.Text.RegularExpressions.Regex.IsMatch(strPrice ?? string.Empty, strPattern);
        }
        #endregion

        #region "Mail"
        /// <summary>
        /// Sends an HTML mail through the host's SMTP settings (system.net/mailSettings), with the file given attached
        /// (none when the path is empty); "" when it went, else the error text
        /// </summary>
        public static string SendMailToUser(string strFrom, string strTo, string strSubject, System.Text.StringBuilder sbBody, string strAttachmentPath)
        {
            try
            {
                using (System.Net.Mail.MailMessage objMail = new System.Net.Mail.MailMessage(strFrom, strTo, strSubject, sbBody.ToString()))
                using (System.Net.Mail.SmtpClient objSmtp = new System.Net.Mail.SmtpClient())
                {
                    // the host's delivery to a pickup folder, which Mono's SmtpClient does not read from the settings itself
                    System.Net.Configuration.SmtpSection objSettings = (System.Net.Configuration.SmtpSection)System.Configuration.ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                    if (objSettings != null && objSettings.DeliveryMethod == System.Net.Mail.SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    {
                        objSmtp.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.SpecifiedPickupDirectory;
                        objSmtp.PickupDirectoryLocation = System.IO.Directory.CreateDirectory(objSettings.SpecifiedPickupDirectory.PickupDirectoryLocation).FullName;
                    }
                    objMail.IsBodyHtml = true;
                    if (!string.IsNullOrEmpty(strAttachmentPath))
                        objMail.Attachments.Add(new System.Net.Mail.Attachment(strAttachmentPath));
                    objSmtp.Send(objMail);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("GenericMethods.cs", "SendMailToUser", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return ex.Message;
            }
        }
        #endregion
    }
}
