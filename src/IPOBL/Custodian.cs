/*
 * Reads and saves one custodian master record through two stored procedures. The record's code,
 * name and two address lines are held in fields on the instance. GetCustodian runs the read
 * procedure and, in mode "E", copies the first returned row into those fields. SubmitCustodian
 * sends the current field values with a mode and turns the scalar result into a status and
 * message. Both methods share one Database object, created from the constructor's connection
 * string on first use.
 */
using System;
using System.Data;
using System.Collections.Generic;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.IPOBL
{
    public class Custodian
    {
        #region "Member Variable"

        private string strConnection                    = string.Empty;
        /// <summary>
        /// Created from strConnection by whichever method runs first, then reused for later calls
        /// on the same instance.
        /// </summary>
        private Database dbNetNetAdmin                  = null;

        /// <summary>
        /// These fields back the public properties. GetCustodian overwrites them in mode "E", and
        /// SubmitCustodian sends them as they stand, so set or load them before submitting.
        /// </summary>
        public string strCustodianCode                  = string.Empty;
        public string strCustodianName                  = string.Empty;
        public string strCustodianAddress1              = string.Empty;
        public string strCustodianAddress2              = string.Empty;
        #endregion "Member Variable"
        
        public Custodian(string strConnString)
        {
            strConnection = strConnString;
        }

        #region "Public Properties"
        public string CustodianCode
        {
            get
            {
                return strCustodianCode;
            }
            set
            {
                strCustodianCode = value;
            }
        }
        public string CustodianName
        {
            get
            {
                return strCustodianName;
            }
            set
            {
                strCustodianName = value;
            }
        }
        public string CustodianAddress1
        {
            get
            {
                return strCustodianAddress1;
            }
            set
            {
                strCustodianAddress1 = value;
            }
        }
        public string CustodianAddress2
        {
            get
            {
                return strCustodianAddress2;
            }
            set
            {
                strCustodianAddress2 = value;
            }
        }
        #endregion "Public Properties"

        public GenericResponse GetCustodian(string strCustodianKey, string strMode)
        {
            GenericResponse objGResp = new GenericResponse();
            objGResp.Messages = new List<string>();
            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // Values are passed by position, key then mode, so this order must match the
            // procedure's parameter order.
            object[] dbParams = { strCustodianKey, strMode };
            DataSet objDS = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetCustodianMaster", dbParams);
         
            objGResp.ResponseDataset = objDS;
            // Any returned dataset, even one with no rows, counts as success; only a null result
            // is reported, with message IPO5.
            if (objDS != null)
            {
                objGResp.ResponseStatus = true;
                if (strMode == "E")
                {
                    // Only mode "E" fills the fields, and only from the first row; with no rows
                    // the fields keep their previous values.
                    DataTable dtCustodianMaster = objDS.Tables[0];
                    if (dtCustodianMaster.Rows.Count > 0)
                    {
                        DataRow drCustodianMaster = dtCustodianMaster.Rows[0];                    
                        strCustodianCode = drCustodianMaster["sCustodianCode"].ToString();
                        strCustodianName = drCustodianMaster["sCustodianName"].ToString();
                        strCustodianAddress1 = drCustodianMaster["sAddress1"].ToString();
                        strCustodianAddress2 = drCustodianMaster["sAddress2"].ToString();
                    }
                }
            }
            else
            {
                objGResp.ResponseStatus = false;
                objGResp.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }
            return objGResp;
        }

        public GenericResponse SubmitCustodian(string strMode)
        {
            GenericResponse objGResp = new GenericResponse();
            string sMode = string.Empty;
            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // The procedure gets the four fields and the mode in that order and returns one
            // scalar, which the branches below read as a status code.
            object objIsExists = dbNetNetAdmin.ExecuteScalar("stp_IPOInsertUpdateCustodianDetails", strCustodianCode, strCustodianName, strCustodianAddress1, strCustodianAddress2, strMode);
            // An empty mode is handled as an add. Here 0 means success (IPO1) and -1 means failure
            // (IPO2); any other value adds no message and sets no status in this method.
            if (strMode == "A" || strMode == "")
            {
                if (Convert.ToInt32(objIsExists) == 0)
                {
                    objGResp.ResponseStatus = true;
                    objGResp.Messages.Add(MsgManager.GetMsgCodeValue("IPO1"));
                }
                else if (Convert.ToInt32(objIsExists) == -1)
                {
                    objGResp.ResponseStatus = false;
                    objGResp.Messages.Add(MsgManager.GetMsgCodeValue("IPO2"));
                }
            }
            else if (strMode == "E")
            {
                if (Convert.ToInt32(objIsExists) == 0)
                {
                    // In edit mode only 0 is success (IPO3); every other value, including -1, is a
                    // failure with IPO4. A mode other than "A", "E" or empty still runs the
                    // procedure but sets no status or message.
                    objGResp.ResponseStatus = true;
                    objGResp.Messages.Add(MsgManager.GetMsgCodeValue("IPO3"));
                }
                else
                {
                    objGResp.ResponseStatus = false;
                    objGResp.Messages.Add(MsgManager.GetMsgCodeValue("IPO4"));
                }
            }
            return objGResp;
        }
    }
}
