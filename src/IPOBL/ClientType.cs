/*
 * Wraps stored procedures that read and write client-type records and their exchange-code,
 * instrument and bond-category mappings, and returns each result in a GenericResponse. Every
 * public method creates the shared Database object on first use from the value given to the
 * constructor, then calls one procedure with its arguments passed by position. Saving exchange
 * codes first turns DataTables into an XML string through CreateExchangeCodeXML. Several
 * mapped-list methods run the returned DataSet through ProcessClientTypeName or
 * ProcessIPOClientTypeName, which fill name columns in its first table in place, so callers see
 * the enriched rows in the response. Some methods set ResponseStatus from a scalar or a returned
 * value, and others return the dataset without setting it.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Text;
//DataSet...
using System.Data;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
//SQL Server
using System.Data.SqlClient;
using System.Xml;
#endregion

namespace LORVETRO.IPOBL
{
    /// <summary>
    /// Each instance holds one Database that all its methods create on first need and reuse, so one
    /// object can serve many calls in sequence.
    /// </summary>
    public class ClientType
    {
        #region Private Variables
        /// <summary>
        /// Passed to DatabaseFactory.CreateDatabase the first time any method needs the database;
        /// it is stored as given, with no check for an empty value.
        /// </summary>
        private string strConnection = string.Empty;
        /// <summary>
        /// Starts null and is created by the first call that finds it null, then reused. Every
        /// public method repeats the same null check before touching it, so any new method must do
        /// the same.
        /// </summary>
        Database dbNetNetAdmin = null;
        #endregion Private Variables

        #region Constructor

        /// <summary>
        /// No database work happens here; the connection is only created when a method first runs.
        /// </summary>
        public ClientType(string strConnString)
        {
            strConnection = strConnString;
        }
        #endregion


        /// <summary>
        /// Lists the exchange codes mapped to a client type
        /// </summary>
        /// <param name="strClientTypeCode"></param>
        /// <param name="sValue"></param>
        /// <param name="iCondition"></param>
        /// <returns></returns>
        public GenericResponse ListExchangeClientType(string strClientTypeCode, string sValue, int iCondition)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            // This lazy creation runs once per instance; later calls on the same object reuse the
            // Database built here.
            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // Values go to the procedure by position, so the order strClientTypeCode, sValue,
            // iCondition must match its parameter list.
            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOViewExchangeClientTypeCode", strClientTypeCode, sValue,iCondition);
            // Success here only means a DataSet came back; a result with empty tables still yields
            // true.
            if (objResponse.ResponseDataset != null)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;

            return objResponse;
        } 
        /// <summary>
        /// Function to save the added or modified exchange codes of a client type
        /// </summary>
        /// <param name="strClientTypeCode">Client type code</param>
        /// <param name="dtExchangeCode">Datatable containing values to write in XML format</param>
        /// <param name="dtCounterExchangeCode">Datatable containing the counter values to write in XML format</param>
        /// <param name="strMode">Save mode</param>
        /// <returns></returns>
       
        public GenericResponse SaveExchangeClientType(string strClientTypeCode, DataTable dtExchangeCode,DataTable dtCounterExchangeCode, int iStatus, 
            string strMode,string strLabel, string strAmt, int iCondition, string strCounterLabel, string strCounterAmt, int iCounterCondition)
        {
            // The main exchange-code table is always serialized; a table with no rows still
            // produces the bare wrapper element.
            string strXMl = CreateExchangeCodeXML(dtExchangeCode);
            string strCounterXml = string.Empty;
            // The counter XML is built only when iCondition is non-zero. With 0 the procedure
            // receives an empty string and dtCounterExchangeCode is never read, so it may be null
            // in that case.
            if(iCondition != 0)
                strCounterXml = CreateExchangeCodeXML(dtCounterExchangeCode);
            
           
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // Eleven values are passed by position in the procedure's parameter order, and both
            // XML strings go as plain text.
            var strResult = dbNetNetAdmin.ExecuteScalar("stp_IPOSaveClientTypeExchangeCode", strClientTypeCode, iStatus,strXMl,strCounterXml, strMode, strLabel, strAmt,iCondition, strCounterLabel, strCounterAmt, iCounterCondition);
            // Convert.ToString turns a null or DBNull scalar into an empty string, so a procedure
            // that returns nothing counts as success.
            string strRes = Convert.ToString(strResult);
            if (strRes == "")
            {
                objResponse.ResponseStatus = true;
            }
            else
            {
                // Any non-empty scalar is treated as error text and handed back in Messages.
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(strRes);
            }
            return objResponse;
        }
        /// <summary>
        /// Builds one Exchange element per row, with one child element per column that is named
        /// after the column and holds the cell value in upper case, and wraps them all in a single
        /// ExchangeDetails root. For a table with columns Code and Seg and one row ("bse", "eq"),
        /// the result is
        /// &lt;ExchangeDetails&gt;&lt;Exchange&gt;&lt;Code&gt;BSE&lt;/Code&gt;&lt;Seg&gt;EQ&lt;/Seg&gt;&lt;/Exchange&gt;&lt;/ExchangeDetails&gt;.
        /// With no rows, it is &lt;ExchangeDetails&gt;&lt;/ExchangeDetails&gt;.
        /// </summary>
        private string CreateExchangeCodeXML(DataTable dtExchangeCode)
        {
            string strXml = string.Empty;
            string strMainNodeName = "Exchange";

            StringBuilder strEntireXml = new StringBuilder();

            XmlDocument doc = null;
            XmlNode parentNode = null;
            XmlNode childNode = null;
            for (int count = 0; count < dtExchangeCode.Rows.Count; count++)
            {
                // A fresh XmlDocument is made for each row because a document accepts only one
                // root element; each row's InnerXml is then appended as text to the builder.
                doc = new XmlDocument();
                parentNode = doc.CreateNode(XmlNodeType.Element, strMainNodeName, string.Empty);
                for (int i = 0; i < dtExchangeCode.Columns.Count; i++)
                {
                    // Column names become element names, so they must be valid XML names or
                    // CreateElement throws.
                    childNode = doc.CreateElement(dtExchangeCode.Columns[i].ColumnName);
                    // Setting InnerText escapes characters such as < and &, and Convert.ToString
                    // renders DBNull as an empty element.
                    childNode.InnerText = Convert.ToString(dtExchangeCode.Rows[count][i]).ToUpper();
                    parentNode.AppendChild(childNode);
                }
                doc.AppendChild(parentNode);
                strEntireXml.Append(doc.InnerXml);
            }
            strXml = "<ExchangeDetails>" + strEntireXml.ToString() + "</ExchangeDetails>";
            return strXml;
        }

        /// <summary>
        /// Function to get the parameter Client Type code list
        /// </summary>
        /// <param name="bActiveOnly"></param>
        /// <returns></returns>
        public GenericResponse GetClientTypeList(bool bActiveOnly)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();


            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // Passes the fixed values "C", "", "" and uses only the first returned table. That
            // table must carry sBSECode, sNSECode and sStatus columns, or the Remove calls below
            // throw.
            var dsClientType = dbNetNetAdmin.ExecuteDataSet("stp_GetClientTypeList", "C", "", "");

            // Copying detaches the table from the returned DataSet. Without the copy, adding it to
            // the new DataSet below would throw, because a DataTable can belong to only one
            // DataSet.
            DataTable dtClientType = dsClientType.Tables[0].Copy();
            dtClientType.Columns.Remove("sBSECode");
            dtClientType.Columns.Remove("sNSECode");
            if (bActiveOnly)
            {
                DataView dvClientType = dtClientType.DefaultView;
                // The filter keeps rows whose sStatus is the string '1', and ToTable gives a new
                // standalone table holding just those rows.
                dvClientType.RowFilter = "sStatus = '1'";
                dtClientType = dvClientType.ToTable();
            }
            // sStatus is dropped only after filtering because the row filter needs that column.
            dtClientType.Columns.Remove("sStatus");

            if (dtClientType != null)
                objResponse.ResponseStatus = true;
            else
            {
                objResponse.ResponseStatus = false;
            }

            // The caller gets a new DataSet holding this one trimmed table, not the procedure's
            // original result.
            objResponse.ResponseDataset = new DataSet();
            objResponse.ResponseDataset.Tables.Add(dtClientType);
            return objResponse;
        }

        /// <summary>
        /// Function to get the mapped Client Type code list
        /// </summary>
        /// <param name="iAppCategory"></param>
        /// <param name="strIPOCode"></param>
        /// <param name="bActiveOnly"></param>
        /// <returns></returns>
        public GenericResponse GetMappedClientTypeList(int iAppCategory,string strIPOCode,bool bActiveOnly)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // Shaped the same way as GetClientTypeList, except that only sStatus is removed, so
            // every other column of the procedure's first table is returned.
            var dsClientType = dbNetNetAdmin.ExecuteDataSet("stp_GetMappedClientTypeList", iAppCategory ,strIPOCode);
            DataTable dtClientType = dsClientType.Tables[0].Copy();

            if (bActiveOnly)
            {
                DataView dvClientType = dtClientType.DefaultView;
                dvClientType.RowFilter = "sStatus = '1'";
                dtClientType = dvClientType.ToTable();
            }
            dtClientType.Columns.Remove("sStatus");

            if (dtClientType != null)
                objResponse.ResponseStatus = true;
            else
            {
                objResponse.ResponseStatus = false;
            }

            objResponse.ResponseDataset = new DataSet();
            objResponse.ResponseDataset.Tables.Add(dtClientType);
            return objResponse;
        }

        /// <summary>
        /// Chooses the bond or the IPO validation procedure. The bond one also receives both
        /// conditions and both amounts, while the IPO one gets only the client type code and the
        /// four exchange codes. The dataset is returned as is and ResponseStatus is not set here,
        /// so the caller reads the outcome from the dataset.
        /// </summary>
        public GenericResponse ValidateExchangeCodes(string strClientTypeCode, string strBondBSECode,string strBondNSECode,
            string strIPOBSECode, string strIPONSECode, int iPCondition,int iCCondition, string strPAmt, string strCAmt,bool isBond)
        {
            GenericResponse objResponse = new GenericResponse();
            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            if (isBond)
                objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_BondsValidateExchClientTypeCode", strClientTypeCode, strBondBSECode, strBondNSECode, strIPOBSECode, strIPONSECode, iPCondition, iCCondition,strPAmt,strCAmt);

            else
                objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOValidateExchClientTypeCode", strClientTypeCode, strBondBSECode, strBondNSECode, strIPOBSECode, strIPONSECode);

            return objResponse;
        }

        #region Client Type Mapping
        /// <summary>
        /// Returns the IPO client-type master exactly as the procedure yields it;
        /// GetBondClientTypeMapping below follows the same pattern with the bond procedure.
        /// </summary>
        public GenericResponse GetClientTypeMapping()
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetClientTypeMaster");
            return objResponse;
        }

        /// <summary>
        /// Gets the client type mapping for bonds
        /// </summary>
        /// <returns></returns>
        public GenericResponse GetBondClientTypeMapping()
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_BondGetClientTypeMaster");
            return objResponse;
        }

        /// <summary>
        /// Fetches the IPO list and fills ClientTypeName and ClientTypeCodeName through
        /// ProcessClientTypeName. That method changes the dataset's first table in place, so its
        /// discarded return value is already visible in the response.
        /// </summary>
        public GenericResponse GetClientTypeMappedList(string strIPOBondName)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetClientTypeList", strIPOBondName);
            DataTable dtClientType = ProcessClientTypeName(objResponse.ResponseDataset);
            return objResponse;
        }

        /// <summary>
        /// Returns the flag dataset for the named IPO as the procedure yields it, with no status
        /// set.
        /// </summary>
        public GenericResponse GetExternalApplicationFlag(string strIPOName)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetExternalApplicationFlag", strIPOName);

            return objResponse;
        }

        /// <summary>
        /// Same pattern as GetExternalApplicationFlag, using the walk-in bid procedure.
        /// </summary>
        public GenericResponse GetWalkinBidAllowedFlag(string strIPOName)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetWalkinBidFlag", strIPOName);
            return objResponse;
        }


        /// <summary>
        /// Adds isExactMatch as a second positional value to the same procedure; the
        /// post-processing is unchanged.
        /// </summary>
        public GenericResponse GetClientTypeMappedList(string strIPOBondName, int isExactMatch)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetClientTypeList", strIPOBondName,isExactMatch);
            DataTable dtClientType = ProcessClientTypeName(objResponse.ResponseDataset);
            return objResponse;
        }

        /// <summary>
        /// A third variant that also passes sCategoryDesc; the procedure receives as many values as
        /// each overload supplies.
        /// </summary>
        public GenericResponse GetClientTypeMappedList(string strIPOBondName, int isExactMatch,string sCategoryDesc)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetClientTypeList", strIPOBondName, isExactMatch,sCategoryDesc);
            DataTable dtClientType = ProcessClientTypeName(objResponse.ResponseDataset);
            return objResponse;
        }

        /// <summary>
        /// Function to GetClientType mapped for BondOrIPO
        /// </summary>
        /// <param name="strIPOBondName"></param>
        /// <param name="isBond"></param>
        /// <returns></returns>
        public GenericResponse GetClientTypeMappedList(string strIPOBondName, bool isBond)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // Whichever procedure is picked, both results go through ProcessClientTypeName, which
            // matches names by code and category from the third table.
            if (isBond)
                objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_BondGetClientTypeList", strIPOBondName);
            else
                objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetClientTypeList", strIPOBondName);

            DataTable dtClientType = ProcessClientTypeName(objResponse.ResponseDataset);
            return objResponse;
        }
        // For bond category (not for bond bid)
        public GenericResponse GetClientTypeMappedList(string strIPOBondName, int isExactMatch, bool isBond, int intAppCategoryCode=-1)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // The bond path passes the category code, which is -1 when omitted, and uses the
            // category-aware ProcessClientTypeName. The IPO path drops the category and uses
            // ProcessIPOClientTypeName, which reads names from the second table and matches on
            // code alone. A call with only the name, match flag and bool resolves to this
            // overload.
            if (isBond)
            {
                objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_BondGetClientTypeList", strIPOBondName, isExactMatch,intAppCategoryCode);
                DataTable dtClientType = ProcessClientTypeName(objResponse.ResponseDataset);
            }
            else
            {
                objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetClientTypeList", strIPOBondName, isExactMatch);
                DataTable dtClientType = ProcessIPOClientTypeName(objResponse.ResponseDataset);
            }
            return objResponse;
        }


        public GenericResponse DeleteClientTypeMapped(string strIPOBondName, bool isBond,string strAppCategoryCode)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // Convert.ToInt32 turns a null strAppCategoryCode into 0 and throws FormatException on
            // non-numeric text. The procedure's scalar becomes ResponseCode, and no status is set.
            objResponse.ResponseCode =Convert.ToInt32(dbNetNetAdmin.ExecuteScalar("stp_DeleteInstrClientType", strIPOBondName, Convert.ToInt32(strAppCategoryCode)));

            return objResponse;
        }

        //code for checking short name client type is avialable or not in db
        public GenericResponse GetClientTypeMappedList(string strIPOBondName, int isExactMatch, bool isBond, string strAppShortDesc)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // Here the short description, rather than a category code, is the third positional
            // value for both procedures; bond and IPO rows are post-processed as in the category
            // overload.
            if (isBond)
            {
                objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_BondGetClientTypeList", strIPOBondName, isExactMatch, strAppShortDesc);
                DataTable dtClientType = ProcessClientTypeName(objResponse.ResponseDataset);
            }
            else
            {
                objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetClientTypeList", strIPOBondName, isExactMatch, strAppShortDesc);
                DataTable dtClientType = ProcessIPOClientTypeName(objResponse.ResponseDataset);
            }
            return objResponse;
        }

        public GenericResponse GetClientTypeMappedListForBondsBid(string strIPOBondName, string strClientTypesAllowed,int iAppCategoryCode)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // Passes the instrument name, the allowed client-types string and the category code
            // straight through, and returns the dataset untouched.
            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_GetClientTypeMappedListForBondsBid", strIPOBondName, strClientTypesAllowed,iAppCategoryCode);
            return objResponse;
        }
        #endregion

        /// <summary>
        /// function to add the client type name as a new column
        /// </summary>
        /// <returns></returns>
        public DataTable ProcessClientTypeName(DataSet dsClientType)
        {
            // Fills two text columns in the first table from a lookup table, working in place and
            // returning that same table. The lookup is the third table, and with fewer than three
            // tables nothing changes. The first table must already have sClientTypeCode,
            // nAppCategoryCode, ClientTypeName and ClientTypeCodeName columns; the lookup needs
            // sClientTypeCode, iAppCategoryCode and sClientTypeName.
            DataTable dtDetails = dsClientType.Tables[0];
            DataTable dtClientTypeNames = null;
            if(dsClientType.Tables.Count > 2)
                dtClientTypeNames = dsClientType.Tables[2];

            if (dtClientTypeNames != null)
            {
                for (int count = 0; count < dtDetails.Rows.Count; count++)
                {
                    string strClientTypeName = string.Empty;
                    string strClientTypeCodeName = string.Empty;
                    // Rows with an empty code list are skipped and keep whatever name values they
                    // already had.
                    if (Convert.ToString(dtDetails.Rows[count]["sClientTypeCode"]) != "")
                    {
                        // Codes are comma separated and trimmed before comparison. For example,
                        // codes "R, H" in category 2, with lookup rows (R, 2, Retail) and (H, 2,
                        // HNI), give ClientTypeName "Retail,HNI" and ClientTypeCodeName
                        // "R|Retail,H|HNI".
                        string[] strClientTypeArray = Convert.ToString(dtDetails.Rows[count]["sClientTypeCode"]).Split(',');
                        int AppCat= Convert.ToInt32(dtDetails.Rows[count]["nAppCategoryCode"]);
                        for (int i = 0; i < strClientTypeArray.Length; i++)
                        {
                            for (int j = 0; j < dtClientTypeNames.Rows.Count; j++)
                            {
                                // A name is taken only when both code and category match. The
                                // inner loop does not stop at the first hit, so every matching
                                // lookup row adds an entry.
                                if (strClientTypeArray[i].ToString().Trim() == dtClientTypeNames.Rows[j]["sClientTypeCode"].ToString().Trim() && AppCat == Convert.ToInt32(dtClientTypeNames.Rows[j]["iAppCategoryCode"].ToString().Trim()))
                                {
                                    strClientTypeName = strClientTypeName + dtClientTypeNames.Rows[j]["sClientTypeName"].ToString().Trim() + ",";
                                    strClientTypeCodeName = strClientTypeCodeName + dtClientTypeNames.Rows[j]["sClientTypeCode"].ToString().Trim() + "|" + dtClientTypeNames.Rows[j]["sClientTypeName"].ToString().Trim() + ",";
                                }
                            }

                        }

                        string finalClientType = string.Empty;
                        // Drops the trailing comma; when nothing matched, the column is set to an
                        // empty string.
                        if (strClientTypeName.EndsWith(","))
                            finalClientType = strClientTypeName.Remove(strClientTypeName.Length - 1, 1);

                        string finalClientTypeCode = string.Empty;
                        if (strClientTypeCodeName.EndsWith(","))
                            finalClientTypeCode = strClientTypeCodeName.Remove(strClientTypeCodeName.Length - 1, 1);

                        dtDetails.Rows[count]["ClientTypeName"] = finalClientType;
                        dtDetails.Rows[count]["ClientTypeCodeName"] = finalClientTypeCode;
                        strClientTypeName = string.Empty;
                        finalClientTypeCode = string.Empty;
                    }
                }

            }
            return dtDetails;
        }

        /// <summary>
        /// Works like ProcessClientTypeName but reads names from the second table, which must
        /// exist, matches on code alone and ignores category, and stops at the first matching
        /// lookup row for each code. Every row of the first table is processed, including rows with
        /// an empty code, which end with both columns set to empty strings unless the lookup has a
        /// row whose code is also empty.
        /// </summary>
        public DataTable ProcessIPOClientTypeName(DataSet dsClientType)
        {
            DataTable dtIPO = dsClientType.Tables[0];
            DataTable dtClientTypeNames = dsClientType.Tables[1];
            string strClientType = string.Empty;
            string[] strClientTypeArray = null;
            string strClientTypeName = string.Empty;
            string strClientTypeCodeName = string.Empty;

            for (int count = 0; count < dtIPO.Rows.Count; count++)
            {
                strClientType = dtIPO.Rows[count]["sClientTypeCode"].ToString().Trim();
                // The row's code list is trimmed and split on commas, and each part is trimmed
                // again at comparison; codes with no lookup row are left out without notice.
                strClientTypeArray = strClientType.Split(',');
                strClientTypeName = string.Empty;
                strClientTypeCodeName = string.Empty;
                for (int i = 0; i < strClientTypeArray.Length; i++)
                {
                    for (int j = 0; j < dtClientTypeNames.Rows.Count; j++)
                    {
                        if (strClientTypeArray[i].ToString().Trim() == dtClientTypeNames.Rows[j]["sClientTypeCode"].ToString().Trim())
                        {
                            strClientTypeName = strClientTypeName + dtClientTypeNames.Rows[j]["sClientTypeName"].ToString().Trim() + ",";
                            strClientTypeCodeName = strClientTypeCodeName + dtClientTypeNames.Rows[j]["sClientTypeCode"].ToString().Trim() + "|" + dtClientTypeNames.Rows[j]["sClientTypeName"].ToString().Trim() + ",";
                            break;
                        }
                    }
                }

                string finalClientType = string.Empty;
                if (strClientTypeName.EndsWith(","))
                    finalClientType = strClientTypeName.Remove(strClientTypeName.Length - 1, 1);

                string finalClientTypeCode = string.Empty;
                if (strClientTypeCodeName.EndsWith(","))
                    finalClientTypeCode = strClientTypeCodeName.Remove(strClientTypeCodeName.Length - 1, 1);

                // Writes the joined values, such as "Retail,HNI" and "R|Retail,H|HNI", directly
                // into the shared table, so the caller's dataset shows them.
                dtIPO.Rows[count]["ClientTypeName"] = finalClientType;
                dtIPO.Rows[count]["ClientTypeCodeName"] = finalClientTypeCode;
                strClientTypeName = string.Empty;
                finalClientType = string.Empty;
                finalClientTypeCode = string.Empty;
            }

            return dtIPO;
        }

        /// <summary>
        /// Saves an instrument's client-type mapping along with a bond category code, name, short
        /// name and XML map; an empty string fills the slot the other overload uses for strDefault.
        /// A scalar of 0 means success. Any other code, or any exception while connecting,
        /// executing or converting, leaves ResponseStatus false with no message.
        /// </summary>
        public GenericResponse SaveInstrTypeClientType(string strCode, string strType, string strClientType,
                                                        string xmlBondClientTypeMap,
                                                        int intAppCategoryCode, string strAppCategoryName, string strAppCategoryShortName, string strMode)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                if (dbNetNetAdmin == null)
                    dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

                objResponse.ResponseCode = Convert.ToInt32(dbNetNetAdmin.ExecuteScalar("stp_InstrClientTypeInsertUpdate", strCode, strType, strClientType, strMode, string.Empty, xmlBondClientTypeMap,
                    intAppCategoryCode,strAppCategoryName,strAppCategoryShortName));


                if (objResponse.ResponseCode == 0)
                    objResponse.ResponseStatus = true;
                else
                    objResponse.ResponseStatus = false;

            }
            catch (Exception)
            {
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }
        /// <summary>
        /// This variant always uses mode "E", passes strDefault, sends no XML map and category code
        /// 0, and puts strCategory in the last slot, where the other overload sends the short name.
        /// </summary>
        public GenericResponse SaveInstrTypeClientType(string strCode, string strType, string strClientType, string strDefault,string strCategory)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                if (dbNetNetAdmin == null)
                    dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

                objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_InstrClientTypeInsertUpdate", strCode, strType, strClientType, "E", strDefault, string.Empty, 0, string.Empty,strCategory);

                // Reads the first cell of the first returned table: "0" is success and anything
                // else is failure. A missing table or row throws, and the catch below turns that
                // into failure.
                if (objResponse.ResponseDataset.Tables[0].Rows[0][0].ToString() == "0")
                    objResponse.ResponseStatus = true;
                else
                    objResponse.ResponseStatus = false;
            }
            catch (Exception)
            {
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }

        public GenericResponse isBidSumbittedIPOBond(string strCode, string strType, string strClientType) {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                if (dbNetNetAdmin == null)
                    dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true); 

                // Returns the procedure's dataset for the given code, type and client type. On an
                // exception the dataset stays unset and ResponseStatus is false; otherwise the
                // status is not touched.
                objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_isBidSumbittedIPOBond", strCode, strType, strClientType);
            }

            catch (Exception)
            {
                objResponse.ResponseStatus = false;
            }
            return objResponse;        
        }

        /// <summary>
        /// Function to get the client type for user
        /// </summary>
        /// <param name="strClientId"></param>
        /// <param name="strGroupId"></param>
        /// <returns></returns>
        public GenericResponse GetClientTypeForUser(string strClientId,string strGroupId)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // Client id and group id go to the procedure by position, and the result is returned
            // without a status.
            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetClientTypeforUser", strClientId, strGroupId);
            
            return objResponse;
        }
        /// <summary>
        /// function to delete exchange client type
        /// </summary>
        /// <returns></returns>
        public GenericResponse DeleteExchangeClientType(string strBondCode, string strAmt, int iCondition)
        {
            GenericResponse objResponse = new GenericResponse();
            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // The procedure's scalar becomes ResponseCode, and a null scalar converts to 0.
            // ResponseStatus is not set, so callers must read the code.
            objResponse.ResponseCode = Convert.ToInt32(dbNetNetAdmin.ExecuteScalar("stp_IPOBondDeleteExchangeClientTypeCode", strBondCode, strAmt, iCondition));

            return objResponse;
        }

        public GenericResponse GetBondCategoryDetails(int iAppCategoryCode, string strCode)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // Both bond category readers return the procedure's dataset unchanged;
            // GetBondCategories below takes only the instrument code.
            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_GetBondCategoryDetails", iAppCategoryCode ,strCode);

            return objResponse;
        }

        public GenericResponse GetBondCategories(string strCode)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_GetBondCategories", strCode);

            return objResponse;
        }
        // Checks the condition for quantity and amount
        public GenericResponse CheckCondition(string strAmount,string strClientTypeCode)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // The amount is sent as text. A scalar of 0 marks the check as passed and any other
            // value as failed, and the value is kept in ResponseCode either way.
            objResponse.ResponseCode = Convert.ToInt32(dbNetNetAdmin.ExecuteScalar("stp_CheckCondition", strAmount, strClientTypeCode));
            if (objResponse.ResponseCode == 0)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;
            

            return objResponse;
        }

        /// <summary>
        /// To fetch the client types for which bid has happened
        /// </summary>
        /// <returns></returns>
        public GenericResponse GetClientTypesTransacted()
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // Takes no arguments and passes the returned dataset through as is.
            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_BidPlacedForBonds");

            return objResponse;
        }

        public GenericResponse ValidateExchangeCodesForBondCategories(string strCode, string strBondClientTypeMaps)
        {
            GenericResponse objResponse = new GenericResponse();
            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // Sends the bond code and the client-type map as a single string to the category
            // validation procedure, and returns its dataset without a status.
            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_BondsValidateExchClientTypeCodeForCategories", strCode, strBondClientTypeMaps);
            return objResponse;
        }
    }
}
