/*
 * Lists and updates cheque records for a bond through stored procedures, and builds XML fragments
 * from a `DataTable`. The caller sets the filter properties, then calls `GetPGChequeList`, which
 * sends them in a fixed order to `stp_BondGetPGChequeList`. `UpdatePGChequeDetails` sends the
 * cheque data and reports success only when every status row succeeds. Both methods share one
 * `Database`, created on first use from the constructor's setting.
 */
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Data;
using System.Data.Common;
using System.Xml;

namespace LORVETRO.IPOBL
{
    public class BondPGChequeUpdation
    {     
        private string strBondCode;
        private long lApplicationNo;
        private bool bClient;
        private string strClientId;
        private string strGroupId;
        private string strFromDate;
        private string strToDate;
        private string strExportStatus;


        public string BondCode
        {
            get { return strBondCode; }
            set { strBondCode = value; }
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


        #region Constructor
        private string strIPOConnection = String.Empty;        
        /// <summary>
        /// Created by whichever method runs first and reused by the other.
        /// </summary>
        private Database dbIPOConnect = null;              
       
        
        public BondPGChequeUpdation(string strIPOConnString)
        {
            strIPOConnection = strIPOConnString;            
        }
        #endregion
        
        public GenericResponse GetPGChequeList()
        {
            GenericResponse gResponse = new GenericResponse();
            gResponse.ResponseStatus = true;            
            if (dbIPOConnect == null)
                dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            // The properties are matched to procedure parameters by position, so this order must
            // follow the procedure's parameter list.
            gResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_BondGetPGChequeList", BondCode, ApplicationNo, IsClient, ClientId,
                GroupId, FromDate, ToDate, ExportStatus);

            if (gResponse.ResponseDataset == null)
            {
                gResponse.ResponseStatus = false;
                gResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));

            }
            else
            {
                gResponse.ResponseStatus = true;
            }
            return gResponse;

        }
        /// <summary>
        /// `strPGChequeInfo` is passed through to `stp_BondUpdatePGChequeDetails` as given;
        /// `CreateElementXML` below produces text of that kind from a table.
        /// </summary>
        public GenericResponse UpdatePGChequeDetails(string strPGChequeInfo, string strBankId,
        string strFromSeries, string strToSeries, string strMICRCode, DateTime dtChequeDate, string strAccountNo, string strBankBranch)
        {
            GenericResponse gResponse = new GenericResponse();
            gResponse.ResponseStatus = true;            
            if (dbIPOConnect == null)
                dbIPOConnect = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            gResponse.ResponseDataset = dbIPOConnect.ExecuteDataSet("stp_BondUpdatePGChequeDetails", strPGChequeInfo, strBankId,
                strFromSeries, strToSeries, strMICRCode, dtChequeDate, strAccountNo, null, strBankBranch);


            if (gResponse.ResponseDataset == null)
            {
                gResponse.ResponseStatus = false;
                gResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }

            else
            {
                // All-or-nothing result: one row with `nSuccess` of "0" makes the whole update
                // report failure. For example, rows 1, 0, 1 give false, and an empty status table
                // gives true.
                DataTable dtStatus = gResponse.ResponseDataset.Tables[0];
                bool bFullSuccess = true;
                foreach (DataRow dr in dtStatus.Rows)
                {
                    // Compared as text, so the column must render exactly as "0" to count as a
                    // failure.
                    if (dr["nSuccess"].ToString() == "0")
                    {
                        bFullSuccess = false;
                    }

                }
                gResponse.ResponseStatus = bFullSuccess;
                
            }
            return gResponse;
        }  
        
        /// <summary>
        /// Produces one fragment per row: a new element named `strRootNodeName` with a child
        /// element per column, named after the column and holding the cell's text. The fragments
        /// are joined with no enclosing element. For example, root "Row" with columns A and B and
        /// two rows gives
        /// `&lt;Row&gt;&lt;A&gt;1&lt;/A&gt;&lt;B&gt;x&lt;/B&gt;&lt;/Row&gt;&lt;Row&gt;…&lt;/Row&gt;`.
        /// An empty table yields "".
        /// </summary>
        public static string CreateElementXML(string strRootNodeName, DataTable dtRowColumnPair)
        {
            string strElementXML = "";
            try
            {
                XmlDocument xmlDoc = null;
                XmlNode xmlRootNode = null;
                XmlNode xmlElementNode = null;
                for (int iRow = 0; iRow < dtRowColumnPair.Rows.Count; iRow++)
                {
                    // A new document is needed for each row because an `XmlDocument` can hold only
                    // one root element; appending a second root to the same document would throw.
                    xmlDoc = new XmlDocument();
                    xmlRootNode = xmlDoc.CreateNode(XmlNodeType.Element, strRootNodeName, string.Empty);
                    
                    for (int iCol = 0; iCol < dtRowColumnPair.Columns.Count; iCol++)
                    {
                        xmlElementNode = xmlDoc.CreateElement(dtRowColumnPair.Columns[iCol].ColumnName);
                        // Cells go through `ToString()`, so a database null becomes an empty
                        // element.
                        xmlElementNode.InnerText = dtRowColumnPair.Rows[iRow][iCol].ToString();
                        xmlRootNode.AppendChild(xmlElementNode);
                    }
                    xmlDoc.AppendChild(xmlRootNode);
                    strElementXML += xmlDoc.InnerXml;
                }
               
            }
            catch (Exception ex)
            {
                // Errors, such as a column name that is not a valid XML name, are logged and
                // swallowed. The method then returns whatever rows were already joined before the
                // failing one.
                ErrorLog.WriteLog("PGChequeUpdation.cs", "CreateElementXML", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return strElementXML;
            
        }
    }
}
