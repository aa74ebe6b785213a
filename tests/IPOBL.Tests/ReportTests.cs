/*
 * Tests the report layer against a live database, covering the TRS of single bids (as data, as a
 * PDF and as a mail) and the aggregate report data sets. Each test sets up its own offer and
 * clients with their own codes, then places bids through the same helpers the bid screen path
 * uses. It then checks the rows, files or mails the reports produce. The helpers share the
 * run-wide start time and output folder. MailsTo and MailText read mails written to the SMTP
 * pickup folder, and PdfText reads the first page of a generated PDF. One test runs the mail path
 * inside a separate ASP.NET host built on the fly from the test output.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Text;
using System.Web;
using System.Web.Hosting;
using iTextSharp.text.pdf;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// Reports (J69-J72): the TRS of a bid as data, as a PDF and by mail, and the report data sets. Offers made through IPO and
    /// FPOCategory, bids placed through Transaction.SaveTransaction. Codes RP..., clients RP...C n, group RPG.
    /// </summary>
    public class ReportTests
    {
        #region "Data"
        private const string GROUP = "RPG";
        /// <summary>
        /// Taken one second early so that a mail written in the same second as class start-up still
        /// passes the &gt;= filter in MailsTo, while mails left by earlier runs in the pickup
        /// folder are ignored.
        /// </summary>
        private static readonly DateTime dtStart = DateTime.UtcNow.AddSeconds(-1);
        /// <summary>
        /// A fresh folder per run, so file names from earlier runs cannot match the StartsWith and
        /// GetFiles checks. It ends with a separator because callers append file names directly,
        /// for example strOut + "RP70_RP70C1_".
        /// </summary>
        private static readonly string strOut = Path.Combine(Path.GetTempPath(), "ipobl_trs", Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        /// <summary>
        /// Resolved against the test output folder, where the library's template files are expected
        /// to sit. The web host test copies this same Files tree into its site.
        /// </summary>
        private static readonly string strTemplates = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Files", "IPO", "Templates");
        private static readonly string strPDFTemplate = Path.Combine(strTemplates, "PDF", "TRSTemplate.xml");
        private static readonly string strTagMap = Path.Combine(strTemplates, "PDF", "TRSTagMap.xml");
        private static readonly string strMailTemplate = Path.Combine(strTemplates, "Email", "TRSReportHTML.htm");

        /// <summary>An open offer (lot 50, Rs 90-95) of the offer type given, with a retail category, and the broker's member record</summary>
        private static void NewOffer(string strCode, int nOfferType = 1)
        {
            // Every test calls this with its own code, so offers never collide. The category
            // string is passed through as it stands.
            IPOData.AddOffer(strCode, "R,1000,1999", nOfferType, 1);
            // INSERT IGNORE makes MySQL skip the row when it would duplicate a unique key, so each
            // test can call NewOffer without failing on the second insert.
            Db.Execute("INSERT IGNORE INTO tblWAMemberMaster (sLoginGroupId, sMemberName, sSyndicateCode, sAddress1, sPhoneNo1, sEmailID)"
                + " VALUES ('', 'Lorvetro Securities', 'SYN01', '1 Dalal Street, Mumbai', '022-4000', 'ipo@lorvetro.example')");
        }

        /// <summary>Places a retail bid of one line (price in paise) as the bid screen does; gives its application number</summary>
        private static string Place(string strCode, string strClientId, IPOEnums.IPOPaymentMode enMode, long nQuantity, double dblPrice,
            string strSubBroker = "", string strOfferType = "1")
        {
            // Turned into a string because the report columns are compared through ToString in the
            // tests.
            return PlaceBid(strCode, strClientId, enMode, nQuantity, dblPrice, strSubBroker, strOfferType).ApplicationNo.ToString();
        }

        /// <summary>A new client (Rs 50,000 on the IPO product, its e-mail kept compressed) places the bid (or the back-office user given
        /// places it for the client); the bid comes back with its application and transaction numbers</summary>
        private static Transaction PlaceBid(string strCode, string strClientId, IPOEnums.IPOPaymentMode enMode, long nQuantity, double dblPrice,
            string strSubBroker = "", string strOfferType = "1", string strAdminId = null)
        {
            // The balance 5000000 is in paise, so Rs 50,000. Test ReportDataSets reads it back as
            // 45250 after 4750 is blocked. The e-mail is stored packed, and the first test
            // recovers it with GenericMethods.UnCompress.
            Db.AddClient(strClientId, GROUP, "Asha", "P" + strClientId, "IN302020", "2020" + strClientId, 5000000, $"sNSECode='U{strClientId}'",
                $"sSubBrokerCode='{strSubBroker}'", "bEmailId=" + Db.Packed(strClientId.ToLower() + "@client.example"));
            Transaction objBid = IPOData.NewBid(strCode, strClientId, GROUP, nQuantity, dblPrice, nPaymentMode: (int)enMode);
            // When an admin id is given, the bid is recorded as entered by that user. The
            // admin-wise report in the last test counts bids by this value.
            objBid.BidEnteredByClientId = strAdminId ?? strClientId;
            if (enMode == IPOEnums.IPOPaymentMode.Cheque)
            {
                // Built from the last character of the client id, so RP69C2 gets 720001 and RP71C1
                // gets 710001, which are the values the tests assert.
                objBid.ChequeNo = "7" + strClientId.Substring(strClientId.Length - 1) + "0001";
                objBid.ChequeDate = DateTime.Today;
            }
            if (enMode == IPOEnums.IPOPaymentMode.ASBA)
            {
                // These codes come back in the mailed TRS as the bank name and in the PDF as the
                // location name. The ASBA test checks for STATE BANK OF INDIA and MUMBAI.
                objBid.ASBABankCode = "SBIN";
                objBid.ASBALocationCode = "MUM";
                objBid.ASBABranchName = "Fort";
                objBid.ASBAAccountNo = "3001" + strClientId;
            }
            // The last argument is true only when a back-office user places the bid for the
            // client.
            return IPOData.Place(objBid, strOfferType, strAdminId != null);
        }

        /// <summary>The mails of this run in the pickup folder of the settings that go to the client</summary>
        private static string[] MailsTo(string strClientId)
        {
            // Mail is read from the pickup directory in the configuration, so the settings must
            // use a specified pickup directory rather than a network server. Matching on the
            // client's address works because every test uses its own client ids.
            SmtpSection objSmtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            return Directory.GetFiles(objSmtp.SpecifiedPickupDirectory.PickupDirectoryLocation).Where(f => File.GetLastWriteTimeUtc(f) >= dtStart).Select(File.ReadAllText)
                .Where(s => s.Contains(strClientId.ToLower() + "@client.example")).ToArray();
        }

        /// <summary>The text of the parts of a mail, base64 parts decoded</summary>
        private static string MailText(string strMail)
        {
            // The raw mail is kept and each blank-line-separated block is decoded as base64 where
            // it can be, so assertions match bodies and attachments sent either as plain text or
            // base64. Blocks that are not base64 throw FormatException and are skipped.
            StringBuilder sb = new StringBuilder(strMail);
            foreach (string strPart in strMail.Split(new[] { "\r\n\r\n", "\n\n" }, StringSplitOptions.None))
            {
                try { sb.Append(Encoding.UTF8.GetString(Convert.FromBase64String(strPart.Trim()))); }
                catch (FormatException) { }
            }
            return sb.ToString();
        }

        /// <summary>The front end's web host: its page IPO/TRS.aspx mails the TRS of a client's bid (status, then the messages)</summary>
        public class WebHost : MarshalByRefObject
        {
            /// <summary>
            /// A minimal request for the hosted page. Its output is written to a StringWriter that
            /// nothing reads, and both path overrides return the rooted page path "/IPO/TRS.aspx".
            /// </summary>
            private class PageRequest : SimpleWorkerRequest
            {
                public PageRequest() : base("IPO/TRS.aspx", string.Empty, new StringWriter()) { }
                public override string GetFilePath() { return "/IPO/TRS.aspx"; }
                public override string GetUriPath() { return "/IPO/TRS.aspx"; }
            }

            /// <summary>
            /// Runs inside the hosted AppDomain, since CreateApplicationHost gives back a proxy to
            /// this MarshalByRefObject. It returns plain strings: the status first ("True" or
            /// "False"), then the response messages.
            /// </summary>
            public string[] EmailTRS(string strConnection, string strGroupId, string strClientId, string strCode, string strMailTemplate,
                string strPDFTemplate, string strTagMap, string strDestPath)
            {
                // The library runs as it would from the page, with a current HttpContext. The
                // finally block clears it so nothing later in that domain sees this request.
                HttpContext.Current = new HttpContext(new PageRequest());
                try
                {
                    GenericResponse objResponse = new Reports(strConnection).EmailTRS(strGroupId, strClientId, false, strCode, 0, strMailTemplate, true,
                        strPDFTemplate, strTagMap, strDestPath, 1);
                    return new[] { objResponse.ResponseStatus.ToString() }.Concat(objResponse.Messages).ToArray();
                }
                finally
                {
                    HttpContext.Current = null;
                }
            }
        }

        /// <summary>
        /// Returns the raw content stream of page 1 decoded with code page 1252. Text appears there
        /// as PDF string literals in parentheses, with literal parentheses escaped, which is why
        /// the asserts look for "(" + number + ")" and "\\(RP70\\)".
        /// </summary>
        private static string PdfText(string strFile)
        {
            PdfReader objReader = new PdfReader(strFile);
            try { return Encoding.GetEncoding(1252).GetString(objReader.GetPageContent(1)); }
            finally { objReader.Close(); }
        }
        #endregion

        #region "Jobs"
        [Fact]
        public void TRSOfTwoBidsIsReadByClientAndByApplicationNumber()
        {
            NewOffer("RP69");
            string strOnline = Place("RP69", "RP69C1", IPOEnums.IPOPaymentMode.Online, 100, 9500);
            string strCheque = Place("RP69", "RP69C2", IPOEnums.IPOPaymentMode.Cheque, 50, 9200);
            Reports objReports = new Reports(Db.Connection);

            // Lookup by client, with revision 0 and no application number.
            GenericResponse objFirst = objReports.GetTRSReport(GROUP, "RP69C1", false, "RP69", 0, 0, null);
            Assert.True(objFirst.ResponseStatus);
            DataRow drFirst = objFirst.ResponseDataset.Tables[0].Rows[0];
            // The margin 9500.00 is 100 shares at 9500 paise (Rs 95).
            Assert.Equal(new object[] { strOnline, "ONLINE", "Original", "RP69C1", "Asha RP69C1", "Retail", "NSE", "9500.00" },
                new object[] { drFirst["nApplicationNo"].ToString(), drFirst["sPaymentMode"], drFirst["sRevisionNo"], drFirst["sUserId"], drFirst["sUserName"],
                    drFirst["sAppCategoryDesc"], drFirst["sExchangeName"], drFirst["nMarginAmount"].ToString() });
            // The e-mail column holds compressed bytes, and unpacking them gives back the address
            // AddClient stored.
            Assert.Equal("rp69c1@client.example", GenericMethods.UnCompress((byte[])drFirst["sEmail"]));

            // Lookup by application number alone: the client id is empty and the revision is -1.
            GenericResponse objSecond = objReports.GetTRSReport(GROUP, string.Empty, false, "RP69", -1, 1, strCheque);
            Assert.True(objSecond.ResponseStatus);
            Assert.Equal(new object[] { "CHEQUE", "720001", "RP69C2" },
                new[] { objSecond.ResponseDataset.Tables[0].Rows[0]["sPaymentMode"], objSecond.ResponseDataset.Tables[0].Rows[0]["sChequeNo"],
                    objSecond.ResponseDataset.Tables[0].Rows[0]["sUserId"] });
            DataRow drLine = objSecond.ResponseDataset.Tables[1].Rows.Cast<DataRow>().Single();
            // The single bid line is 50 at 9200 paise, so the price is 92.00 and the value 50 × 92
            // = 4600.00.
            Assert.Equal(new object[] { "50", "92.00", "4600.00" }, new object[] { drLine["nQuantity"].ToString(), drLine["nPrice"], drLine["nValue"].ToString() });
        }

        [Fact]
        public void TRSIsWrittenAsAPdf()
        {
            NewOffer("RP70");
            string strFirst = Place("RP70", "RP70C1", IPOEnums.IPOPaymentMode.Online, 100, 9500);
            // A second client's bid on the same offer, so the PDF is shown to hold only the
            // requested client's bid.
            Place("RP70", "RP70C2", IPOEnums.IPOPaymentMode.Online, 50, 9000);

            GenericResponse objPdf = new Reports(Db.Connection).DownloadTRSPDF(GROUP, "RP70C1", false, "RP70", 0, strPDFTemplate, strTagMap, strOut, 1);
            Assert.True(objPdf.ResponseStatus, string.Join(";", objPdf.Messages));
            // On success the first message is the full path of the written PDF, named
            // offer_client_ inside strOut.
            string strFile = objPdf.Messages[0];
            Assert.StartsWith(strOut + "RP70_RP70C1_", strFile);
            string strText = PdfText(strFile);
            Assert.Contains("(" + strFirst + ")", strText);
            Assert.Contains("(RP70 Industries \\(RP70\\))", strText);
            // An online bid has no ASBA rows in the PDF.
            Assert.DoesNotContain("ASBA bank", strText);
        }

        [Fact]
        public void TRSIsMailedWithThePdfForAChequeAndAnASBABid()
        {
            NewOffer("RP71");
            string strCheque = Place("RP71", "RP71C1", IPOEnums.IPOPaymentMode.Cheque, 100, 9500);
            string strASBA = Place("RP71", "RP71C2", IPOEnums.IPOPaymentMode.ASBA, 150, 9400);
            Reports objReports = new Reports(Db.Connection);

            GenericResponse objCheque = objReports.EmailTRS(GROUP, "RP71C1", false, "RP71", 0, strMailTemplate, true, strPDFTemplate, strTagMap, strOut, 1);
            Assert.True(objCheque.ResponseStatus, string.Join(";", objCheque.Messages));
            string strMail = MailsTo("RP71C1").Single();
            Assert.Contains("Subject: TRS Report of RP71 Industries", strMail);
            // Quotes are stripped so the match holds whether or not the attachment name is quoted
            // in the header.
            Assert.Contains("filename=RP71_RP71C1_", strMail.Replace("\"", ""));
            string strBody = MailText(strMail);
            Assert.Contains("<td>Application No.</td><td>" + strCheque + "</td>", strBody);
            Assert.Contains("<td>Cheque No.</td><td>710001</td>", strBody);

            // the front end's web host: an ASP.NET application (virtual root "/") with the library in its bin folder and the files
            // that the library ships with beside, its settings in its web.config (this run's); the bid's client opens the TRS page there
            string strSite = Path.Combine(Path.GetTempPath(), "ipobl_site", Guid.NewGuid().ToString("N"));
            // The trailing separator is trimmed so that Substring(strBin.Length + 1) below drops
            // exactly the folder and its separator. For example, <bin>\Files\IPO\x becomes
            // Files\IPO\x under the site.
            string strBin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path.Combine(strSite, "bin"));
            // ApplicationHost loads WebHost from the site's bin folder, so this test assembly and
            // the library have to be copied there.
            foreach (string strDll in Directory.GetFiles(strBin, "*.dll"))
                File.Copy(strDll, Path.Combine(strSite, "bin", Path.GetFileName(strDll)));
            foreach (string strFile in Directory.GetFiles(Path.Combine(strBin, "Files"), "*", SearchOption.AllDirectories))
            {
                string strTo = Path.Combine(strSite, strFile.Substring(strBin.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(strTo));
                File.Copy(strFile, strTo);
            }
            // The test's own configuration becomes the site's web.config, so the hosted library
            // uses the same database and the same mail pickup folder that MailsTo reads.
            File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, Path.Combine(strSite, "web.config"));
            WebHost objHost = (WebHost)ApplicationHost.CreateApplicationHost(typeof(WebHost), "/", strSite);
            // The template and output paths are absolute, so they still point at the test output
            // from inside the site.
            string[] arrASBA = objHost.EmailTRS(Db.Connection, GROUP, "RP71C2", "RP71", strMailTemplate, strPDFTemplate, strTagMap, strOut);
            Assert.True(arrASBA[0] == "True", string.Join(";", arrASBA));
            string strASBABody = MailText(MailsTo("RP71C2").Single());
            Assert.Contains("<td>Application No.</td><td>" + strASBA + "</td>", strASBABody);
            Assert.Contains("<td>ASBA bank</td><td>STATE BANK OF INDIA</td>", strASBABody);
            Assert.Contains("<td>ASBA branch</td><td>Fort</td>", strASBABody);
            // An ASBA bid has no cheque row in the mail.
            Assert.DoesNotContain("Cheque No.", strASBABody);
            // The hosted call writes its PDF into the same strOut, named offer_client_.
            string strPdf = Directory.GetFiles(strOut, "RP71_RP71C2_*.pdf").Single();
            Assert.Contains("(MUMBAI)", PdfText(strPdf));
        }

        [Fact]
        public void ReportDataSetsFollowTheBidsTheExportAndTheAllotment()
        {
            NewOffer("RP72");
            string strFirst = Place("RP72", "RP72C1", IPOEnums.IPOPaymentMode.Cheque, 100, 9500, "SB1");
            string strSecond = Place("RP72", "RP72C2", IPOEnums.IPOPaymentMode.Cheque, 50, 9000, "SB2");
            Place("RP72", "RP72C3", IPOEnums.IPOPaymentMode.Online, 50, 9500, "SB2");
            ImportExportTransaction objExport = new ImportExportTransaction(Db.Connection);
            DataTable dtToExport = objExport.GetIPOExportDetailsForView(1, "RP72", "P", "", "", "admin", "", 0, 1, "").ResponseDataset.Tables[0];
            bool bFailed = false;
            int nCount = 0, nFailed = 0;
            // The export writes straight into strOut, which may not exist yet if this test runs
            // first.
            Directory.CreateDirectory(strOut);
            Assert.True(objExport.ExportNSEFile(dtToExport, "P", strOut + "RP72_NSE.txt", "RP72_NSE.txt", "admin", GROUP, "N", strOut + "RP72_failed.txt",
                ref bFailed, ref nCount, ref nFailed).ResponseStatus);
            DataTable dtAllot = new AllocateTransaction(Db.Connection).GetTransactionForAllocation("RP72", "admin", "", GROUP, 1, "", "").ResponseDataset.Tables[0];
            // Every row except the second client's gets 50 at 95. That leaves the second bid
            // un-allotted for the pending report below.
            string strXml = string.Concat(dtAllot.Rows.Cast<DataRow>().Where(dr => dr["nApplicationNo"].ToString() != strSecond).Select(dr =>
                $"<Allot><nTransactionNo>{dr["nTransactionNo"]}</nTransactionNo><nAllotedQty>50</nAllotedQty><nAllotedPrice>95</nAllotedPrice></Allot>"));
            Assert.True(new AllocateTransaction(Db.Connection).UpdateAllocationDetails(strXml).ResponseStatus);
            Reports objReports = new Reports(Db.Connection);

            DataTable dtAllocation = objReports.GetAllocationReport("RP72", "", "A", false, false, false, "", "", "", "", "admin", "", "", 0).ResponseDataset.Tables[0];
            // 50 × 95 = 4750. The third bid is expected to hold the application number two after
            // the first, so the numbers are taken to be given out in order.
            Assert.Equal(new[] { strFirst + ":50:4750.0000", Convert.ToInt64(strFirst) + 2 + ":50:4750.0000" },
                dtAllocation.Rows.Cast<DataRow>().Select(dr => dr["nApplicationNo"] + ":" + dr["nAllotedQty"] + ":" + dr["nAllotedAmount"]));
            // Status "P" for NSE returns only the bid left out of the allotment.
            Assert.Equal(strSecond, objReports.GetAllocationReport("RP72", "NSE", "P", false, true, false, "", "", "", "", "admin", GROUP, "", 1)
                .ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single()["nApplicationNo"].ToString());

            DataTable dtExportwise = objReports.GetExportwiseBidCount("RP72", 0, "admin", "", "COUNT", "1").ResponseDataset.Tables[0];
            // The export-wise count groups the bids by the export file name written above.
            Assert.Equal(new object[] { "RP72_NSE.txt", 2L, "NSE" },
                new[] { dtExportwise.Rows[0]["sExportFileName"], dtExportwise.Rows[0]["nBidCount"], dtExportwise.Rows[0]["sExchangeName"] });

            DataTable dtSubBroker = objReports.GetSubBrokerWiseBidCount("RP72", "", 0, "admin", GROUP, 0, "", "", "COUNT", 1).ResponseDataset.Tables[0];
            // SB1 has one bid of 100 × 95 = 9500. SB2 has two bids of 50 × 90 + 50 × 95 = 4500 +
            // 4750 = 9250.
            Assert.Equal(new[] { "SB1:1:9500.0000", "SB2:2:9250.0000" },
                dtSubBroker.Rows.Cast<DataRow>().Select(dr => dr["sSubBrokerCode"] + ":" + dr["nBidCount"] + ":" + dr["nBidAmount"]));
            // One row for each of the three bids in both reports.
            Assert.Equal(3, objReports.GetBranchwiseBidCount("RP72", "1", 1, "admin", GROUP, "BIDWISE_FUND", "1").ResponseDataset.Tables[0].Rows.Count);
            Assert.Equal(3, objReports.GetTradeHistory("RP72", "", "", false, false, "", "", "", "").ResponseDataset.Tables[0].Rows.Count);

            DataRow drFund = objReports.GetBidwiseClientFund(0, "RP72", 3, "RP72C3", GROUP, 0, "admin", "", 0).ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single();
            // The third client's online bid blocks 50 × 95 = 4750 of its 50,000, leaving 45250.
            Assert.Equal(new object[] { "4750.0000", "45250.0000" }, new object[] { drFund["nBlockedAmount"].ToString(), drFund["nIPOBalance"].ToString() });

            // after the issue the second client changes its demat account: a post-issue modification
            IPOData.MoveDates("RP72", -5, -1);
            // The offer dates were moved into the past first, so this demat change counts as a
            // post-issue modification.
            Assert.True(IPOData.ModifyDP("RP72", strSecond, "RP72C2", GROUP, "IN301010", "10109999").ResponseStatus);
            Assert.Equal(strSecond, objReports.GetPIModificationReport("RP72", 0, "admin", "", "").ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single()["nApplicationNo"].ToString());
            // In COUNT mode the report gives one row per exchange with its number of modified
            // bids.
            DataRow drPI = objReports.GetPIModificationReport("RP72", 0, "admin", "", "COUNT").ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("NSE:1", drPI["sExchangeName"] + ":" + drPI["nBidCount"]);
        }

        [Fact]
        public void BondAllocationReportShowsEachSeriesWithItsAllotment()
        {
            // Maps each series name to the series id the bids and the allotment XML need.
            System.Collections.Generic.Dictionary<string, int> dictSeries = BondFileData.AddListedBond("RP72B", 71572001);
            // The first client bids 4 in S1 and 6 in S2, and the second client bids 1 in S1 only.
            long nFirst = BondFileData.AddBid("RP72B", "RP72BC1", "RPBPA1572B", dictSeries["S1"], 4, dictSeries["S2"], 6);
            long nSecond = BondFileData.AddBid("RP72B", "RP72BC2", "RPBPA2572B", dictSeries["S1"], 1);
            BondAllocateTransaction objAllot = new BondAllocateTransaction(Db.Connection);
            // The transaction number of the first bid is looked up by its application number.
            string strTransNo = objAllot.GetTransactionForAllocation("RP72B", nFirst.ToString(), "admin", "", "").ResponseDataset.Tables[0].Rows[0]["nTransactionNo"].ToString();
            // S1 is allotted 3 and S2 is allotted 0. The second bid gets no allotment row at all,
            // so the report shows it as Pending, while the zero row shows as Not allotted.
            Assert.True(objAllot.UpdateAllocationDetails("<Allot><Row><nTransactionNo>" + strTransNo + "</nTransactionNo><nSeriesID>" + dictSeries["S1"]
                + "</nSeriesID><nAllotedQty>3</nAllotedQty></Row><Row><nTransactionNo>" + strTransNo + "</nTransactionNo><nSeriesID>" + dictSeries["S2"]
                + "</nSeriesID><nAllotedQty>0</nAllotedQty></Row></Allot>").ResponseStatus);
            Reports objReports = new Reports(Db.Connection);

            DataTable dtAll = objReports.GetBondAllocationReport("RP72B", "", false, false, false, "", "", "", "", "admin", "", "", 0).ResponseDataset.Tables[0];
            Assert.Equal(new[] { nFirst + ":S1:3:Allotted", nFirst + ":S2:0:Not allotted", nSecond + ":S1:0:Pending" },
                dtAll.Rows.Cast<DataRow>().Select(dr => dr["nApplicationNo"] + ":" + dr["sSeriesName"] + ":" + dr["nAllotedQty"] + ":" + dr["sAllotmentStatus"]));
            // Filtered to the first client and its group with option "A", only the series with a
            // non-zero allotment is returned.
            Assert.Equal(new[] { "S1" }, objReports.GetBondAllocationReport("RP72B", "A", true, false, false, "RP72BC1", dtAll.Rows[0]["sGroupId"].ToString(), "", "", "admin", "", "", 0)
                .ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sSeriesName"].ToString()));
        }
        #endregion

        #region "Rules and error paths"
        [Fact]
        public void TRSOfAnUnknownApplicationOrOfTheWrongKindOfOfferIsRefused()
        {
            NewOffer("RP73");
            NewOffer("RP73O", 3);
            string strBid = Place("RP73", "RP73C1", IPOEnums.IPOPaymentMode.Online, 50, 9500);
            string strOFS = Place("RP73O", "RP73C2", IPOEnums.IPOPaymentMode.Online, 50, 9500, strOfferType: "3");
            Reports objReports = new Reports(Db.Connection);

            // No such application number exists, so the result is a failure whose table carries an
            // Error column.
            GenericResponse objUnknown = objReports.GetTRSReport(GROUP, string.Empty, false, "RP73", -1, 1, "1999");
            Assert.False(objUnknown.ResponseStatus);
            Assert.True(objUnknown.ResponseDataset.Tables[0].Columns.Contains("Error"));
            // This bid was never modified, so asking for revision 1 fails.
            Assert.False(objReports.GetTRSReport(GROUP, "RP73C1", false, "RP73", 1, 0, null).ResponseStatus);
            // Offer type 3 is refused by the plain TRS and is read through the OFS variant
            // instead.
            Assert.False(objReports.GetTRSReport(GROUP, "RP73C2", false, "RP73O", 0, 0, null).ResponseStatus);
            Assert.Equal(strOFS, objReports.GetTRSReportForOFS(GROUP, "RP73C2", false, "RP73O", 0, 0, null).ResponseDataset.Tables[0].Rows[0]["nApplicationNo"].ToString());

            // Client RP73C9 has no bid, so the last message reports the PDF failure.
            GenericResponse objNoPdf = objReports.DownloadTRSPDF(GROUP, "RP73C9", false, "RP73", 0, strPDFTemplate, strTagMap, strOut, 1);
            Assert.Equal(new object[] { false, "Fail to generate PDF" }, new object[] { objNoPdf.ResponseStatus, objNoPdf.Messages.Last() });
            Assert.False(objReports.EmailTRS(GROUP, "RP73C9", false, "RP73", 0, strMailTemplate, true, strPDFTemplate, strTagMap, strOut, 1).ResponseStatus);
            // A missing mail template fails before any mail is written, as the empty pickup check
            // confirms.
            GenericResponse objNoTemplate = objReports.EmailTRS(GROUP, "RP73C1", false, "RP73", 0, strMailTemplate + ".missing", false, strPDFTemplate, strTagMap, strOut, 1);
            Assert.Equal(new object[] { false, "Fail to compose email" }, new object[] { objNoTemplate.ResponseStatus, objNoTemplate.Messages.Last() });
            Assert.Empty(MailsTo("RP73C1"));
            // The final argument 3 matches the OFS offer type, and the mail then goes out.
            GenericResponse objOFSMail = objReports.EmailTRS(GROUP, "RP73C2", false, "RP73O", 0, strMailTemplate, false, strPDFTemplate, strTagMap, strOut, 3);
            Assert.True(objOFSMail.ResponseStatus, string.Join(";", objOFSMail.Messages));
            Assert.Contains("Subject: TRS Report of RP73O Industries", MailsTo("RP73C2").Single());
        }

        [Fact]
        public void ModifiedBidsAndBidsOfBackOfficeUsersAreReportedByTheirCategory()
        {
            NewOffer("RP74");
            // Category 7401 belongs to this test's group and 7402 to another group. Only 7401 has
            // a user.
            Db.Execute("INSERT INTO tblWAAdminCategory VALUES (7401, 'RP74 dealers', '" + GROUP + "'), (7402, 'RP74 branches', 'RP74X');"
                + "INSERT INTO tblWAAdminUser (sAdminUserId, sAdminName, nAdminCategoryId) VALUES ('RP74ADM', 'Dealer One', 7401)");
            Transaction objModified = PlaceBid("RP74", "RP74C1", IPOEnums.IPOPaymentMode.Online, 100, 9500);
            PlaceBid("RP74", "RP74C2", IPOEnums.IPOPaymentMode.Cheque, 50, 9000, strAdminId: "RP74ADM");
            PlaceBid("RP74", "RP74C3", IPOEnums.IPOPaymentMode.Cheque, 100, 9000, strAdminId: "RP74ADM");
            // The first bid is revised to 150 at 9500 paise, giving revision 1 worth 150 × 95 =
            // 14250.
            IPOData.ToModification(objModified, 150, 9500);
            Assert.True(objModified.SaveTransaction(false, false, "1").ResponseStatus);
            Reports objReports = new Reports(Db.Connection);

            DataRow drModified = objReports.GetModificationRejectionReport("RP74", "NSE", "M", false, false, "", "", "", "", 0, "", true, "admin", GROUP, "", 1)
                .ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { objModified.ApplicationNo.ToString(), "1", "14250.0000" },
                new object[] { drModified["nApplicationNo"].ToString(), drModified["nRevisionNo"].ToString(), drModified["nBidAmount"].ToString() });
            // No bid was rejected, so the rejection report is empty.
            Assert.Empty(objReports.GetModificationRejectionReport("RP74", "", "R", false, false, "", "", "", "", 0, "", true, "admin", "", "", 0).ResponseDataset.Tables[0].Rows);
            Assert.Equal("Revision 1", objReports.GetTRSReport(GROUP, "RP74C1", false, "RP74", 1, 0, null).ResponseDataset.Tables[0].Rows[0]["sRevisionNo"]);

            // The name filter keeps only this test's categories, among the categories the report
            // returns for the user and group.
            Assert.Equal(new[] { "7401:RP74 dealers" }, objReports.GetAdminCategories("RP74ADM", GROUP).ResponseDataset.Tables[0].Rows.Cast<DataRow>()
                .Where(dr => dr["sAdminCategoryName"].ToString().StartsWith("RP74")).Select(dr => dr["nAdminCategoryId"] + ":" + dr["sAdminCategoryName"]));
            DataRow drAdmin = objReports.GetAdminWiseBidCount("RP74", "", 0, "admin", GROUP, 7401, "BIDCOUNT", 1).ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single();
            // The dealer placed two bids of 50 and 100 at Rs 90, giving a quantity of 150 and an
            // amount of 4500 + 9000 = 13500.
            Assert.Equal(new object[] { "RP74ADM", "Dealer One", "2", "150", "13500.0000" }, new object[] { drAdmin["sAdminUserId"], drAdmin["sAdminName"],
                drAdmin["nBidCount"].ToString(), drAdmin["nQuantity"].ToString(), drAdmin["nBidAmount"].ToString() });
            // Category 7402 has no users, so it shows no bids.
            Assert.Empty(objReports.GetAdminWiseBidCount("RP74", "", 0, "admin", GROUP, 7402, "BIDCOUNT", 1).ResponseDataset.Tables[0].Rows);
        }
        #endregion
    }
}
