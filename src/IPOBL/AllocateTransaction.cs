/*
 * Wraps a few IPO stored procedures behind GenericResponse results: two overloads list past
 * offers, one fetches a client's transactions for allocation, and one submits allocation entries
 * as an XML string. Each public method builds a fresh response with an empty message list and
 * creates the shared Database object on first use, from the connection string given to the
 * constructor. It then calls one procedure. The dataset methods report failure only when no
 * DataSet comes back, and then add the text for message code IPO5. The update method instead reads
 * a scalar status code.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

namespace LORVETRO.IPOBL
{
    public class AllocateTransaction
    {
        #region Declaration

        /// <summary>
        /// Connection setting passed to DatabaseFactory.CreateDatabase; it is set once by the
        /// constructor and never changed.
        /// </summary>
        private string strConnection = string.Empty;
        /// <summary>
        /// Created by the first method call and reused by every later call on the same instance.
        /// </summary>
        private Database dbWebAdmin = null;

        #endregion

        public AllocateTransaction(string strConnString)
        {
            strConnection = strConnString;
        }

        #region overloading methods



        /// <summary>
        /// Runs stp_GetPastIPO with no parameter values. Status is true whenever a DataSet is
        /// returned, even one with no rows.
        /// </summary>
        public LORVETRO.GenericBL.GenericResponse BindPastIPO()
        {

            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetPastIPO");
            if (objResponse.ResponseDataset != null)
            {
                objResponse.ResponseStatus = true;
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("IPO5"));
            }

            return objResponse;
        }
        /// <summary>
        /// Same procedure as the parameterless overload, but iOfferType is passed as its single
        /// positional parameter value.
        /// </summary>
        public LORVETRO.GenericBL.GenericResponse BindPastIPO(int iOfferType)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetPastIPO", iOfferType);
            if (objResponse.ResponseDataset != null)
            {
                objResponse.ResponseStatus = true;
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("IPO5"));
            }

            return objResponse;
        }
        #endregion
        #region To get the details of the IPO transaction of a client.
        /// <summary>
        ///  To get the details of the IPO transaction of a client.
        /// </summary>
        /// <param name="strIPOCode"></param>
        /// <param name="strAdminId"></param>
        /// <param name="strAdminGroupId"></param>
        /// <param name="strGroupId"></param>
        /// <param name="iOfferType"></param>
        /// <param name="strUCClientId"></param>
        /// <param name="strUCGroupId"></param>
        /// <returns></returns>
        public LORVETRO.GenericBL.GenericResponse GetTransactionForAllocation(string strIPOCode, string strAdminId, string strAdminGroupId,
            string strGroupId, int iOfferType, string strUCClientId, string strUCGroupId)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // Parameter values are bound by position, so this order must match the parameter order
            // of stp_GetTransactionForAllocation.
            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetTransactionForAllocation", strIPOCode,
                strAdminId, strAdminGroupId, strGroupId, iOfferType, strUCClientId, strUCGroupId);

            if (objResponse.ResponseDataset != null)
                objResponse.ResponseStatus = true;
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("IPO5"));
            }

            return objResponse;
        }

        #endregion

        #region To Update the Allocation Entries in the database
        /// <summary>
        /// To Update the Allocation Entries in the database
        /// </summary>
        /// <param name="strAllocateXML"></param>
        /// <returns></returns>
        public LORVETRO.GenericBL.GenericResponse UpdateAllocationDetails(string strAllocateXML)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // The XML text is the procedure's only parameter value. The returned scalar is read as
            // a status code.
            object objOutput = dbWebAdmin.ExecuteScalar("stp_IPOAllocateTransaction", strAllocateXML);

            // 0 means success. A null scalar also converts to 0 here and so counts as success.
            if (Convert.ToInt32(objOutput) == 0)
            {
                objResponse.ResponseStatus = true;
            }
            else if (Convert.ToInt32(objOutput) == -1)
            {
                objResponse.ResponseStatus = false;
            }

            return objResponse;
        }
        #endregion
    }

}
