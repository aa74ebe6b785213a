/*
 * Exercises the IPO bid layer against a test database. Each test creates an offer through IPOData
 * and FPOCategory and registers clients whose product 7 balance is set in paise. It then places,
 * modifies, cancels or reverses bids through Transaction and checks both the tblIPOTransaction row
 * and the balance left. Application numbers come from the offer's ranges, so the first retail bid
 * on an offer gets 1000, the next 1001 and the first category 2 bid 2000. Each test uses its own
 * offer code and clients and shares only the group, so bids from one test never count against
 * another.
 */
using System;
using System.Data;
using System.Linq;
using LORVETRO.GenericBL;
using LORVETRO.RMSComp;
using LORVETRO.UserBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// Bids (J26-J32): offers made through IPO and FPOCategory, bids placed through Transaction.SaveTransaction,
    /// funds on the PowerGate ledger. Codes TX..., clients TXC..., group TXG.
    /// </summary>
    public class TransactionTests
    {
        #region "Data"
        /// <summary>
        /// Login group shared by every client and balance lookup in this class, so Balance reads
        /// the same ledger the bids were funded from.
        /// </summary>
        private const string GROUP = "TXG";

        /// <summary>An offer (lot 50) with a retail and a NIB category (IPOData.NewCategory) whose price modification rule is the one given</summary>
        private static void NewOffer(string strCode, int nPriceModify = 1)
        {
            // The range string gives category R application numbers 1000–1999 and category N
            // 2000–2999, which is why later tests expect 1000, 1001 and 2000.
            IPOData.AddOffer(strCode, "R,1000,1999#N,2000,2999", 1);
            // Categories 1 and 2 match the two ranges, so a bid with nCategory 2 draws its number
            // from 2000 upward.
            foreach (int nCategory in new[] { 1, 2 })
            {
                FPOCategory objCategory = IPOData.NewCategory(strCode, nCategory);
                // Tests that pass 3 here see price changes on a placed bid refused with "Price
                // modification is not allowed for the category"; the default 1 lets them through.
                objCategory.BidPriceModification = nPriceModify;
                Assert.True(objCategory.AddUpdateFPO(strCode).ResponseStatus);
            }
        }

        /// <summary>A registered client with a demat account and an IPO (product 7) balance in paise; no job of this layer registers clients</summary>
        private static void NewClient(string strClientId, long nPaise, bool bOdin = false)
        {
            // The NSE and BSE client codes are the client id prefixed with N and B, which later
            // assertions rely on (sUCCCode "NTXC2", OFS reversal by "BTXC9").
            Db.AddClient(strClientId, GROUP, "First", "PAN" + strClientId, "IN300100", "1" + strClientId, nPaise, $"sNSECode='N{strClientId}'",
                $"sBSECode='B{strClientId}'", "bODINUser=" + (bOdin ? 1 : 0));
        }

        /// <summary>
        /// Returns the product's balance in paise for the client in GROUP; product 7 is the one
        /// bids block from, and product 1 is the other product ODIN tests fund.
        /// </summary>
        private static double Balance(string strClientId, int nProduct = 7)
        {
            return new clsFundAllocation().ProductBalance(Db.Connection, strClientId, nProduct, GROUP);
        }

        /// <summary>A new online bid of one line (price in paise), as the bid screen fills it</summary>
        private static Transaction NewBid(string strCode, string strClientId, long nQuantity, double dblPrice, int nCategory = 1)
        {
            return IPOData.NewBid(strCode, strClientId, GROUP, nQuantity, dblPrice, nCategory);
        }

        /// <summary>Places the bid and gives its application and transaction numbers</summary>
        private static string[] Place(Transaction objBid)
        {
            IPOData.Place(objBid);
            // Both numbers are returned as strings; callers convert the transaction number back to
            // int for the API cancel and log calls.
            return new[] { objBid.ApplicationNo.ToString(), objBid.TransactionNo };
        }

        private static DataRow Bid(string strCode, long lApplicationNo)
        {
            // Rows[0] throws when no bid has that application number, so a missing row fails the
            // test instead of returning null.
            return Db.Query($"SELECT * FROM tblIPOTransaction WHERE sIPOCode = '{strCode}' AND nApplicationNo = {lApplicationNo}").Rows[0];
        }
        #endregion

        #region "Jobs"
        [Fact]
        public void BidsArePlacedAndModifiedBlockingTheirFunds()
        {
            // All amounts here are paise, so 100 shares at 9500 block 950000.
            NewOffer("TXPLACE");
            NewClient("TXC1", 5000000);
            NewClient("TXC2", 5000000);

            Transaction objFirst = NewBid("TXPLACE", "TXC1", 100, 9500);
            string[] arrFirst = Place(objFirst);
            Assert.Equal("1000", arrFirst[0]);
            // 5000000 − 950000 = 4050000.
            Assert.Equal(4050000, Balance("TXC1"));
            // A two-line bid: 150 at 9200 (1380000) and 100 at 9000 (900000). The asserted block
            // and nBidAmount are the larger line, 1380000, not the sum.
            Transaction objSecond = NewBid("TXPLACE", "TXC2", 150, 9200);
            objSecond.Quantity2 = 100;
            objSecond.Price2 = 9000;
            objSecond.BidIdCutOffFlag2 = "N";
            objSecond.TotalBids = 2;
            // This call passes three flags before the user argument, unlike the three-argument
            // form used for the other bids.
            GenericResponse objPlaced = objSecond.SaveTransaction(false, false, false, "1");
            Assert.True(objPlaced.ResponseStatus, string.Join(";", objPlaced.Messages));
            Assert.Equal(5000000 - 1380000, Balance("TXC2"));
            DataRow drSecond = Bid("TXPLACE", 1001);
            Assert.Equal(2, Convert.ToInt32(drSecond["nTotalBids"]));
            Assert.Equal("NTXC2", drSecond["sUCCCode"]);
            Assert.Equal(1380000L, Convert.ToInt64(drSecond["nBidAmount"]));

            // Modifying the first bid to 200 at 9400 replaces its block. The balance ends at
            // 5000000 − 1880000, not a further 1880000 below 4050000.
            IPOData.ToModification(objFirst, 200, 9400);
            GenericResponse objModified = objFirst.SaveTransaction(false, false, "1");
            Assert.True(objModified.ResponseStatus, string.Join(";", objModified.Messages));
            // The response string joins the transaction number, the application number 1000 and a
            // trailing "1" with pipes.
            Assert.Equal(arrFirst[1] + "|1000|1", objModified.ResponseString);
            Assert.Equal(5000000 - 1880000, Balance("TXC1"));
            DataRow drFirst = Bid("TXPLACE", 1000);
            Assert.Equal(200L, Convert.ToInt64(drFirst["nQuantity"]));
            // A modification funds under a new PG reference, so the row no longer holds the
            // reference the bid had before.
            Assert.NotEqual(objFirst.PreviousPGRefNo, drFirst["sPGRefNo"]);
        }

        [Fact]
        public void PendingBidIsRepricedBlockingTheDifference()
        {
            NewOffer("TXPRICE");
            NewClient("TXC3", 2000000);
            Transaction objBid = NewBid("TXPRICE", "TXC3", 100, 9500);
            Place(objBid);
            // 2000000 − 950000 = 1050000.
            Assert.Equal(1050000, Balance("TXC3"));
            string strWAUserId = objBid.User.WAUserId;

            // Re-saving category 1 in edit mode with cap price 98 (rupees) allows the pending bid
            // to move to 9800 paise.
            FPOCategory objCategory = IPOData.NewCategory("TXPRICE", 1);
            objCategory.Mode = "E";
            objCategory.CapPrice = 98;
            Assert.True(objCategory.AddUpdateFPO("TXPRICE").ResponseStatus);
            IPOData.SetLine(objBid, 100, 9800);
            // The pending bid is repriced by its current PG reference. Only the difference is
            // blocked: 980000 − 950000 = 30000, leaving 1020000.
            GenericResponse objRepriced = objBid.SavePendingOrders(strWAUserId, Bid("TXPRICE", 1000)["sPGRefNo"].ToString(), "TXPRICE");
            Assert.True(objRepriced.ResponseStatus, string.Join(";", objRepriced.Messages));
            Assert.Equal(1020000, Balance("TXC3"));
            DataRow drBid = Bid("TXPRICE", 1000);
            Assert.Equal(9800L, Convert.ToInt64(drBid["nPrice"]));
            Assert.Equal(980000L, Convert.ToInt64(drBid["nBidAmount"]));
        }

        [Fact]
        public void BidIsLoadedAndManualApplicationNumbersAndTheRevisionFlagAreChecked()
        {
            NewOffer("TXLOAD");
            NewClient("TXC4", 2000000);
            Place(NewBid("TXLOAD", "TXC4", 100, 9300));

            // A fresh Transaction filled from the database by application number, showing how
            // stored paise are returned.
            Transaction objLoaded = new Transaction(Db.Connection);
            GenericResponse objDetails = objLoaded.GetTransactionDetails("1000", "TXLOAD", Db.Connection, Db.Connection);
            Assert.True(objDetails.ResponseStatus, string.Join(";", objDetails.Messages));
            Assert.Equal(100, objLoaded.Quantity1);
            // The bid was placed at 9300 paise but loads as 93, so loaded prices are in rupees.
            Assert.Equal(93, objLoaded.Price1);
            Assert.Equal("TXC4", objLoaded.User.ClientId);
            Assert.Equal("IN300100", objLoaded.User.DPId);
            // IPOBalance is in rupees as well: 2000000 − 930000 = 1070000 paise, which is 10700
            // rupees.
            Assert.Equal(1070000, objLoaded.User.IPOBalance * 100);

            Assert.Equal("TXLOAD", objLoaded.IPOCode);
            // 5000 lies outside both offer ranges (1000–1999 and 2000–2999), so a manual number is
            // accepted; 1500 falls inside the retail range and is refused.
            objLoaded.ApplicationNo = 5000;
            Assert.True(objLoaded.CheckManualClientApplicationNo().ResponseStatus);
            objLoaded.ApplicationNo = 1500;
            Assert.Equal("External Application Number cannot be in the range of internally assigned application number.", objLoaded.CheckManualClientApplicationNo().Messages[0]);
            // Revision flag "1" passes and "3" fails for this walk-in modification check.
            Assert.True(objLoaded.CheckWalkinModifyRevisionFlag("TXLOAD", "1").ResponseStatus);
            Assert.False(objLoaded.CheckWalkinModifyRevisionFlag("TXLOAD", "3").ResponseStatus);
        }

        [Fact]
        public void BidsAreCancelledFromTheFrontOfficeAndTheAPI()
        {
            NewOffer("TXCANCEL");
            NewClient("TXC5", 3000000);
            NewClient("TXC6", 3000000);
            string[] arrFirst = Place(NewBid("TXCANCEL", "TXC5", 100, 9500));
            string[] arrSecond = Place(NewBid("TXCANCEL", "TXC5", 100, 9000, 2));
            // Two blocks of 950000 and 900000 leave 3000000 − 1850000 = 1150000.
            Assert.Equal(1150000, Balance("TXC5"));

            // Several transaction numbers can be cancelled in one comma-separated call. Each gets
            // its own result row, and every row fails because TXC6 does not own these bids.
            GenericResponse objCancelled = Transaction.CancelTransaction(false, arrFirst[1] + "," + arrSecond[1], Db.Connection, "TXC6", GROUP);
            Assert.True(objCancelled.ResponseDataset.Tables[0].Rows.Cast<DataRow>().All(dr => dr["nSuccess"].ToString() == "0"));
            objCancelled = Transaction.CancelTransaction(false, arrFirst[1], Db.Connection, "TXC5", GROUP);
            Assert.Equal("1", objCancelled.ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());
            // Cancelling the first bid releases its 950000: 1150000 + 950000 = 2100000, and the
            // bid status becomes 3.
            Assert.Equal(2100000, Balance("TXC5"));
            Assert.Equal(3, Convert.ToInt32(Bid("TXCANCEL", 1000)["nBidStatus"]));

            int nTransactionNo = Convert.ToInt32(arrSecond[1]);
            // API cancellation happens in two steps: WriteDeleteTransactionLogs returns the bid
            // and offer details in tables 1 and 2, then UpdateCancelTransactionStatus marks the
            // revision read from table 1 as cancelled.
            GenericResponse objLogged = Transaction.WriteDeleteTransactionLogs(nTransactionNo, "TXC5", GROUP, Db.Connection);
            Assert.Equal("1", objLogged.ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());
            Assert.Equal("", objLogged.ResponseDataset.Tables[1].Rows[0]["sBidId"]);
            Assert.Equal("TXCANCEL", objLogged.ResponseDataset.Tables[2].Rows[0]["sExchangeCode"]);
            Transaction.UpdateCancelTransactionStatus(nTransactionNo, Convert.ToInt32(objLogged.ResponseDataset.Tables[1].Rows[0]["nRevisionNo"]), Db.Connection, "API");
            Assert.Equal(3, Convert.ToInt32(Bid("TXCANCEL", 2000)["nBidStatus"]));
            // Once the bid is cancelled, writing the delete logs again reports failure, so a
            // repeated API cancel is refused.
            Assert.Equal("0", Transaction.WriteDeleteTransactionLogs(nTransactionNo, "TXC5", GROUP, Db.Connection).ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());

            // TXC6's bid takes the next retail number, 1001, since 1000 belongs to TXC5.
            string[] arrThird = Place(NewBid("TXCANCEL", "TXC6", 50, 9500));
            // The API cancel checks ownership: TXC5 cannot cancel TXC6's bid, and TXC6 can.
            Assert.Equal("0", Transaction.CancelTransactionFromAPI(Convert.ToInt32(arrThird[1]), "TXC5", GROUP, Db.Connection).ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());
            Assert.Equal("1", Transaction.CancelTransactionFromAPI(Convert.ToInt32(arrThird[1]), "TXC6", GROUP, Db.Connection).ResponseDataset.Tables[0].Rows[0]["nSuccess"].ToString());
            Assert.Equal(3, Convert.ToInt32(Bid("TXCANCEL", 1001)["nBidStatus"]));
        }

        [Fact]
        public void FundsAreValidatedBlockedReleasedAndReversed()
        {
            NewOffer("TXFUND");
            NewClient("TXC7", 2000000);
            Transaction objBid = NewBid("TXFUND", "TXC7", 100, 9500);
            User objUser = new User("TXC7", GROUP);
            // The funds check and the block are separate steps; PGFundTransfer blocks 950000 under
            // a reference taken from UniqueRefrenceNo.
            Assert.True(objBid.ValidateFund(objUser).ResponseStatus);
            RMSComp.clsFundAllocation objFund = new RMSComp.clsFundAllocation();
            string strRef = objFund.UniqueRefrenceNo(Db.Connection);
            Assert.True(objBid.PGFundTransfer(strRef, objUser, "TXFUND").ResponseStatus);
            Assert.Equal(1050000, Balance("TXC7"));
            // The ledger description carries the offer name read from the offer, here "TXFUND
            // Industries".
            Assert.Equal("IPO - TXFUND Industries - Order Placed", Db.Scalar($"SELECT sDescription FROM tblPGTransaction WHERE sTxnRefNo = '{strRef}'"));
            Transaction.PGDeleteTransactions(strRef, objUser, "admin", "TXFUND", "Cancelled");
            // Releasing the same reference a second time has no further effect: the balance
            // returns to 2000000 once, not to 2950000.
            Transaction.PGDeleteTransactions(strRef, objUser, "admin", "TXFUND", "Cancelled");
            Assert.Equal(2000000, Balance("TXC7"));

            string[] arrNos = Place(objBid);
            Assert.Equal(1050000, Balance("TXC7"));
            // Reversal input is offer|application number|status; REJ restores the full 950000 and
            // sets bid status 4.
            GenericResponse objReversed = Transaction.FundReverse("TXFUND|" + arrNos[0] + "|REJ", "admin", "1", Db.Connection);
            Assert.Equal("REJ", objReversed.ResponseDataset.Tables[0].Rows[0]["sStatus"]);
            Assert.Equal(2000000, Balance("TXC7"));
            Assert.Equal(4, Convert.ToInt32(Bid("TXFUND", 1000)["nBidStatus"]));

            // An ODIN client holding only 300000 in product 7 and 2000000 deposited in product 1,
            // with priority product 7 first, then product 1.
            NewClient("TXC8", 300000, true);
            Db.Deposit("TXC8", GROUP, 1, 2000000);
            Db.Execute($"INSERT INTO tblPGPrioritySettings VALUES ('TXC8', '{GROUP}', 7, 1, 'Y'), ('TXC8', '{GROUP}', 1, 2, 'Y')");
            Transaction objOdin = NewBid("TXFUND", "TXC8", 100, 9000);
            User objOdinUser = new User("TXC8", GROUP);
            // With no default row for id 9 the lookup gives −1; after inserting (8, 1) the default
            // for 8 is 1.
            Assert.Equal(-1, Transaction.GetAutoAllocationDefault(Db.Connection, 9));
            Db.Execute("INSERT IGNORE INTO tblPGAutoAllocationDefault VALUES (8, 1)");
            Assert.Equal(1, Transaction.GetAutoAllocationDefault(Db.Connection, 8));
            // ValidateFund looks at product 7 alone and refuses 900000 against 300000;
            // PGRMSFundTransfer then draws on the other products in priority order.
            Assert.Equal("Insufficient funds.", objOdin.ValidateFund(objOdinUser).Messages[0]);
            string strOdinRef = objFund.UniqueRefrenceNo(Db.Connection);
            Assert.True(objOdin.PGRMSFundTransfer(strOdinRef, objOdinUser, "TXFUND").ResponseStatus);
            // Product 7 is drained to 0 and the 600000 shortfall comes from product 1: 2000000 −
            // 600000 = 1400000.
            Assert.Equal(0, Balance("TXC8"));
            Assert.Equal(1400000, Balance("TXC8", 1));
            Transaction.PGDeleteTransactions(strOdinRef, objOdinUser, "admin", "TXFUND", "Cancelled");
            // Releasing the block credits the whole 900000 back to product 7.
            Assert.Equal(900000, Balance("TXC8"));
            Assert.Contains(Transaction.GetProducts(Db.Connection, "odinuser").Rows.Cast<DataRow>(), dr => dr["nToProductId"].ToString() == "3");
        }

        [Fact]
        public void OFSBidFundsAreReversedAtBSEByClientCodeQuantityAndPrice()
        {
            NewOffer("TXOFS");
            NewClient("TXC9", 2000000);
            Transaction objBid = NewBid("TXOFS", "TXC9", 100, 9500);
            // Exchange 3 makes the bid an OFS bid that FundReverseOFS can find by client code,
            // quantity and price.
            objBid.Exchange = 3;
            Place(objBid);
            Assert.Equal(1050000, Balance("TXC9"));
            // The BSE form is offer|BSE client code|quantity|price|status; "C" restores 950000 and
            // sets status 3.
            GenericResponse objReversed = Transaction.FundReverseOFS("TXOFS|BTXC9|100|9500|C", "admin", ((int)enExchangeID.BSE).ToString(), Db.Connection);
            Assert.Equal("BTXC9", objReversed.ResponseDataset.Tables[0].Rows[0]["sUCCCode"]);
            Assert.Equal(2000000, Balance("TXC9"));
            Assert.Equal(3, Convert.ToInt32(Bid("TXOFS", 1000)["nBidStatus"]));

            NewClient("TXC19", 2000000);
            Transaction objRevised = NewBid("TXOFS", "TXC19", 100, 9500);
            objRevised.Exchange = 3;
            Place(objRevised);
            IPOData.ToModification(objRevised, 100, 9400);
            Assert.True(objRevised.SaveTransaction(false, false, "1").ResponseStatus);
            string strRevisedRef = Bid("TXOFS", 1001)["sPGRefNo"].ToString();
            // RREJ rejects the revision at 9400. The balance returns to the 950000 block of the
            // earlier 9500 line, 2000000 − 950000 = 1050000, under a new PG reference.
            Assert.True(Transaction.FundReverseOFS("TXOFS|BTXC19|100|9400|RREJ", "admin", ((int)enExchangeID.BSE).ToString(), Db.Connection).ResponseStatus);
            Assert.Equal(1050000, Balance("TXC19"));
            Assert.NotEqual(strRevisedRef, Bid("TXOFS", 1001)["sPGRefNo"]);

            NewClient("TXC20", 2000000);
            Place(NewBid("TXOFS", "TXC20", 100, 9500));
            // The NSE form is offer|application number|status, the application number here being
            // TXC20's 1002.
            Transaction.FundReverseOFS("TXOFS|1002|C", "admin", ((int)enExchangeID.NSE).ToString(), Db.Connection);
            Assert.Equal(2000000, Balance("TXC20"));
            Assert.Equal(3, Convert.ToInt32(Bid("TXOFS", 1002)["nBidStatus"]));
        }

        [Fact]
        public void FundReversalThatCannotBlockAgainIsReportedAndTheOtherRowsGoOn()
        {
            NewOffer("TXREBLOCK");
            NewClient("TXC21", 1000000, true);
            // TXC21 is ODIN with 2000000 in product 1 behind product 7, so its first bid can be
            // funded past its product 7 cash.
            Db.Deposit("TXC21", GROUP, 1, 2000000);
            Db.Execute($"INSERT INTO tblPGPrioritySettings VALUES ('TXC21', '{GROUP}', 7, 1, 'Y'), ('TXC21', '{GROUP}', 1, 2, 'Y')");
            NewClient("TXC22", 1000000);
            NewClient("TXC23", 1000000);
            Place(NewBid("TXREBLOCK", "TXC21", 100, 9500));
            Place(NewBid("TXREBLOCK", "TXC22", 100, 9500));
            Place(NewBid("TXREBLOCK", "TXC23", 100, 9500));
            // Each bid blocked 950000 and left 50000; taking 100000 more from product 7 for TXC21
            // and TXC22 leaves them short when their bids must block again.
            Db.Deposit("TXC21", GROUP, 7, -100000);
            Db.Deposit("TXC22", GROUP, 7, -100000);
            string strRef = Bid("TXREBLOCK", 1001)["sPGRefNo"].ToString();

            // The first two rows ask to block again (M); the third rejects TXC23's bid (REJ). Rows
            // are handled one by one.
            GenericResponse objReversed = Transaction.FundReverse("TXREBLOCK|1000|M,TXREBLOCK|1001|M,TXREBLOCK|1002|REJ", "admin", "1", Db.Connection);

            Assert.False(objReversed.ResponseStatus);
            // Both M rows fail with these messages in this order, and the response reports
            // failure. Bid 1001 keeps its old PG reference, but TXC23's REJ row is still processed
            // and its 950000 released.
            Assert.Equal(new[] { "Insufficient funds.", "Fund allocation failed." }, objReversed.Messages);
            Assert.Equal(strRef, Bid("TXREBLOCK", 1001)["sPGRefNo"]);
            Assert.Equal(1000000, Balance("TXC23"));
        }

        [Fact]
        public void ODINBidShortOfCashWithoutOtherProductsIsRefused()
        {
            NewOffer("TXODIN");
            NewClient("TXC24", 300000, true);
            Transaction objBid = NewBid("TXODIN", "TXC24", 100, 9000);
            RMSComp.clsFundAllocation objFund = new RMSComp.clsFundAllocation();
            // With no deposit and no priority settings in other products, the 600000 shortfall
            // cannot be covered and nothing is taken from product 7.
            GenericResponse objRefused = objBid.PGRMSFundTransfer(objFund.UniqueRefrenceNo(Db.Connection), new User("TXC24", GROUP), "TXODIN");
            Assert.False(objRefused.ResponseStatus);
            Assert.Equal("Insufficient funds.", objRefused.Messages[0]);
            Assert.Equal(300000, Balance("TXC24"));
        }

        [Fact]
        public void LookUpsListClientTypesCategoriesDPsAndTheOfferName()
        {
            NewOffer("TXLOOK");
            NewClient("TXC10", 0);
            // The client types for TXLOOK are given as a comma list ("IND,HUF").
            // GetClientTypeforIPO returns them as separate rows, compared here after sorting.
            Db.Execute("INSERT INTO tblInstrClientType VALUES ('TXLOOK', 'IPO', 1, 'IND,HUF', 'IND')");
            Assert.Contains(Transaction.GetIPOClientType(Db.Connection).ResponseDataset.Tables[0].Rows.Cast<DataRow>(), dr => dr["sClientTypeCode"].ToString() == "HUF");
            Assert.Contains(Transaction.GetIPOApplicationCategory(Db.Connection).ResponseDataset.Tables[0].Rows.Cast<DataRow>(), dr => dr["sAppShortDesc"].ToString() == "QIB");
            Db.Execute("INSERT INTO tblBondMaster (sBondCode, sBondName) VALUES ('TXBOND', 'TX Bond') ON DUPLICATE KEY UPDATE sBondName = sBondName;"
                + "INSERT IGNORE INTO tblBondCategory (sBondCode, nAppCategoryCode, sAppCategoryName) VALUES ('TXBOND', 1, 'Retail')");
            Assert.Equal("Retail", Transaction.GetBondApplicationCategory(Db.Connection, "TXBOND").ResponseDataset.Tables[0].Rows[0]["sAppCategoryName"]);
            Assert.Contains(Transaction.GetClientDPId(Db.Connection, "NSDL").ResponseDataset.Tables[0].Rows.Cast<DataRow>(), dr => dr["sDPId"].ToString() == "IN300100");
            // The DP lookup filters by depository type, so the NSDL DP id IN300100 appears under
            // NSDL only.
            Assert.DoesNotContain(Transaction.GetClientDPId(Db.Connection, "CDSL").ResponseDataset.Tables[0].Rows.Cast<DataRow>(), dr => dr["sDPId"].ToString() == "IN300100");
            Assert.Equal(new[] { "HUF", "IND" }, Transaction.GetClientTypeforIPO(Db.Connection, "TXLOOK").ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sClientTypeCode"].ToString()).OrderBy(s => s));
            Assert.Equal("TXLOOK Industries", Transaction.GetIPOName("TXLOOK", Db.Connection));
            // An unknown code returns null rather than throwing, for offers and bonds alike.
            Assert.Null(Transaction.GetIPOName("NOSUCH", Db.Connection));
            Assert.Null(BondsTransaction.GetBondName("NOSUCH", Db.Connection));
        }

        [Fact]
        public void DPOfABidIsModifiedAndAPostIssueRejectedBidIsFundedAgain()
        {
            NewOffer("TXDP");
            NewClient("TXC11", 2000000);
            Transaction objBid = NewBid("TXDP", "TXC11", 100, 9500);
            Place(objBid);
            // Switching to an eight-digit DP id stores the bid with sDPType CDSL; this
            // modification does not block again, so the balance stays 1050000.
            objBid.User.DPId = "12030000";
            objBid.User.BeneficiaryId = "1203000000000011";
            GenericResponse objSaved = objBid.SaveDPModification("TXDP", "1000", 950000, "P", "TXC11", GROUP, Db.Connection, 1);
            Assert.Equal("DP Details successfully modified in the system", objSaved.Messages[0]);
            DataRow drBid = Bid("TXDP", 1000);
            Assert.Equal("CDSL", drBid["sDPType"]);
            Assert.Equal(1050000, Balance("TXC11"));

            // PIR (post-issue rejection) releases the block, bringing the balance back to 2000000.
            Transaction.FundReverse("TXDP|1000|PIR", "admin", "1", Db.Connection);
            Assert.Equal(2000000, Balance("TXC11"));
            objBid.User.BeneficiaryId = "";
            // With no beneficiary id, the PIR DP modification neither blocks funds nor changes the
            // PG reference.
            objBid.SaveDPModification("TXDP", "1000", 950000, "PIR", "TXC11", GROUP, Db.Connection, 1);
            Assert.Equal(2000000, Balance("TXC11"));
            Assert.Equal(drBid["sPGRefNo"], Bid("TXDP", 1000)["sPGRefNo"]);
            objBid.User.BeneficiaryId = "1203000000000011";
            // With the beneficiary restored, the PIR modification funds the bid again: 950000 is
            // blocked under a new PG reference.
            objSaved = objBid.SaveDPModification("TXDP", "1000", 950000, "PIR", "TXC11", GROUP, Db.Connection, 1);
            Assert.True(objSaved.ResponseStatus);
            Assert.Equal(1050000, Balance("TXC11"));
            Assert.NotEqual(drBid["sPGRefNo"], Bid("TXDP", 1000)["sPGRefNo"]);
        }
        #endregion

        #region "Rules"
        [Fact]
        public void BidOutsideTheOfferLimitsIsRefusedAndItsFundsReleased()
        {
            NewOffer("TXLIMIT");
            NewClient("TXC12", 5000000);
            // Each of the four bids falls outside a limit of the offer, whether quantity, price or
            // amount. Each is refused with the same generic message, leaves the balance untouched
            // and writes no row.
            foreach (Transaction objBid in new[] { NewBid("TXLIMIT", "TXC12", 120, 9500), NewBid("TXLIMIT", "TXC12", 100, 9600),
                                                   NewBid("TXLIMIT", "TXC12", 100, 8900), NewBid("TXLIMIT", "TXC12", 250, 9000) })
            {
                GenericResponse objRefused = objBid.SaveTransaction(false, false, "1");
                Assert.False(objRefused.ResponseStatus);
                Assert.Equal("Error occured while placing new bid. Please try after sometime", objRefused.Messages[0]);
                Assert.Equal(5000000, Balance("TXC12"));
            }
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM tblIPOTransaction WHERE sIPOCode = 'TXLIMIT'")));
        }

        [Fact]
        public void BidRefusedForItsApplicationNumberOrModificationRefusedLeavesTheFundsAsTheyWere()
        {
            // Rule 3 refuses price changes on this offer, so the later modification from 9500 to
            // 9400 is stopped before any funds move.
            NewOffer("TXAPPNO", 3);
            NewClient("TXC16", 5000000);
            Transaction objTaken = NewBid("TXAPPNO", "TXC16", 100, 9500);
            // A manual number inside the retail range is refused before anything is blocked, so
            // the balance stays 5000000.
            objTaken.ApplicationNo = 1500;
            GenericResponse objRefused = objTaken.SaveTransaction(false, false, "1");
            Assert.False(objRefused.ResponseStatus);
            Assert.Equal("External Application Number cannot be in the range of internally assigned application number.", objRefused.Messages[0]);
            Assert.Equal(5000000, Balance("TXC16"));

            Transaction objBid = NewBid("TXAPPNO", "TXC16", 100, 9500);
            Place(objBid);
            IPOData.ToModification(objBid, 100, 9400);
            objBid.BidStatus = "M";
            objRefused = objBid.SaveTransaction(false, false, "1");
            Assert.Equal("Price modification is not allowed for the category", objRefused.Messages[0]);
            // The refused modification leaves the original 950000 block: 5000000 − 950000 =
            // 4050000.
            Assert.Equal(4050000, Balance("TXC16"));
        }

        [Fact]
        public void SecondBidPastTheNumberAllowedIsRefused()
        {
            NewOffer("TXSECOND");
            NewClient("TXC13", 5000000);
            Place(NewBid("TXSECOND", "TXC13", 100, 9500));
            GenericResponse objRefused = NewBid("TXSECOND", "TXC13", 50, 9500).SaveTransaction(false, false, "1");
            Assert.False(objRefused.ResponseStatus);
            // The offer allows one transaction per client, so the second bid is refused and only
            // the first block remains.
            Assert.Equal("Only 1 Transaction allowed for an IPO", objRefused.Messages[0]);
            Assert.Equal(4050000, Balance("TXC13"));
        }

        [Fact]
        public void ShortBalanceIsRefusedAndTheFundsLeftAsTheyWere()
        {
            NewOffer("TXSHORT");
            NewClient("TXC14", 900000);
            // 900000 paise cannot cover 100 × 9500 = 950000, so nothing is blocked and no bid row
            // is written.
            GenericResponse objRefused = NewBid("TXSHORT", "TXC14", 100, 9500).SaveTransaction(false, false, "1");
            Assert.False(objRefused.ResponseStatus);
            Assert.Equal("Insufficient funds.", objRefused.Messages[0]);
            Assert.Equal(900000, Balance("TXC14"));
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM tblIPOTransaction WHERE sIPOCode = 'TXSHORT'")));
        }

        [Fact]
        public void ModificationOfABidNoLongerPendingOrAgainstTheCategoryIsRefused()
        {
            NewOffer("TXMOD", 3);
            NewClient("TXC15", 5000000);
            Transaction objBid = NewBid("TXMOD", "TXC15", 100, 9500);
            Place(objBid);
            IPOData.ToModification(objBid, 100, 9400);
            GenericResponse objRefused = objBid.SaveTransaction(false, false, "1");
            Assert.False(objRefused.ResponseStatus);
            Assert.Equal("Price modification is not allowed for the category", objRefused.Messages[0]);
            // Status 1 is a placed, active bid; the refused price change leaves it there.
            Assert.Equal(1, Convert.ToInt32(Bid("TXMOD", 1000)["nBidStatus"]));

            // Closing the offer (status C) makes any further modification fail with the active-bid
            // message, even one that keeps the price.
            IPO objClosed = IPOData.NewIPO("TXMOD");
            objClosed.ApplnNoDetails = "R,1000,1999#N,2000,2999";
            objClosed.Mode = "E";
            objClosed.Status = "C";
            Assert.True(objClosed.AddUpdateIPO("").ResponseStatus);
            IPOData.ToModification(objBid, 150, 9500);
            objRefused = objBid.SaveTransaction(false, false, "1");
            Assert.False(objRefused.ResponseStatus);
            Assert.Equal("Bid Modification allowed only for active bid", objRefused.Messages[0]);

            // The admin form of cancel, with true first and no group, releases the 950000 and sets
            // status 3.
            Transaction.CancelTransaction(true, objBid.TransactionNo, Db.Connection, "admin", "");
            Assert.Equal(5000000, Balance("TXC15"));
            IPOData.ToModification(objBid, 150, 9500);
            // The modification is tried on the cancelled bid with a previous margin of 0. It is
            // refused, and the balance and status 3 stay as they were.
            objBid.PreviousMarginAmt = 0;
            objRefused = objBid.SaveTransaction(false, false, "1");
            Assert.Equal("Bid Modification not allowed for the transaction", objRefused.Messages[0]);
            Assert.Equal(5000000, Balance("TXC15"));
            Assert.Equal(3, Convert.ToInt32(Bid("TXMOD", 1000)["nBidStatus"]));
        }
        #endregion
    }
}
