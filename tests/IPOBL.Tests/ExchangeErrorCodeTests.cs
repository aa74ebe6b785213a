using System.Data;
using System.Linq;
using LORVETRO.GenericBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// The exchange error-code master (J45) and the master uploads of ImportExport (J44). ImportExport keeps its error table
    /// in a static field, so the classes that upload through it (this and OrderTests) share one collection and never run at once.
    /// </summary>
    [Collection("ImportExport uploads")]
    public class ExchangeErrorCodeTests
    {
        private static string[] Codes(string strExchangeId, string strErrorCode)
        {
            return new ExchangeErrorCode(Db.Connection).ListExchErrorCodes(strExchangeId, strErrorCode).ResponseDataset.Tables[0].Rows.Cast<DataRow>()
                .Select(dr => dr["sExchangeName"] + "|" + dr["sErrorCode"] + "|" + dr["sErrorDescp"]).ToArray();
        }

        [Fact]
        public void ErrorCodesAreAddedEditedAndFetched()
        {
            ExchangeErrorCode objCodes = new ExchangeErrorCode(Db.Connection) { Exchange = "1", ErrorCode = "X9E1", ErrorDescp = "Invalid DP id" };
            GenericResponse objAdd = objCodes.SubmitExchError("A");
            Assert.True(objAdd.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("IPO1"), objAdd.Messages.Single());
            GenericResponse objAgain = objCodes.SubmitExchError("A");
            Assert.False(objAgain.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("IPO8"), objAgain.Messages.Single());

            objCodes.ErrorDescp = "Invalid DP id or beneficiary id";
            Assert.True(objCodes.SubmitExchError("E").ResponseStatus);
            GenericResponse objNoCode = new ExchangeErrorCode(Db.Connection) { Exchange = "3", ErrorCode = "X9E1", ErrorDescp = "x" }.SubmitExchError("E");
            Assert.False(objNoCode.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("IPO4"), objNoCode.Messages.Single());

            ExchangeErrorCode objFetched = new ExchangeErrorCode(Db.Connection);
            Assert.True(objFetched.GetErrorCode("X9E1", "1").ResponseStatus);
            Assert.Equal(new[] { "1", "X9E1", "Invalid DP id or beneficiary id" }, new[] { objFetched.Exchange, objFetched.ErrorCode, objFetched.ErrorDescp });
            Assert.Equal(new[] { "NSE|X9E1|Invalid DP id or beneficiary id" }, Codes("1", "X9E1"));
            Assert.Contains("NSE|X9E1|Invalid DP id or beneficiary id", new ExchangeErrorCode(Db.Connection).ListExchErrorCodes().ResponseDataset.Tables[0]
                .Rows.Cast<DataRow>().Select(dr => dr["sExchangeName"] + "|" + dr["sErrorCode"] + "|" + dr["sErrorDescp"]));
            Assert.Equal(new[] { "NSE", "BSE" }, objFetched.GetExchanges().ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sExchangeName"].ToString()));
        }

        [Fact]
        public void ErrorCodeUploadTakesTheGoodRowsAndReturnsTheRefusedAndRepeatedOnes()
        {
            new ExchangeErrorCode(Db.Connection) { Exchange = "3", ErrorCode = "X9U1", ErrorDescp = "old text" }.SubmitExchError("A");
            DataTable dtFile = Db.File(new[] { "Exchange", "Error Code", "Error Description" }, ',',
                "3,X9U1,Bid rejected by the exchange RMS", "1,X9U2,Invalid PAN", ",X9U3,No exchange", "NSE,X9U5,Exchange by name", "7,X9U4,Unknown exchange");

            DataTable dtLog = ImportExport.SaveUploadedData(((int)UploadType.UploadErrorCode).ToString(), dtFile, Db.Admin("X9ADM1")).ResponseDataset.Tables[0];
            Assert.Equal(new[] { "Exchange ID invalid", "Exchange ID invalid", "Error Code X9U4: Exchange ID 7 invalid" },
                dtLog.Rows.Cast<DataRow>().Select(dr => dr["ErrorMessage"].ToString()));
            Assert.Equal(new[] { "BSE|X9U1|Bid rejected by the exchange RMS" }, Codes("3", "X9U1"));
            Assert.Equal(new[] { "NSE|X9U2|Invalid PAN" }, Codes("1", "X9U2"));
            Assert.Empty(Codes("", "X9U3"));
            Assert.Empty(Codes("", "X9U4"));

            dtFile = Db.File(new[] { "Exchange", "Error Code", "Error Description" }, ',', "1,X9R1,First text", "1,X9R1,Second text", "3,X9R1,BSE text");
            dtLog = ImportExport.SaveUploadedData(((int)UploadType.UploadErrorCode).ToString(), dtFile, Db.Admin("X9ADM2")).ResponseDataset.Tables[0];
            Assert.Equal(new[] { "Error Code X9R1: Error Code repeated in the file for the exchange", "Error Code X9R1: Error Code repeated in the file for the exchange" },
                dtLog.Rows.Cast<DataRow>().Select(dr => dr["ErrorMessage"].ToString()));
            Assert.Equal(new[] { "BSE|X9R1|BSE text" }, Codes("", "X9R1"));
        }

        [Fact]
        public void LocationBankMappingUploadMapsTheBanksOfTheCities()
        {
            DataTable dtFile = Db.File(new[] { "City Code", "Bank Code", "Mapping Type", "Status" }, ',',
                "KOL,KKBK,2,1", "CHE,KKBK,2,1", "CHE,UTIB,2,0", "X9CITY,KKBK,2,1", "KOL,X9BANK,2,1", "BLR,KKBK,5,1", ",KKBK,2,1");

            DataTable dtLog = ImportExport.SaveUploadedData(((int)UploadType.UploadLocationBankMapping).ToString(), dtFile, Db.Admin("X9ADM3")).ResponseDataset.Tables[0];
            Assert.Equal(new[] { "KKBK|Mapping Type should be 0 or 1 or 2 | ", "KKBK|City Code is not provided | ", "KKBK|City Code X9CITY not found",
                "X9BANK|Bank Code X9BANK not found" }, dtLog.Rows.Cast<DataRow>().Select(dr => dr["BankCode"] + "|" + dr["ErrorMessage"]));

            DataSet dsMasters = IPOCommonMethods.GetASBAMastersForOrder(Db.Connection, 2, "KKBK").ResponseDataset;
            Assert.Contains("KKBK", dsMasters.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sBankId"].ToString()));
            Assert.DoesNotContain("UTIB", dsMasters.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sBankId"].ToString()));
            string[] arrCities = dsMasters.Tables[1].Rows.Cast<DataRow>().Select(dr => dr["sCityCode"].ToString()).ToArray();
            Assert.Contains("CHE", arrCities);
            Assert.Contains("KOL", arrCities);
        }
    }
}
