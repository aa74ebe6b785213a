/*
 * Exercises ClientType against the test database. The areas covered are client types, their
 * per-exchange IPO and bond codes with amount bands, their mapping to IPOs and bond categories,
 * and the lists read from all of these. LookupData writes the master rows and bids each test
 * needs. It also shapes inputs: exchange-code tables for SaveExchangeClientType and client-type
 * map XML for bond categories. IND, HUF and CO are never added here; the checks on them rely on
 * rows already in the database.
 */
using System;
using System.Data;
using System.Linq;
using LORVETRO.GenericBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// Offers made through the IPO master's job; client types, bonds, clients and bids (which no job of this layer makes) written straight in
    /// </summary>
    internal static class LookupData
    {
        /// <summary>
        /// Saves a new offer in mode "A", open from today for three days, with external
        /// applications allowed and walk-in bids not. The name is the code plus " Limited", which
        /// the name searches below match against.
        /// </summary>
        public static void AddIPO(string strCode, int nOfferType = 1)
        {
            Assert.True(new IPO(Db.Connection) { IPOCode = strCode, IPOName = strCode + " Limited", OfferType = nOfferType, Mode = "A",
                FirstDate = DateTime.Today, LastDate = DateTime.Today.AddDays(3), ExternalApplnAllowed = "1", WalkinBidAllowed = "0" }.AddUpdateIPO("").ResponseStatus);
        }

        /// <summary>
        /// The insert is positional, so it depends on the table having exactly these three columns
        /// in this order.
        /// </summary>
        public static void AddClientType(string strCode, string strName) { Db.Execute("INSERT INTO tblIPOClientTypeMaster VALUES ('" + strCode + "', '" + strName + "', '1')"); }

        /// <summary>
        /// The bond name is the code plus " Gold Bond", which the partial-name look-ups match
        /// against.
        /// </summary>
        public static void AddBond(string strCode) { Db.Execute("INSERT INTO tblBondMaster (sBondCode, sBondName) VALUES ('" + strCode + "', '" + strCode + " Gold Bond')"); }

        public static void AddBid(string strCode, long lApplicationNo, int nCategory, string strClientType, string strPGRefNo = "")
        {
            // The application number also serves as nTransactionNo, and every bid belongs to
            // client C1 in group G1.
            Db.Execute("INSERT INTO tblIPOTransaction (nTransactionNo, sIPOCode, nApplicationNo, sClientId, sGroupId, nCategoryCode, sClientTypeCode, sPGRefNo) VALUES ("
                + lApplicationNo + ", '" + strCode + "', " + lApplicationNo + ", 'C1', 'G1', " + nCategory + ", '" + strClientType + "', '" + strPGRefNo + "')");
        }

        /// <summary>The exchange codes of a client type, one row an exchange: "exchange id,IPO code,bond code"</summary>
        public static DataTable Codes(params string[] arrRows)
        {
            // Codes may be given in lower case; the saved and listed codes come back upper-cased.
            return Db.File(new[] { "nExchangeID", "sIPOExchCode", "sBondExchCode" }, ',', arrRows);
        }

        /// <summary>A bond category's client-type map: "client type,NSE code,BSE code" a row</summary>
        public static string Map(params string[] arrRows)
        {
            // Every row needs at least three comma-separated fields: client type, then the two
            // exchange codes.
            return "<ClientTypeMap>" + string.Concat(arrRows.Select(s => s.Split(',')).Select(a => "<Map><sClientTypeCode>" + a[0]
                + "</sClientTypeCode><sNSECode>" + a[1] + "</sNSECode><sBSECode>" + a[2] + "</sBSECode></Map>")) + "</ClientTypeMap>";
        }

        public static string[] Column(DataTable dt, string strColumn) { return dt.Rows.Cast<DataRow>().Select(dr => dr[strColumn].ToString()).ToArray(); }
    }

    public class ClientTypeTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test has its own ClientType on the shared
        /// connection.
        /// </summary>
        private readonly ClientType objClientType = new ClientType(Db.Connection);

        #region J20: exchange codes of a client type
        [Fact]
        public void ExchangeCodesOfAClientTypeAreSavedListedCheckedAndDeleted()
        {
            LookupData.AddClientType("J20A", "Resident Individual");
            LookupData.AddBond("J20BND");
            // Saves two exchange-code tables together with two amount bands on 200000, each with
            // its own label: condition 1 and condition 2.
            Assert.True(objClientType.SaveExchangeClientType("J20A", LookupData.Codes("1,j20n,k20n", "3,j20b,k20b"), LookupData.Codes("1,j20h,k20h"), 1, "A",
                "Up to 2 lakh", "200000", 1, "Above 2 lakh", "200000", 2).ResponseStatus);

            // Codes from both tables come back in one list, upper-cased.
            Assert.Equal(new[] { "J20N", "J20B", "J20H" }, LookupData.Column(objClientType.ListExchangeClientType("J20A", "", 0).ResponseDataset.Tables[0], "sIPOExchCode"));
            Assert.Equal(new[] { "Above 2 lakh" }, LookupData.Column(objClientType.ListExchangeClientType("J20A", "200000", 2).ResponseDataset.Tables[0], "sLabel"));
            // 250000 passes only through the condition-2 band. Once that band is deleted the same
            // amount fails, because the condition-1 band admits amounts only up to 200000.
            Assert.True(objClientType.CheckCondition("250000", "J20A").ResponseStatus);
            // Another type's candidate IPO code J20N clashes, since J20A already holds it.
            Assert.Equal(new[] { "IPO code J20N of NSE is used by client type J20A." },
                LookupData.Column(objClientType.ValidateExchangeCodes("J20X", "", "", "", "J20N", 0, 0, "", "", false).ResponseDataset.Tables[0], "sMessage"));
            // A map that gives J20A its own bond codes raises no message.
            Assert.Empty(objClientType.ValidateExchangeCodesForBondCategories("J20BND", LookupData.Map("J20A,K20N,K20B")).ResponseDataset.Tables[0].Rows);

            // ResponseCode 0 marks a deletion, and -1 means the band no longer exists.
            Assert.Equal(0, objClientType.DeleteExchangeClientType("J20A", "200000", 2).ResponseCode);
            Assert.False(objClientType.CheckCondition("250000", "J20A").ResponseStatus);
            Assert.Equal(-1, objClientType.DeleteExchangeClientType("J20A", "200000", 2).ResponseCode);
        }

        [Fact]
        public void SavingExchangeCodesRefusesAnUnknownClientTypeAndASecondAddWhileAnEditReplacesThem()
        {
            LookupData.AddClientType("J20E", "Edited Type");
            // null is passed for the second codes table.
            GenericResponse objUnknown = objClientType.SaveExchangeClientType("J20NONE", LookupData.Codes("1,Q1,Q2"), null, 1, "A", "", "", 0, "", "", 0);
            Assert.False(objUnknown.ResponseStatus);
            Assert.Equal("Client type does not exist.", objUnknown.Messages[0]);

            objClientType.SaveExchangeClientType("J20E", LookupData.Codes("1,E1,F1"), null, 1, "A", "Edited", "", 0, "", "", 0);
            // A second add for the same type is refused by message, whatever the codes.
            Assert.Equal("Exchange codes of the client type already exist.",
                objClientType.SaveExchangeClientType("J20E", LookupData.Codes("1,E9,F9"), null, 1, "A", "Edited", "", 0, "", "", 0).Messages[0]);
            // Mode "E" replaces the earlier codes instead of adding to them, and status 0 is
            // stored as sStatus "0".
            Assert.True(objClientType.SaveExchangeClientType("J20E", LookupData.Codes("3,E2,F2"), null, 0, "E", "Edited", "", 0, "", "", 0).ResponseStatus);
            Assert.Equal(new[] { "E2" }, LookupData.Column(objClientType.ListExchangeClientType("J20E", "", 0).ResponseDataset.Tables[0], "sIPOExchCode"));
            Assert.Equal(new[] { "0" }, LookupData.Column(objClientType.ListExchangeClientType("J20E", "", 0).ResponseDataset.Tables[0], "sStatus"));
        }

        [Fact]
        public void AnAmountIsCheckedAgainstTheBandsOfTheClientType()
        {
            LookupData.AddClientType("J20C", "Capped Type");
            objClientType.SaveExchangeClientType("J20C", LookupData.Codes("1,C20N,D20N"), LookupData.Codes(), 1, "A", "Up to 5 lakh", "500000", 1, "", "", 0);
            // Condition 1 includes the amount itself: 500000 passes and 500000.01 fails.
            Assert.True(objClientType.CheckCondition("500000", "J20C").ResponseStatus);
            Assert.False(objClientType.CheckCondition("500000.01", "J20C").ResponseStatus);
            // IND passes even a large amount, while a type that does not exist fails.
            Assert.True(objClientType.CheckCondition("99999999", "IND").ResponseStatus);
            Assert.False(objClientType.CheckCondition("100", "J20NONE").ResponseStatus);
        }

        [Fact]
        public void ExchangeCodesAreValidatedForClashesConditionsAndBondCategoryMaps()
        {
            // IND checked against its own codes gives no clash rows.
            Assert.Empty(objClientType.ValidateExchangeCodes("IND", "IND", "IND", "IND", "IND", 0, 0, "", "", false).ResponseDataset.Tables[0].Rows);
            Assert.Equal(new[] { "Bond code HUF of BSE is used by client type HUF." },
                LookupData.Column(objClientType.ValidateExchangeCodes("J20V", "HUF", "", "", "", 0, 0, "", "", false).ResponseDataset.Tables[0], "sMessage"));

            // With the last flag set, amount and condition problems go to a second table. "2 lakh"
            // is not a number, the empty counter amount fails, and conditions 1 and 1 are refused
            // as equal.
            DataSet dsBond = objClientType.ValidateExchangeCodes("J20V", "", "", "", "", 1, 1, "2 lakh", "", true).ResponseDataset;
            Assert.Empty(dsBond.Tables[0].Rows);
            Assert.Equal(new[] { "Amount is not valid.", "Counter amount is not valid.", "Condition and counter condition must differ." }, LookupData.Column(dsBond.Tables[1], "sMessage"));
            Assert.Empty(objClientType.ValidateExchangeCodes("J20V", "", "", "", "", 1, 2, "200000", "200000", true).ResponseDataset.Tables[1].Rows);

            // Each problem gets its own message: an unknown bond, an unknown type, and a code that
            // is not that type's bond code on that exchange.
            Assert.Equal(new[] { "Bond J20NONE does not exist.", "Client type ZZ does not exist.", "BSE code CO9 is not a bond code of client type CO." },
                LookupData.Column(objClientType.ValidateExchangeCodesForBondCategories("J20NONE", LookupData.Map("ZZ,A,B", "CO,CO,CO9")).ResponseDataset.Tables[0], "sMessage"));
        }
        #endregion

        #region J21: client-type lists and mappings
        [Fact]
        public void ClientTypeListsAndMappingsAreRead()
        {
            LookupData.AddClientType("J21A", "Job21 Active");
            LookupData.AddClientType("J21I", "Job21 Inactive");
            objClientType.SaveExchangeClientType("J21I", LookupData.Codes("1,J21I,J21I"), null, 0, "A", "Job21", "", 0, "", "", 0);
            // Once its exchange codes are saved with status 0, J21I drops out of the true list but
            // stays in the false list. The list carries no exchange-code or status columns.
            DataTable dtActive = objClientType.GetClientTypeList(true).ResponseDataset.Tables[0];
            Assert.Contains("J21A", LookupData.Column(dtActive, "sClientTypeCode"));
            Assert.DoesNotContain("J21I", LookupData.Column(dtActive, "sClientTypeCode"));
            Assert.False(dtActive.Columns.Contains("sNSECode") || dtActive.Columns.Contains("sStatus"));
            Assert.Contains("J21I", LookupData.Column(objClientType.GetClientTypeList(false).ResponseDataset.Tables[0], "sClientTypeCode"));

            LookupData.AddIPO("J21IPO");
            LookupData.AddBond("J21BND");
            // IPO mappings take a comma list of types; bond mappings add a category number, name
            // and code.
            objClientType.SaveInstrTypeClientType("J21IPO", "IPO", "J21A,J21I,IND", "", 1, "", "", "A");
            objClientType.SaveInstrTypeClientType("J21BND", "BOND", "J21A", "", 1, "Category I", "CAT1", "A");
            // Only IND and J21A come back, in that order; the inactive J21I is left out.
            Assert.Equal(new[] { "IND", "J21A" }, LookupData.Column(objClientType.GetMappedClientTypeList(1, "J21IPO", true).ResponseDataset.Tables[0], "sClientTypeCode"));
            // The mapping returns the types as the comma text first saved, J21I included.
            Assert.Equal("J21A,J21I,IND", objClientType.GetClientTypeMapping().ResponseDataset.Tables[0].Select("sIPOCode = 'J21IPO'").Single()["sClientTypeCode"]);
            Assert.Equal("Category I", objClientType.GetBondClientTypeMapping().ResponseDataset.Tables[0].Select("sBondCode = 'J21BND'").Single()["sAppCategoryName"]);

            // C21 gets two depository rows that differ in the third value, 0 and 1. Only the row
            // with 1 is expected back.
            Db.Execute("INSERT INTO tblWAClientMaster (sLoginUserId, sLoginGroupId, sClientTypeCode) VALUES ('C21', 'G21', 'J21A');"
                + " INSERT INTO tblWAClientDPDetails SELECT nWAUserId, d.*, 'NSDL' FROM tblWAClientMaster, (SELECT 'IN300', '1111', 0 UNION SELECT 'IN301', '2222', 1) d WHERE sLoginUserId = 'C21'");
            DataSet dsUser = objClientType.GetClientTypeForUser("C21", "G21").ResponseDataset;
            // The first table holds the user's client type and the second the beneficiary ids.
            Assert.Equal("J21A", dsUser.Tables[0].Rows[0][0]);
            Assert.Equal(new[] { "2222" }, LookupData.Column(dsUser.Tables[1], "sClientBeneficiaryId"));

            LookupData.AddBid("J21BND", 921001, 1, "J21A");
            // A bid under J21BND by a J21A client makes that pair appear in the transacted list.
            Assert.Single(objClientType.GetClientTypesTransacted().ResponseDataset.Tables[0].Select("sBondCode = 'J21BND' AND sClientTypeCode = 'J21A'"));
        }
        #endregion

        #region J22: client types mapped to an instrument
        [Fact]
        public void ClientTypesAreMappedToAnIPOAndABondListedWithTheirNamesAndRemoved()
        {
            LookupData.AddClientType("J22A", "Job22 Alpha");
            LookupData.AddIPO("J22IPO");
            LookupData.AddBond("J22BND");
            Assert.True(objClientType.SaveInstrTypeClientType("J22IPO", "IPO", "IND,J22A", "", 1, "", "", "A").ResponseStatus);
            // The type list may also be split by ", "; category 2 carries a map for J22A.
            Assert.True(objClientType.SaveInstrTypeClientType("J22BND", "BOND", "IND, J22A", LookupData.Map("J22A,NJ22,BJ22"), 2, "Category II", "CAT2", "A").ResponseStatus);

            // ClientTypeName joins the mapped names in saved order, and ClientTypeCodeName pairs
            // each code with its name by "|".
            DataRow drIPO = objClientType.GetClientTypeMappedList("J22IPO Limited", 1).ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("Individual,Job22 Alpha", drIPO["ClientTypeName"]);
            Assert.Equal("IND|Individual,J22A|Job22 Alpha", drIPO["ClientTypeCodeName"]);
            DataRow drIPOLike = objClientType.GetClientTypeMappedList("J22IP", 0, false).ResponseDataset.Tables[0].Rows[0];
            Assert.Equal("IND|Individual,J22A|Job22 Alpha", drIPOLike["ClientTypeCodeName"]);
            Assert.Equal("Individual,Job22 Alpha", drIPOLike["ClientTypeName"]);
            Assert.Single(objClientType.GetClientTypeMappedList("J22IPO").ResponseDataset.Tables[0].Rows);
            Assert.Single(objClientType.GetClientTypeMappedList("J22IPO", false).ResponseDataset.Tables[0].Rows);
            // The "Retail" filter keeps the row, while "NIB" drops it.
            Assert.Single(objClientType.GetClientTypeMappedList("J22IPO", 1, "Retail").ResponseDataset.Tables[0].Rows);
            Assert.Empty(objClientType.GetClientTypeMappedList("J22IPO", 1, false, "NIB").ResponseDataset.Tables[0].Rows);

            // Bond look-ups take either a category number, here 2, or a category code, here CAT2.
            Assert.Equal("Individual,Job22 Alpha", objClientType.GetClientTypeMappedList("J22BND Gold", 0, true, 2).ResponseDataset.Tables[0].Rows[0]["ClientTypeName"]);
            Assert.Single(objClientType.GetClientTypeMappedList("J22BND", 1, true, "CAT2").ResponseDataset.Tables[0].Rows);
            // The second table of a bond look-up holds the category's exchange-code map.
            Assert.Equal(new[] { "NJ22" }, LookupData.Column(objClientType.GetClientTypeMappedList("J22BND", true).ResponseDataset.Tables[1], "sNSECode"));
            // Only J22A's map row comes back, since CO has no map in category 2.
            Assert.Equal(new[] { "BJ22" }, LookupData.Column(objClientType.GetClientTypeMappedListForBondsBid("J22BND", "J22A,CO", 2).ResponseDataset.Tables[0], "sBSECode"));

            // This overload sets J22A as the default type. No bid exists yet, so the bid check
            // below is empty.
            Assert.True(objClientType.SaveInstrTypeClientType("J22IPO", "IPO", "J22A", "J22A", "RETAIL").ResponseStatus);
            Assert.Equal(new[] { "J22A" }, LookupData.Column(objClientType.GetClientTypeMappedList("J22IPO", 1).ResponseDataset.Tables[0], "sDefaultClientType"));
            Assert.Empty(objClientType.isBidSumbittedIPOBond("J22IPO", "IPO", "J22A").ResponseDataset.Tables[0].Rows);
            // Deleting category 2 by bond name leaves J22BND with no mapping rows.
            Assert.Equal(0, objClientType.DeleteClientTypeMapped("J22BND Gold Bond", true, "2").ResponseCode);
            Assert.Empty(objClientType.GetClientTypeMappedList("J22BND", true).ResponseDataset.Tables[0].Rows);
        }

        [Fact]
        public void MappingsRefuseDuplicatesUnknownInstrumentsAndRemovalsOfCategoriesWithBids()
        {
            LookupData.AddIPO("J22ERR");
            Assert.True(objClientType.SaveInstrTypeClientType("J22ERR", "IPO", "IND", "", 1, "", "", "A").ResponseStatus);
            // A second add for the same IPO gives -1, and a bond that does not exist gives -3.
            Assert.Equal(-1, objClientType.SaveInstrTypeClientType("J22ERR", "IPO", "HUF", "", 1, "", "", "A").ResponseCode);
            Assert.Equal(-3, objClientType.SaveInstrTypeClientType("J22NONE", "BOND", "IND", "", 1, "Category I", "CAT1", "A").ResponseCode);
            Assert.False(objClientType.SaveInstrTypeClientType("J22ERR", "IPO", "IND", "IND", "QIB").ResponseStatus);

            LookupData.AddBid("J22ERR", 922001, 1, "IND");
            // One bid is counted across the listed types, and the same code asked as a bond finds
            // nothing.
            Assert.Equal(new[] { "1" }, LookupData.Column(objClientType.isBidSumbittedIPOBond("J22ERR", "IPO", "IND,HUF").ResponseDataset.Tables[0], "nBidCount"));
            Assert.Empty(objClientType.isBidSumbittedIPOBond("J22ERR", "BOND", "IND").ResponseDataset.Tables[0].Rows);
            // Removing category 1, which now has a bid, gives -1, and category 4, never saved,
            // gives -2.
            Assert.Equal(-1, objClientType.DeleteClientTypeMapped("J22ERR", false, "1").ResponseCode);
            Assert.Equal(-2, objClientType.DeleteClientTypeMapped("J22ERR", false, "4").ResponseCode);
        }
        #endregion

        #region J23: instrument flags and bond categories
        [Fact]
        public void InstrumentFlagsAndBondCategoriesAreRead()
        {
            LookupData.AddIPO("J23IPO");
            // The external flag comes back as 1 and walk-in as 0, matching what AddIPO saves; an
            // unknown code gives no row.
            Assert.Equal(1, Convert.ToInt32(objClientType.GetExternalApplicationFlag("J23IPO Limited").ResponseDataset.Tables[0].Rows[0][0]));
            Assert.Equal(0, Convert.ToInt32(objClientType.GetWalkinBidAllowedFlag("J23IPO").ResponseDataset.Tables[0].Rows[0][0]));
            Assert.Empty(objClientType.GetWalkinBidAllowedFlag("J23NONE").ResponseDataset.Tables[0].Rows);

            LookupData.AddBond("J23BND");
            objClientType.SaveInstrTypeClientType("J23BND", "BOND", "IND", "", 1, "Category I", "CAT1", "A");
            // The second category keeps its types as saved text, with a map for CO alone.
            objClientType.SaveInstrTypeClientType("J23BND", "BOND", "HUF,CO", LookupData.Map("CO,CO,CO"), 2, "Category II", "CAT2", "A");
            Assert.Equal(new[] { "Category I", "Category II" }, LookupData.Column(objClientType.GetBondCategories("J23BND").ResponseDataset.Tables[0], "sAppCategoryName"));
            DataSet dsCategory = objClientType.GetBondCategoryDetails(2, "J23BND").ResponseDataset;
            Assert.Equal("HUF,CO", dsCategory.Tables[0].Rows[0]["sClientTypeCode"]);
            Assert.Equal(new[] { "CO" }, LookupData.Column(dsCategory.Tables[1], "sClientTypeCode"));
        }
        #endregion
    }
}
