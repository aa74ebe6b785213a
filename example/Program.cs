using System;
using System.Data;
using LORVETRO.GenericBL;
using LORVETRO.IPOBL;
using MySqlConnector;

namespace LORVETRO.IPOBL.Example
{
    /// <summary>
    /// Plays the web front end: makes masters through the business layer and reads them back
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            string strConnection = GenericConfigManager.WEBADMIN_CONN_STRING;

            // The holiday calendar is kept by the web admin, outside this layer
            using (MySqlConnection conn = new MySqlConnection(strConnection))
            {
                conn.Open();
                new MySqlCommand("INSERT IGNORE INTO tblNonBusinessDays VALUES (DATE_ADD(CURDATE(), INTERVAL 10 DAY), 'Exchange holiday'),"
                    + " (DATE_ADD(CURDATE(), INTERVAL 40 DAY), 'Settlement holiday')", conn).ExecuteNonQuery();
            }
            HolidayMaster objHoliday = new HolidayMaster(strConnection);
            Console.WriteLine("J1 holidays:");
            foreach (DataRow dr in objHoliday.GetIPOHolidays().Rows)
                Console.WriteLine("  {0:dd-MM-yyyy} {1}", dr["dtNonBusinessDate"], dr["sDateDescription"]);
            objHoliday.GetNonBusinessDays();
            Console.WriteLine("  next non-business day: {0} {1}", objHoliday.NonBusinessDate, objHoliday.DateDescription);

            Console.WriteLine("J2 custodians:");
            Show(new Custodian(strConnection) { CustodianCode = "HDFC01", CustodianName = "HDFC Bank Custody", CustodianAddress1 = "Lower Parel", CustodianAddress2 = "Mumbai" }.SubmitCustodian("A"));
            Show(new Custodian(strConnection) { CustodianCode = "SBI01", CustodianName = "SBI Custodial Services", CustodianAddress1 = "Nariman Point", CustodianAddress2 = "Mumbai" }.SubmitCustodian("A"));
            Show(new Custodian(strConnection) { CustodianCode = "SBI01", CustodianName = "Duplicate" }.SubmitCustodian("A"));
            foreach (DataRow dr in new Custodian(strConnection).GetCustodian("", "V").ResponseDataset.Tables[0].Rows)
                Console.WriteLine("  {0} {1}, {2}", dr["sCustodianCode"], dr["sCustodianName"], dr["sAddress1"]);

            Console.WriteLine("J3 registrars:");
            Show(new Registrar(strConnection) { RegistrarName = "KFin Technologies", RegistrarURL = "kfintech.example" }.SubmitRegistrar("A"));
            Show(new Registrar(strConnection) { RegistrarName = "Link Intime", RegistrarURL = "linkintime.example" }.SubmitRegistrar("A"));
            Show(new Registrar(strConnection) { RegistrarName = "Link Intime" }.SubmitRegistrar("A"));
            foreach (DataRow dr in new Registrar(strConnection).GetRegistrar("", "V").ResponseDataset.Tables[0].Rows)
                Console.WriteLine("  {0} {1} {2}", dr["nRegistrarID"], dr["sRegistrarName"], dr["sRegistrarURL"]);

            Console.WriteLine("J9/J11 IPO master:");
            string strIPOConnection = GenericConfigManager.IPO_CONN_STRING;
            IPO objIPO = new IPO(strIPOConnection)
            {
                IPOCode = "ACME", IPOName = "Acme Industries", IPOType = 1, Status = "A", Series = "EQ", OfferType = 1, FaceValue = 10, TickSize = 1,
                MarketLotQty = 50, MinLotQty = 1, TotIssueQty = 1000000, MinPrice = 90, MaxPrice = 95, FirstDate = DateTime.Today,
                LastDate = DateTime.Today.AddDays(3).AddHours(17), DailyStartTime = "10:00", DailyEndTime = "17:00", Mode = "A", Modifiedby = "admin",
                PrefBidExchange = 1, Listing = 4, ExchangeDetails = "NSE,ACME#BSE,ACME", BankDetails = "HDFC#ICIC", ApplnNoDetails = "R,1000,1999",
                CheqNoDetails = "HDFC BANK,500100,500199"
            };
            Show(objIPO.AddUpdateIPO(""));
            Show(objIPO.AddUpdateIPO(""));
            foreach (DataRow dr in IPO.ListIPOs(strIPOConnection, "", "", "-1", "", "", 0).ResponseDataset.Tables[0].Rows)
                Console.WriteLine("  {0} {1} on {2}", dr["sIPOCode"], dr["sIPOName"], dr["sExchange"]);
        }

        private static void Show(GenericResponse objResponse)
        {
            Console.WriteLine("  {0}: {1}", objResponse.ResponseStatus ? "ok" : "refused", string.Join(" ", objResponse.Messages));
        }
    }
}
