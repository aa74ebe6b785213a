/*
 * Tests the exchange error-code master and two master uploads against the test database.
 * ExchangeErrorCode adds, edits and reads error codes. ImportExport.SaveUploadedData takes a file
 * parsed by Db.File, the upload type and the uploading AdminUser, and returns a table of the
 * refused rows with their messages. Each test checks what was stored by reading it back through
 * the same classes. The concurrent test starts two uploads together and checks that each user gets
 * back only its own refused rows.
 */
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// The exchange error-code master (J45) and the master uploads of ImportExport (J44)
    /// </summary>
    public class ExchangeErrorCodeTests
    {
        /// <summary>
        /// Flattens each listed row to "exchange name|code|description". Some tests pass an empty
        /// exchange id and expect either no row or a single one.
        /// </summary>
        private static string[] Codes(string strExchangeId, string strErrorCode)
        {
            return new ExchangeErrorCode(Db.Connection).ListExchErrorCodes(strExchangeId, strErrorCode).ResponseDataset.Tables[0].Rows.Cast<DataRow>()
                .Select(dr => dr["sExchangeName"] + "|" + dr["sErrorCode"] + "|" + dr["sErrorDescp"]).ToArray();
        }

        [Fact]
        public void ErrorCodesAreAddedEditedAndFetched()
        {
            // The exchange id is given as text. The assertions below expect id 1 to list as NSE
            // and id 3 as BSE.
            ExchangeErrorCode objCodes = new ExchangeErrorCode(Db.Connection) { Exchange = "1", ErrorCode = "X9E1", ErrorDescp = "Invalid DP id" };
            // Mode "A" adds the code, and the first add returns the IPO1 message. Adding the same
            // exchange and code a second time is refused with IPO8.
            GenericResponse objAdd = objCodes.SubmitExchError("A");
            Assert.True(objAdd.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("IPO1"), objAdd.Messages.Single());
            GenericResponse objAgain = objCodes.SubmitExchError("A");
            Assert.False(objAgain.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("IPO8"), objAgain.Messages.Single());

            // Mode "E" rewrites the description of the code the object holds. Editing X9E1 on
            // exchange 3, where it was never added, fails with IPO4.
            objCodes.ErrorDescp = "Invalid DP id or beneficiary id";
            Assert.True(objCodes.SubmitExchError("E").ResponseStatus);
            GenericResponse objNoCode = new ExchangeErrorCode(Db.Connection) { Exchange = "3", ErrorCode = "X9E1", ErrorDescp = "x" }.SubmitExchError("E");
            Assert.False(objNoCode.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("IPO4"), objNoCode.Messages.Single());

            ExchangeErrorCode objFetched = new ExchangeErrorCode(Db.Connection);
            // GetErrorCode fills the object's properties from the stored row. It takes the code
            // first and the exchange id second.
            Assert.True(objFetched.GetErrorCode("X9E1", "1").ResponseStatus);
            Assert.Equal(new[] { "1", "X9E1", "Invalid DP id or beneficiary id" }, new[] { objFetched.Exchange, objFetched.ErrorCode, objFetched.ErrorDescp });
            Assert.Equal(new[] { "NSE|X9E1|Invalid DP id or beneficiary id" }, Codes("1", "X9E1"));
            Assert.Contains("NSE|X9E1|Invalid DP id or beneficiary id", new ExchangeErrorCode(Db.Connection).ListExchErrorCodes().ResponseDataset.Tables[0]
                .Rows.Cast<DataRow>().Select(dr => dr["sExchangeName"] + "|" + dr["sErrorCode"] + "|" + dr["sErrorDescp"]));
            // Exactly two exchanges are expected, NSE listed before BSE.
            Assert.Equal(new[] { "NSE", "BSE" }, objFetched.GetExchanges().ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sExchangeName"].ToString()));
        }

        [Fact]
        public void ErrorCodeUploadTakesTheGoodRowsAndReturnsTheRefusedAndRepeatedOnes()
        {
            // X9U1 already exists on BSE with an old text. The upload row for it is therefore
            // expected to replace that text, not be refused.
            new ExchangeErrorCode(Db.Connection) { Exchange = "3", ErrorCode = "X9U1", ErrorDescp = "old text" }.SubmitExchError("A");
            // The five rows are: an existing code, a new code, a blank exchange, an exchange given
            // by name, and the unknown id 7.
            DataTable dtFile = Db.File(new[] { "Exchange", "Error Code", "Error Description" }, ',',
                "3,X9U1,Bid rejected by the exchange RMS", "1,X9U2,Invalid PAN", ",X9U3,No exchange", "NSE,X9U5,Exchange by name", "7,X9U4,Unknown exchange");

            DataTable dtLog = ImportExport.SaveUploadedData(((int)UploadType.UploadErrorCode).ToString(), dtFile, Db.Admin("X9ADM1")).ResponseDataset.Tables[0];
            // The blank exchange and the exchange given by name both fail as "Exchange ID invalid"
            // with no code in the message. Both come ahead of the message for id 7, which names
            // its code.
            Assert.Equal(new[] { "Exchange ID invalid", "Exchange ID invalid", "Error Code X9U4: Exchange ID 7 invalid" },
                dtLog.Rows.Cast<DataRow>().Select(dr => dr["ErrorMessage"].ToString()));
            Assert.Equal(new[] { "BSE|X9U1|Bid rejected by the exchange RMS" }, Codes("3", "X9U1"));
            Assert.Equal(new[] { "NSE|X9U2|Invalid PAN" }, Codes("1", "X9U2"));
            // Refused rows store nothing.
            Assert.Empty(Codes("", "X9U3"));
            Assert.Empty(Codes("", "X9U4"));

            // X9R1 appears twice for NSE and once for BSE. Both NSE rows are refused as repeated,
            // so neither NSE text is kept, and only the BSE row is stored.
            dtFile = Db.File(new[] { "Exchange", "Error Code", "Error Description" }, ',', "1,X9R1,First text", "1,X9R1,Second text", "3,X9R1,BSE text");
            dtLog = ImportExport.SaveUploadedData(((int)UploadType.UploadErrorCode).ToString(), dtFile, Db.Admin("X9ADM2")).ResponseDataset.Tables[0];
            Assert.Equal(new[] { "Error Code X9R1: Error Code repeated in the file for the exchange", "Error Code X9R1: Error Code repeated in the file for the exchange" },
                dtLog.Rows.Cast<DataRow>().Select(dr => dr["ErrorMessage"].ToString()));
            Assert.Equal(new[] { "BSE|X9R1|BSE text" }, Codes("", "X9R1"));
        }

        [Fact]
        public void LocationBankMappingUploadMapsTheBanksOfTheCities()
        {
            // The rows are: two valid KKBK mappings, UTIB with status 0, an unknown city, an
            // unknown bank, mapping type 5, and a blank city.
            DataTable dtFile = Db.File(new[] { "City Code", "Bank Code", "Mapping Type", "Status" }, ',',
                "KOL,KKBK,2,1", "CHE,KKBK,2,1", "CHE,UTIB,2,0", "X9CITY,KKBK,2,1", "KOL,X9BANK,2,1", "BLR,KKBK,5,1", ",KKBK,2,1");

            DataTable dtLog = ImportExport.SaveUploadedData(((int)UploadType.UploadLocationBankMapping).ToString(), dtFile, Db.Admin("X9ADM3")).ResponseDataset.Tables[0];
            // Each entry is the bank code followed by the message. Rule messages end in " | " and
            // are listed before the "not found" messages.
            Assert.Equal(new[] { "KKBK|Mapping Type should be 0 or 1 or 2 | ", "KKBK|City Code is not provided | ", "KKBK|City Code X9CITY not found",
                "X9BANK|Bank Code X9BANK not found" }, dtLog.Rows.Cast<DataRow>().Select(dr => dr["BankCode"] + "|" + dr["ErrorMessage"]));

            // Reads the order masters for mapping type 2 and bank KKBK: table 0 holds the banks
            // and table 1 the cities. UTIB was uploaded with status 0 and is expected to be
            // absent.
            DataSet dsMasters = IPOCommonMethods.GetASBAMastersForOrder(Db.Connection, 2, "KKBK").ResponseDataset;
            Assert.Contains("KKBK", dsMasters.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sBankId"].ToString()));
            Assert.DoesNotContain("UTIB", dsMasters.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sBankId"].ToString()));
            string[] arrCities = dsMasters.Tables[1].Rows.Cast<DataRow>().Select(dr => dr["sCityCode"].ToString()).ToArray();
            Assert.Contains("CHE", arrCities);
            Assert.Contains("KOL", arrCities);
        }

        /// <summary>The messages of an error-code upload</summary>
        private static string[] Upload(DataTable dtFile, AdminUser objUser)
        {
            // Keeps only the message column of each refused row.
            return ImportExport.SaveUploadedData(((int)UploadType.UploadErrorCode).ToString(), dtFile, objUser).ResponseDataset.Tables[0].Rows
                .Cast<DataRow>().Select(dr => dr["ErrorMessage"].ToString()).ToArray();
        }

        [Fact]
        public async Task UsersUploadingAtTheSameTimeGetTheirOwnRefusedRows()
        {
            string[] arrColumns = { "Exchange", "Error Code", "Error Description" };
            // Each file has 3000 rows so that the two uploads run long enough to overlap. Every
            // first-file row names its exchange and every second-file row has a blank code, so a
            // mix-up would show in the messages.
            DataTable dtFirst = Db.File(arrColumns, ',', Enumerable.Repeat("NSE,X9P1,Exchange by name", 3000).ToArray());
            DataTable dtSecond = Db.File(arrColumns, ',', Enumerable.Repeat("1,,No code", 3000).ToArray());
            AdminUser objFirst = Db.Admin("X9ADM4"), objSecond = Db.Admin("X9ADM5");
            // The barrier holds each task until both have arrived, so the two uploads start
            // together.
            Barrier objStart = new Barrier(2);
            Task<string[]> tskFirst = Task.Run(() => { objStart.SignalAndWait(); return Upload(dtFirst, objFirst); });
            Task<string[]> tskSecond = Task.Run(() => { objStart.SignalAndWait(); return Upload(dtSecond, objSecond); });

            // Each user receives exactly its own 3000 messages and none of the other user's.
            Assert.Equal(Enumerable.Repeat("Exchange ID invalid", 3000), await tskFirst);
            Assert.Equal(Enumerable.Repeat("Error Code is blank", 3000), await tskSecond);
        }

        /// <summary>
        /// An upload that the database fails to take (the master refusing code X9FAIL, or city X9FC) tells the user so
        /// </summary>
        [Fact]
        public void UploadsThatFailInTheDatabaseSaySo()
        {
            // The trigger raises an SQL error only for code X9FAIL, so only this row fails inside
            // the database.
            Db.Execute("CREATE OR REPLACE TRIGGER trgX9ErrorCodeFails BEFORE INSERT ON tblIPOExchangeErrorCode FOR EACH ROW"
                + " IF NEW.sErrorCode = 'X9FAIL' THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Disk full'; END IF");
            // X9FC is entered in the city master first. The mapping row therefore passes the city
            // check and reaches the insert that the trigger rejects.
            Db.Execute("INSERT IGNORE INTO tblWACityMaster (sCityCode, sCityDesc) VALUES ('X9FC', 'Failing city');"
                + "CREATE OR REPLACE TRIGGER trgX9MappingFails BEFORE INSERT ON tblWALocationBankMapping FOR EACH ROW"
                + " IF NEW.sCityCode = 'X9FC' THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Disk full'; END IF");

            // The failed upload returns a single row with the IPO11 message instead of throwing.
            Assert.Equal(new[] { MsgManager.GetMsgCodeValue("IPO11") },
                Upload(Db.File(new[] { "Exchange", "Error Code", "Error Description" }, ',', "1,X9FAIL,Not taken"), Db.Admin("X9ADM6")));
            DataTable dtLog = ImportExport.SaveUploadedData(((int)UploadType.UploadLocationBankMapping).ToString(),
                Db.File(new[] { "City Code", "Bank Code", "Mapping Type", "Status" }, ',', "X9FC,KKBK,2,1"), Db.Admin("X9ADM6")).ResponseDataset.Tables[0];
            // The failed mapping upload logs one row with a blank bank code and the IPO11 message.
            Assert.Equal(new[] { "|" + MsgManager.GetMsgCodeValue("IPO11") }, dtLog.Rows.Cast<DataRow>().Select(dr => dr["BankCode"] + "|" + dr["ErrorMessage"]));
        }
    }
}
