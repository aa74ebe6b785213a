/*
 * Serves bond allocation: listing current and past bonds, fetching transactions still to be
 * allocated, and saving allocations sent as one XML string. Each instance keeps its connection
 * string and creates one Database lazily on first use, which all three methods then share.
 * NoOfDays is read from IPOConfigManager at construction and read again by BindPastBond.
 * GetTransactionForAllocation passes whichever value the field holds at that moment. So a changed
 * setting reaches the allocation query only after BindPastBond has run on the same instance.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using Microsoft.Practices.EnterpriseLibrary.Data;

using LORVETRO.GenericBL;
namespace LORVETRO.IPOBL
{
    public class BondAllocateTransaction
    {
        string strConnection = string.Empty;
        Database dbWebAdmin = null;
        int NoOfDays = Convert.ToInt32(IPOConfigManager.BOND_PAST_BONDS_NOOFDAYS);

        #region "Constructor"
        /// <summary>
        /// Initalizes the connection string
        /// </summary>
        /// <param name="strConnString">Connection String</param>
        public BondAllocateTransaction(string strConnString)
        {
            strConnection = strConnString;
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Gets the current and past bonds
        /// </summary>
        /// <returns>object containing the response</returns>
        public GenericResponse BindPastBond()
        {
            GenericResponse objGenericResponse = new GenericResponse();
            objGenericResponse.Messages = new List<string>();


            // The Database is created on the first call and reused afterwards. Every method
            // repeats this guard, so any of them may be called first.
            if (dbWebAdmin == null) dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            NoOfDays = Convert.ToInt32(IPOConfigManager.BOND_PAST_BONDS_NOOFDAYS);
            // The procedure receives the day window and a fixed second argument of 1.
            objGenericResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetCurrPastBond", NoOfDays, 1);

            if (objGenericResponse.ResponseDataset != null)
            {
                objGenericResponse.ResponseStatus = true;
            }
            else
            {
                objGenericResponse.ResponseStatus = false;
                // A null DataSet marks failure and adds the message looked up under code IPO5.
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }
            return objGenericResponse;
        }
        /// <summary>
        /// Gets the transaction not allocated
        /// </summary>
        /// <returns>object containing the response</returns>
        public GenericResponse GetTransactionForAllocation(string strBondCode, string strApplnNo, string strAdminId, string strAdminGroupId, string strGroupId)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            objGenericResponse.Messages = new List<string>();


            if (dbWebAdmin == null) dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // Filters by bond, application number and the three id strings, plus the NoOfDays
            // value currently stored on this instance.
            objGenericResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetBondTransactionForAllocation", strBondCode, strApplnNo, strAdminId, strAdminGroupId, strGroupId, NoOfDays);

            if (objGenericResponse.ResponseDataset != null)
                objGenericResponse.ResponseStatus = true;
            else
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }
            return objGenericResponse;
        }

        /// <summary>
        /// Updates the allocation details
        /// </summary>
        /// <returns>Returns the status</returns>
        public GenericResponse UpdateAllocationDetails(string strAllocateXML)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            objGenericResponse.Messages = new List<string>();

            if (dbWebAdmin == null) dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            var objScalar = dbWebAdmin.ExecuteScalar("stp_BondAllocateTransaction", strAllocateXML);
            // The scalar is read as an integer. 0 sets success and -1 sets failure. Any other
            // value leaves ResponseStatus as constructed, with no message added. A null scalar, as
            // when no row comes back, converts to 0 and so counts as success.
            if (Convert.ToInt32(objScalar) == 0)
            {
                objGenericResponse.ResponseStatus = true;
            }
            else if (Convert.ToInt32(objScalar) == -1)
            {
                objGenericResponse.ResponseStatus = false;
            }
            return objGenericResponse;
        }
        #endregion
    }
}
