/*
 * Wraps IPO stored procedures that list, check and update PG cheque records, and adds a static
 * helper that turns a DataTable into XML element text. GetPGChequeList takes its filter values
 * from the properties, so they must be set before it runs. The other two database methods take
 * their inputs as arguments. Each database method creates the Enterprise Library Database from the
 * constructor's connection name on first use and reuses it afterwards. Each returns a
 * GenericResponse whose dataset holds the procedure's result.
 */
namespace LORVETRO.IPOBL
{
    using System;
    using LORVETRO.GenericBL;
    using Microsoft.Practices.EnterpriseLibrary.Data;

    #region PGChequeUpdation class

    public class PGChequeUpdation
    {
        #region Class Member Declaration

        /// <summary>
        /// The fields from here to strExportStatus back the filter properties and are read only by
        /// GetPGChequeList, which passes them in this order as procedure parameters.
        /// </summary>
        private string strIPOCode;
        private long lApplicationNo;
        private bool bClient;
        private string strClientId;
        private string strGroupId;
        private string strFromDate;
        private string strToDate;
        private string strExportStatus;

        // For database initialization
        private string strIPOConnection = string.Empty;
        /// <summary>
        /// Created lazily by whichever method runs first and shared by every later call on this
        /// instance.
        /// </summary>
        Database dbIPOConnect = null;

        #endregion

        #region Public Properties

        public string IPOCode
        {
            get { return strIPOCode; }
            set { strIPOCode = value; }
        }

        public long ApplicationNo
        {
            get { return lApplicationNo; }
            set { lApplicationNo = value; }
        }

        public bool IsClient
        {
            get { return bClient; }
            set { bClient = value; }
        }

        public string ClientId
        {
            get { return strClientId; }
            set { strClientId = value; }
        }

        public string GroupId
        {
            get { return strGroupId; }
            set { strGroupId = value; }
        }

        public string FromDate
        {
            get { return strFromDate; }
            set { strFromDate = value; }
        }

        public string ToDate
        {
            get { return strToDate; }
            set { strToDate = value; }
        }
        public string ExportStatus
        {
            get { return strExportStatus; }
            set { strExportStatus = value; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PGChequeUpdation"/> class.
        /// </summary>
        /// <param name="strIPOConnString">The STR IPO conn string.</param>
        public PGChequeUpdation(string strIPOConnString)
        {
            // Only the connection name is kept; no database object is built until a method needs
            // one.
            strIPOConnection = strIPOConnString;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the PG cheque list.
        /// </summary>
        /// <returns></returns>
        public GenericResponse GetPGChequeList()
        {
            GenericResponse objGenericResponse = new GenericResponse();
            objGenericResponse.ResponseStatus = true;
            if (dbIPOConnect == null)
                dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            // Enterprise Library matches these values to the procedure's parameters by position,
            // so this order must follow the procedure's declared order; swapping two arguments
            // would send, say, the ClientId value into the GroupId parameter.
            objGenericResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOGetPGChequeList", IPOCode, ApplicationNo, IsClient, ClientId, GroupId,
                FromDate, ToDate, ExportStatus);
            // A null dataset is reported as failure with message code IPO11; any returned dataset,
            // even one with no rows, counts as success.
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
        /// Determines whether [is cheque no valid] [the specified STR IPO code].
        /// </summary>
        /// <param name="strIPOCode">The STR IPO code.</param>
        /// <param name="strBankName">Name of the STR bank.</param>
        /// <param name="strChequeNo">The STR cheque no.</param>
        /// <returns>
        ///   <c>true</c> if [is cheque no valid] [the specified STR IPO code]; otherwise, <c>false</c>.
        /// </returns>
        public GenericResponse IsChequeNoValid(string strIPOCode, string strBankName, string strChequeNo)
        {
            GenericResponse objResponse = new GenericResponse();
            System.Data.DataTable dtResult = new System.Data.DataTable();
            if (dbIPOConnect == null)
                dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection, true);

            // ResponseStatus only records whether a dataset came back, so the caller reads the
            // cheque number's verdict from the returned dataset itself.
            objResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOCheckNewCheqNo", strIPOCode, strBankName, strChequeNo);
            if (objResponse.ResponseDataset == null)
                objResponse.ResponseStatus = false;
            else
                objResponse.ResponseStatus = true;
            return objResponse;
        }
        /// <summary>
        /// Updates the PG cheque details.
        /// </summary>
        /// <param name="strPGChequeInfo">The STR PG cheque info.</param>
        /// <param name="strBankId">The STR bank id.</param>
        /// <param name="strFromSeries">From series.</param>
        /// <param name="strToSeries">To series.</param>
        /// <param name="strMICRCode">The STR MICR code.</param>
        /// <param name="dtChequeDate">The dt cheque date.</param>
        /// <param name="strAccountNo">The STR account no.</param>
        /// <param name="strBankBranch">The STR bank branch.</param>
        /// <returns></returns>
        public GenericResponse UpdatePGChequeDetails(string strPGChequeInfo, string strBankId,
            string strFromSeries, string strToSeries, string strMICRCode, DateTime dtChequeDate,
            string strAccountNo, string strBankBranch)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            objGenericResponse.ResponseStatus = true;
            if (dbIPOConnect == null)
                dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            // The eighth argument is null, so that procedure parameter gets no value from this
            // method; the remaining values follow the procedure's parameter order.
            objGenericResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_IPOUpdatePGChequeDetails", strPGChequeInfo, strBankId,
                strFromSeries, strToSeries, strMICRCode, dtChequeDate, strAccountNo, null, strBankBranch);
            if (objGenericResponse.ResponseDataset == null)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                // Only the first result table is inspected, so the procedure must return at least
                // one table whenever it returns a dataset.
                System.Data.DataTable dtResult = objGenericResponse.ResponseDataset.Tables[0];
                bool blnSuccess = true;
                // One row whose nSuccess reads "0" fails the whole update; rows with 1, 0, 1 give
                // false, while a table with no rows leaves the status true.
                foreach (System.Data.DataRow dr in dtResult.Rows)
                {
                    if (dr["nSuccess"].ToString() == "0")
                    {
                        blnSuccess = false;
                    }
                }
                objGenericResponse.ResponseStatus = blnSuccess;
            }
            return objGenericResponse;
        }
        /// <summary>
        /// Create element string
        /// </summary>
        /// <param name="strRootNodeName">parent tag name</param>
        /// <param name="dtRowColumnPair">Pair containing Column name and Value</param>
        /// <returns></returns>
        public static string CreateElementXML(string strRootNodeName, System.Data.DataTable dtRowColumnPair)
        {
            string strElement = "";
            try
            {
                System.Xml.XmlDocument doc = null;
                System.Xml.XmlNode xnRoot = null;
                System.Xml.XmlNode xnColumn = null;

                // Each row becomes one element named strRootNodeName, with one child per column
                // named after that column and holding the cell text; an empty table yields an
                // empty string.
                for (int i = 0; i < dtRowColumnPair.Rows.Count; i++)
                {
                    // A fresh XmlDocument per row is needed because a document may hold only one
                    // root element; each row's XML is then appended as text.
                    doc = new System.Xml.XmlDocument();
                    xnRoot = doc.CreateNode(System.Xml.XmlNodeType.Element, strRootNodeName, string.Empty);

                    for (int j = 0; j < dtRowColumnPair.Columns.Count; j++)
                    {
                        xnColumn = doc.CreateElement(dtRowColumnPair.Columns[j].ColumnName);
                        // InnerText escapes characters such as < and &, and a DBNull cell becomes
                        // empty text.
                        xnColumn.InnerText = dtRowColumnPair.Rows[i][j].ToString();
                        xnRoot.AppendChild(xnColumn);
                    }

                    doc.AppendChild(xnRoot);
                    // Root "Cheque" with columns No and Amt and rows (101, 500) and (102, 750)
                    // gives
                    // <Cheque><No>101</No><Amt>500</Amt></Cheque><Cheque><No>102</No><Amt>750</Amt></Cheque>,
                    // a run of sibling elements with no single enclosing root.
                    strElement += doc.InnerXml;
                }
            }
            catch (Exception ex)
            {
                // Errors, such as a column name that is not a valid XML name, are logged and then
                // rethrown unchanged to the caller.
                ErrorLog.WriteLog("PGChequeUpdation.cs", "CreateElementXML", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
            return strElement;
        }
        #endregion
    }
    #endregion
}
