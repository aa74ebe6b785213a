/*
 * Reads and maintains exchange error codes for one connection string through stored procedures on
 * an Enterprise Library Database, and wraps each result in a GenericResponse whose Messages list
 * is always initialized. The Database object is created on the first call of any method and kept
 * on the instance, so later calls reuse it. SubmitExchError writes whatever Exchange, ErrorCode
 * and ErrorDescp currently hold, so those must be set first. GetErrorCode works the other way and
 * loads the first matching row back into the same fields, so a fetched record can be changed and
 * passed back through SubmitExchError on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Web;
using LORVETRO;
using LORVETRO.UserBL;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using System.Net.Mail;
using System.Web.Configuration;

namespace LORVETRO.IPOBL
{
    public class ExchangeErrorCode
    {

        #region Private variable declaration

        /// <summary>
        /// Connection string
        /// </summary>
        private string strConnection = string.Empty;
        
        /// <summary>
        /// Database object for NetnetAdmin
        /// </summary>
        private Database dbNetNetAdmin = null;

        /// <summary>
        /// Exchange Name
        /// </summary>
        public string strExchange = string.Empty;

        /// <summary>
        /// Error Code
        /// </summary>
        public string strErrorCode = string.Empty;

        /// <summary>
        /// Error Description
        /// </summary>
        public string strErrorDescp = string.Empty; 
        #endregion

        #region Public variable defination

        /// <summary>
        /// These properties read and write the public fields directly, so setting either the
        /// property or the field has the same effect on what SubmitExchError sends.
        /// </summary>
        public string Exchange
        {
            get { return strExchange; }
            set { strExchange = value; }
        }
        public string ErrorCode
        {
            get { return strErrorCode; }
            set { this.strErrorCode = value; }
        }
        public string ErrorDescp
        {
            get { return strErrorDescp; }
            set { this.strErrorDescp = value; }
        }

        #endregion
        

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strConnString"></param>
        public ExchangeErrorCode(string strConnString)
        {
            // The connection string is only stored here; no database object is created until a
            // method runs.
            strConnection = strConnString;
        }

        /// <summary>
        /// Function to get the exchanges list
        /// </summary>
        /// <returns></returns>
        public GenericResponse GetExchanges()
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            // Each public method repeats this lazy creation, so any of them can be called first
            // and all later calls share one Database.
            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // No status or message is set here; the caller gets only the dataset returned by the
            // exchange-list procedure.
            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetExchangeList");

            return objResponse;
        }

        /// <summary>
        /// Function to submit exchange error code
        /// </summary>
        /// <param name="strMode"></param>
        /// <returns></returns>
        public GenericResponse SubmitExchError(string strMode)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);


           // Parameters go positionally as exchange, error code, description, mode.
           // Convert.ToInt32 below turns a null scalar into 0, so an empty result reads as
           // success.
           object varResult = dbNetNetAdmin.ExecuteScalar("stp_IPOInsertUpdateExchErrorCode",
                                                                      strExchange,strErrorCode,strErrorDescp,strMode);
           // Mode "A" or an empty string takes the add path: 0 means added (IPO1) and -1 means
           // rejected (IPO8); any other value falls through with neither status nor message set.
           if (strMode == "A" || strMode == "")
           {
               if (Convert.ToInt32(varResult) == 0)
               {
                   objResponse.ResponseStatus = true;
                   objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO1"));
               }
               else if (Convert.ToInt32(varResult) == -1)
               {
                   objResponse.ResponseStatus = false;
                   objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO8"));
               }
           }
           else if (strMode == "E")
           {
               // In edit mode only 0 counts as success (IPO3), and every other result, -1
               // included, reports IPO4. Modes other than "A", "" and "E" set nothing.
               if (Convert.ToInt32(varResult) == 0)
               {
                   objResponse.ResponseStatus = true;
                   objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO3"));
               }
               else
               {
                   objResponse.ResponseStatus = false;
                   objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO4"));
               }
           }
            return objResponse;
        }

        /// <summary>
        /// Function return List of Exchange with Error Codes
        /// </summary>
        /// <returns></returns>
        public GenericResponse ListExchErrorCodes()
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // Calls the same procedure as the filtered overload, with empty strings for exchange
            // and error code and view mode "V".
            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetErrorCodes", "", "", "V");

            // The status reflects only whether a dataset came back, so an empty table still gives
            // true.
            if (objResponse.ResponseDataset != null)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;

            return objResponse;
        }

        /// <summary>
        /// Function returns List of Error Codes for Exchange, ErrorCode combination for Bulkview
        /// </summary>
        /// <param name="strExchangeId"></param>
        /// <param name="strErrorCode"></param>
        /// <returns></returns>
        public GenericResponse ListExchErrorCodes(string strExchangeId, string strErrorCode)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
           

            // Arguments go as exchange, then error code, in the same order as the call in the
            // parameterless overload.
            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetErrorCodes", strExchangeId, strErrorCode, "V");

            if (objResponse.ResponseDataset != null)
                objResponse.ResponseStatus = true;
            else
                objResponse.ResponseStatus = false;

            return objResponse;
        }

        /// <summary>
        /// Function returns the Error Description for Exchange, Error Code combination
        /// </summary>
        /// <param name="strErrorCode"></param>
        /// <param name="strExchangeID"></param>
        /// <returns></returns>
        public GenericResponse GetErrorCode(string strErrorCode, string strExchangeID)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);


            // The exchange ID is passed first even though it is this method's second parameter,
            // and mode "E" is used instead of the "V" of the list methods.
            objResponse.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetErrorCodes", strExchangeID, strErrorCode, "E");
            

            if (objResponse.ResponseDataset != null)
            {
                objResponse.ResponseStatus = true;
                // Assumes that a non-null dataset has at least one table, because Tables[0] is
                // read without a check.
                DataTable dtResult = objResponse.ResponseDataset.Tables[0];

                // Only the first row is used. With no rows the fields keep their previous values
                // while the status stays true.
                if (dtResult.Rows.Count > 0)
                {
                    DataRow dr = dtResult.Rows[0];

                    // Copies the row into the instance fields, so a later SubmitExchError sends
                    // these values.
                    this.strExchange=dr["nExchangeID"].ToString();
                    this.strErrorCode = dr["sErrorCode"].ToString();
                    this.strErrorDescp = dr["sErrorDescp"].ToString();
                }
            }
            else
            {
                // A null dataset is reported with message IPO5.
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }


            return objResponse;
        }
    }
}
