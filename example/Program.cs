/*
 * Drives the business layer end to end against live databases and prints each outcome. It seeds
 * holiday rows and reads them back, then creates custodians and registrars, including one repeated
 * name or code each, and lists them. It adds an IPO twice and lists offers, then gives the offer a
 * category and seeds a client with a deposit. Next it places a bid and cancels it, printing the
 * fund balance around each step, and finally authenticates against the exchange gateway. The steps
 * must run in this order: the bid needs the offer, category, client and deposit made before it,
 * and the cancel needs the number parsed from the bid's messages.
 */
using System;
using System.Data;
using LORVETRO.GenericBL;
using LORVETRO.IPOBL;
using LORVETRO.RMSComp;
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
            // An empty string comes back when the WebAdmin connection string is missing from the
            // configuration, so every call below would fail to connect.
            string strConnection = GenericConfigManager.WEBADMIN_CONN_STRING;

            // The holiday calendar is kept by the web admin, outside this layer
            using (MySqlConnection conn = new MySqlConnection(strConnection))
            {
                conn.Open();
                // INSERT IGNORE lets a rerun skip rows that collide with an existing key. The
                // dates are relative to today (plus 10 and 40 days), so they stay in the future on
                // every run.
                new MySqlCommand("INSERT IGNORE INTO tblNonBusinessDays VALUES (DATE_ADD(CURDATE(), INTERVAL 10 DAY), 'Exchange holiday'),"
                    + " (DATE_ADD(CURDATE(), INTERVAL 40 DAY), 'Settlement holiday')", conn).ExecuteNonQuery();
            }
            HolidayMaster objHoliday = new HolidayMaster(strConnection);
            Console.WriteLine("J1 holidays:");
            foreach (DataRow dr in objHoliday.GetIPOHolidays().Rows)
                Console.WriteLine("  {0:dd-MM-yyyy} {1}", dr["dtNonBusinessDate"], dr["sDateDescription"]);
            // Fills NonBusinessDate and DateDescription on the object, so it must run before the
            // next line reads them.
            objHoliday.GetNonBusinessDays();
            Console.WriteLine("  next non-business day: {0} {1}", objHoliday.NonBusinessDate, objHoliday.DateDescription);

            Console.WriteLine("J2 custodians:");
            Show(new Custodian(strConnection) { CustodianCode = "HDFC01", CustodianName = "HDFC Bank Custody", CustodianAddress1 = "Lower Parel", CustodianAddress2 = "Mumbai" }.SubmitCustodian("A"));
            Show(new Custodian(strConnection) { CustodianCode = "SBI01", CustodianName = "SBI Custodial Services", CustodianAddress1 = "Nariman Point", CustodianAddress2 = "Mumbai" }.SubmitCustodian("A"));
            // Reuses SBI01 from the previous call with another name, so this call exercises the
            // repeated-code case and prints its outcome through Show.
            Show(new Custodian(strConnection) { CustodianCode = "SBI01", CustodianName = "Duplicate" }.SubmitCustodian("A"));
            foreach (DataRow dr in new Custodian(strConnection).GetCustodian("", "V").ResponseDataset.Tables[0].Rows)
                Console.WriteLine("  {0} {1}, {2}", dr["sCustodianCode"], dr["sCustodianName"], dr["sAddress1"]);

            Console.WriteLine("J3 registrars:");
            Show(new Registrar(strConnection) { RegistrarName = "KFin Technologies", RegistrarURL = "kfintech.example" }.SubmitRegistrar("A"));
            Show(new Registrar(strConnection) { RegistrarName = "Link Intime", RegistrarURL = "linkintime.example" }.SubmitRegistrar("A"));
            // Repeats the registrar name of the previous call, exercising the repeated-name case.
            Show(new Registrar(strConnection) { RegistrarName = "Link Intime" }.SubmitRegistrar("A"));
            foreach (DataRow dr in new Registrar(strConnection).GetRegistrar("", "V").ResponseDataset.Tables[0].Rows)
                Console.WriteLine("  {0} {1} {2}", dr["nRegistrarID"], dr["sRegistrarName"], dr["sRegistrarURL"]);

            Console.WriteLine("J9/J11 IPO master:");
            // Offers, categories and bids use the IPO database, while masters and client seeding
            // use WebAdmin.
            string strIPOConnection = GenericConfigManager.IPO_CONN_STRING;
            // LastDate is three days ahead at 17:00, matching DailyEndTime. The 90 to 95 price
            // band is repeated in the category below as FloorPrice and CapPrice.
            IPO objIPO = new IPO(strIPOConnection)
            {
                IPOCode = "ACME", IPOName = "Acme Industries", IPOType = 1, Status = "A", Series = "EQ", OfferType = 1, FaceValue = 10, TickSize = 1,
                MarketLotQty = 50, MinLotQty = 1, TotIssueQty = 1000000, MinPrice = 90, MaxPrice = 95, FirstDate = DateTime.Today,
                LastDate = DateTime.Today.AddDays(3).AddHours(17), DailyStartTime = "10:00", DailyEndTime = "17:00", Mode = "A", Modifiedby = "admin",
                PrefBidExchange = 1, Listing = 4, ExchangeDetails = "NSE,ACME#BSE,ACME", BankDetails = "HDFC#ICIC", ApplnNoDetails = "R,1000,1999",
                CheqNoDetails = "HDFC BANK,500100,500199"
            };
            Show(objIPO.AddUpdateIPO(""));
            // A second call with the same unchanged object submits the same IPO code again.
            Show(objIPO.AddUpdateIPO(""));
            foreach (DataRow dr in IPO.ListIPOs(strIPOConnection, "", "", "-1", "", "", 0).ResponseDataset.Tables[0].Rows)
                Console.WriteLine("  {0} {1} on {2}", dr["sIPOCode"], dr["sIPOName"], dr["sExchange"]);

            Console.WriteLine("J15/J26/J29 a retail bid in ACME, blocked and released on the PowerGate ledger:");
            Show(new FPOCategory(strIPOConnection)
            {
                OfferCode = "ACME", OfferCategory = 1, StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(3).AddHours(17), FloorPrice = 90,
                CapPrice = 95, MaxAmt = 200000, MaxBidQtyLots = 4, BidModification = 1, BidPriceModification = 1, BidQtyModification = 1,
                BidTypeManual = true, BidTypeCutOff = true, BidCancellation = 1, Mode = "A", Modifiedby = "admin"
            }.AddUpdateFPO("ACME"));
            // Clients register and pay in through the web admin and PowerGate, outside this layer
            using (MySqlConnection conn = new MySqlConnection(strConnection))
            {
                conn.Open();
                new MySqlCommand("INSERT INTO tblWAClientMaster (sLoginUserId, sLoginGroupId, sFName, sLName, sPAN, sNSECode, sBSECode, sClientTypeCode,"
                    + " nProductAllowed) VALUES ('RAVI', 'G1', 'Ravi', 'Kumar', 'ABCPK1234F', 'NRAVI', 'BRAVI', 'IND', 4);"
                    + " INSERT INTO tblWAClientDPDetails SELECT nWAUserId, 'IN300100', '10000001', 1, 'NSDL DP' FROM tblWAClientMaster WHERE sLoginUserId = 'RAVI';"
                    + " INSERT INTO tblPGTransaction (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTxnType) VALUES ('DEP1', 'RAVI', 'G1', 7, 5000000, 'DEP')", conn).ExecuteNonQuery();
            }
            // The client RAVI inserted above must exist before GetRegisteredClientDetails can load
            // it into User.
            Transaction objBid = new Transaction(strIPOConnection);
            objBid.User.GetRegisteredClientDetails("RAVI", "G1", strIPOConnection, strIPOConnection);
            objBid.User.IPOCategoryCode = 1;
            objBid.User.DPId = "IN300100";
            objBid.User.BeneficiaryId = "10000001";
            objBid.IPOCode = "ACME";
            objBid.BidMode = (int)IPOEnums.BidAction.Add;
            objBid.BidType = 1;
            objBid.PaymentMode = (int)IPOEnums.IPOPaymentMode.Online;
            objBid.Exchange = 1;
            objBid.BidEnteredByClientId = "RAVI";
            objBid.BidEnteredByGroupId = "G1";
            // 100 shares is two lots of the MarketLotQty of 50, within MaxBidQtyLots of 4.
            objBid.Quantity1 = 100;
            // Price is in paise, as Bids divides by 100 to get rupees, so 9500 is 95, the cap
            // price.
            objBid.Price1 = 9500;
            objBid.BidIdCutOffFlag1 = "N";
            objBid.TotalBids = objBid.BestBid = 1;
            // 100 shares at 9500 paise gives 950000 paise. The chained assignment puts that one
            // figure into all four amounts.
            objBid.BestBidAmount = objBid.MarginAmount = objBid.PayableAmount = objBid.BidAmount = 950000;
            // The ledger was seeded with a deposit of 5000000 paise. Comparing the readings before
            // and after each step shows what the bid blocked and the cancel released.
            Console.WriteLine("  balance before: {0} paise", new clsFundAllocation().ProductBalance(strIPOConnection, "RAVI", 7, "G1"));
            GenericResponse objPlaced = objBid.SaveTransaction(false, false, "1");
            Show(objPlaced);
            Console.WriteLine("  balance after the bid: {0} paise", new clsFundAllocation().ProductBalance(strIPOConnection, "RAVI", 7, "G1"));
            // Joins the bid's messages and takes the digits after the first pipe in a
            // "digits|digits" pair. When nothing matches, Groups[1].Value is an empty string and
            // that is passed to the cancel.
            string strTransactionNo = System.Text.RegularExpressions.Regex.Match(string.Join(" ", objPlaced.Messages), @"\d+\|(\d+)").Groups[1].Value;
            Show(Transaction.CancelTransaction(false, strTransactionNo, strIPOConnection, "RAVI", "G1"));
            Console.WriteLine("  balance after the cancel: {0} paise", new clsFundAllocation().ProductBalance(strIPOConnection, "RAVI", 7, "G1"));

            Console.WriteLine("J64 exchange gateway (the stand-in of stubs/ExchangeGateway):");
            ExchangeGateway.Gateway.Start(ConfigManager.IPO_EXCHANGE_GATEWAY_URL, null);
            IPOResponse objResponse;
            string strToken, strStatus;
            // An empty token means authentication was refused. The token is then passed to the
            // status request on the next line.
            IPOCommonMethods.SendRequestToNodeRestAPI("authenticate", "", 0, out objResponse, out strToken);
            IPOCommonMethods.SendRequestToNodeRestAPI("getexchangestatus", "", 0, out objResponse, out strStatus, strToken);
            Console.WriteLine("  token {0}; exchange status {1} (4: NSE and BSE)", strToken == "" ? "refused" : "given", strStatus);
        }

        private static void Show(GenericResponse objResponse)
        {
            // Prints "ok" or "refused" from ResponseStatus, followed by all messages joined with
            // spaces.
            Console.WriteLine("  {0}: {1}", objResponse.ResponseStatus ? "ok" : "refused", string.Join(" ", objResponse.Messages));
        }
    }
}
