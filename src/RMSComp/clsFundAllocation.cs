using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.RMSComp
{
    /// <summary>
    /// RMS fund allocation on the PowerGate ledger: product balances, allocations under reference numbers, product priorities.
    /// Amounts are taken and given in rupees (the four-argument ProductBalance in paise); the ledger keeps paise.
    /// </summary>
    public class clsFundAllocation
    {
        #region "Reference numbers"
        /// <summary>
        /// A new PowerGate reference number
        /// </summary>
        public string UniqueRefrenceNo(string strPGConnection)
        {
            return DatabaseFactory.CreateDatabase(strPGConnection, true).ExecuteScalar("stp_PGGetUniqueRefNo").ToString();
        }
        #endregion

        #region "Balances"
        /// <summary>
        /// The balance of the client's product in paise
        /// </summary>
        public double ProductBalance(string strConnection, string strUserId, int nProductId, string strGroupId)
        {
            double dblBalance = 0;
            try
            {
                dblBalance = Convert.ToDouble(DatabaseFactory.CreateDatabase(strConnection, true).ExecuteScalar("stp_PGGetProductBalance", strUserId, strGroupId, nProductId));
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("clsFundAllocation.cs", "ProductBalance", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                // Rethrown after logging, so the caller gets the exception rather than a zero
                // balance.
                throw;
            }
            return dblBalance;
        }

        /// <summary>
        /// The balance of the client's product in rupees, read where the client's funds are kept (strConnection)
        /// </summary>
        public double ProductBalance(string strConnection, string strUserId, int nProductId, string strGroupId, string strPGConnection, string strManagerVersion)
        {
            // Paise to rupees: 12345 paise is returned as 123.45. The balance is read from
            // strConnection by the four-argument overload.
            return ProductBalance(strConnection, strUserId, nProductId, strGroupId) / 100;
        }

        /// <summary>
        /// The client's products (nProductCode) of the status given, in their priority order
        /// </summary>
        public DataTable PGPrioritySettings(string strPGConnection, string strUserId, string strStatus, string strGroupId)
        {
            return DatabaseFactory.CreateDatabase(strPGConnection, true).ExecuteDataSet("stp_PGGetPrioritySettings", strUserId, strStatus, strGroupId).Tables[0];
        }
        #endregion

        #region "Allocations"
        /// <summary>
        /// Allocates the amount (rupees, its sign aside) under the reference number: the same product twice blocks it on that product,
        /// two products move it from the first to the second. The ODIN client's funds are kept in its user database, the others' in PowerGate.
        /// "Y" when done, "N" when the amount is nil or the first product's balance is short.
        /// </summary>
        public string FundAllocation(string strPGRefNo, string strManagerIP, string strUserConnection, string strPGConnection, string strWAConnection,
            string strUserId, string strGroupId, string strFromProduct, string strToProduct, double dblAmount, string strTxnType, bool bOdinUser, string strXPlazaStatus)
        {
            // Stays "N" when the call throws, because the exception is logged and not rethrown, so
            // a failure looks the same to the caller as a short balance.
            string strResult = "N";
            try
            {
                Database dbFunds = DatabaseFactory.CreateDatabase(bOdinUser ? strUserConnection : strPGConnection, true);
                // The sign is dropped, then rupees become whole paise: 150.25 or -150.25 is sent
                // as 15025. Math.Round's default rounds an exact half paisa to the even paisa.
                strResult = dbFunds.ExecuteScalar("stp_PGFundAllocation", strPGRefNo, strUserId, strGroupId, Convert.ToInt32(strFromProduct),
                    Convert.ToInt32(strToProduct), (long)Math.Round(Math.Abs(dblAmount) * 100), strTxnType, strManagerIP).ToString();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("clsFundAllocation.cs", "FundAllocation", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return strResult;
        }

        /// <summary>
        /// The automatic allocation from another product to the IPO product when the IPO balance is short; as FundAllocation
        /// </summary>
        public string AutoFundAllocation(string strPGRefNo, string strManagerIP, string strUserConnection, string strPGConnection, string strWAConnection,
            string strUserId, string strGroupId, string strFromProduct, string strToProduct, double dblAmount, string strTxnType, bool bOdinUser, string strXPlazaStatus)
        {
            // The same procedure and the same choice of database as FundAllocation; only the
            // caller's purpose differs.
            return FundAllocation(strPGRefNo, strManagerIP, strUserConnection, strPGConnection, strWAConnection, strUserId, strGroupId,
                strFromProduct, strToProduct, dblAmount, strTxnType, bOdinUser, strXPlazaStatus);
        }

        /// <summary>
        /// "Y" when allocations stand under the reference number, in the user database (ODIN) or in PowerGate (the others), else "N"
        /// </summary>
        public string CheckResponse(string strPGRefNo, string strUserConnection, string strPGConnection)
        {
            // The user database is asked first, and its answer is returned only when it is "Y".
            string strResult = DatabaseFactory.CreateDatabase(strUserConnection, true).ExecuteScalar("stp_PGCheckResponse", strPGRefNo).ToString();
            // Otherwise PowerGate's answer is returned as it is, so a "N" there is final.
            return strResult == "Y" ? strResult : DatabaseFactory.CreateDatabase(strPGConnection, true).ExecuteScalar("stp_PGCheckResponse", strPGRefNo).ToString();
        }
        #endregion
    }
}
