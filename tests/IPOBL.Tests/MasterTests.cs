/*
 * Checks the master-data jobs for holidays, custodians and registrars against the shared database.
 * Each record is saved through its Submit job, read back through its Get job and compared. Submit
 * jobs take a mode and report a refusal in Messages[0]. Get jobs take a mode too: "E" loads one
 * record into the object's properties, while "V" returns a list in ResponseDataset.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    public class MasterTests
    {
        [Fact]
        public void HolidaysAreListedAndTheNextOneIsLoaded()
        {
            // INSERT IGNORE lets the test run again without failing on rows already present. The
            // three holidays lie 3 days back, 2 days ahead and 9 days ahead.
            Db.Execute("INSERT IGNORE INTO tblNonBusinessDays VALUES (DATE_SUB(CURDATE(), INTERVAL 3 DAY), 'Past holiday'),"
                + " (DATE_ADD(CURDATE(), INTERVAL 2 DAY), 'Next holiday'), (DATE_ADD(CURDATE(), INTERVAL 9 DAY), 'Later holiday')");
            HolidayMaster objHoliday = new HolidayMaster(Db.Connection);

            // The full list includes past holidays as well as coming ones.
            DataTable dtHolidays = objHoliday.GetIPOHolidays();
            Assert.Contains(DateTime.Today.AddDays(-3), dtHolidays.Rows.Cast<DataRow>().Select(dr => (DateTime)dr["dtNonBusinessDate"]));
            Assert.Contains("Later holiday", dtHolidays.Rows.Cast<DataRow>().Select(dr => dr["sDateDescription"].ToString()));

            // GetNonBusinessDays loads the nearest coming holiday, 2 days ahead, into
            // NonBusinessDate and DateDescription.
            Assert.True(objHoliday.GetNonBusinessDays().ResponseStatus);
            Assert.Equal(DateTime.Today.AddDays(2), Convert.ToDateTime(objHoliday.NonBusinessDate));
            Assert.Equal("Next holiday", objHoliday.DateDescription);
        }

        [Fact]
        public void CustodianIsAddedEditedAndLoaded()
        {
            Custodian objCustodian = new Custodian(Db.Connection) { CustodianCode = "CUS1", CustodianName = "Kotak Custody", CustodianAddress1 = "BKC", CustodianAddress2 = "Mumbai" };
            Assert.True(objCustodian.SubmitCustodian("A").ResponseStatus);
            // A blank mode adds a record, just as "A" does.
            Assert.True(new Custodian(Db.Connection) { CustodianCode = "CUS2", CustodianName = "Axis Custody" }.SubmitCustodian("").ResponseStatus);
            objCustodian.CustodianAddress1 = "Worli";
            // Edit mode updates the record whose code the object holds.
            Assert.Equal("Record updated successfully.", objCustodian.SubmitCustodian("E").Messages[0]);

            Custodian objLoaded = new Custodian(Db.Connection);
            Assert.True(objLoaded.GetCustodian("CUS1", "E").ResponseStatus);
            Assert.Equal("Kotak Custody", objLoaded.CustodianName);
            Assert.Equal("Worli", objLoaded.CustodianAddress1);
            // Searching "Custody" in view mode lists both custodians; the LIKE filter keeps only
            // this test's codes.
            Assert.Equal(2, new Custodian(Db.Connection).GetCustodian("Custody", "V").ResponseDataset.Tables[0].Select("sCustodianCode LIKE 'CUS%'").Length);
        }

        [Fact]
        public void CustodianRefusesADuplicateCodeAndAnUnknownEdit()
        {
            new Custodian(Db.Connection) { CustodianCode = "DUP1", CustodianName = "First" }.SubmitCustodian("A");
            var objDuplicate = new Custodian(Db.Connection) { CustodianCode = "DUP1", CustodianName = "Second" }.SubmitCustodian("A");
            Assert.False(objDuplicate.ResponseStatus);
            Assert.Equal("Custodian code already exists.", objDuplicate.Messages[0]);
            var objUnknown = new Custodian(Db.Connection) { CustodianCode = "NONE9", CustodianName = "Nobody" }.SubmitCustodian("E");
            Assert.False(objUnknown.ResponseStatus);
            Assert.Equal("Record could not be updated.", objUnknown.Messages[0]);
        }

        [Fact]
        public void RegistrarIsAddedListedAndEdited()
        {
            Assert.True(new Registrar(Db.Connection) { RegistrarName = "Bigshare Services", RegistrarURL = "bigshare.example" }.SubmitRegistrar("A").ResponseStatus);
            Assert.True(new Registrar(Db.Connection) { RegistrarName = "Skyline Financial", RegistrarURL = "skyline.example" }.SubmitRegistrar("A").ResponseStatus);
            // Registrar ids are made by the job, so the test finds its row by name and reads
            // nRegistrarID from it.
            DataTable dtList = new Registrar(Db.Connection).GetRegistrar("Bigshare", "V").ResponseDataset.Tables[0];
            Assert.Single(dtList.Rows);

            Registrar objRegistrar = new Registrar(Db.Connection);
            objRegistrar.GetRegistrar(dtList.Rows[0]["nRegistrarID"].ToString(), "E");
            Assert.Equal("bigshare.example", objRegistrar.RegistrarURL);
            objRegistrar.RegistrarURL = "bigshareonline.example";
            Assert.True(objRegistrar.SubmitRegistrar("E").ResponseStatus);
            // Reloading by id shows that the edit was stored.
            objRegistrar.GetRegistrar(objRegistrar.RegistrarID, "E");
            Assert.Equal("bigshareonline.example", objRegistrar.RegistrarURL);
        }

        [Fact]
        public void RegistrarRefusesANameThatAnotherHasAndAnUnknownId()
        {
            new Registrar(Db.Connection) { RegistrarName = "Cameo Corporate" }.SubmitRegistrar("A");
            Assert.Equal("Registrar name already exists.", new Registrar(Db.Connection) { RegistrarName = "Cameo Corporate" }.SubmitRegistrar("A").Messages[0]);

            new Registrar(Db.Connection) { RegistrarName = "Purva Sharegistry" }.SubmitRegistrar("A");
            Registrar objPurva = new Registrar(Db.Connection);
            objPurva.GetRegistrar(new Registrar(Db.Connection).GetRegistrar("Purva", "V").ResponseDataset.Tables[0].Rows[0]["nRegistrarID"].ToString(), "E");
            // Renaming one registrar to a name another already has is refused, like a duplicate
            // add.
            objPurva.RegistrarName = "Cameo Corporate";
            Assert.False(objPurva.SubmitRegistrar("E").ResponseStatus);

            // An edit against an id with no record reports failure.
            var objUnknown = new Registrar(Db.Connection) { RegistrarName = "Nobody", RegistrarID = "99999" }.SubmitRegistrar("E");
            Assert.Equal("Record could not be updated.", objUnknown.Messages[0]);
        }
    }
}
