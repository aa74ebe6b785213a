/*
 * Reads follow-on offer data through stored procedures. Each static method opens its own Database
 * from the connection string passed to it and uses no instance state. Two of the queries set
 * ResponseStatus from whether the first result table exists. The walk-in flag query leaves that
 * check to the caller reading the dataset.
 */
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.IPOBL
{
    public class FPOAppCategory
    {
        string strConnection = string.Empty;
        int intBidMode = 0;
        UserDetails objUserDetails = null;
        /// <summary>
        /// The constructor keeps the connection string and builds a UserDetails from it, but the
        /// static methods below use neither.
        /// </summary>
        public FPOAppCategory(string strConnString)
        {
            strConnection = strConnString;
            objUserDetails = new UserDetails(strConnString);
        }
        public static GenericResponse GetFPOApplicationCategory(string strIPOConnect, string strOfferCode)
        {

            GenericResponse objGenericResponse = new GenericResponse();
            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strIPOConnect, true);
            // The offer code is the only procedure argument, and the returned DataSet goes into
            // the response unchanged.
            objGenericResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetIPOTypeAppCategoryDetails", strOfferCode);

            if (objGenericResponse.ResponseDataset.Tables[0] != null)
                objGenericResponse.ResponseStatus = true;
            else
                objGenericResponse.ResponseStatus = false;

            return objGenericResponse;
        }

        public static GenericResponse GetOfferCategoryDetails(string strIPOConnect, string strOfferCode, int nAppCategoryCode, string sFlag)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strIPOConnect, true);
            objGenericResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetFPOCategoryDetails", strOfferCode, nAppCategoryCode, sFlag);
            if (objGenericResponse.ResponseDataset.Tables[0] != null)
                objGenericResponse.ResponseStatus = true;
            else
                objGenericResponse.ResponseStatus = false;
            return objGenericResponse;


        }

        public static GenericResponse GetWalkinBidAllowedFlag(string strIPOConnect, string strIPOName)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            Database dbWebAdmin = DatabaseFactory.CreateDatabase(strIPOConnect, true);
            // ResponseStatus is left as GenericResponse constructed it, so callers must inspect
            // ResponseDataset themselves.
            objGenericResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOGetWalkinBidFlag", strIPOName);
            return objGenericResponse;
        }

    }
}
