/*
 * Builds IPO and bond reports from stored procedures, and renders the TRS of one application as a
 * PDF file or an HTML email. Each report method runs one stored procedure through an Enterprise
 * Library Database made from the connection string given to the constructor, and wraps the DataSet
 * in a GenericResponse. EmailTRS and DownloadTRSPDF first fetch the TRS tables through
 * GetTRSReport or GetTRSReportForOFS and load the member shown on the slip. They then pass the
 * first table's first row and the bid table to GenerateTRSPDF, and for email also to MailBody.
 * Both renderers fill %%=NAME=%% placeholders by plain text replacement; the PDF path then parses
 * the filled text as XML and turns each top-level element into iTextSharp content.
 */
#region using directives

using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using System.Web;

using iTextSharp.text;
using iTextSharp.text.pdf;

using LORVETRO.GenericBL;
using LORVETRO.GenericDBManipulation;
using LORVETRO.UserBL;
using System.Text;
using System.Collections.Generic;

#endregion using directives

namespace LORVETRO.IPOBL
{
    /// <summary>
    /// Summary description for Reports.
    /// </summary>
    public class Reports
    {
        #region column names
        /// <summary>
        /// Column names of the TRS result tables. Header values are always read from the first row
        /// of the first table, so one slip shows exactly one application; the bid columns further
        /// down are read once per row of the second table.
        /// </summary>
        public const string ColTRSApplicationNo = "nApplicationNo"; //application no to be printed in TRS
        public const string ColTRSRevisionNo = "nRevisionNo";
        public const string ColTRSRevisionNoText = "sRevisionNo";
        public const string ColTRSPaymentMode = "sPaymentMode";
        public const string ColTRSChequeNo = "sChequeNo";
        public const string ColTRSPGRefNo = "sPGRefNo";
        public const string ColTRSUserId = "sUserId";
        public const string ColTRSGroupId = "sGroupId";
        public const string ColTRSUserName = "sUserName";
        public const string ColTRSPAN = "sPAN";
        public const string ColTRSAddress = "sAddress";
        public const string ColTRSDate = "sDate";
        public const string ColTRSIPOCode = "sIPOCode";
        public const string ColTRSIPOName = "sIPOName";
        public const string ColTRSFaceValue = "nFaceValueRs";
        public const string ColTRSExchangeName = "sExchangeName";
        public const string ColTRSBeneficiaryId = "sBeneficiaryId";
        public const string ColTRSDPId = "sDPId";
        public const string ColTRSAppCategory = "sAppCategoryDesc";
        public const string ColTRSBidTypeText = "sBidType";
        public const string ColTRSMarginAmount = "nMarginAmount";
        /// <summary>
        /// This column holds compressed bytes rather than text: EmailTRS casts it to byte[] and
        /// passes it through GenericMethods.UnCompress to get the recipient address, so a DBNull or
        /// non-byte value here makes the cast throw to the caller.
        /// </summary>
        public const string ColTRSEmail = "sEmail";
        /// <summary>
        /// Per-bid columns, read from each row of the second TRS table to fill the numbered BIDID,
        /// QTY, PRICE, VALUE and ERROR placeholders.
        /// </summary>
        public const string ColTRSBidId = "sBidId";
        public const string ColTRSQuantity = "nQuantity";
        public const string ColTRSPrice = "nPrice";
        public const string ColTRSValue = "nValue";
        public const string ColTRSErrorCode = "sErrorCode";
        /// <summary>
        /// The ASBA columns are substituted for every payment mode; whether they appear is decided
        /// only by the row filtering in GenerateTRSPDF or by the template choice in MailBody.
        /// </summary>
        public const string ColTRSBankName = "sBankName";
        public const string ColTRSCityDesc = "sCityDesc";
        public const string ColTRSASBABranchName = "sASBABranchName";
        public const string ColTRSASBAAccountNumber = "sASBAAccountNumber";

        #endregion column names

        #region Variable Declerations
        /// <summary>
        /// Kept for the life of the instance; every Database handle and the Member objects in
        /// EmailTRS and DownloadTRSPDF are built from it.
        /// </summary>
        string strConnection = string.Empty;
        /// <summary>
        /// Created on first use by GetTRSReport or GetTRSReportForOFS and then reused by both; the
        /// other report methods declare a local of the same name and create a new Database on each
        /// call, so they never touch this field.
        /// </summary>
        private Database dbNetNetAdmin = null;
        #endregion Variable Declerations

        #region Constructors
        /// <summary>
        /// This constructor initialises the class with the connection string.
        /// </summary>
        public Reports(string strConnString)
        {
            // Only stores the string; no connection is made here, and a bad connection name only
            // surfaces when DatabaseFactory.CreateDatabase runs inside a report method.
            strConnection = strConnString;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// This method gets all the required values for the TRS.
        /// </summary>
        public GenericResponse GetTRSReport(string strGroupId, string strClientId, bool isWalkin, string strIPOCode, int iRevision, int iSearchMode, string strApplicationNo)
        {

            // Messages is initialised so callers can append to it; ResponseStatus and
            // ResponseDataset are set below only when the procedure returns a DataSet, otherwise
            // they keep whatever GenericResponse starts with.
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            // Lazy creation lets both TRS methods on the same instance share one Database.
            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            //Get all the details for the TRS
            DataSet dsTRS = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetTRSDetails", strGroupId, strClientId, isWalkin, strIPOCode, iRevision, iSearchMode, strApplicationNo);

            //Always send the dataset, irrespective of the status
            if (dsTRS != null)
            {
                // The procedure reports failure by returning an Error column in its first table
                // instead of throwing; the DataSet is attached either way so the caller can read
                // the error row. A successful result must hold the TRS header in Tables[0] and the
                // bids in Tables[1], which EmailTRS and DownloadTRSPDF index directly.
                if (dsTRS.Tables[0].Columns.Contains("Error"))
                {
                    objResponse.ResponseStatus = false;
                }
                else
                {
                    objResponse.ResponseStatus = true;
                }
                objResponse.ResponseDataset = dsTRS;
            }


            return objResponse;
        }

        /// <summary>
        /// This method gets all the required values for the TRS of an offer for sale.
        /// </summary>
        public GenericResponse GetTRSReportForOFS(string strGroupId, string strClientId, bool isWalkin, string strIPOCode, int iRevision, int iSearchMode, string strApplicationNo)
        {

            // Same as GetTRSReport except for the stored procedure; EmailTRS and DownloadTRSPDF
            // pick between the two by comparing iOfferType with
            // Constants.ReportType.Offer_For_Sale.
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            //Get all the details for the TRS
            DataSet dsTRS = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetTRSDetailsForOFS", strGroupId, strClientId, isWalkin, strIPOCode, iRevision, iSearchMode, strApplicationNo);

            //Always send the dataset, irrespective of the status
            if (dsTRS != null)
            {
                // Same Error-column convention as the regular TRS: its presence in the first table
                // makes ResponseStatus false while the DataSet is still returned.
                if (dsTRS.Tables[0].Columns.Contains("Error"))
                {
                    objResponse.ResponseStatus = false;
                }
                else
                {
                    objResponse.ResponseStatus = true;
                }
                objResponse.ResponseDataset = dsTRS;
            }


            return objResponse;
        }

        /// <summary>
        /// This method generates the IPO TRS PDF
        /// </summary>
        private GenericResponse GenerateTRSPDF(DataTable dtTRSDetails, DataTable dtBidDetails, Member objMember,
                                                    string strPDFTemplateFile, string strPDFTagMapFile, string strDestPath)
        {
            // Renders one TRS into a PDF file under strDestPath. It registers the configured font
            // from the tag-map XML, builds named styles, fills the template's placeholders from
            // the member and the first TRS row, parses the result as XML and walks the root's
            // children, adding a paragraph per element. The file path is appended as the last
            // entry of Messages in every case, so on success it is the only message.
            string strSavePDFFile = string.Empty;
            GenericResponse objGenericResponse = new GenericResponse();
            objGenericResponse.Messages = new List<string>();

            //for setting the PDF margins
            string[] strPDFPageMargin = ConfigManager.PDF_MARGINS_RLTB.Split(new char[] { '|' });
            //get the margins from web.config and convert it to float

            Document document = new Document(PageSize.A4, float.Parse(strPDFPageMargin[0]), float.Parse(strPDFPageMargin[1]),
                                                            float.Parse(strPDFPageMargin[2]), float.Parse(strPDFPageMargin[3]));
            FileStream fsPDF = null; // iTextSharp.LGPLv2.Core leaves the streams to the caller to close
            try
            {
                string strPath = strDestPath;

                // Creates the destination folder on first use; Directory.CreateDirectory also
                // creates any missing parent folders.
                if (!Directory.Exists(strPath))
                {
                    Directory.CreateDirectory(strPath);
                }
                
                // The name is built by plain concatenation, so strDestPath must end with a
                // directory separator. For IPO code ABC and user U1 it becomes strDestPath +
                // "ABC_U1_" + day, month, year, hours, minutes, seconds + ".pdf"; two slips for
                // the same IPO and user in the same second get the same name, and FileMode.Create
                // replaces the first. An empty TRS table throws here and ends in the catch block.
                strSavePDFFile = strPath + dtTRSDetails.Rows[0][ColTRSIPOCode].ToString() + "_" + dtTRSDetails.Rows[0][ColTRSUserId].ToString() + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".pdf";
                
                #region set fonts
                int i = 0;
                
                XmlNodeList xnlFonts = null;
                XmlNode xnTemp      = null;
                
                XmlDocument xmlDoc      = new XmlDocument();

                XmlAttributeCollection attNames = null;

                bool blnFontExists = false;

                String strFontName      = ConfigManager.PDF_DOCUMENT_FONT;
                String strFontDirectory = ConfigManager.PDF_FONTS_DIRECTORY;

                string strFontPath      = string.Empty;
                // The tag-map file must contain a fontfamily element whose children carry the font
                // name as their first attribute and the font file name as their second, and a
                // fontstyles element whose children define the named styles.
                xmlDoc.Load(strPDFTagMapFile);

                xnTemp      = xmlDoc.GetElementsByTagName("fontfamily")[0];
                xnlFonts    = xnTemp.ChildNodes;

                // Stops at the first entry whose name equals the configured document font; only
                // that one font file is registered, under the configured name, and every style
                // below asks FontFactory for this same family.
                for (i = 0; i < xnlFonts.Count; i++)
                {
                    attNames = xnlFonts[i].Attributes;

                    if (attNames[0].Value.Equals(strFontName))
                    {
                        // The font folder is resolved next to the system directory: with a system
                        // directory of C:\Windows\System32 and a configured folder of Fonts, the
                        // parent is C:\Windows and the result is C:\Windows\Fonts plus a trailing
                        // separator. When SystemDirectory is empty the configured folder is used
                        // as given.
                        strFontPath = Path.Combine(Environment.SystemDirectory == string.Empty ? string.Empty : Directory.GetParent(Environment.SystemDirectory).FullName, strFontDirectory) + Path.DirectorySeparatorChar;
                        FontFactory.Register(strFontPath + attNames[1].Value, strFontName);
                        blnFontExists = true;
                        break;
                    }
                }

                // Without the configured font nothing is rendered and no file is opened; the else
                // branch near the end reports the missing font instead.
                if (blnFontExists.Equals(true))
                {
                    Hashtable htFontStyles = new Hashtable();

                    htFontStyles.Add("FALSE", 0);
                    htFontStyles.Add("TRUE", 1);

                    // Each fontstyles child defines one named style; attribute names are matched
                    // case-insensitively, and the flag attributes count as set only when their
                    // value is TRUE in any letter case.
                    xnTemp      = xmlDoc.GetElementsByTagName("fontstyles")[0];
                    xnlFonts    = xnTemp.ChildNodes;

                    string strName          = string.Empty;
                    string strSize          = string.Empty;
                    string strBold          = "false";
                    string strItalic        = "false";
                    string strUnderline     = "false";
                    string strStrikeThrough = "false";

                    int iStyle          = 0;
                    int iBold           = 0;
                    int iItalic         = 0;
                    int iUnderline      = 0;
                    int iStrikeThrough  = 0;

                    Dictionary<string, Font> dicFonts = new Dictionary<string, Font>();

                    for (i = 0; i < xnlFonts.Count; i++)
                    {
                        // The attribute variables are declared outside this loop, so a style that
                        // omits an attribute keeps the value from the previous style rather than
                        // falling back to false or to the first size.
                        attNames = xnlFonts[i].Attributes;

                        for (int j = 0; j < attNames.Count; j++)
                        {
                            switch (attNames[j].Name.ToUpper())
                            {
                                case "NAME":
                                    strName = attNames[j].Value;
                                    break;

                                case "SIZE":
                                    strSize = attNames[j].Value;
                                    break;

                                case "BOLD":
                                    strBold = attNames[j].Value;
                                    break;

                                case "ITALIC":
                                    strItalic = attNames[j].Value;
                                    break;

                                case "UNDERLINE":
                                    strUnderline = attNames[j].Value;
                                    break;

                                case "STRIKETHROUGH":
                                    strStrikeThrough = attNames[j].Value;
                                    break;
                            }
                        }

                        // Flags are combined with bitwise OR: a style with bold and underline set
                        // becomes Font.BOLD | Font.UNDERLINE, and one with none set becomes 0, the
                        // normal style.
                        iBold   = (strBold.ToUpper().Equals("TRUE"))   ? Font.BOLD      : 0;
                        iItalic = (strItalic.ToUpper().Equals("TRUE")) ? Font.ITALIC    : 0;

                        iUnderline = (strUnderline.ToUpper().Equals("TRUE"))   ? Font.UNDERLINE     : 0;
                        iStrikeThrough = (strStrikeThrough.ToUpper().Equals("TRUE"))   ? Font.STRIKETHRU     : 0;

                        iStyle = iBold | iItalic | iUnderline | iStrikeThrough;

                        // Styles are keyed by their name attribute. Dictionary.Add throws on a
                        // repeated name and float.Parse throws on an empty or non-numeric size,
                        // and both end in the generic failure message from the catch block.
                        dicFonts.Add(strName, FontFactory.GetFont(strFontName, float.Parse(strSize), iStyle));
                    }

                    #region Variable Declerations
                    Cell        cellCell        = null;
                    iTextSharp.text.List        objList         = null;
                    Image                                   imgImage        = null;
                    iTextSharp.text.Table       tabTable        = null;

                    Image        imgSharedImage = null;

                    // Marks that the next image rendered becomes the reference size for all later
                    // images.
                    bool blnSharedImage = true;

                    XmlNode             xnTag       = null;
                    XmlNode             xnChild     = null;
                    XmlNodeList         xnChildren  = null;
                    XmlNodeList         xnCells     = null;

                    string strTagName  = string.Empty;
                    string strText     = string.Empty;

                    Paragraph objParagraph = new Paragraph();

                    
                    int iCols   = 0;
                    int iAlign  = 0;

                    float fCellBorder   = 0.0f;
                    float fCellPadding  = 0.0f;
                    float fBorder       = 0.0f;

                    string            strFontStyle      = string.Empty;
                    StringBuilder     sbXmltext = new StringBuilder();
                    // Maps alignment words, with both spellings of centre, to iTextSharp alignment
                    // constants; a word not in the table looks up null.
                    Hashtable htAlignments  = new Hashtable();
                    htAlignments.Add("LEFT",    Element.ALIGN_LEFT);
                    htAlignments.Add("CENTER",  Element.ALIGN_CENTER);
                    htAlignments.Add("CENTRE",  Element.ALIGN_CENTER);
                    htAlignments.Add("RIGHT",   Element.ALIGN_RIGHT);
                    // The template is read as plain text, not XML, so placeholders can sit
                    // anywhere, including in attribute values; it is parsed only after every
                    // substitution is done.
                    using (StreamReader sr = new StreamReader(strPDFTemplateFile))
                        sbXmltext.Append(sr.ReadToEnd());
                    // StringBuilder.Replace swaps every occurrence, so a placeholder used several
                    // times in the template gets the same value everywhere.
                    sbXmltext.Replace("%%=MEMBERNAME=%%", objMember.MemberName);
                    sbXmltext.Replace("%%=SYNDICATECODE=%%", objMember.SyndicateCode);
                    
                    //Concatenate the address
                    string strAddress = string.Empty;
                    // Non-empty address lines are joined with ", " into the single MEMBERADDRESS
                    // value, whereas the email template receives the three lines separately.
                    if(objMember.strAddress1 != string.Empty)
                        strAddress += objMember.Address1;
                    if(objMember.Address2!=string.Empty)
                        strAddress = strAddress + ", " + objMember.Address2;
                    if(objMember.Address3!=string.Empty)
                        strAddress = strAddress + ", " + objMember.Address3;


                    sbXmltext.Replace("%%=MEMBERADDRESS=%%", strAddress);


                    // Comma seprated phone nos.
                    string strPhoneNo = string.Empty;
                    // PhoneNo1 and PhoneNo2 become "p1, p2" when both are set and just p1 when
                    // only the first is.
                    if (objMember.PhoneNo1 != string.Empty)
                        strPhoneNo += objMember.PhoneNo1;
                    if(objMember.PhoneNo2!= string.Empty)
                        strPhoneNo = strPhoneNo + ", " + objMember.PhoneNo2;
                    //PaymentMode
                    string strPaymentMode   = string.Empty;
                    // Kept in a variable because the table rendering below uses it to decide which
                    // rows appear.
                    strPaymentMode          = dtTRSDetails.Rows[0][ColTRSPaymentMode].ToString();

                    sbXmltext.Replace("%%=MEMBERPHONE=%%", strPhoneNo);
                    sbXmltext.Replace("%%=MEMBERFAX=%%",        objMember.FaxNo1);
                    sbXmltext.Replace("%%=MEMBEREMAIL=%%",     objMember.EmailID);
                    // Header values all come from row 0; DBNull fields turn into empty text
                    // through ToString.
                    sbXmltext.Replace("%%=APPNO=%%",           dtTRSDetails.Rows[0][ColTRSApplicationNo].ToString());
                    sbXmltext.Replace("%%=REVISION=%%",        dtTRSDetails.Rows[0][ColTRSRevisionNoText].ToString());
                    sbXmltext.Replace("%%=PAYMODE=%%",         strPaymentMode);
                    sbXmltext.Replace("%%=CHQNO=%%",           dtTRSDetails.Rows[0][ColTRSChequeNo].ToString());
                    sbXmltext.Replace("%%=PGTRANNO=%%",        dtTRSDetails.Rows[0][ColTRSPGRefNo].ToString());
                    sbXmltext.Replace("%%=AMOUNT=%%",          dtTRSDetails.Rows[0][ColTRSMarginAmount].ToString());
                    sbXmltext.Replace("%%=CLIENTID=%%",        dtTRSDetails.Rows[0][ColTRSUserId].ToString());
                    sbXmltext.Replace("%%=CLIENTNAME=%%",      dtTRSDetails.Rows[0][ColTRSUserName].ToString());
                    sbXmltext.Replace("%%=CLIENPANNO=%%",      dtTRSDetails.Rows[0][ColTRSPAN].ToString());
                    sbXmltext.Replace("%%=ADDRESS=%%",         dtTRSDetails.Rows[0][ColTRSAddress].ToString());
                    sbXmltext.Replace("%%=DATE=%%",            dtTRSDetails.Rows[0][ColTRSDate].ToString());
                    sbXmltext.Replace("%%=IPOCODE=%%",         dtTRSDetails.Rows[0][ColTRSIPOCode].ToString());
                    sbXmltext.Replace("%%=IPONAME=%%",         dtTRSDetails.Rows[0][ColTRSIPOName].ToString());
                    sbXmltext.Replace("%%=FACEVALUE=%%",       dtTRSDetails.Rows[0][ColTRSFaceValue].ToString());
                    sbXmltext.Replace("%%=EXCHANGE=%%",        dtTRSDetails.Rows[0][ColTRSExchangeName].ToString());
                    sbXmltext.Replace("%%=DPNO=%%",            dtTRSDetails.Rows[0][ColTRSDPId].ToString());
                    sbXmltext.Replace("%%=CLIENTDPNO=%%",      dtTRSDetails.Rows[0][ColTRSBeneficiaryId].ToString());
                    sbXmltext.Replace("%%=APPCAT=%%",          dtTRSDetails.Rows[0][ColTRSAppCategory].ToString());
                    sbXmltext.Replace("%%=PRICETPYE=%%",       dtTRSDetails.Rows[0][ColTRSBidTypeText].ToString());
                    sbXmltext.Replace("%%=CLIENTID=%%",        dtTRSDetails.Rows[0][ColTRSUserId].ToString());

                    //Added on 04-Sept-09 for ASBA 
                    sbXmltext.Replace("%%=ASBABANK=%%",        dtTRSDetails.Rows[0][ColTRSBankName].ToString());                    
                    sbXmltext.Replace("%%=ASBABRANCH=%%",      dtTRSDetails.Rows[0][ColTRSASBABranchName].ToString());
                    sbXmltext.Replace("%%=ASBALOCATION=%%",    dtTRSDetails.Rows[0][ColTRSCityDesc].ToString());
                    sbXmltext.Replace("%%=ACCOUNTNUMBER=%%",   dtTRSDetails.Rows[0][ColTRSASBAAccountNumber].ToString());

                    //bid details
                    for (i = 0; i < dtBidDetails.Rows.Count; i++)
                    {
                        // Placeholders are numbered from 1, so bid row 0 fills BIDID1, QTY1,
                        // PRICE1, VALUE1 and ERROR1. A bid row whose number has no placeholder in
                        // the template is not shown.
                        sbXmltext.Replace("%%=BIDID" + (i + 1) + "=%%", dtBidDetails.Rows[i][ColTRSBidId].ToString());
                        sbXmltext.Replace("%%=QTY" + (i + 1) + "=%%", dtBidDetails.Rows[i][ColTRSQuantity].ToString());
                        sbXmltext.Replace("%%=PRICE" + (i + 1) + "=%%", dtBidDetails.Rows[i][ColTRSPrice].ToString());
                        sbXmltext.Replace("%%=VALUE" + (i + 1) + "=%%", dtBidDetails.Rows[i][ColTRSValue].ToString());
                        sbXmltext.Replace("%%=ERROR" + (i + 1) + "=%%", dtBidDetails.Rows[i][ColTRSErrorCode].ToString());
                    }
                    //replace remaining blank
                    for (i = 0; i < 3; i++)
                    {
                        // Blanks whichever of the three slots had no bid row: with two bids, slot
                        // 3 is cleared here while slots 1 and 2 are untouched because their
                        // placeholders are already gone.
                        sbXmltext.Replace("%%=BIDID" + (i + 1) + "=%%", string.Empty);
                        sbXmltext.Replace("%%=QTY" + (i + 1) + "=%%", string.Empty);
                        sbXmltext.Replace("%%=PRICE" + (i + 1) + "=%%", string.Empty);
                        sbXmltext.Replace("%%=VALUE" + (i + 1) + "=%%", string.Empty);
                        sbXmltext.Replace("%%=ERROR" + (i + 1) + "=%%", string.Empty);
                    }

                    // Escaping runs after substitution so an & in a name or address does not break
                    // LoadXml. It covers the whole text, so the template itself must use bare
                    // ampersands; an entity such as &lt; written there would be escaped again and
                    // print literally.
                    sbXmltext.Replace("&", "&amp;");

                    // Reuses the XmlDocument that held the tag map; LoadXml replaces its content,
                    // so all font data must already have been read, as it is above.
                    xmlDoc.LoadXml(sbXmltext.ToString());
                    // The writer is attached before Open so everything added to the document
                    // streams into the file; fsPDF is assigned inline so the finally block can
                    // close it.
                    PdfWriter.GetInstance(document, fsPDF = new FileStream(strSavePDFFile, FileMode.Create));
                    document.Open();

                    #endregion Variable Declerations

                    bool blnProcessNode = true;

                    // The first top-level node is skipped, so the template must have exactly one
                    // node, such as an XML declaration, before its root element; rendering starts
                    // at the root's first child and follows NextSibling until none remain.
                    xnTag           = xmlDoc.FirstChild.NextSibling.FirstChild;

                    while (blnProcessNode)
                    {
                        // Each pass handles one child of the root by name, image, chunk, list or
                        // table, and then adds objParagraph to the document.
                        strTagName = xnTag.Name;

                        if (strTagName == "image")
                        {
                            if (xnTag.InnerText.Length > 0)
                            {
                                objParagraph = new Paragraph();

                                //get all the attributes
                                attNames = xnTag.Attributes;

                                imgImage = Image.GetInstance("file:///" + xnTag.InnerText.Replace(@"\", @"/"));

                                // The first attribute is taken as the alignment whatever its name;
                                // an unknown word looks up null, which Convert.ToInt16 turns into
                                // 0.
                                imgImage.Alignment = Convert.ToInt16(htAlignments[attNames[0].Value.Trim().ToUpper()]);

                                // The first non-empty image keeps its natural size and becomes the
                                // reference; each later image is stretched to the reference width
                                // plus 100 and the reference height, so after a 200 by 50 image
                                // every other one is drawn at 300 by 50.
                                if (blnSharedImage)
                                {
                                    imgSharedImage = imgImage;
                                    blnSharedImage = false;
                                }
                                else
                                    imgImage.ScaleAbsolute(imgSharedImage.Width + 100, imgSharedImage.Height);

                                objParagraph.Add(imgImage);
                            }
                        }
                        else if (strTagName == "chunk")
                        {
                            // Each child of a chunk element becomes one Chunk in the style named
                            // by the child's first attribute, and an undefined style name throws
                            // KeyNotFoundException, ending rendering in the catch block. An empty
                            // chunk element adds a single line break instead.
                            objParagraph = new Paragraph();

                            if (xnTag.HasChildNodes)
                            {
                                //get all the children nodes
                                xnChildren = xnTag.ChildNodes;

                                //for each child node create a chunk
                                for (i = 0; i < xnChildren.Count; i++)
                                {
                                    xnChild     = xnChildren[i];
                                    strText     = xnChild.InnerText;

                                    //add the chunk to the paragraph
                                    objParagraph.Add(new Chunk(strText, dicFonts[xnChild.Attributes[0].Value]));
                                }
                            }
                            else
                                objParagraph.Add(new Chunk("\n"));
                        }
                        else if (strTagName == "list")
                        {
                            // A list element carries its bullet text in its first attribute and
                            // the bullet's style name in its second; each child becomes one list
                            // item in the style named by the child's own first attribute.
                            objList = new iTextSharp.text.List();
                            objParagraph = new Paragraph();

                            //the element itself has attributes
                            strText = xnTag.Attributes[0].Value;

                            //add the symbol
                            objList.ListSymbol = new Chunk(strText, dicFonts[xnTag.Attributes[1].Value]);

                            //get all the child nodes
                            xnChildren = xnTag.ChildNodes;

                            for (i = 0; i < xnChildren.Count; i++)
                            {
                                xnChild = xnChildren[i];

                                strText = xnChild.InnerText;

                                //Add the list items
                                objList.Add(new ListItem(strText, dicFonts[xnChild.Attributes[0].Value]));
                            }

                            objParagraph.Add(objList);
                        }
                        else if (strTagName == "table")
                        {
                            //get tag attributes
                            attNames = xnTag.Attributes;

                            //get all the params
                            for (int j = 0; j < attNames.Count; j++)
                            {
                                // Table attributes are matched case-insensitively. These variables
                                // are declared once outside the traversal, so an attribute left
                                // out keeps its value from the previous table, or for ALIGN from
                                // the last cell processed, instead of resetting.
                                switch (attNames[j].Name.ToUpper())
                                {
                                    case "COLUMNS":
                                        // Row elements are not passed to iTextSharp, so cells
                                        // simply flow left to right and start a new row after
                                        // COLUMNS cells.
                                        iCols = int.Parse(attNames[j].Value);
                                        break;

                                    case "ALIGN":
                                        // Alignment words go through htAlignments; an unknown word
                                        // gives null, and calling ToString on it throws, ending in
                                        // the generic failure message.
                                        iAlign = int.Parse(htAlignments[attNames[j].Value.Trim().ToUpper()].ToString());
                                        break;

                                    case "BORDER":
                                        fBorder = float.Parse(attNames[j].Value);
                                        break;

                                    case "CELLPADDING":
                                        fCellPadding = float.Parse(attNames[j].Value);
                                        break;

                                    case "CELLBORDER":
                                        fCellBorder = float.Parse(attNames[j].Value);
                                        break;
                                }
                            }

                            objParagraph = new Paragraph();

                            tabTable = new iTextSharp.text.Table(iCols);

                            tabTable.Alignment = iAlign;

                            tabTable.BorderWidth = fBorder;

                            tabTable.Cellpadding = fCellPadding;

                            xnChildren = xnTag.ChildNodes;

                            for (i = 0; i < xnChildren.Count; i++)
                            {
                                // Rows without an id attribute are always rendered; rows with an
                                // id may be skipped depending on the payment mode.
                                if ((xnChildren[i].Attributes.Count > 0) && xnChildren[i].Attributes["id"] != null)
                                {
                                    string strRow = xnChildren[i].Attributes["id"].Value;

                                    // For ASBA the cheque and payment-gateway rows are dropped,
                                    // plus the ASBA branch row when the ASBA branch display
                                    // setting is OFF; for every other mode all four ASBA rows are
                                    // dropped. The ids are compared literally, so renaming a row
                                    // id in the template takes that row out of this filtering.
                                    if (strPaymentMode == "ASBA")
                                    {
                                        if(strRow == "trChequeNo" || strRow == "trPGTransactionNo" || 
                                            (strRow == "trASBABranch" && IPOConfigManager.IPO_ASBA_BRANCH_FIELD_DISPLAY == "OFF"))
                                            continue;
                                    }
                                    else
                                    {
                                        if (strRow == "trASBABank" || strRow == "trASBABranch" || strRow == "trASBALocation" || strRow == "trAccountNo")
                                            continue;
                                    }
                                }

                                xnCells = xnChildren[i].ChildNodes;

                                for (int j = 0; j < xnCells.Count; j++)
                                {
                                    xnChild = xnCells[j];

                                    attNames = xnChild.Attributes;

                                    // A cell's FONT-STYLE and ALIGN persist into following cells
                                    // that omit them, and the last ALIGN seen also becomes the
                                    // starting alignment of the next table.
                                    for (int k = 0; k < attNames.Count; k++)
                                    {
                                        switch (attNames[k].Name.ToUpper())
                                        {
                                            case "FONT-STYLE":
                                                strFontStyle = attNames[k].Value;
                                                break;

                                            case "ALIGN":
                                                iAlign = int.Parse(htAlignments[attNames[k].Value.Trim().ToUpper()].ToString());
                                                break;
                                        }
                                    }

                                    strText = xnChild.InnerText;

                                    // The text is drawn in the style named by FONT-STYLE; if no
                                    // cell has named a style yet, the lookup fails and rendering
                                    // ends in the catch block.
                                    cellCell = new Cell(new Chunk(strText, dicFonts[strFontStyle]));

                                    cellCell.HorizontalAlignment = iAlign;

                                    // CELLBORDER sets each cell's border, while BORDER above set
                                    // only the outer table border.
                                    cellCell.BorderWidth = fCellBorder;

                                    tabTable.AddCell(cellCell);
                                }
                            }

                            objParagraph.Add(tabTable);
                        }

                        //add the paragraph to the pdf
                        document.Add(objParagraph);

                        // Only siblings at the root's first level are walked; deeper elements are
                        // reached solely through the handlers above.
                        if (xnTag.NextSibling == null)
                            blnProcessNode = false;
                        else
                            xnTag = xnTag.NextSibling;
                    }
                }
                else
                {
                    // Reached when the configured font is not listed in the tag map; no PDF is
                    // written, although the path is still appended as the final message.
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add("The font '" + strFontName + "' is not among the predefined fonts in Template Xml file\nUse one of the fonts listed in the Template Xml file\nTo use the font '" + strFontName + "', please define it in the Template Xml file");
                }

                #endregion set fonts 
            }
            catch (Exception)
            {
                // Any exception while reading files, parsing XML or building content collapses
                // into this one message; a partly written file is closed in finally but left on
                // disk.
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add("Fail to generate PDF");
            }
            finally
            {
                // Closing the document writes the remaining PDF structure to fsPDF, which must
                // still be open at that moment, so the document is closed before the stream.
                document.Close();
                if (fsPDF != null) fsPDF.Close();
                document = null;
                // When ResponseStatus is still true here, the finished file is reopened, PdfReader
                // takes its whole content into memory, the file is truncated to zero, and
                // PdfStamper writes the copy back into the same file with free-text annotations
                // flattened.
                if (objGenericResponse.ResponseStatus)
                {
                    Stream S = new FileStream(strSavePDFFile, FileMode.Open);
                    PdfReader reader = new PdfReader(S);
                    S.SetLength(0);
                    PdfStamper stamper = new PdfStamper(reader, S);
                    stamper.FreeTextFlattening = true;
                    // The stamper is closed first because closing it is what writes the output
                    // into S; the reader and stream can only be released afterwards.
                    stamper.Close();
                    reader.Close();
                    S.Close();
                }
            }
            // Appended after any error messages, so on success the path is Messages[0], which
            // EmailTRS relies on.
            objGenericResponse.Messages.Add(strSavePDFFile);
            return objGenericResponse;
        }

        /// <summary>
        /// This method gets all the required values for the TRS.
        /// It creates a report TRS in pdf format using iTextSharp library.
        /// and sends it as an email to the client.
        /// </summary>
        public GenericResponse EmailTRS(string strGroupId, string strClientId, bool isWalkin, string strIPOCode, int iRevision,string strEmailTemplateFile, 
                                                bool bAttachedPdf, string strPDFTemplateFile, string strPDFTagMapFile, string strDestPath, int iOfferType)
        {
            // Mails the TRS to the client: fetches the TRS tables, optionally renders and attaches
            // the PDF, fills the HTML body through MailBody and sends it through
            // GenericMethods.SendMailToUser. The response returned is the last one produced along
            // this path, the fetch response or the PDF response, with any failure message added to
            // it.
            GenericResponse objGenericResponse = new GenericResponse();
            objGenericResponse.Messages = new List<string>();

            // Added in version 2.7.7.. get all the required ref values here
            DataTable dtTRSDetails = null;
            DataTable dtBidDetails = null;
            string strAttachedPdfPath = string.Empty;

            // Both calls pass search mode 0 and a null application number, so the only selectors
            // passed are group, client, walk-in flag, IPO and revision.
            if (iOfferType == (int)Constants.ReportType.Offer_For_Sale)
                objGenericResponse = GetTRSReportForOFS(strGroupId, strClientId, isWalkin, strIPOCode, iRevision, 0, null);
            else
                objGenericResponse = GetTRSReport(strGroupId, strClientId, isWalkin, strIPOCode, iRevision, 0, null);

            // The member shown on the slip is looked up by the client's group id when the
            // XPLAZA_ACTIVE_STATUS setting is ON, otherwise GetMember receives an empty string.
            Member objMember = new Member(strConnection);

            if (ConfigManager.XPLAZA_ACTIVE_STATUS == "ON")
            {
                objMember.GetMember(strGroupId);
            }
            else
            {
                objMember.GetMember(string.Empty);
            }

            // A failed fetch, including one whose first table has an Error column, skips
            // everything below and returns the fetch response unchanged, so no mail is sent.
            if (objGenericResponse.ResponseStatus)
            {
                // Row 0 of Tables[0] supplies the header values and Tables[1] the bids, matching
                // what both renderers index.
                dtTRSDetails = objGenericResponse.ResponseDataset.Tables[0];
                dtBidDetails = objGenericResponse.ResponseDataset.Tables[1];

                if (bAttachedPdf)
                {
                    // The PDF response replaces the fetch response, so from here on its Messages,
                    // not the DataSet, go back to the caller.
                    objGenericResponse = GenerateTRSPDF(dtTRSDetails, dtBidDetails, objMember, strPDFTemplateFile, strPDFTagMapFile, strDestPath);

                    if (objGenericResponse.ResponseStatus)
                    {
                        strAttachedPdfPath = objGenericResponse.Messages[0];
                    }
                    else
                    {
                        // A PDF failure returns at once and no mail is sent.
                        return objGenericResponse;
                    }
                }

                // MailBody reports every failure by returning an empty builder rather than
                // throwing, so the length check below is the only failure test.
                StringBuilder strEmaiBody = MailBody(strEmailTemplateFile, dtTRSDetails, dtBidDetails, objMember);

                if (strEmaiBody.Length == 0)
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add("Fail to compose email");
                }
                else
                {
                    string strSubject = "TRS Report of " + dtTRSDetails.Rows[0][ColTRSIPOName].ToString();
                    // The recipient comes from the compressed email column and the sender from the
                    // SMTP setting; strAttachedPdfPath is still empty when no PDF was requested.
                    // An empty string back from SendMailToUser counts as success, anything else is
                    // added as the error message.
                    string strMailError = GenericMethods.SendMailToUser(GenericConfigManager.SMTP_RESETPASSMAIL_FROM, GenericMethods.UnCompress((byte[])dtTRSDetails.Rows[0][ColTRSEmail]), strSubject, strEmaiBody, strAttachedPdfPath);
                    if (strMailError != string.Empty)
                    {
                        objGenericResponse.ResponseStatus = false;
                        objGenericResponse.Messages.Add(strMailError);
                    }
                }
            }

            return objGenericResponse;
        }


        /// <summary>
        /// This method gets the email body which is to be in HTML format.
        /// </summary>
        private StringBuilder MailBody(string strEmailTemplateFile, DataTable dtTRSDetails, DataTable dtBidDetails, Member objMember)
        {
            // Fills the HTML email template with the same values as the PDF and returns it; an
            // empty builder means the body could not be built, whether the template was missing or
            // any step threw.
            StringBuilder strEmaiBody = new StringBuilder();
            strEmaiBody.Length = 0;
            try
            {
                //Check if the file exists
                if (File.Exists(strEmailTemplateFile))
                {
                    string strPaymentMode = string.Empty;
                    strPaymentMode = dtTRSDetails.Rows[0][ColTRSPaymentMode].ToString();

                    if (strPaymentMode == "ASBA")
                    {
                        // The ASBA templates are resolved with Server.MapPath relative to the
                        // current request, so this branch needs HttpContext.Current; outside a web
                        // request the access throws and the catch returns an empty body. When the
                        // ASBA branch display setting is ON the template with the branch row is
                        // used instead.
                        strEmailTemplateFile = HttpContext.Current.Server.MapPath("..\\Files\\IPO\\Templates\\Email\\TRSReportHTML_ASBA.htm");
                        if (IPOConfigManager.IPO_ASBA_BRANCH_FIELD_DISPLAY == "ON")
                            strEmailTemplateFile = HttpContext.Current.Server.MapPath("..\\Files\\IPO\\Templates\\Email\\TRSReportHTML_ASBAWITHBRANCH.htm");
                    }

                    //Content of the file is read and values are updated in the event specific template
                    using (StreamReader sr = new StreamReader(strEmailTemplateFile))
                        strEmaiBody.Append(sr.ReadToEnd());
                    strEmaiBody.Replace("%%=MEMBERNAME=%%", objMember.MemberName);
                    strEmaiBody.Replace("%%=SYNDICATECODE=%%", objMember.SyndicateCode);
                    
                    // Unlike the PDF, the email template receives the three address lines as
                    // separate placeholders, each substituted as is even when empty.
                    strEmaiBody.Replace("%%=MEMBERADDRESS1=%%", objMember.Address1);
                    strEmaiBody.Replace("%%=MEMBERADDRESS2=%%", objMember.Address2);
                    strEmaiBody.Replace("%%=MEMBERADDRESS3=%%", objMember.Address3);
                    
                    // Comma seprated phone nos.
                    string strPhoneNo = string.Empty;
                    if (objMember.PhoneNo1 != string.Empty)
                        strPhoneNo += objMember.PhoneNo1;

                    if (objMember.PhoneNo2 != string.Empty)
                        strPhoneNo = strPhoneNo + ", " + objMember.PhoneNo2;
                    
                    strEmaiBody.Replace("%%=MEMBERPHONE=%%", strPhoneNo);


                    strEmaiBody.Replace("%%=MEMBERFAX=%%", objMember.FaxNo1);
                    strEmaiBody.Replace("%%=MEMBEREMAIL=%%", objMember.EmailID);
                    strEmaiBody.Replace("%%=APPNO=%%", dtTRSDetails.Rows[0][ColTRSApplicationNo].ToString());
                    strEmaiBody.Replace("%%=REVISION=%%", dtTRSDetails.Rows[0][ColTRSRevisionNoText].ToString());
                    // The payment mode is substituted straight from the row; in MailBody it only
                    // decides the template, not which rows appear.
                    strEmaiBody.Replace("%%=PAYMODE=%%", dtTRSDetails.Rows[0][ColTRSPaymentMode].ToString());
                    strEmaiBody.Replace("%%=CHQNO=%%", dtTRSDetails.Rows[0][ColTRSChequeNo].ToString());
                    strEmaiBody.Replace("%%=PGTRANNO=%%", dtTRSDetails.Rows[0][ColTRSPGRefNo].ToString());
                    strEmaiBody.Replace("%%=AMOUNT=%%", dtTRSDetails.Rows[0][ColTRSMarginAmount].ToString());
                    strEmaiBody.Replace("%%=CLIENTID=%%", dtTRSDetails.Rows[0][ColTRSUserId].ToString());
                    strEmaiBody.Replace("%%=CLIENTNAME=%%", dtTRSDetails.Rows[0][ColTRSUserName].ToString());
                    strEmaiBody.Replace("%%=CLIENPANNO=%%", dtTRSDetails.Rows[0][ColTRSPAN].ToString());
                    strEmaiBody.Replace("%%=ADDRESS=%%", dtTRSDetails.Rows[0][ColTRSAddress].ToString());
                    strEmaiBody.Replace("%%=DATE=%%", dtTRSDetails.Rows[0][ColTRSDate].ToString());
                    strEmaiBody.Replace("%%=IPOCODE=%%", dtTRSDetails.Rows[0][ColTRSIPOCode].ToString());
                    strEmaiBody.Replace("%%=IPONAME=%%", dtTRSDetails.Rows[0][ColTRSIPOName].ToString());
                    strEmaiBody.Replace("%%=FACEVALUE=%%", dtTRSDetails.Rows[0][ColTRSFaceValue].ToString());
                    strEmaiBody.Replace("%%=EXCHANGE=%%", dtTRSDetails.Rows[0][ColTRSExchangeName].ToString());
                    strEmaiBody.Replace("%%=DPNO=%%", dtTRSDetails.Rows[0][ColTRSDPId].ToString());
                    strEmaiBody.Replace("%%=CLIENTDPNO=%%", dtTRSDetails.Rows[0][ColTRSBeneficiaryId].ToString());
                    strEmaiBody.Replace("%%=APPCAT=%%", dtTRSDetails.Rows[0][ColTRSAppCategory].ToString());
                    strEmaiBody.Replace("%%=PRICETPYE=%%", dtTRSDetails.Rows[0][ColTRSBidTypeText].ToString());
                    
                    //Added on 04-Sept-09 for ASBA 
                    strEmaiBody.Replace("%%=ASBABANK=%%",        dtTRSDetails.Rows[0][ColTRSBankName].ToString());
                    strEmaiBody.Replace("%%=ASBABRANCH=%%",      dtTRSDetails.Rows[0][ColTRSASBABranchName].ToString());
                    strEmaiBody.Replace("%%=ASBALOCATION=%%",    dtTRSDetails.Rows[0][ColTRSCityDesc].ToString());
                    strEmaiBody.Replace("%%=ACCOUNTNUMBER=%%",   dtTRSDetails.Rows[0][ColTRSASBAAccountNumber].ToString());
                    

                    //Fill Dynamic bid details here
                    for (int i = 0; i < dtBidDetails.Rows.Count; i++)
                    {
                        // Same numbering as the PDF: bid row 0 fills slot 1, row 1 fills slot 2.
                        strEmaiBody.Replace("%%=BIDID" + (i + 1) + "=%%", dtBidDetails.Rows[i][ColTRSBidId].ToString());
                        strEmaiBody.Replace("%%=QTY" + (i + 1) + "=%%", dtBidDetails.Rows[i][ColTRSQuantity].ToString());
                        strEmaiBody.Replace("%%=PRICE" + (i + 1) + "=%%", dtBidDetails.Rows[i][ColTRSPrice].ToString());
                        strEmaiBody.Replace("%%=VALUE" + (i + 1) + "=%%", dtBidDetails.Rows[i][ColTRSValue].ToString());
                        strEmaiBody.Replace("%%=ERROR" + (i + 1) + "=%%", dtBidDetails.Rows[i][ColTRSErrorCode].ToString());
                    }
                    //replace remaining blank fields
                    for (int i = 0; i < 3; i++)
                    {
                        // Blanks whichever of the three slots had no bid row, so a single bid
                        // leaves slots 2 and 3 empty.
                        strEmaiBody.Replace("%%=BIDID" + (i + 1) + "=%%", string.Empty);
                        strEmaiBody.Replace("%%=QTY" + (i + 1) + "=%%", string.Empty);
                        strEmaiBody.Replace("%%=PRICE" + (i + 1) + "=%%", string.Empty);
                        strEmaiBody.Replace("%%=VALUE" + (i + 1) + "=%%", string.Empty);
                        strEmaiBody.Replace("%%=ERROR" + (i + 1) + "=%%", string.Empty);
                    }

                }
                else
                {
                    // A missing template gives an empty body, which EmailTRS reports as a failure
                    // to compose the mail.
                    strEmaiBody.Length = 0;
                }
            }
            catch (Exception)
            {
                strEmaiBody.Length = 0;
            }

            return strEmaiBody;
        }


        /// <summary>
        /// This function retrieves applications with modification rejection reasons for given filter criteria
        /// </summary>
        public GenericResponse GetModificationRejectionReport(string strIPOCode, string strExchange, string strStatus, bool bClient, bool bManualClient,
                                                                                string strClientId, string strGroupId, string strFromDate, string strToDate,
                                                                                int iSubBrokFlag, string strSubBroker, bool bAdminUser,
                                                                                string strLoginUserId, string strLoginGroupId, string strSubBrokerCode, int iOfferType)
        {
            // Runs the modification rejection procedure with the filters in the order listed.
            // ResponseStatus is false, with the message for code IPO11, only when no DataSet comes
            // back, so an empty result set still counts as success.
            GenericResponse objGenericResponse = new GenericResponse();

            // Each call creates its own Database, shadowing the field shared by the TRS methods.
            Database dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            //Call the stp to get the filtered records
            objGenericResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetModificationRejectionReport", strIPOCode, strExchange, strStatus, bClient, bManualClient,
                                                                                        strClientId, strGroupId, strFromDate, strToDate, iSubBrokFlag, strSubBroker,
                                                                                        bAdminUser, strLoginUserId, strLoginGroupId, strSubBrokerCode, iOfferType);
            objGenericResponse.Messages = new List<string>();

            if (objGenericResponse.ResponseDataset == null)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                objGenericResponse.ResponseStatus = true;
            }

            return objGenericResponse;
        }//GetModificationRejectionReport ends here


        public GenericResponse DownloadTRSPDF(string strGroupId, string strClientId, bool isWalkin, string strIPOCode, int iRevision,
                                                string strPDFTemplateFile, string strPDFTagMapFile, string strDestPath, int iOfferType)
        {
            // Renders the TRS PDF for download instead of mailing it: same fetch and member lookup
            // as EmailTRS, then GenerateTRSPDF, whose response is returned with the file path as
            // its last message.
            GenericResponse objGenericResponse = new GenericResponse();
            objGenericResponse.Messages = new List<string>();

            // Added in version 2.7.7.. get all the required ref values here
            DataTable dtTRSDetails = null;
            DataTable dtBidDetails = null;
            string strAttachedPdfPath = string.Empty;

            // Offer-for-sale slips come from their own procedure; search mode 0 and a null
            // application number are passed as in EmailTRS.
            if (iOfferType == (int)Constants.ReportType.Offer_For_Sale)
                objGenericResponse = GetTRSReportForOFS(strGroupId, strClientId, isWalkin, strIPOCode, iRevision, 0, null);
            else
                objGenericResponse = GetTRSReport(strGroupId, strClientId, isWalkin, strIPOCode, iRevision, 0, null);

            Member objMember = new Member(strConnection);

            if (ConfigManager.XPLAZA_ACTIVE_STATUS == "ON")
            {
                objMember.GetMember(strGroupId);
            }
            else
            {
                objMember.GetMember(string.Empty);
            }

            // Only a successful fetch reaches rendering; its Tables[0] and Tables[1] must hold the
            // header row and the bids.
            if (objGenericResponse.ResponseStatus)
            {
                dtTRSDetails = objGenericResponse.ResponseDataset.Tables[0];
                dtBidDetails = objGenericResponse.ResponseDataset.Tables[1];

                objGenericResponse = GenerateTRSPDF(dtTRSDetails, dtBidDetails, objMember, strPDFTemplateFile, strPDFTagMapFile, strDestPath);
            }
            else
            {
                // A failed fetch is reported as a PDF failure; the fetch response, with its
                // DataSet if any, is returned with this message added.
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add("Fail to generate PDF");
                return objGenericResponse;
            }
            return objGenericResponse;
        }

        /// <summary>
        /// This function retrieves applications with allocation details for given filter criteria
        /// </summary>
        public GenericResponse GetAllocationReport(string strIPOCode, string strExchange, string strStatus, bool bClient, bool bRetailClient, bool bWalkinClient, 
                                                            string strClientId, string strGroupId, string strFromDate, string strToDate, string strLoginUserId, string strLoginGroupId
                                                            , string strAllocationNo, int iOfferType)
        {
            // Runs the allocation report procedure with the filters in the order listed; the IPO11
            // message and a false ResponseStatus are set only when no DataSet comes back.
            GenericResponse objGenericResponse = new GenericResponse();

            Database dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            //Call the stp to get the filtered records
            objGenericResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetAllocationReport", strIPOCode, strExchange, strStatus, bClient, bRetailClient, bWalkinClient,
                                                                                                                strClientId, strGroupId, strFromDate, strToDate, 
                                                                                                                strLoginUserId, strLoginGroupId,
                                                                                                                strAllocationNo, iOfferType);

            objGenericResponse.Messages = new List<string>();

            if (objGenericResponse.ResponseDataset == null)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                objGenericResponse.ResponseStatus = true;
            }

            return objGenericResponse;
        }

        /// <summary>
        /// This function retrieves the trade history for given filter criteria
        /// </summary>
        public GenericResponse GetTradeHistory(string strIPOCode, string strExchange, string strStatus, bool bClient, bool bManualClient,
                                                                                string strClientId, string strGroupId, string strFromDate, string strToDate)
        {
            // Runs the trade history procedure; same null-DataSet convention, so an empty result
            // set is still a success.
            GenericResponse objGenericResponse = new GenericResponse();

            Database dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            //Call the stp to get the filtered records

            objGenericResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetTradeHistory", strIPOCode, strExchange, strStatus, bClient, bManualClient,
                                                                                        strClientId, strGroupId, strFromDate, strToDate);

            objGenericResponse.Messages = new List<string>();

            if (objGenericResponse.ResponseDataset == null)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                objGenericResponse.ResponseStatus = true;
            }

            return objGenericResponse;
        }//GetTradeHistory ends here


        /// <summary>
        /// This function retrieves bidwise client count for given IPOCode 
        /// based on filtering criteria as part of BDIC769 bid Count/BIDWISE_FUND
        /// </summary>
        public GenericResponse GetBranchwiseBidCount(string strIPOCode, string strBidStatus, int iClientSearchFlag, string strLoggedInUserId, string strLoggedInGroupId, string strReportType, string strOfferType)
        {
            // Runs the branchwise bid count procedure; the report type and offer type are passed
            // through as text. ResponseStatus is false with the IPO11 message only when no DataSet
            // comes back.
            GenericResponse objGenericResponse = new GenericResponse();

            Database dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            //Call the stp to get the filtered records
            objGenericResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetBranchwiseReport", strIPOCode, strBidStatus, iClientSearchFlag, strLoggedInUserId, strLoggedInGroupId, strReportType, strOfferType);

            if (objGenericResponse.ResponseDataset == null)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                objGenericResponse.ResponseStatus = true;
            }

            return objGenericResponse;
        }//GetBranchwiseBidCount ends here

        /// <summary>
        /// Runs the PI modification procedure with the client search flag, the logged-in user and
        /// group, and the report type, under the same null-DataSet convention.
        /// </summary>
        public GenericResponse GetPIModificationReport(string strIPOCode, int iClientSearchFlag, string strLoggedInUserId, string strLoggedInGroupId, string strReportType)
        {
            GenericResponse objGenericResponse = new GenericResponse();

            Database dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            //Call the stp to get the filtered records
            objGenericResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetPIModificationReport", strIPOCode, iClientSearchFlag, strLoggedInUserId, strLoggedInGroupId, strReportType);

            if (objGenericResponse.ResponseDataset == null)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                objGenericResponse.ResponseStatus = true;
            }

            return objGenericResponse;
        }//GetPIModificationReport ends here

        /// <summary>
        /// This function retrieves exportwise bid count for given IPOCode 
        /// based on filtering criteria as part of BDIC769 bid Count report
        /// </summary>
        public GenericResponse GetExportwiseBidCount(string strIPOCode, int iClientSearchFlag, string strLoggedInUserId, string strLoggedInGroupId, string strReportType, string strOfferType)
        {
            // Runs the exportwise bid count procedure; a null DataSet is the only failure case,
            // reported with the IPO11 message.
            GenericResponse objGenericResponse = new GenericResponse();

            Database dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            //Call the stp to get the filtered records
            objGenericResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetExportwiseReport", strIPOCode, iClientSearchFlag, strLoggedInUserId, strLoggedInGroupId, strReportType, strOfferType);

            if (objGenericResponse.ResponseDataset == null)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                objGenericResponse.ResponseStatus = true;
            }

            return objGenericResponse;
        }//GetExportwiseBidCount ends here

        /// <summary>
        /// This function retrieves the bid wise fund data for a particular IPO serch flag
        /// depending upon the user.
        /// </summary>
        /// <remarks>
        /// Code added in Version BDIP276 for showing bid wise funds data
        /// </remarks>
        public GenericResponse GetBidwiseClientFund(int iIPOSearchFlag, string strIPOCode, int iClientSearchFlag, string strClientId, string strGroupId, long lApplicationNo,
                                                            string strLoggedInUserId, string strLoggedInGroupId, int iOfferType)
        {
            // Runs the bid-wise client fund procedure; the application number is passed as a long,
            // and a null DataSet is the only failure case.
            GenericResponse objGenericResponse = new GenericResponse();

            Database dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            //Call the stp to get the filtered records
            objGenericResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetBidwiseClientFundReport", iIPOSearchFlag, strIPOCode, iClientSearchFlag, strClientId, strGroupId, lApplicationNo,
                strLoggedInUserId, strLoggedInGroupId, iOfferType);

            if (objGenericResponse.ResponseDataset == null)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                objGenericResponse.ResponseStatus = true;
            }

            return objGenericResponse;
        }//GetBidwiseClientFund ends here

        /// <summary>
        /// This function retrieves adminwise bid count for given IPOCode 
        /// based on filtering criteria as part of BDIC769 bid Count report
        /// </summary>
        public GenericResponse GetAdminWiseBidCount(string strIPOCode, string strBidStatus, int iClientSearchFlag, string strLoggedInUserId, string strLoggedInGroupId, int iAdminCategoryId, string strReportType, int iOfferType)
        {
            // Runs the admin-wise bid count procedure, filtered by the admin category id among the
            // other parameters; a null DataSet is the only failure case.
            GenericResponse objGenericResponse = new GenericResponse();

            Database dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            //Call the stp to get the filtered records
            objGenericResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetAdminWiseReport", strIPOCode, strBidStatus, iClientSearchFlag, strLoggedInUserId, strLoggedInGroupId, iAdminCategoryId, strReportType, iOfferType);

            if (objGenericResponse.ResponseDataset == null)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                objGenericResponse.ResponseStatus = true;
            }

            return objGenericResponse;
        }//GetAdminWiseBidCount ends here

        /// <summary>
        /// This function retrieves admin categories for given member
        /// </summary>
        public GenericResponse GetAdminCategories(string strLoggedInUserId, string strLoggedInGroupId)
        {
            // Runs the mapped category procedure for the logged-in user and group; the DataSet is
            // returned as is when present.
            GenericResponse objGenericResponse = new GenericResponse();

            Database dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            //Call the stp to get the filtered records
            objGenericResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetMappedCategory", strLoggedInUserId, strLoggedInGroupId);

            if (objGenericResponse.ResponseDataset == null)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                objGenericResponse.ResponseStatus = true;
            }

            return objGenericResponse;
        }//GetAdminCategories ends here

        /// <summary>
        /// This function retrieves subbroker wise bid count for given IPOCode 
        /// based on filtering criteria as part of BDIC769 bid Count report
        /// </summary>
        public GenericResponse GetSubBrokerWiseBidCount(string strIPOCode, string strBidStatus, int iClientSearchFlag, string strLoggedInUserId, string strLoggedInGroupId, int iAdminCategoryId, string strSubBrokerId, string strSubBrokerCode, string strReportType, int iOfferType)
        {
            // Runs the sub-broker-wise bid count procedure with the sub-broker id and code in
            // addition to the admin category; a null DataSet is the only failure case.
            GenericResponse objGenericResponse = new GenericResponse();

            Database dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            //Call the stp to get the filtered records
            objGenericResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetSubBrokerWiseReport", strIPOCode, strBidStatus, iClientSearchFlag, strLoggedInUserId, strLoggedInGroupId, iAdminCategoryId, strSubBrokerId, strSubBrokerCode, strReportType, iOfferType);

            if (objGenericResponse.ResponseDataset == null)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                objGenericResponse.ResponseStatus = true;
            }

            return objGenericResponse;
        }//GetSubBrokerWiseBidCount ends here

        /// <summary>
        /// This function retrieves bond allocation details for given filter criteria
        /// </summary>
        //  Bond Related Changes Starts.
        public GenericResponse GetBondAllocationReport(string strBondCode, string strStatus, bool bClient, bool bRetailClient, bool bWalkinClient,
                                                          string strClientId, string strGroupId, string strFromDate, string strToDate, string strLoginUserId, string strLoginGroupId
                                                          , string strAllocationNo, int iExchangeID)
        {
            // Runs the bond allocation procedure keyed by bond code and exchange id instead of IPO
            // code and offer type; a missing DataSet is reported with the BOND11 message rather
            // than IPO11.
            GenericResponse objGenericResponse = new GenericResponse();

            Database dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            //Call the stp to get the filtered records
            objGenericResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_BondGetAllocationReport", strBondCode, strStatus, bClient, bRetailClient, bWalkinClient,
                                                                                                                strClientId, strGroupId, strFromDate, strToDate,
                                                                                                                strLoginUserId, strLoginGroupId,
                                                                                                                strAllocationNo, iExchangeID);
            objGenericResponse.Messages = new List<string>();

            if (objGenericResponse.ResponseDataset == null)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("BOND11"));
            }
            else
            {
                objGenericResponse.ResponseStatus = true;
            }

            return objGenericResponse;
        }
        //  Bond Related Changes Ends.

        #endregion Methods
    }
}
