/*
 * Checks client loading in UserDetails against rows inserted straight into tblWAClientMaster and
 * its DP and fund tables. It covers the registered-client lookup with its refusal messages, saving
 * and reading walk-in clients by PAN or beneficiary id, and the exchange code check behind UCC
 * details.
 */
using System.Data;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    public class UserTests
    {
        /// <summary>
        /// Inserts an active client of type IND in group GRP1. A blank PAN or NSE code lets the
        /// refusal tests reuse this helper.
        /// </summary>
        private static void AddClient(string strUserId, string strPAN, string strNSECode)
        {
            Db.Execute("INSERT INTO tblWAClientMaster (sLoginUserId, sLoginGroupId, sFName, sLName, sPAN, sNSECode, sClientTypeCode, nProductAllowed, bActive)"
                + $" VALUES ('{strUserId}', 'GRP1', 'Asha', 'Rao', '{strPAN}', '{strNSECode}', 'IND', 4, 1)");
        }

        [Fact]
        public void RegisteredClientIsLoadedWithDPAccountsAndFundBalance()
        {
            AddClient("REG4", "ABCDE1234F", "N4");
            // The second DP row has the flag set to 1, and the assertions show it is returned
            // first in BeneficiaryDetails.
            Db.Execute("INSERT INTO tblWAClientDPDetails SELECT nWAUserId, 'IN300001', '10000001', 0, '' FROM tblWAClientMaster WHERE sLoginUserId = 'REG4';"
                + "INSERT INTO tblWAClientDPDetails SELECT nWAUserId, 'IN300002', '10000002', 1, '' FROM tblWAClientMaster WHERE sLoginUserId = 'REG4'");
            // The deposit is in paise and IPOBalance is in rupees: 1250050 paise becomes 12500.50.
            Db.Deposit("REG4", "GRP1", 7, 1250050);
            UserDetails objUser = new UserDetails(Db.Connection);

            GenericResponse objResponse = objUser.GetRegisteredClientDetails("REG4", "GRP1", Db.Connection, Db.Connection);
            Assert.True(objResponse.ResponseStatus);
            Assert.Equal("Asha", objUser.FirstName);
            Assert.Equal("N4", objUser.NSECode);
            Assert.Equal("IND", objUser.ClientType);
            Assert.Equal("10000002", objUser.BeneficiaryDetails.Rows[0]["sClientBeneficiaryId"]);
            Assert.Equal(2, objUser.BeneficiaryDetails.Rows.Count);
            Assert.Equal(12500.50, objUser.IPOBalance);
        }

        [Fact]
        public void RegisteredClientLookupReportsUnknownClientMissingPANAndNoDPAccount()
        {
            Assert.Equal("Client not registered.", new UserDetails(Db.Connection).GetRegisteredClientDetails("NOSUCH", "GRP1", Db.Connection, Db.Connection).Messages[0]);
            AddClient("NOPAN4", "", "");
            GenericResponse objResponse = new UserDetails(Db.Connection).GetRegisteredClientDetails("NOPAN4", "GRP1", Db.Connection, Db.Connection);
            Assert.False(objResponse.ResponseStatus);
            // A client with neither a PAN nor a DP account gets both messages in this order, so
            // the checks do not stop at the first failure.
            Assert.Equal(new[] { "PAN is not available for the client.", "No depository account found for the client." }, objResponse.Messages);
        }

        [Fact]
        public void WalkInClientIsSavedUpdatedAndFoundByPANOrBeneficiary()
        {
            UserDetails objUser = new UserDetails(Db.Connection);
            // A blank user id inserts a new walk-in client and returns its nWAUserId; passing that
            // id back updates the same row.
            string strWAUserId = objUser.UpdateManualClientDetails("", "WALKN1234K", "20000001", "IN300009", "IND", "1", "Ravi Kumar", "BRK1", "SB1", "MG Road", "")
                .ResponseDataset.Tables[0].Rows[0]["nWAUserId"].ToString();
            Assert.True(objUser.UpdateManualClientDetails(strWAUserId, "WALKN1234K", "20000001", "IN300009", "IND", "1", "Ravi K", "BRK1", "SB1", "Park St", "").ResponseStatus);

            Assert.True(objUser.GetManualClientDetails("WALKN1234K", "", false).ResponseStatus);
            Assert.Equal(strWAUserId, objUser.WAUserId);
            Assert.Equal("Ravi K", objUser.FirstName);
            Assert.Equal("Park St", objUser.Address1);
            // Giving the walk-in a login id and group makes them appear as ClientId and GroupId,
            // and BranchCode is filled from the group too.
            Db.Execute("UPDATE tblWAClientMaster SET sLoginUserId = 'WALK1', sLoginGroupId = 'WGRP' WHERE nWAUserId = " + strWAUserId);
            UserDetails objByDP = new UserDetails(Db.Connection);
            // The true flag searches by beneficiary id instead of PAN.
            Assert.True(objByDP.GetManualClientDetails("", "20000001", true).ResponseStatus);
            Assert.Equal("WALKN1234K", objByDP.PAN);
            Assert.Equal(new[] { "WALK1", "WGRP", "WGRP" }, new[] { objByDP.ClientId, objByDP.GroupId, objByDP.BranchCode });
            Assert.Equal("IN300009", objByDP.BeneficiaryDetails.Rows[0]["sDPId"]);
            Assert.Equal("Client not registered.", objByDP.GetManualClientDetails("NOONE1234X", "", false).Messages[0]);
        }

        [Fact]
        public void UCCCheckNeedsAnExchangeClientCode()
        {
            AddClient("UCC6", "ABCDE6666F", "N6");
            AddClient("NOUCC6", "ABCDE7777F", "");
            // The UCC check passes only when the client has an exchange code; NOUCC6 is stored
            // without an NSE code and is refused.
            Assert.True(new UserDetails(Db.Connection).GetClientUCCDetails("UCC6", "GRP1", Db.Connection).ResponseStatus);
            GenericResponse objResponse = new UserDetails(Db.Connection).GetClientUCCDetails("NOUCC6", "GRP1", Db.Connection);
            Assert.False(objResponse.ResponseStatus);
            Assert.Equal("UCC details not found for the client.", objResponse.Messages[0]);
        }
    }
}
