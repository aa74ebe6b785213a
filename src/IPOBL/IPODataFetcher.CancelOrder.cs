/*
 * Cancels an IPO application by logging a delete against its transaction, then either marking the
 * cancel locally or sending a cancel bid to the exchange gateway first. The logging call returns a
 * dataset whose first table holds the success flag and message, second table holds one row per
 * bid, and third holds the exchange code. When the stored bid id is empty or zero, only the local
 * cancel status is updated. Otherwise the client's registration details are loaded, a bid request
 * is built from the bid rows, and the gateway is authenticated, checked for exchange connectivity
 * and sent the request, with the local status updated only if the exchange accepts.
 */
using System;
using System.Data;

namespace LORVETRO.IPOBL
{
   
    public partial class IPODataFetcher
    {
        public static NetNetSL.RestGenericResponse CancelPOOrder(dynamic queryParameters)
        {
            NetNetSL.RestGenericResponse restGenericResponse = new NetNetSL.RestGenericResponse();
            try
            {
                string token = string.Empty;
                string userId = string.Empty;
                string groupId = string.Empty;

                int transNo;
                int revisionNo;

                string strPlaceBidRequest = string.Empty;
                string strToken = string.Empty;
                string exchangeStatus = string.Empty;

                IPOResponse iPOResponse = new IPOResponse();
                IPOCancelResponse iPOCancelResponse = new IPOCancelResponse();

                bool status = false;
                DataTable objApplyResult;

                string success = string.Empty;
                string strMessage = string.Empty;
                
                // A missing ReqProduct becomes an empty string; it is passed through to every
                // local cancel-status update.
                string reqProduct = queryParameters.ReqProduct != null ? Convert.ToString(queryParameters.ReqProduct) : "";
                token = queryParameters.strOCToken;
                // Without user info, userId and groupId stay empty and are still used for logging
                // and client lookup.
                if (queryParameters.objUserInfo != null)
                {
                    userId = queryParameters.objUserInfo.UserId;
                    groupId = queryParameters.objUserInfo.GroupId;
                }
                transNo = queryParameters.Request.TransactionNo;
                object requestBids = queryParameters.Request.Bids;

                // Reading the result below assumes at least one row in table 0 and, when nSuccess
                // is 1, at least one row in table 1.
                LORVETRO.GenericBL.GenericResponse objIPOApplyTransaction = Transaction.WriteDeleteTransactionLogs(transNo, userId, groupId, LORVETRO.GenericBL.GenericConfigManager.IPO_CONN_STRING);

                // With no dataset, success stays empty, so every "1" check below fails and the
                // final else returns an empty message.
                if (objIPOApplyTransaction.ResponseDataset != null)
                {
                    objApplyResult = objIPOApplyTransaction.ResponseDataset.Tables[0];
                    success = Convert.ToString(objIPOApplyTransaction.ResponseDataset.Tables[0].Rows[0]["nSuccess"]);
                    strMessage = Convert.ToString(objIPOApplyTransaction.ResponseDataset.Tables[0].Rows[0]["sMessage"]);
                }
                // The empty-string test runs first so that Convert.ToInt64 is never reached on an
                // empty bid id; for example sBidId "0" takes this branch and "12345" takes the
                // next.
                if (success == "1" && (string.IsNullOrEmpty(Convert.ToString(objIPOApplyTransaction.ResponseDataset.Tables[1].Rows[0]["sBidId"])) || Convert.ToInt64(objIPOApplyTransaction.ResponseDataset.Tables[1].Rows[0]["sBidId"]) == 0))
                {
                    // No exchange-side bid exists, so only the local transaction is marked
                    // cancelled, using the revision number from the first bid row.
                    Transaction.UpdateCancelTransactionStatus(transNo, Convert.ToInt32(objIPOApplyTransaction.ResponseDataset.Tables[1].Rows[0]["nRevisionNo"]),LORVETRO.GenericBL.GenericConfigManager.IPO_CONN_STRING, reqProduct);
                    restGenericResponse.ResponseStatus = true;
                }
                else if (success == "1" && Convert.ToInt64(objIPOApplyTransaction.ResponseDataset.Tables[1].Rows[0]["sBidId"]) > 0)
                {
                    string bidId = string.Empty;
                    DataTable objIPODetails = objIPOApplyTransaction.ResponseDataset.Tables[1];
                    // Only the first bid row supplies the bid id used to choose between local-only
                    // and exchange cancellation.
                    if (objIPODetails.Rows.Count > 0)
                        bidId = Convert.ToString(objIPODetails.Rows[0]["sBidId"]);
                    Transaction objIPOTran = new Transaction(LORVETRO.GenericBL.GenericConfigManager.IPO_CONN_STRING);
                    // Loads the client's NSE/BSE codes and PAN into objIPOTran.User, which the
                    // request fields below read.
                    objIPOTran.User.GetRegisteredClientDetails(userId, groupId, LORVETRO.GenericBL.GenericConfigManager.ODIN_CONN_STRING, LORVETRO.GenericBL.GenericConfigManager.IPO_CONN_STRING, Convert.ToString(objIPODetails.Rows[0]["sClientTypeCode"]));
                    // An empty bid id here means the row set was empty, so the cancel is recorded
                    // locally and the stored message is returned.
                    if (string.IsNullOrEmpty(bidId))
                    {
                        revisionNo = Convert.ToInt32(objIPODetails.Rows[0]["nRevisionNo"]);
                        Transaction.UpdateCancelTransactionStatus(transNo, revisionNo, LORVETRO.GenericBL.GenericConfigManager.IPO_CONN_STRING, reqProduct);
                        restGenericResponse.ResponseObject = null;
                        restGenericResponse.ResponseStatus = true;
                        restGenericResponse.Messages.Add(strMessage);
                    }
                    else if (objIPODetails.Rows.Count > 0)
                    {
                        #region"Place Bid with IPO-RestAPI"
                        IPOExchangeRequestParametersJSON objPlaceBidRequest = new IPOExchangeRequestParametersJSON();
                        // Any exchange id other than the NSE enum value is sent as BSE, and the
                        // category code is taken from the matching exchange.
                        objPlaceBidRequest.exchange = (Convert.ToInt32(objIPODetails.Rows[0]["nExchange"]) == (int)LORVETRO.GenericBL.enExchangeID.NSE) ? "NSE" : "BSE";
                        objPlaceBidRequest.symbol = Convert.ToString(objIPOApplyTransaction.ResponseDataset.Tables[2].Rows[0]["sExchangeCode"]);
                        objPlaceBidRequest.clientName = userId;
                        objPlaceBidRequest.category = (Convert.ToInt32(objIPODetails.Rows[0]["nExchange"]) == (int)LORVETRO.GenericBL.enExchangeID.NSE) ? objIPOTran.User.NSECode : objIPOTran.User.BSECode;
                        // The action code depends on the exchange: "D" for BSE, "C" for NSE; the
                        // same codes are repeated on each bid below.
                        objPlaceBidRequest.action = objPlaceBidRequest.exchange == "BSE" ? "D" : "C";
                        objPlaceBidRequest.applicationno = Convert.ToString(objIPODetails.Rows[0]["nApplicationNo"]);
                        // A DP id containing "IN" is treated as NSDL; anything else, including an
                        // empty id, is treated as CDSL.
                        objPlaceBidRequest.depository = Convert.ToString(objIPODetails.Rows[0]["sDPId"]).Contains("IN") ? FT.Constant.Constants.C_S_NSDL : FT.Constant.Constants.C_S_CDSL;
                        objPlaceBidRequest.dpId = Convert.ToString(objIPODetails.Rows[0]["sDPId"]);
                        objPlaceBidRequest.clientBenId = Convert.ToString(objIPODetails.Rows[0]["sBeneficiaryId"]);
                        objPlaceBidRequest.pan = objIPOTran.User.PAN;
                        // Payment mode 4 maps to UPI and carries the stored UPI id; every other
                        // mode is sent as ASBA with an empty UPI field.
                        objPlaceBidRequest.paymentmode = Convert.ToString(objIPODetails.Rows[0]["nPaymentMode"]) == "4" ? "UPI" : "ASBA";
                        objPlaceBidRequest.upi = Convert.ToString(objIPODetails.Rows[0]["nPaymentMode"]) == "4" ? Convert.ToString(objIPODetails.Rows[0]["sUPIId"]) : "";
                        objPlaceBidRequest.bankcode = Convert.ToString(objIPODetails.Rows[0]["nPaymentMode"]) == "1" ? "": "";
                        objPlaceBidRequest.locationCode = Convert.ToString(objIPODetails.Rows[0]["nPaymentMode"]) == "1" ? "" : "";
                        
                        objPlaceBidRequest.accountNo = Convert.ToString(objIPODetails.Rows[0]["nPaymentMode"]) == "1" ? "" : "";
                        objPlaceBidRequest.ifsccode = "";
                        objPlaceBidRequest.allotmentMode = "demat";
                        // The timestamp uses the server's local time in the current culture's
                        // default format.
                        objPlaceBidRequest.timestamp = DateTime.Now.ToString();
                        objPlaceBidRequest.subBrokerCode = "";
                        // The transaction number is echoed as the reference number so the gateway
                        // request can be matched to this cancel.
                        objPlaceBidRequest.referenceno = Convert.ToString(transNo);
                        revisionNo = Convert.ToInt32(objIPODetails.Rows[0]["nRevisionNo"]);
                        objPlaceBidRequest.bids = new System.Collections.ArrayList();
                        // Each bid row becomes one bid entry; on BSE the entries get 1-based
                        // sequence strings, so three rows give "1", "2", "3", while NSE entries
                        // get an empty sequence.
                        for (int intBid = 0; intBid < objIPODetails.Rows.Count; intBid++)
                        {
                            Bids objBid = new Bids(objIPODetails.Rows[intBid]["sBidId"], Convert.ToInt32(objIPODetails.Rows[intBid]["nQuantity"]), objIPODetails.Rows[intBid]["nPrice"], Convert.ToString(objIPODetails.Rows[intBid]["sBidCutOffFlag"]) == "Y", (objPlaceBidRequest.exchange == "BSE") ? Convert.ToString(intBid + 1) : "", (objPlaceBidRequest.exchange == "BSE") ? "D" : "C", "EQ");
                            objPlaceBidRequest.bids.Add(objBid);
                        }

                        strPlaceBidRequest = Newtonsoft.Json.JsonConvert.SerializeObject(objPlaceBidRequest);
                        // Authentication yields the token that the later calls need; the && skips
                        // the status call when authentication fails.
                        status = IPOCommonMethods.SendRequestToNodeRestAPI("authenticate", "", 0, out iPOResponse, out strToken, "");
                        status = status && IPOCommonMethods.SendRequestToNodeRestAPI("getexchangestatus", "", 0, out iPOResponse, out exchangeStatus, strToken);
                        if (status)
                        {
                            // Status codes are matched as the messages state: "0" means neither
                            // exchange is up, "3" means NSE is down and "1" means BSE is down,
                            // each rejecting only bids for the affected exchange.
                            if (exchangeStatus == "0")
                            {
                                restGenericResponse.ResponseStatus = false;
                                restGenericResponse.Messages.Add("NSE and BSE both exchanges not connected.");
                                return restGenericResponse;
                            }
                            else if (exchangeStatus == "3" && objPlaceBidRequest.exchange == "NSE")
                            {
                                restGenericResponse.ResponseStatus = false;
                                restGenericResponse.Messages.Add("NSE not connected.");
                                return restGenericResponse;
                            }
                            else if (exchangeStatus == "1" && objPlaceBidRequest.exchange == "BSE")
                            {
                                restGenericResponse.ResponseStatus = false;
                                restGenericResponse.Messages.Add("BSE not connected.");
                                return restGenericResponse;
                            }
                            // The exchangeStatus variable is reused as the out value here and is
                            // not read afterwards; only iPOResponse decides the outcome.
                            status = IPOCommonMethods.SendRequestToNodeRestAPI("bidEntry", strPlaceBidRequest, -1, out iPOResponse, out exchangeStatus, strToken);
                            if (iPOResponse.Status)
                            {
                                // The local record is marked cancelled only after the exchange
                                // accepts, so a rejected cancel leaves the stored application
                                // unchanged.
                                Transaction.UpdateCancelTransactionStatus(transNo, revisionNo, LORVETRO.GenericBL.GenericConfigManager.IPO_CONN_STRING, reqProduct);
                            }
                            iPOCancelResponse.Status = iPOResponse.Status;
                            iPOCancelResponse.RejectionReason = iPOResponse.RejectionReason;
                            iPOCancelResponse.bids = new System.Collections.ArrayList();
                            // On success the per-bid result list mirrors the local bid rows, each
                            // with a 1-based index and an empty reason.
                            if (iPOResponse.Status)
                            {
                                for (int i = 0; i < objIPODetails.Rows.Count; i++)
                                {
                                    CancelResponseObject responseObject = new CancelResponseObject(iPOResponse.Status, i + 1, objIPODetails.Rows[i]["sBidId"], !iPOResponse.Status ? iPOResponse.RejectionReason : "");
                                    iPOCancelResponse.bids.Add(responseObject);
                                }
                            }
                            else
                            {
                                // On rejection the list follows the count of bids returned by the
                                // gateway, pairing each with the local bid id at the same position
                                // and the overall rejection reason.
                                for (int i = 0; i < iPOResponse.bids.Count; i++)
                                {
                                    CancelResponseObject responseObject = new CancelResponseObject(iPOResponse.Status, i + 1, objIPODetails.Rows[i]["sBidId"], !iPOResponse.Status ? iPOResponse.RejectionReason : "");
                                    iPOCancelResponse.bids.Add(responseObject);
                                }
                            }
                            restGenericResponse.ResponseObject = iPOCancelResponse;
                            // The overall status mirrors the exchange's answer, and the
                            // ResponseObject carries the per-bid detail.
                            restGenericResponse.ResponseStatus = iPOResponse.Status;

                        }
                        else
                        {
                             // Reached when authentication or the exchange-status call fails.
                             restGenericResponse.ResponseStatus = false;
                            restGenericResponse.Messages.Add("The exchanges are not connected.");
                            return restGenericResponse;
                        }
                        #endregion
                    }
                    else
                    {
                        // Reached when a positive bid id was read but the bid table has no rows to
                        // build a request from.
                        restGenericResponse.ResponseObject = null;
                        restGenericResponse.ResponseStatus = false;
                        restGenericResponse.Messages.Add(strMessage);
                    }
                }
                else
                {
                    // The delete log did not report success, so its message, or an empty one, is
                    // returned.
                    restGenericResponse.ResponseObject = null;
                    restGenericResponse.ResponseStatus = false;
                    restGenericResponse.Messages.Add(strMessage);
                }
               
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; the caller receives the response with
                // whatever fields were set before the failure.
                LORVETRO.GenericBL.ErrorLog.WriteLog("IPODataFetcher", "CancelPOOrder", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return restGenericResponse;
        }
    }
}
