/*
 * Loads bond details for printing through a DataFetcher and logs failures to ErrorLog. The
 * constructors set the connection string, the data-access mode (1 unless given), the user id and a
 * source tag ending in the file name. Only mode 1 runs a query in GetBondDetails. Callers must
 * tell apart three results: a filled table, an empty table when the mode is not 1, or null after
 * any error.
 */
using System;
using System.Data;
using LORVETRO.GenericDBManipulation;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;

namespace IPOBL
{
    public class BondPrintUtility
    {
        private string strConn;
        /// <summary>
        /// Selects the branch in GetBondDetails. Only 1 is handled, and any other value skips the
        /// query entirely.
        /// </summary>
        private int intDBMethod;
        private string strUserId;
        private string strSource;
       
        /// <summary>
        /// Replaced with a new DataFetcher on each GetBondDetails call in mode 1 and closed in that
        /// call's finally block.
        /// </summary>
        private DataFetcher df;
        private string strBondCode = string.Empty;
        private string strBondName = string.Empty;
        private string strStatus = string.Empty;
        private string strLeadManager = string.Empty; 
        private string strRatingAgency = string.Empty;
        private string strInvestDetails = string.Empty;
        private string strOtherDetails = string.Empty;
        private string strProspectus = string.Empty;
        private string strApplnNosDetails = string.Empty;
        private string strChequeInFavourDetails = string.Empty;
        private string strExchangeDetails = string.Empty;
        private string strBankDetails = string.Empty;
        private string strSeriesDetails = string.Empty;
        private string strMode = string.Empty;
        private string strLastModifiedBy = string.Empty;
        private DateTime dtStartDate = DateTime.Now;
        private DateTime dtEndDate = DateTime.Now;
        private string strClientType = string.Empty;
        private DataSet dsIPODetails;
        private int iRegistrarId;
        private double dblRating;
        private DataTable dtSeries;
        private DataTable dtApplicationNo;
        private DataTable dtChequeInFav;
        private DataTable dtExchange;
        private DataTable dtCollBankMapper;
        private int iAppCategory;
        private long lMinBonds;
        private long lMultipleOf;
        private DataTable dtSeriesCategry;
        private string strSeriesCategry;
        private int iSeriesId;

        public BondPrintUtility(string strConnectionString)
        {
            strConn = strConnectionString;
            intDBMethod = 1;
            strUserId = "";
            strSource = "-IPOBL-BondPrintUtility.cs";
        }

        public BondPrintUtility(string strBondCode, string strConnectionString)
        {
            strConn = strConnectionString;
            intDBMethod = 1;
            strUserId = "";
            strSource = "-IPOBL-BondPrintUtility.cs";
            this.strBondCode = strBondCode;
        }

        public BondPrintUtility(string strBondCode, string strConnectionString, int intDBMethod, string strUserId, string strSource)
        {
            strConn = strConnectionString;
            this.intDBMethod = intDBMethod;
            this.strUserId = strUserId;
            // The caller's source text comes first, followed by the fixed file tag.
            this.strSource = strSource + "-IPOBL-BondPrintUtility.cs";
            this.strBondCode = strBondCode;
        }

        public DataTable GetBondDetails()
        {
            try
            {
                int iErrNo = 0;
                string strErrMsg = "";

                // Passed to ExecuteTable as complete command text with no separate parameters.
                string strSQL = "CALL stp_GetBondDetails()";

                // Returned as an empty table when intDBMethod is not 1, because no switch case
                // fills it.
                DataTable dtBondDetails = new DataTable();
                switch (intDBMethod)
                {
                    case 1:
                        df = new DataFetcher(strConn);
                        try
                        {
                            dtBondDetails = df.ExecuteTable(strSQL, ref iErrNo, ref strErrMsg, 0);
                        }
                        finally
                        {
                            // The connection is closed here even when ExecuteTable throws. The
                            // exception then reaches the outer catch, which returns null.
                            if ((df != null) && (df.IsConnected))
                            {
                                df.CloseConnection();
                            }
                        }

                        // A nonzero iErrNo is logged with the trimmed message and turned into
                        // null, so the caller gets no table at all.
                        if (iErrNo != 0)
                        {
                            ErrorLog.WriteLog("BondPrintUtility.cs", "GetBondDetails", strErrMsg.Trim());
                            return null;
                        }
                        break;
                }
                return (dtBondDetails);

            }
            catch (Exception e)
            {
                // Any exception, including one from the DataFetcher constructor, is logged by its
                // message only and also yields null.
                ErrorLog.WriteLog("BondPrintUtility.cs", "GetBondDetails", e.Message);
                return null;
            }

        }
    }
}
