// Stand-in for the IPO exchange gateway (the "Node REST API" at ConfigManager.IPO_EXCHANGE_GATEWAY_URL), which can't be had here.
// A small HTTP server (HttpListener on 127.0.0.1) answering the calls that IPOCommonMethods.SendRequestToNodeRestAPI makes:
// authenticate (a token for the tenant id and auth key of the host's appSettings only), getexchangestatus, bidEntry (keeps the
// bids with their bid reference numbers; a cancel removes them), upidpstatus (the DP and UPI statuses of the bids that it holds),
// getApplicationNo (the next application number) and getipomaster/NSE and /BSE (the offers of the files that the host gives it).
// Started once a process by Gateway.Start(url, offersFile); each call of Start may add an offers file.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ExchangeGateway
{
    /// <summary>
    /// The exchange gateway stand-in: the HTTP server, its tokens, offers, bids and application numbers
    /// </summary>
    public static class Gateway
    {
        #region "State"
        private static readonly object objLock = new object();
        private static HttpListener objListener;
        private static string strTenantId = string.Empty;
        private static string strTenantAuthKey = string.Empty;
        private static readonly List<string> lstOfferFiles = new List<string>();
        private static readonly HashSet<string> setTokens = new HashSet<string>();
        private static readonly Dictionary<string, bool> dictConnected = new Dictionary<string, bool> { { "NSE", true }, { "BSE", true } };
        private static readonly Dictionary<string, Application> dictApplications = new Dictionary<string, Application>();
        private static long lNextBidRefNo = 100000000L + (long)(DateTime.UtcNow - new DateTime(2026, 1, 1)).TotalSeconds * 10;
        private static int nNextApplicationNo = 800000000 + (int)((DateTime.UtcNow - new DateTime(2026, 1, 1)).TotalSeconds * 10 % 1000000000);
        #endregion

        #region "Public"
        /// <summary>
        /// Starts the gateway on the URL (e.g. http://127.0.0.1:5081/) once a process; the tenant id and auth key are the host's
        /// appSettings IPO_EXCHANGE_TENANTID and IPO_EXCHANGE_TENANTAUTHKEY. An offers file (JSON: {"NSE":[...],"BSE":[...]}, read at
        /// each getipomaster call) is added to the files that the gateway lists its offers from.
        /// </summary>
        public static void Start(string strUrl, string strOffersFile)
        {
            lock (objLock)
            {
                if (!string.IsNullOrEmpty(strOffersFile) && !lstOfferFiles.Contains(Path.GetFullPath(strOffersFile)))
                    lstOfferFiles.Add(Path.GetFullPath(strOffersFile));
                if (objListener != null)
                    return;
                strTenantId = ConfigurationManager.AppSettings["IPO_EXCHANGE_TENANTID"] ?? string.Empty;
                strTenantAuthKey = ConfigurationManager.AppSettings["IPO_EXCHANGE_TENANTAUTHKEY"] ?? string.Empty;
                objListener = new HttpListener();
                objListener.Prefixes.Add(strUrl.EndsWith("/") ? strUrl : strUrl + "/");
                objListener.Start();
                Thread objThread = new Thread(Listen) { IsBackground = true, Name = "ExchangeGateway" };
                objThread.Start();
            }
        }

        /// <summary>
        /// Logs the gateway in to an exchange (NSE or BSE) or out of it; getexchangestatus and bidEntry follow it
        /// </summary>
        public static void SetConnected(string strExchange, bool bConnected)
        {
            lock (objLock)
                dictConnected[strExchange.ToUpper()] = bConnected;
        }
        #endregion

        #region "Server"
        private static void Listen()
        {
            while (objListener.IsListening)
            {
                HttpListenerContext objContext;
                try
                {
                    objContext = objListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(objContext));
            }
        }

        private static void Serve(HttpListenerContext objContext)
        {
            int nStatusCode = 200;
            string strAnswer;
            try
            {
                string strBody;
                using (StreamReader sr = new StreamReader(objContext.Request.InputStream, Encoding.UTF8))
                    strBody = sr.ReadToEnd();
                string strMethod = objContext.Request.Url.AbsolutePath.Trim('/');
                string strToken = (objContext.Request.Headers["Authorization"] ?? string.Empty).Trim();
                if (strToken.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                    strToken = strToken.Substring(6).Trim();
                JObject objParameters = string.IsNullOrWhiteSpace(strBody) ? new JObject() : (JObject.Parse(strBody)["parameters"] as JObject ?? new JObject());
                lock (objLock)
                    strAnswer = Answer(strMethod, strToken, objParameters, ref nStatusCode);
            }
            catch (Exception ex)
            {
                nStatusCode = 400;
                strAnswer = JsonConvert.SerializeObject(new { status = false, errorCode = "Bad request: " + ex.Message });
            }
            byte[] arrAnswer = Encoding.UTF8.GetBytes(strAnswer);
            objContext.Response.StatusCode = nStatusCode;
            objContext.Response.ContentType = "application/json";
            objContext.Response.ContentLength64 = arrAnswer.Length;
            objContext.Response.OutputStream.Write(arrAnswer, 0, arrAnswer.Length);
            objContext.Response.OutputStream.Close();
        }

        private static string Answer(string strMethod, string strToken, JObject objParameters, ref int nStatusCode)
        {
            if (strMethod == "authenticate")
                return Authenticate(objParameters);
            bool bKnown = strMethod == "getexchangestatus" || strMethod == "bidEntry" || strMethod == "upidpstatus" || strMethod == "getApplicationNo"
                || strMethod.StartsWith("getipomaster/");
            if (!bKnown)
            {
                nStatusCode = 404;
                return JsonConvert.SerializeObject(new { status = false, errorCode = "Unknown method " + strMethod });
            }
            if (!setTokens.Contains(strToken))
                return Refuse(strMethod, "Invalid or missing token");
            JObject objData = objParameters["jData"] as JObject ?? new JObject();
            if (strMethod == "getexchangestatus")
                return JsonConvert.SerializeObject(new { Status = true, result = new { exchangeStatus = ExchangeStatus() } });
            if (strMethod == "bidEntry")
                return BidEntry(objData);
            if (strMethod == "upidpstatus")
                return UPIDPStatus(objData);
            if (strMethod == "getApplicationNo")
                return NextApplicationNo(objData);
            return OfferMaster(strMethod.Substring("getipomaster/".Length).ToUpper());
        }

        private static string Refuse(string strMethod, string strReason)
        {
            if (strMethod == "getexchangestatus" || strMethod == "authenticate")
                return JsonConvert.SerializeObject(new { Status = false, result = (object)null, errorCode = strReason });
            if (strMethod == "bidEntry")
                return JsonConvert.SerializeObject(new { status = "failed", reason = strReason, errorCode = strReason, bids = new object[0] });
            return JsonConvert.SerializeObject(new { status = false, errorCode = strReason });
        }
        #endregion

        #region "Methods"
        private static string Authenticate(JObject objParameters)
        {
            string strKey = Text(objParameters, "TenantAuthKey");
            string strId = Text(objParameters, "jtenantid");
            if (strTenantId.Length == 0 || strId != strTenantId || strKey != strTenantAuthKey)
                return Refuse("authenticate", "Invalid tenant id or auth key");
            string strToken = Guid.NewGuid().ToString("N");
            setTokens.Add(strToken);
            return JsonConvert.SerializeObject(new { Status = true, result = new { jTenantToken = strToken } });
        }

        // 0 no exchange logged in, 1 only NSE, 3 only BSE, 4 both
        private static string ExchangeStatus()
        {
            bool bNSE = dictConnected["NSE"], bBSE = dictConnected["BSE"];
            return bNSE && bBSE ? "4" : bNSE ? "1" : bBSE ? "3" : "0";
        }

        private static string OfferMaster(string strExchange)
        {
            if (strExchange != "NSE" && strExchange != "BSE")
                return JsonConvert.SerializeObject(new { status = false, errorCode = "Unknown exchange " + strExchange });
            JArray arrOffers = new JArray();
            foreach (string strFile in lstOfferFiles.Where(File.Exists))
            {
                JArray arrFile = JObject.Parse(File.ReadAllText(strFile))[strExchange] as JArray;
                if (arrFile != null)
                    foreach (JToken objOffer in arrFile)
                        arrOffers.Add(objOffer);
            }
            return JsonConvert.SerializeObject(new { status = true, result = arrOffers });
        }

        private static string NextApplicationNo(JObject objData)
        {
            string strExchange = Text(objData, "exchange").ToUpper();
            if (strExchange != "NSE" && strExchange != "BSE")
                return Refuse("getApplicationNo", "Invalid exchange");
            do
                nNextApplicationNo++;
            while (dictApplications.Values.Any(a => a.ApplicationNo == nNextApplicationNo.ToString()));
            return JsonConvert.SerializeObject(new { status = true, result = nNextApplicationNo.ToString() });
        }

        private static string BidEntry(JObject objData)
        {
            string strExchange = Text(objData, "exchange").ToUpper();
            string strAction = Text(objData, "action").ToUpper();
            string strSymbol = Text(objData, "symbol");
            string strApplicationNo = Text(objData, "applicationno");
            string strReferenceNo = Text(objData, "referenceno");
            JArray arrBids = Value(objData, "bids") as JArray ?? new JArray();
            long lApplicationNo;
            string strError = null;
            if (strExchange != "NSE" && strExchange != "BSE")
                strError = "Invalid exchange";
            else if (!dictConnected[strExchange])
                strError = strExchange + " not connected";
            else if (strSymbol.Length == 0)
                strError = "Symbol is required";
            else if (!long.TryParse(strApplicationNo, out lApplicationNo) || lApplicationNo <= 0)
                strError = "Invalid application number";
            else if (arrBids.Count == 0)
                strError = "No bid in the application";
            string strKey = strExchange + "|" + strSymbol + "|" + strApplicationNo;
            Application objApplication = null;
            if (strError == null)
            {
                dictApplications.TryGetValue(strKey, out objApplication);
                if (strAction == "N" && objApplication != null)
                    strError = "Duplicate application number";
                else if (strAction != "N" && objApplication == null)
                    strError = "Application not found";
                else if (strAction == "N" && !Regex.IsMatch(Text(objData, "pan"), "^[A-Z]{5}[0-9]{4}[A-Z]$"))
                    strError = "Invalid PAN";
                else if (strAction == "N" && Text(objData, "paymentmode").ToUpper() == "UPI" && !Regex.IsMatch(Text(objData, "upi"), @"^[\w.\-]+@[A-Za-z]+$"))
                    strError = "Invalid UPI id";
                else if (strAction != "N" && strAction != "M" && strAction != "C" && strAction != "D")
                    strError = "Invalid action " + strAction;
            }
            if (strError != null)
                return JsonConvert.SerializeObject(new
                {
                    status = "failed", applicationno = strApplicationNo, referenceNumber = strReferenceNo, timestamp = Now(), reason = strError,
                    errorCode = strError, bids = new object[0]
                });

            if (objApplication == null)
            {
                objApplication = new Application
                {
                    ApplicationNo = strApplicationNo, Pan = Text(objData, "pan"), DPId = Text(objData, "dpId"), ClientBenId = Text(objData, "clientBenId"),
                    PaymentMode = Text(objData, "paymentmode").ToUpper(), UPI = Text(objData, "upi"), AccountNo = Text(objData, "accountNo")
                };
            }
            List<JObject> lstBidAnswers = new List<JObject>();
            bool bCancel = strAction == "C" || strAction == "D";
            foreach (JObject objBid in arrBids.OfType<JObject>())
                lstBidAnswers.Add(bCancel ? CancelBid(objApplication, objBid) : EnterBid(objApplication, objBid));
            if (objApplication.Bids.Count == 0)
                dictApplications.Remove(strKey);
            else
                dictApplications[strKey] = objApplication;

            bool bAnySuccess = lstBidAnswers.Any(b => (string)b["status"] == "success");
            return JsonConvert.SerializeObject(new
            {
                status = bAnySuccess ? "success" : "failed", applicationno = strApplicationNo, referenceNumber = strReferenceNo, timestamp = Now(),
                messageCode = bAnySuccess ? "0" : "1", reason = bAnySuccess ? "" : "No bid accepted", dpVerStatusFlag = bCancel ? "" : "PENDING",
                dpVerReason = "", upiStatusReason = "", upiAmtBlocked = (string)null, upiPaymentStatusFlag = "", bids = lstBidAnswers
            });
        }

        // A new bid (no bid id, or 0) gets the next bid reference number; a bid id that the application holds is modified
        private static JObject EnterBid(Application objApplication, JObject objBid)
        {
            string strBidId = Text(objBid, "bidid");
            int nQuantity = (int)Number(objBid, "quantity");
            decimal dRate = Number(objBid, "rate");
            bool bCutOff = Text(objBid, "cuttoffflag").ToLower() == "true" || Text(objBid, "cuttoffflag") == "1";
            string strReason = nQuantity <= 0 ? "Invalid quantity" : (dRate <= 0 && !bCutOff) ? "Invalid rate" : null;
            Bid objHeld = null;
            if (strReason == null && strBidId.Length > 0 && strBidId != "0")
            {
                objHeld = objApplication.Bids.FirstOrDefault(b => b.BidRefNo.ToString() == strBidId);
                if (objHeld == null)
                    strReason = "Bid not found";
            }
            if (strReason == null)
            {
                if (objHeld == null)
                {
                    objHeld = new Bid { BidRefNo = ++lNextBidRefNo };
                    objApplication.Bids.Add(objHeld);
                }
                objHeld.Quantity = nQuantity;
                objHeld.Rate = dRate;
                objHeld.CutOff = bCutOff;
            }
            return JObject.FromObject(new
            {
                status = strReason == null ? "success" : "failed", quantity = nQuantity, cuttoffflag = bCutOff, rate = dRate,
                bidid = strReason == null ? objHeld.BidRefNo.ToString() : strBidId, reason = strReason ?? ""
            });
        }

        private static JObject CancelBid(Application objApplication, JObject objBid)
        {
            string strBidId = Text(objBid, "bidid");
            Bid objHeld = objApplication.Bids.FirstOrDefault(b => b.BidRefNo.ToString() == strBidId);
            if (objHeld != null)
                objApplication.Bids.Remove(objHeld);
            return JObject.FromObject(new
            {
                status = objHeld != null ? "success" : "failed", quantity = objHeld != null ? objHeld.Quantity : 0, cuttoffflag = objHeld != null && objHeld.CutOff,
                rate = objHeld != null ? objHeld.Rate : 0, bidid = strBidId, reason = objHeld != null ? "" : "Bid not found"
            });
        }

        // The depository verifies the demat account (NSDL: IN + 6 digits and an 8-digit client id; CDSL: 8 + 8 digits); the sponsor
        // bank blocks the amount of a UPI application (the largest of its bids) on its mandate
        private static string UPIDPStatus(JObject objData)
        {
            string strExchange = Text(objData, "exchange").ToUpper();
            string strSymbol = Text(objData, "pstrnScripwisePayStatus");
            JArray arrApplications = Value(objData, "parrnUserAccounts") as JArray ?? new JArray();
            JArray arrRows = new JArray();
            foreach (JToken objNo in arrApplications)
            {
                Application objApplication;
                if (!dictApplications.TryGetValue(strExchange + "|" + strSymbol + "|" + objNo.ToString(), out objApplication))
                {
                    arrRows.Add(JObject.FromObject(new { sScripid = strSymbol, nApplicationNo = objNo.ToString(), sErrorcode = "1", sMessage = "Application not found" }));
                    continue;
                }
                bool bNSDL = objApplication.DPId.ToUpper().StartsWith("IN");
                bool bDPValid = bNSDL ? Regex.IsMatch(objApplication.DPId, "^IN[0-9]{6}$", RegexOptions.IgnoreCase) && Regex.IsMatch(objApplication.ClientBenId, "^[0-9]{8}$")
                                      : Regex.IsMatch(objApplication.DPId, "^[0-9]{8}$") && Regex.IsMatch(objApplication.ClientBenId, "^[0-9]{8}$");
                bool bUPI = objApplication.PaymentMode == "UPI";
                decimal dBlocked = objApplication.Bids.Max(b => b.Quantity * b.Rate);
                arrRows.Add(JObject.FromObject(new
                {
                    sScripid = strSymbol, nApplicationNo = objApplication.ApplicationNo, sPanNo = objApplication.Pan, SDepository = bNSDL ? "NSDL" : "CDSL",
                    sDpid = objApplication.DPId, sClientbenfid = objApplication.ClientBenId, sAccountnumber_upiid = bUPI ? objApplication.UPI : objApplication.AccountNo,
                    sDpstatus = bDPValid ? "S" : "F", sDpremarks = bDPValid ? "Demat account verified" : "Demat account not found",
                    nSponsorbankpaystatus = bUPI ? "1" : "", sSonsorbankactiontime = bUPI ? Now() : "", nSponsorbankamtblocked = bUPI ? dBlocked.ToString("0.00") : "",
                    sRejectreason = "", sErrorcode = "0", sMessage = bUPI ? "Mandate accepted, amount blocked" : ""
                }));
            }
            return JsonConvert.SerializeObject(new { status = true, result = arrRows.ToString(Formatting.None) });
        }
        #endregion

        #region "Helpers"
        private static JToken Value(JObject obj, string strName)
        {
            return obj.GetValue(strName, StringComparison.OrdinalIgnoreCase);
        }

        private static string Text(JObject obj, string strName)
        {
            JToken objValue = Value(obj, strName);
            return objValue == null || objValue.Type == JTokenType.Null ? string.Empty : objValue.ToString().Trim();
        }

        private static decimal Number(JObject obj, string strName)
        {
            decimal dValue;
            return decimal.TryParse(Text(obj, strName), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dValue) ? dValue : 0;
        }

        private static string Now()
        {
            return DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
        }
        #endregion

        #region "Held applications"
        /// <summary>
        /// An application that the gateway holds (keyed by exchange, symbol and application number) with its live bids
        /// </summary>
        private class Application
        {
            public string ApplicationNo, Pan, DPId, ClientBenId, PaymentMode, UPI, AccountNo;
            public readonly List<Bid> Bids = new List<Bid>();
        }

        /// <summary>
        /// A live bid of an application: its bid reference number, quantity, rate and cut-off flag
        /// </summary>
        private class Bid
        {
            public long BidRefNo;
            public int Quantity;
            public decimal Rate;
            public bool CutOff;
        }
        #endregion
    }
}
