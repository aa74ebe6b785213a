/*
 * Reads and saves registrar master records through two stored procedures and keeps the current
 * registrar's name, URL and ID in public fields that the properties expose. GetRegistrar in mode
 * "E" copies the first returned row into those fields. SubmitRegistrar sends whatever the fields
 * hold, so an edit loads or sets them before submitting. Both methods create the Database object
 * from the constructor's connection name on first use and reuse it.
 */
namespace LORVETRO.IPOBL
{
    #region Namespace
    using System;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using LORVETRO.GenericBL;
    using System.Collections.Generic;
    using System.Data;
    #endregion
    /// <summary>
    /// Registar Business Logic Layer
    /// </summary>
    public class Registrar
    {
        #region Public Properties
        public string RegistrarName
        {
            get
            {
                return strRegistrarName;
            }

            set
            {
                strRegistrarName = value;
            }
        }
        public string RegistrarURL
        {
            get
            {
                return strRegistrarURL;
            }

            set
            {
                strRegistrarURL = value;
            }
        }
        public string RegistrarID
        {
            get
            {
                return strRegistrarID;
            }

            set
            {
                strRegistrarID = value;
            }
        }
        #endregion

        #region Database Variables

        private string strConnection = string.Empty;
        /// <summary>
        /// Created on first use by either method and shared by later calls.
        /// </summary>
        private Database dbNetNetAdmin = null;

        #endregion

        #region Private Variables
        /// <summary>
        /// GetRegistrar overwrites these three fields and SubmitRegistrar reads them, so they carry
        /// the registrar's state between the two calls.
        /// </summary>
        public string strRegistrarName = string.Empty;
        public string strRegistrarURL = string.Empty;
        public string strRegistrarID = string.Empty;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Registrar"/> class.
        /// </summary>
        /// <param name="strConnString">The STR conn string.</param>
        public Registrar(string strConnString)
        {
            strConnection = strConnString;
        }
        /// <summary>
        /// Gets the registrars.
        /// </summary>
        /// <param name="strRegistrarKey">The STR registrar key.</param>
        /// <param name="strMode">The STR mode.</param>
        /// <returns></returns>
        public GenericResponse GetRegistrar(string strRegistrarKey, string strMode)
        {
            GenericResponse objRes = new GenericResponse();
            // The message list is created here so the failure branch below can add to it.
            objRes.Messages = new List<string>();
            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            objRes.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_IPOGetRegistrarMaster", strRegistrarKey, strMode);
            if (objRes.ResponseDataset != null)
            { 
                objRes.ResponseStatus = true;
                // Only edit mode loads the fields, and only from the first row; if no row comes
                // back, the fields keep their earlier values.
                if (strMode == "E")
                {
                    DataTable dtResult = objRes.ResponseDataset.Tables[0];
                    if (dtResult.Rows.Count > 0)
                    {
                        DataRow dr = dtResult.Rows[0];
                        strRegistrarName = dr["sRegistrarName"].ToString();
                        strRegistrarURL = dr["sRegistrarURL"].ToString();
                        // The ID column is kept as text so it can be passed back unchanged to
                        // SubmitRegistrar.
                        strRegistrarID = dr["nRegistrarID"].ToString();
                    }
                }
            }
            else
            {
                objRes.ResponseStatus = false;
                objRes.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }
            return objRes;
        }
        /// <summary>
        /// Submits the registrar.
        /// </summary>
        /// <param name="strMode">The STR mode.</param>
        /// <returns></returns>
        public GenericResponse SubmitRegistrar(string strMode)
        {
            GenericResponse objRes = new GenericResponse();
            string strId = string.Empty;
            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // ExecuteScalar returns the first column of the first row. That value is read as a
            // code: 0 means success and -1 is reported with IPO6. A null result converts to 0.
            object objResult = dbNetNetAdmin.ExecuteScalar("stp_IPOInsertUpdateRegistrarDetails",
                strRegistrarName, strRegistrarURL, strRegistrarID, strMode);
            // An empty mode is handled like "A"; in this branch a code other than 0 or -1 adds no
            // message, while the edit branch below reports such a code with IPO4.
            if (strMode == "A" || strMode == "")
            {
                if (Convert.ToInt32(objResult) == 0)
                {
                    objRes.ResponseStatus = true;
                    objRes.Messages.Add(MsgManager.GetMsgCodeValue("IPO1"));
                }
                else if (Convert.ToInt32(objResult) == -1)
                {
                    objRes.ResponseStatus = false;
                    objRes.Messages.Add(MsgManager.GetMsgCodeValue("IPO6"));
                }
            }
            else if (strMode == "E")
            {
                // Edit success uses message IPO3, where add success uses IPO1.
                if (Convert.ToInt32(objResult) == 0)
                {
                    objRes.ResponseStatus = true;
                    objRes.Messages.Add(MsgManager.GetMsgCodeValue("IPO3"));
                }
                else if (Convert.ToInt32(objResult) == -1)
                {
                    objRes.ResponseStatus = false;
                    objRes.Messages.Add(MsgManager.GetMsgCodeValue("IPO6"));
                }
                else
                {
                    objRes.ResponseStatus = false;
                    objRes.Messages.Add(MsgManager.GetMsgCodeValue("IPO4"));
                }
            }
            // For a mode other than "A", "E" or empty, the procedure still runs, but the response
            // carries no message from this method.
            return objRes;
        }
    }
}
