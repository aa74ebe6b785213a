/*
 * Builds one client's IPO order book as a RestGenericResponse. It takes the client and group ids
 * and the filters from a dynamic request and passes them to IPOTransaction.GetOrderBook. It then
 * turns each row of the first returned table into an IPOOrderBook holding up to three IPOOrderBid
 * entries. Most optional columns are read only when present. Success, "No record found" and caught
 * exceptions are all reported through the response's status flag, with exceptions also written to
 * the error log.
 */
using System;
using System.Collections.Generic;
using System.Web.Configuration;
using DataRow = System.Data.DataRow;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.IPOBL
{
    public partial class IPODataFetcher
    {
      
        /// <summary>
        /// RequestData is late-bound, so a missing member is only found at run time. Because every
        /// read sits inside the try, such a miss ends in the catch block and returns a failed
        /// response.
        /// </summary>
        public static NetNetSL.RestGenericResponse FetchIPOOrderBook(dynamic RequestData, string strProductCode)
        {

            NetNetSL.RestGenericResponse objGenericResponse = new NetNetSL.RestGenericResponse();
            string UCC_DetailId = string.Empty, UCC_GroupId = string.Empty;
            try
            {
                // The status starts as false so that every path that does not finish mapping rows
                // leaves a failed response. That includes the empty-result paths and the catch
                // block.
                objGenericResponse.ResponseStatus = false;
                List<string> messages = new List<string>();
                List<string> messagelist = new List<string>();


                // Identity comes from objUserInfo when it is present. Otherwise product code "24"
                // reads UCCClientID and UCCGroupID, and every other code reads UserID and GroupID.
                if (RequestData.objUserInfo == null)
                {
                    if (strProductCode == "24")
                     {
                        UCC_DetailId = RequestData.UCCClientID;
                        UCC_GroupId = RequestData.UCCGroupID;
                    }
                    else
                    {
                        UCC_DetailId = RequestData.UserID;
                        UCC_GroupId = RequestData.GroupID;
                    }
                }
                else
                {
                    UCC_DetailId = RequestData.objUserInfo.UserId;
                    UCC_GroupId = RequestData.objUserInfo.GroupId;
                }
                string StartDate = RequestData.StartDate;
                string EndDate = RequestData.EndDate;
                // A null OfferType becomes an empty string, so the comparison below never sees
                // null.
                string OfferType = RequestData.OfferType == null ? string.Empty : RequestData.OfferType;
                // Only the exact text "FPO" maps to 2. "fpo", an empty value or any other type
                // maps to 1.
                int nOfferType = OfferType == "FPO" ? 2 : 1;

                string OfferName = RequestData.OfferName == null ? string.Empty : RequestData.OfferName;
                string IPOCode = RequestData.IPOCode;
                string Status = RequestData.Status;

                // Arguments are positional, so their order must match GetOrderBook's parameter
                // list. The client and group ids go in as the eighth and ninth arguments.
                GenericResponse objIPOOrderBookResp = IPOTransaction.GetOrderBook(GenericConfigManager.IPO_CONN_STRING, IPOCode, String.Empty, Status, StartDate, EndDate, String.Empty, UCC_DetailId, UCC_GroupId, nOfferType, "0", OfferName);

                // A null response, a failed status, a missing dataset or an empty table set all
                // give the same "No record found" message. A caller cannot tell a failed query
                // from an empty one.
                if (objIPOOrderBookResp!=null && objIPOOrderBookResp.ResponseStatus && objIPOOrderBookResp.ResponseDataset != null && objIPOOrderBookResp.ResponseDataset.Tables.Count > 0)
                {
                    List<IPOOrderBook> IPOOrderBookLst = new List<IPOOrderBook>();
                        
                    // Only the first table of the dataset is mapped; any further tables are
                    // ignored.
                    DataTable results = objIPOOrderBookResp.ResponseDataset.Tables[0];
                    if (results.Rows.Count > 0)
                    {
                        foreach (DataRow row in results.Rows)
                        {
                            IPOOrderBook IPOOrderBookobj = new IPOOrderBook();

                            // Each Contains check lets the query omit a column. A missing column
                            // leaves that property at its default, for example IPOCode stays
                            // unassigned.
                            if (row.Table.Columns.Contains("sIPOCode")) IPOOrderBookobj.IPOCode = row["sIPOCode"].ToString();
                            if (row.Table.Columns.Contains("sIPOName")) IPOOrderBookobj.OfferName = row["sIPOName"].ToString();
                            if (row.Table.Columns.Contains("sOfferType")) IPOOrderBookobj.OfferType = row["sOfferType"].ToString();
                            if (row.Table.Columns.Contains("sAppCategoryCode")) IPOOrderBookobj.AppCategoryCode = row["sAppCategoryCode"].ToString();
                            // TryParse sets TransactionNo to 0 when the value is DBNull (empty
                            // text) or not numeric. The 0 is still assigned.
                            if (row.Table.Columns.Contains("nTransactionNo")) { int TransactionNo = 0; int.TryParse(row["nTransactionNo"].ToString(),out TransactionNo); IPOOrderBookobj.TransactionNo = TransactionNo; }
                            if (row.Table.Columns.Contains("nApplicationNo")) IPOOrderBookobj.ApplicationNo = row["nApplicationNo"].ToString();
                            if (row.Table.Columns.Contains("sSeries")) IPOOrderBookobj.Series = row["sSeries"].ToString();
                            if (row.Table.Columns.Contains("sBidStatus")) IPOOrderBookobj.Status = row["sBidStatus"].ToString();
                            if (row.Table.Columns.Contains("dtBidDateTime")) IPOOrderBookobj.BidDateTime = row["dtBidDateTime"].ToString();
                            if (row.Table.Columns.Contains("sDPId")) IPOOrderBookobj.DPId = row["sDPId"].ToString();
                            if (row.Table.Columns.Contains("sBeneficiaryId")) IPOOrderBookobj.BeneficiaryId = row["sBeneficiaryId"].ToString();
                            if (row.Table.Columns.Contains("sPaymentMode")) IPOOrderBookobj.PaymentMode = row["sPaymentMode"].ToString();
                            if (row.Table.Columns.Contains("sUPIId")) IPOOrderBookobj.UPIId = row["sUPIId"].ToString();
                            if (row.Table.Columns.Contains("sASBABankCode")) IPOOrderBookobj.BankId = row["sASBABankCode"].ToString();
                            if (row.Table.Columns.Contains("sASBAAccountNumber")) IPOOrderBookobj.BankAccountNo = row["sASBAAccountNumber"].ToString();
                                                        
                            // The date and time columns are joined with a space before parsing. On
                            // success the value is stored as "yyyy/MM/dd HH:mm:ss"; on failure
                            // LastModifiedDateTime is left unset.
                            if (row.Table.Columns.Contains("LastModifiedDate"))
                            {
                                var sLastModified = row["LastModifiedDate"].ToString() + (row.Table.Columns.Contains("LastModifiedTime") ? " " + row["LastModifiedTime"].ToString() : "");
                                DateTime sLastModifiedDate;
                                if (DateTime.TryParse(sLastModified, out sLastModifiedDate))
                                    IPOOrderBookobj.LastModifiedDateTime = sLastModifiedDate.ToString("yyyy/MM/dd HH:mm:ss"); ;
                            }
                            if (row.Table.Columns.Contains("sErrorText1")) IPOOrderBookobj.RejectionReason = row["sErrorText1"].ToString();
                            // Unlike TransactionNo, AllocatedQty is only assigned when parsing
                            // succeeds, so a bad value leaves its default.
                            if (row.Table.Columns.Contains("nAllocatedQty")) { int sAllocatedQty=0; if(int.TryParse(row["nAllocatedQty"].ToString(),out sAllocatedQty)) IPOOrderBookobj.AllocatedQty = sAllocatedQty; }
                            // DBNull is skipped, but any other text must parse as a decimal in the
                            // current culture. A parse failure throws, and the whole list is lost
                            // in the catch block.
                            if (row.Table.Columns.Contains("nBestBidAmount") && row["nBestBidAmount"] != DBNull.Value) IPOOrderBookobj.BestBidAmount =decimal.Parse(row["nBestBidAmount"].ToString());
                            if (row.Table.Columns.Contains("nAmountToPay") && row["nAmountToPay"] != DBNull.Value) IPOOrderBookobj.AmountPayble =decimal.Parse(row["nAmountToPay"].ToString());
                            if (row.Table.Columns.Contains("nRefundAmount") && row["nRefundAmount"] != DBNull.Value) IPOOrderBookobj.RefundAmount =decimal.Parse(row["nRefundAmount"].ToString());
                            if (row.Table.Columns.Contains("sPaymentStatus")) IPOOrderBookobj.PaymentStatus = row["sPaymentStatus"].ToString();
                            // There is no DBNull check here. An empty or non-numeric lot size
                            // throws and sends the whole call to the catch block.
                            if (row.Table.Columns.Contains("nMarketLotBIDQty")) IPOOrderBookobj.LotSize = int.Parse(row["nMarketLotBIDQty"].ToString());
                            if (row.Table.Columns.Contains("sReferenceNo")) IPOOrderBookobj.ReferenceNO = Convert.ToString(row["sReferenceNo"]);
                            if (row.Table.Columns.Contains("ExchangeName")) IPOOrderBookobj.Exchange = Convert.ToString(row["ExchangeName"]);

                            // Bids is always set, so a row whose bid slots all fail their checks
                            // still has an empty list rather than null.
                            IPOOrderBookobj.Bids = new List<IPOOrderBid>();

                            // A bid slot is added only when both of its columns exist, both are
                            // non-empty, and quantity and price are both greater than zero. Slots
                            // are checked independently, so slot 2 can appear without slot 1.
                            if (row.Table.Columns.Contains("nQuantity1") && row.Table.Columns.Contains("nPrice1"))
                            {
                                if (!string.IsNullOrEmpty(row["nQuantity1"].ToString()) && !string.IsNullOrEmpty(row["nPrice1"].ToString()))
                                {
                                    if (int.Parse(row["nQuantity1"].ToString())> 0 && decimal.Parse(row["nPrice1"].ToString())> 0)
                                    {
                                        IPOOrderBid objBids = new IPOOrderBid();
                                        objBids.Quantity= int.Parse(row["nQuantity1"].ToString());
                                        objBids.Price =decimal.Parse(row["nPrice1"].ToString());
                                        // bCutOffIndicator1 and sBidId1 are read without a
                                        // Contains check, so they must exist whenever slot 1
                                        // qualifies. bool.Parse accepts only "True" or "False"
                                        // (any case, surrounding spaces allowed), and DBNull here
                                        // throws.
                                        objBids.CutOffFlag = bool.Parse(row["bCutOffIndicator1"].ToString());
                                        objBids.BidRefNo = row["sBidId1"].ToString();
                                        // Slot 1 reuses sErrorText1, the same column as the
                                        // order-level RejectionReason. Slots 2 and 3 read their
                                        // own error columns.
                                        objBids.RejectionReason = row.Table.Columns.Contains("sErrorText1") ? row["sErrorText1"].ToString() : "";
                                        // Each bid takes the order-level sBidStatus, so all bids
                                        // of a row share one status.
                                        objBids.Status = row.Table.Columns.Contains("sBidStatus") ? row["sBidStatus"].ToString() : "";
                                        if (!string.IsNullOrEmpty(Convert.ToString(row["nQuantity1"])) && !string.IsNullOrEmpty(Convert.ToString(row["nPrice1"])))
                                        {
                                            // Amount is quantity times price. For example, 10
                                            // shares at 95.50 gives an AmountPayble of 955.00.
                                            objBids.AmountPayble =  (decimal.Parse(row["nQuantity1"].ToString()) * decimal.Parse(row["nPrice1"].ToString()));
                                        }                                     
                                        IPOOrderBookobj.Bids.Add(objBids);                                                                              
                                    }                                    
                                }                                
                            }
                            // Slot 2 follows slot 1's rules and adds its bid after slot 1's, so
                            // Bids keeps slot order.
                            if (row.Table.Columns.Contains("nQuantity2") && row.Table.Columns.Contains("nPrice2"))
                            {
                                if (!string.IsNullOrEmpty(row["nQuantity2"].ToString()) && !string.IsNullOrEmpty(row["nPrice2"].ToString()))
                                {
                                    if (int.Parse(row["nQuantity2"].ToString()) > 0 && decimal.Parse(row["nPrice2"].ToString()) > 0)
                                    {
                                        IPOOrderBid objBids = new IPOOrderBid();
                                        objBids.Quantity = int.Parse(row["nQuantity2"].ToString());
                                        objBids.Price = decimal.Parse(row["nPrice2"].ToString());
                                        // bCutOffIndicator2 and sBidId2 must exist when slot 2
                                        // qualifies, as in slot 1.
                                        objBids.CutOffFlag = bool.Parse(row["bCutOffIndicator2"].ToString());
                                        objBids.BidRefNo = row["sBidId2"].ToString();
                                        objBids.RejectionReason = row.Table.Columns.Contains("sErrorText2") ? row["sErrorText2"].ToString() : "";
                                        objBids.Status = row.Table.Columns.Contains("sBidStatus") ? row["sBidStatus"].ToString() : "";
                                        if (!string.IsNullOrEmpty(Convert.ToString(row["nQuantity2"])) && !string.IsNullOrEmpty(Convert.ToString(row["nPrice2"])))
                                        {
                                            objBids.AmountPayble = (decimal.Parse(row["nQuantity2"].ToString()) * decimal.Parse(row["nPrice2"].ToString()));
                                        }
                                        IPOOrderBookobj.Bids.Add(objBids);
                                    }
                                }
                            }
                            // Slot 3 follows the same rules and is the last bid slot read from a
                            // row.
                            if (row.Table.Columns.Contains("nQuantity3") && row.Table.Columns.Contains("nPrice3"))
                            {
                                if (!string.IsNullOrEmpty(row["nQuantity3"].ToString()) && !string.IsNullOrEmpty(row["nPrice3"].ToString()))
                                {
                                    if (int.Parse(row["nQuantity3"].ToString()) > 0 && decimal.Parse(row["nPrice3"].ToString()) > 0)
                                    {
                                        IPOOrderBid objBids = new IPOOrderBid();
                                        objBids.Quantity = int.Parse(row["nQuantity3"].ToString());
                                        objBids.Price = decimal.Parse(row["nPrice3"].ToString());
                                        // bCutOffIndicator3 and sBidId3 must exist when slot 3
                                        // qualifies.
                                        objBids.CutOffFlag = bool.Parse(row["bCutOffIndicator3"].ToString());
                                        objBids.BidRefNo = row["sBidId3"].ToString();
                                        objBids.RejectionReason = row.Table.Columns.Contains("sErrorText3") ? row["sErrorText3"].ToString() : "";
                                        objBids.Status = row.Table.Columns.Contains("sBidStatus") ? row["sBidStatus"].ToString() : "";
                                        if (!string.IsNullOrEmpty(Convert.ToString(row["nQuantity3"])) && !string.IsNullOrEmpty(Convert.ToString(row["nPrice3"])))
                                        {
                                            objBids.AmountPayble = (decimal.Parse(row["nQuantity3"].ToString()) * decimal.Parse(row["nPrice3"].ToString()));
                                        }
                                        IPOOrderBookobj.Bids.Add(objBids);
                                    }
                                }
                            }

                            if (row.Table.Columns.Contains("upiStatusReason")) IPOOrderBookobj.upiStatusReason = row["upiStatusReason"].ToString();

                            // Only an nType of "2" gives "SME". A missing column or any other
                            // value gives "Mainboard".
                            IPOOrderBookobj.Type = row.Table.Columns.Contains("nType") && (Convert.ToString(row["nType"]) == "2") ? "SME" : "Mainboard";
                            // Only an nIPOType of "2" gives "Fixed". A missing column or any other
                            // value gives "Book Building".
                            IPOOrderBookobj.IssueType = row.Table.Columns.Contains("nIPOType") && (Convert.ToString(row["nIPOType"]) == "2") ? "Fixed" : "Book Building";

                            // A missing column, null or empty value all become an empty string.
                            // The same holds for ModifiedFrom.
                            IPOOrderBookobj.InitiatedFrom = row.Table.Columns.Contains("sInitiatedFrom") && !string.IsNullOrEmpty(Convert.ToString(row["sInitiatedFrom"])) ? row["sInitiatedFrom"].ToString() : "";
                            IPOOrderBookobj.ModifiedFrom = row.Table.Columns.Contains("sModifiedFrom") && !string.IsNullOrEmpty(Convert.ToString(row["sModifiedFrom"])) ? row["sModifiedFrom"].ToString() : "";
                            // ClientId and GroupId come from the row, not from the ids sent in the
                            // request.
                            IPOOrderBookobj.ClientId = row.Table.Columns.Contains("ClientId") ? row["ClientId"].ToString() : "";
                            IPOOrderBookobj.GroupId = row.Table.Columns.Contains("GroupId") ? row["GroupId"].ToString() : "";

                            // When nType is "2", a category of "Retail" is shown as "Individual
                            // Investor" and other names pass through. This reads nType without a
                            // Contains check, so a table with AppCategoryName but no nType column
                            // throws.
                            IPOOrderBookobj.AppCategoryName = row.Table.Columns.Contains("AppCategoryName") ? ((Convert.ToString(row["nType"])== "2") ? (row["AppCategoryName"].ToString()=="Retail" ? "Individual Investor": row["AppCategoryName"].ToString()) : row["AppCategoryName"].ToString()) : "";
                            IPOOrderBookLst.Add(IPOOrderBookobj);
                        }
                        // The guard above ensures the backend status is true here, so the response
                        // becomes successful.
                        objGenericResponse.ResponseStatus = objIPOOrderBookResp.ResponseStatus;
                        // The list is attached only after every row is mapped. An exception in any
                        // row therefore returns no partial list.
                        objGenericResponse.ResponseObject = IPOOrderBookLst;
                    }
                    else
                    {
                        // The dataset had a table but no rows. The message matches the one in the
                        // outer else, so callers see both cases the same way.
                        objGenericResponse.ResponseStatus = false;
                        objGenericResponse.Messages.Add("No record found");
                    }
                }
                else
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add("No record found");
                }
            }
            catch (Exception ex)
            {
                // No message is added here. The caller gets a failed status with no text, and the
                // exception detail goes only to the error log.
                objGenericResponse.ResponseString = string.Empty;
                objGenericResponse.ResponseStatus = false;
                ErrorLog.WriteLog("IPODataFetcher.cs", "FetchIPOOrderBook", ex.ToString());
            }
            // Every path reaches this single return with a non-null response object.
            return objGenericResponse;
        }
    }
}
