/*
 * Checks IPOCommonMethods. The pure helpers cover amounts, dates, times, text rules and CSV
 * splitting; the look-ups read masters, sessions and bids from the test database. Input dates are
 * given day first, and the tests pin each helper's exact output, including month-first text for
 * SQL. The look-up tests insert the rows they need first. The exchanges, banks, order statuses and
 * broker recommendations they expect are already present.
 */
using System;
using System.Data;
using System.Linq;
using LORVETRO.GenericBL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    public class CommonMethodsTests
    {
        #region J24: date, string, amount and format rules
        [Fact]
        public void AmountsTextAndListsAreFormattedForTheScreens()
        {
            // ConvertToRupee divides by 100, so 12550 gives 125.5.
            Assert.Equal(125.5, IPOCommonMethods.ConvertToRupee(12550));
            Assert.Equal("125.50", IPOCommonMethods.FormatAmount(125.5));
            // FormatUnits rounds to four decimals: 1.23456 gives 1.2346.
            Assert.Equal("1.2346", IPOCommonMethods.FormatUnits(1.23456));
            // Only the number is kept; text holding no number gives "0".
            Assert.Equal("1500", IPOCommonMethods.ConvertAmountDBFormat("1500/-"));
            Assert.Equal("0", IPOCommonMethods.ConvertAmountDBFormat("fifteen"));
            // Quoted fields keep their commas, and a doubled quote inside one stands for a single
            // quote.
            Assert.Equal(new[] { "INE001", "Tata, Sons", "5\"lot" }, IPOCommonMethods.SplitCsv("INE001,\"Tata, Sons\",\"5\"\"lot\""));
            // The text is trimmed and each apostrophe doubled; null gives an empty string.
            Assert.Equal("O''Neil", IPOCommonMethods.ReplaceApostrophe(" O'Neil "));
            Assert.Equal("", IPOCommonMethods.ReplaceApostrophe(null));
            // Only the start is checked: day then month, both unpadded.
            Assert.StartsWith("5/3/2024 ", IPOCommonMethods.GetNormalDate(new DateTime(2024, 3, 5, 14, 30, 0)));

            // Every column comes out as string, and a key missing from an object leaves DBNull.
            DataTable dtBids = IPOCommonMethods.toDataTable(JArray.Parse("[{\"bidid\":1,\"status\":\"success\"},{\"bidid\":2}]"));
            Assert.Equal(2, dtBids.Rows.Count);
            Assert.Equal(typeof(string), dtBids.Columns["bidid"].DataType);
            Assert.Equal(DBNull.Value, dtBids.Rows[1]["status"]);

            // Only codes 1 and 2 have text; any other code gives an empty string.
            Assert.Equal("IPO Master Auto download", IPOCommonMethods.GetOperationText(1));
            Assert.Equal("Update UPI Status", IPOCommonMethods.GetOperationText(2));
            Assert.Equal("", IPOCommonMethods.GetOperationText(3));
            // Facilities are split by "|", each written as name$kind. A name without its kind, or
            // an empty list, does not match.
            Assert.True(IPOCommonMethods.IsAllowedClientFacility("IPO$Equity|MF$Fund", "MF", "Fund"));
            Assert.False(IPOCommonMethods.IsAllowedClientFacility("IPO$Equity|MF", "MF", "Fund"));
            Assert.False(IPOCommonMethods.IsAllowedClientFacility("", "MF", "Fund"));
        }

        /// <summary>
        /// Each row gives the input, its dd-MMM-yyyy form and its month-first form. Single-digit
        /// days are padded, and the SQL helpers get the input with slashes.
        /// </summary>
        [Theory]
        [InlineData("05/03/2024", "05-Mar-2024", "03/05/2024")]
        [InlineData("5-01-2025", "05-Jan-2025", "01/05/2025")]
        public void DatesConvertFromDayMonthYear(string strInput, string strNormal, string strSql)
        {
            Assert.Equal(strNormal, IPOCommonMethods.ConvertToNormalDate(strInput));
            Assert.Equal(strNormal, IPOCommonMethods.ConvertToDateTime(strInput).ToString("dd-MMM-yyyy"));
            Assert.Equal(strSql, IPOCommonMethods.DateConvForSQL(strInput.Replace("-", "/"), "/"));
            Assert.Equal(strSql, IPOCommonMethods.ConvertToNDate(strInput.Replace("-", "/")));
            Assert.True(IPOCommonMethods.IsValidDateFormat(strNormal, "dd-MMM-yyyy"));
            Assert.True(IPOCommonMethods.IsValidDateFormat(strSql, "MM/dd/yyyy"));
            // The format check is strict: month-first text fails the dd-MMM-yyyy pattern.
            Assert.False(IPOCommonMethods.IsValidDateFormat(strSql, "dd-MMM-yyyy"));
        }

        [Fact]
        public void DateConvForSqlReadsMonthNamesAndSwapsADayInTheMonthPlace()
        {
            // Month names, including the four-letter "Sept", become numbers, and the result is
            // month first. Already month-first text such as 12/25 comes back unchanged.
            Assert.Equal("03-05-2024", IPOCommonMethods.DateConvForSQL("05-Mar-2024", "-"));
            Assert.Equal("09-05-2024", IPOCommonMethods.DateConvForSQL("Sept-05-2024", "-"));
            Assert.Equal("12/25/2024", IPOCommonMethods.DateConvForSQL("12/25/2024", "/"));
            Assert.Equal("", IPOCommonMethods.ConvertToNormalDate(""));
            // A two-digit year fails the four-digit pattern.
            Assert.False(IPOCommonMethods.IsValidDateFormat("05-Mar-24", "dd-MMM-yyyy"));
        }

        [Fact]
        public void DatesAndTimesCompare()
        {
            // Both separators are read day first. Equal dates fail a strict "<", and text that is
            // no date gives false.
            Assert.True(IPOCommonMethods.CompareDatebyOperator("28/02/2024", "01-03-2024", "<"));
            Assert.False(IPOCommonMethods.CompareDatebyOperator("01-03-2024", "01-03-2024", "<"));
            Assert.False(IPOCommonMethods.CompareDatebyOperator("not a date", "01-03-2024", "<"));
            // DateComparision is true only when the first date is later, so equal dates give
            // false; the API form takes year-first dates.
            Assert.True(IPOCommonMethods.DateComparision("01-01-2025", "31-12-2024"));
            Assert.False(IPOCommonMethods.DateComparision("31-12-2024", "31-12-2024"));
            Assert.True(IPOCommonMethods.DateComparisionForAPI("2025-01-01", "2024-12-31"));
            Assert.False(IPOCommonMethods.DateComparisionForAPI("2024-12-30", "2024-12-31"));

            // The result is true when the first time is later, including across an hour boundary.
            Assert.True(IPOCommonMethods.TimeComparision("10:31:00", "10:30:59"));
            Assert.True(IPOCommonMethods.TimeComparision("11:00:00", "10:59:59"));
            Assert.False(IPOCommonMethods.TimeComparision("10:30:59", "10:30:00"));
            // With false, the result is true only when the first time is after the second. With
            // true, equal times pass, while 10:15 against 10:00 fails.
            Assert.False(IPOCommonMethods.ConvertToNormalTime("09:30", "10:00", false));
            Assert.False(IPOCommonMethods.ConvertToNormalTime("10:00", "10:15", false));
            Assert.True(IPOCommonMethods.ConvertToNormalTime("10:15", "10:00", false));
            Assert.False(IPOCommonMethods.ConvertToNormalTime("10:15", "10:00", true));
            Assert.True(IPOCommonMethods.ConvertToNormalTime("10:00", "10:00", true));
        }

        /// <summary>
        /// 12.345 has three decimals against a limit of 2, and 1500000.25 has seven integer digits
        /// against a limit of 6, so both are invalid.
        /// </summary>
        [Theory]
        [InlineData(1234.5, "1234.5", 2, 4, true)]
        [InlineData(12.345, "12.345", 2, 2, false)]
        [InlineData(150000, "150000", 0, 6, true)]
        [InlineData(1500000.25, "1500000.25", 2, 6, false)]
        public void AmountsKeepTheirDecimalAndIntegerDigits(double dblAmount, string strAmount, int nDecimals, int nDigits, bool bValid)
        {
            Assert.Equal(bValid, IPOCommonMethods.IsDecimalDigits(dblAmount, nDecimals) && IPOCommonMethods.IsValidAmount(strAmount, nDigits));
            // IsInteger is expected to be false exactly for the amounts that contain a point.
            Assert.Equal(!strAmount.Contains("."), IPOCommonMethods.IsInteger(strAmount));
        }

        [Fact]
        public void TextIsCheckedForLettersSpecialCharactersAndUpiIds()
        {
            // The flag decides whether an apostrophe is allowed; a digit fails either way.
            Assert.True(IPOCommonMethods.IsAlpha("Ram's Share", true));
            Assert.False(IPOCommonMethods.IsAlpha("Ram's Share", false));
            Assert.False(IPOCommonMethods.IsAlpha("Ram2", true));
            // With "Y", the spaced name gives true and "ram@bank" false; with "N", the same spaced
            // name gives false.
            Assert.True(IPOCommonMethods.ContainSpecialCharacters("Ram Kumar", "Y"));
            Assert.False(IPOCommonMethods.ContainSpecialCharacters("Ram Kumar", "N"));
            Assert.False(IPOCommonMethods.ContainSpecialCharacters("ram@bank", "Y"));
            // Ampersands, brackets and full stops are allowed, but a slash is not.
            Assert.True(IPOCommonMethods.IsValidAlphaNumeric("A&B (India) Ltd."));
            Assert.False(IPOCommonMethods.IsValidAlphaNumeric("A/B"));
            // Dots and dashes may come before the single "@"; a second "@" fails.
            Assert.True(IPOCommonMethods.IsValidUPIId("ram.k-1@okaxis"));
            Assert.False(IPOCommonMethods.IsValidUPIId("ram@ok@axis"));
            Assert.False(IPOCommonMethods.IsInteger(""));
        }
        #endregion

        #region J25: master look-ups
        [Fact]
        public void MasterListsAreReadForTheScreens()
        {
            LookupData.AddIPO("J25IPO");
            LookupData.AddIPO("J25OFS", 3);
            // A bank row whose third value is '0' must not appear among the active banks.
            Db.Execute("INSERT INTO tblIPOBankMaster VALUES ('J25X', 'CLOSED BANK', '0')");

            // Both exchange look-ups return the same two exchanges in the same order.
            Assert.Equal(new[] { "NSE", "BSE" }, LookupData.Column(IPOCommonMethods.GetExchanges(Db.Connection).ResponseDataset.Tables[0], "sExchangeName"));
            Assert.Equal(new[] { "NSE", "BSE" }, LookupData.Column(IPOCommonMethods.GetExchangesForClientType(Db.Connection).ResponseDataset.Tables[0], "sExchangeName"));
            GenericResponse objBanks = IPOCommonMethods.GetActivebanks(Db.Connection);
            Assert.True(objBanks.ResponseStatus);
            Assert.Contains("HDFC", LookupData.Column(objBanks.ResponseDataset.Tables[0], "sBankId"));
            Assert.DoesNotContain("J25X", LookupData.Column(objBanks.ResponseDataset.Tables[0], "sBankId"));
            Assert.Contains("Avoid", LookupData.Column(IPOCommonMethods.GetBrokerRecoList(Db.Connection).ResponseDataset.Tables[0], "sBrokerReco"));
            // Order statuses come back in this fixed order.
            Assert.Equal(new[] { "P", "CF", "C", "REJ" }, LookupData.Column(IPOCommonMethods.GetOrderStatus(Db.Connection).ResponseDataset.Tables[0], "sBidStatus"));

            string[] arrAll = LookupData.Column(IPOCommonMethods.GetIPOCodes(Db.Connection).ResponseDataset.Tables[0], "sIPOCode");
            // Passing offer type 3 keeps only offers of that type.
            string[] arrOFS = LookupData.Column(IPOCommonMethods.GetIPOCodes(Db.Connection, 3).ResponseDataset.Tables[0], "sIPOCode");
            Assert.True(arrAll.Contains("J25IPO") && arrAll.Contains("J25OFS"));
            Assert.True(arrOFS.Contains("J25OFS") && !arrOFS.Contains("J25IPO"));
        }

        [Fact]
        public void ClientSessionAndBidLookupsAreRead()
        {
            // C25 gets two depository rows, and their DP ids are expected back as "12040" then
            // "IN301".
            Db.Execute("INSERT INTO tblWAClientMaster (sLoginUserId, sLoginGroupId) VALUES ('C25', 'G25');"
                + " INSERT INTO tblWAClientDPDetails SELECT nWAUserId, d.* FROM tblWAClientMaster, (SELECT 'IN301', '5001', 0, 'NSDL' UNION SELECT '12040', '5002', 1, 'CDSL') d WHERE sLoginUserId = 'C25'");
            // The bank asked for maps to two cities under 1 and one under 2, and the other bank's
            // row ends in 0. Only the first bank, with its two cities under 1, is expected back.
            Db.Execute("INSERT INTO tblWALocationBankMapping VALUES ('SBIN', 'MUM', 1, 1), ('SBIN', 'CHE', 1, 1), ('SBIN', 'DEL', 2, 1), ('UTIB', 'KOL', 1, 0)");
            // There is a group-wide row with an empty client and a row for C25 alone. C25 gets its
            // own start time, other clients of G25 get the group's, and an unknown group fails.
            Db.Execute("INSERT INTO tblIPOBidEntryConfigTime VALUES ('G25', '', '10:00', '17:00'), ('G25', 'C25', '09:30', '16:00')");
            // Of the two sessions, the newer one is returned; an unknown user gives an empty
            // string.
            Db.Execute("INSERT INTO tblWAUserSession VALUES ('U25', 'G25', 'S-OLD', NOW() - INTERVAL 1 DAY), ('U25', 'G25', 'S-NEW', NOW())");
            LookupData.AddIPO("J25BID");
            LookupData.AddBid("J25BID", 925001, 1, "IND", "PG925001");

            Assert.Equal(new[] { "12040", "IN301" }, LookupData.Column(IPOCommonMethods.GetDPId("C25", "G25", Db.Connection).ResponseDataset.Tables[0], "sDPId"));
            DataSet dsASBA = IPOCommonMethods.GetASBAMastersForOrder(Db.Connection, 1, "SBIN").ResponseDataset;
            Assert.Contains("SBIN", LookupData.Column(dsASBA.Tables[0], "sBankId"));
            Assert.DoesNotContain("UTIB", LookupData.Column(dsASBA.Tables[0], "sBankId"));
            Assert.Equal(new[] { "CHENNAI", "MUMBAI" }, LookupData.Column(dsASBA.Tables[1], "sCityDesc"));

            Assert.Equal("09:30", IPOCommonMethods.GetBidEntryConfigurableTime("C25", "G25", Db.Connection).ResponseDataset.Tables[0].Rows[0]["sStartTime"]);
            Assert.Equal("10:00", IPOCommonMethods.GetBidEntryConfigurableTime("C26", "G25", Db.Connection).ResponseDataset.Tables[0].Rows[0]["sStartTime"]);
            Assert.False(IPOCommonMethods.GetBidEntryConfigurableTime("C25", "G99", Db.Connection).ResponseStatus);
            Assert.Equal("S-NEW", IPOCommonMethods.GetSessionId("U25", "G25", ""));
            Assert.Equal("", IPOCommonMethods.GetSessionId("U99", "G25", ""));

            // The bid added above is found by its application number, both as text and as a
            // number. An unknown number gives status "failed" with a reason.
            Assert.Equal("PG925001", IPOCommonMethods.GetTransactionPGRefNo("925001", Db.Connection));
            Assert.Equal("success", IPOCommonMethods.CheckIsValidApplicationNO(925001).status);
            NetNetSL.IPOPushStatusResponse objUnknown = IPOCommonMethods.CheckIsValidApplicationNO(925099);
            Assert.Equal("failed", objUnknown.status);
            Assert.Equal("Application no does not exist", objUnknown.reason);
        }
        #endregion
    }
}
