using System;
using System.Data;
using System.IO;
using System.Linq;
using LORVETRO.GenericBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// Offers and client types mapped through their jobs, bids placed through Transaction; clients, their DP accounts and
    /// funds (which no job of this layer makes) written straight in. Clients sit in group G1, the group of the offers' range R
    /// </summary>
    internal static class OrderData
    {
        public const string Group = "G1";

        /// <summary>An offer open today: lot 50 shares, retail band 90-95 with full margin, client type IND mapped</summary>
        public static void NewOffer(string strCode)
        {
            Assert.True(IPOData.NewIPO(strCode).AddUpdateIPO("").ResponseStatus);
            Assert.True(new FPOCategory(Db.Connection) { OfferCode = strCode, OfferCategory = 1, StartDate = DateTime.Today.AddDays(-1),
                EndDate = DateTime.Today.AddDays(5).AddHours(17), FloorPrice = 90, CapPrice = 95, MinAmt = 4500, MaxAmt = 200000, MaxBidQtyLots = 40,
                MinMarginFlag = "1", MinMargin = 100, DiscountFlag = "0", BidModification = 1, BidPriceModification = 1, BidQtyModification = 1,
                BidTypeManual = true, BidTypeCutOff = true, BidCancellation = 1, Mode = "A", Modifiedby = "admin" }.AddUpdateFPO(strCode).ResponseStatus);
            Assert.True(new ClientType(Db.Connection).SaveInstrTypeClientType(strCode, "IPO", "IND", "", 1, "", "", "A").ResponseStatus);
        }

        /// <summary>A registered client of group G1 with its default DP account and IPO funds (paise)</summary>
        public static void NewClient(string strClientId, string strPAN, long lPaise, string strMobile = "")
        {
            Db.Execute("INSERT INTO tblWAClientMaster (sLoginUserId, sLoginGroupId, sFName, sLName, sPAN, sClientTypeCode, nProductAllowed, sAddress1, sMobileNo, sEmail)"
                + $" VALUES ('{strClientId}', '{Group}', 'Meera', '{strClientId}', '{strPAN}', 'IND', 4, 'Fort, Mumbai', '{strMobile}', '{strClientId.ToLower()}@mail.in');"
                + $"INSERT INTO tblWAClientDPDetails SELECT nWAUserId, 'IN300126', '1{strPAN.Substring(5, 4)}0008', 1, 'HDFC DP' FROM tblWAClientMaster WHERE sLoginUserId = '{strClientId}';"
                + $"INSERT INTO tblPGTransaction (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTxnType) VALUES ('DEP', '{strClientId}', '{Group}', 7, {lPaise}, 'DEP')");
        }

        public static double Balance(string strClientId)
        {
            return new RMSComp.clsFundAllocation().ProductBalance(Db.Connection, strClientId, 7, Group);
        }

        /// <summary>The offer as the bid screens load it: master (first) and category details (second)</summary>
        public static IPO[] Offer(string strCode)
        {
            IPO objIPO = new IPO(Db.Connection);
            Assert.True(objIPO.GetIPOCommonDetails(strCode).ResponseStatus);
            IPO objSpIPO = new IPO(Db.Connection);
            Assert.True(objSpIPO.GetIPOBrokerSpecificDetails(strCode).ResponseStatus);
            return new[] { objIPO, objSpIPO };
        }

        /// <summary>Places an online bid of one line (lots of 50 shares at a price in rupees) for a registered client</summary>
        public static GenericResponse PlaceBid(string strCode, string strClientId, long lLots, double dblPrice)
        {
            Transaction objBid = new Transaction(Db.Connection) { IPOCode = strCode, BidMode = (int)IPOEnums.BidAction.Add, BidType = 1,
                PaymentMode = (int)IPOEnums.IPOPaymentMode.Online, BidEnteredByClientId = strClientId, BidEnteredByGroupId = Group };
            Assert.True(objBid.User.GetRegisteredClientDetails(strClientId, Group, Db.Connection, Db.Connection, "").ResponseStatus);
            objBid.User.DPId = objBid.User.BeneficiaryDetails.Rows[0]["sDPId"].ToString();
            objBid.User.BeneficiaryId = objBid.User.BeneficiaryDetails.Rows[0]["sClientBeneficiaryId"].ToString();
            objBid.User.IPOCategoryCode = 1;
            SetLine(objBid, lLots, dblPrice);
            return objBid.SaveTransaction(false, false, "1");
        }

        public static void SetLine(Transaction objBid, long lLots, double dblPrice)
        {
            objBid.Quantity1 = lLots * 50;
            objBid.Price1 = dblPrice * 100;
            objBid.PayableAmt1 = lLots * 50 * dblPrice;
            objBid.TotalBids = 1;
            objBid.BestBid = 1;
            objBid.BestBidAmount = objBid.MarginAmount = objBid.PayableAmount = objBid.BidAmount = lLots * 50 * dblPrice * 100;
        }

        /// <summary>A bulk bid file of registered clients: "client,category,application type,lots,price" a row</summary>
        public static DataTable BulkFile(params string[] arrRows)
        {
            DataTable dtFile = new DataTable();
            foreach (string strColumn in new[] { "GroupID", "ClientID", "DPID", "BeneficiaryId", "ClientType", "ClientName", "PAN", "Address", "Broker",
                "SubBroker", "ExApplnNo", "IPOCategory", "ApplnType", "Bid1Lots", "Bid2Lots", "Bid3Lots", "Bid1Price", "Bid2Price", "Bid3Price", "ChequeNo",
                "ChequeDate", "BankId", "MICRNo", "MappingType", "ASBALocationCode", "ASBABANKCode", "ASBABANKBranch", "AccountNumber" })
                dtFile.Columns.Add(strColumn);
            foreach (string strRow in arrRows)
            {
                string[] arrFields = strRow.Split(',');
                DataRow dr = dtFile.NewRow();
                foreach (DataColumn dc in dtFile.Columns)
                    dr[dc] = string.Empty;
                dr["GroupID"] = Group;
                dr["ClientID"] = arrFields[0];
                dr["IPOCategory"] = arrFields[1];
                dr["ApplnType"] = arrFields[2];
                dr["Bid1Lots"] = arrFields[3];
                dr["Bid1Price"] = arrFields[4];
                dtFile.Rows.Add(dr);
            }
            return dtFile;
        }

        /// <summary>The screen's look-ups that the bulk check reads: the offer's banks and categories, the DPs and client types</summary>
        public static DataSet Lookups(IPO objIPO)
        {
            DataSet dsLookups = new DataSet();
            DataTable dtBanks = objIPO.Bank.Copy();
            dtBanks.TableName = "BankList";
            dsLookups.Tables.Add(dtBanks);
            DataTable dtDPs = new DataTable("DPList");
            dtDPs.Columns.Add("sDPId");
            dtDPs.Rows.Add("IN300126");
            dsLookups.Tables.Add(dtDPs);
            DataTable dtTypes = new DataTable("ClientType");
            dtTypes.Columns.Add("sClientTypeCode");
            dtTypes.Rows.Add("IND");
            dsLookups.Tables.Add(dtTypes);
            DataTable dtCategories = new IPODetails(Db.Connection).GetIPODetails(objIPO.IPOCode).ResponseDataset.Tables[0].Copy();
            dtCategories.TableName = "AppCategry";
            dsLookups.Tables.Add(dtCategories);
            return dsLookups;
        }
    }

    public class OrderTests
    {
    }
}
