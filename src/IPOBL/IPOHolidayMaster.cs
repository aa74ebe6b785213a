/*
 * Reads the non-business days used for IPO processing. GetNonBusinessDays returns the raw dataset
 * and also stores the first row's date and description in NonBusinessDate and DateDescription.
 * Those two properties are therefore only meaningful after that call. GetIPOHolidays calls a
 * different procedure on a freshly created Database. It copies every row into a new typed
 * DataTable and logs and rethrows any failure.
 */
using System;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using LORVETRO.GenericBL;
namespace LORVETRO.IPOBL
{
    public class HolidayMaster
    {
        string strConnection = string.Empty;
        Database dbWebAdmin = null;

        /// <summary>
        /// Set only by GetNonBusinessDays, from the first returned row in string form; null until
        /// then.
        /// </summary>
        private string strNonBusinessDate;
        public string NonBusinessDate { get { return strNonBusinessDate; } set { strNonBusinessDate = value; } }

        private string strDateDescription;
        public string DateDescription { get { return strDateDescription; } set { strDateDescription = value; } }

        #region "Constructor"
        /// <summary>
        /// Initalizes the connection string
        /// </summary>
        /// <param name="strConnString">Connection String</param>
        public HolidayMaster(string strConnString)
        {
            strConnection = strConnString;
        }
        #endregion
        #region "Methods"
        /// <summary>
        /// Get the Non Business days
        /// </summary>
        /// <returns>Return non business days</returns>
        public GenericResponse GetNonBusinessDays()
        {
            GenericResponse objGenericResponse = new GenericResponse();
            objGenericResponse.Messages = new List<string>();
            // Created on the first call and reused afterwards on this instance; GetIPOHolidays
            // does not use it.
            if (dbWebAdmin == null) dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            objGenericResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOGetNonBusinessDays");
            if (objGenericResponse.ResponseDataset != null)
                objGenericResponse.ResponseStatus = true;
            else
            {
                objGenericResponse.ResponseStatus = false;
            }
            // ResponseStatus only records whether a DataSet came back, not whether it holds any
            // rows.
            DataTable dtNonBusiness = objGenericResponse.ResponseDataset.Tables[0];
            // With no rows, the two properties keep their previous values rather than being
            // cleared.
            if (dtNonBusiness.Rows.Count > 0)
            {
                strNonBusinessDate = dtNonBusiness.Rows[0]["dtNonBusinessDate"].ToString();
                strDateDescription = dtNonBusiness.Rows[0]["sDateDescription"].ToString();
            }
            return objGenericResponse;
        }

        /// <summary>
        /// Gets the Holidays
        /// </summary>
        /// <returns>
        /// Returns the holidays
        /// </returns>
        public DataTable GetIPOHolidays()
        {
            // Both columns are added before the query, so an empty result still returns a table
            // with the expected schema.
            DataTable dtIPOHolidays = new DataTable();
            dtIPOHolidays.Columns.Add(new DataColumn("dtNonBusinessDate", typeof(DateTime)));
            dtIPOHolidays.Columns.Add(new DataColumn("sDateDescription", typeof(string)));

            try
            {
                Database dbIPO = DatabaseFactory.CreateDatabase(strConnection, true);
                DataSet dsResult = dbIPO.ExecuteDataSet("stp_WAEQSIPGetNonBusinessDays");

                // If there is no DataSet, no table or no row, nothing is copied and the empty
                // table is returned.
                if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < dsResult.Tables[0].Rows.Count; iIndex++)
                    {
                        DataRow dr = dtIPOHolidays.NewRow();
                        // Convert.ToDateTime makes the column hold DateTime values. A DBNull date
                        // throws InvalidCastException, which the catch block then handles.
                        dr["dtNonBusinessDate"] = Convert.ToDateTime(dsResult.Tables[0].Rows[iIndex]["dtNonBusinessDate"]);
                        dr["sDateDescription"] = dsResult.Tables[0].Rows[iIndex]["sDateDescription"].ToString();
                        dtIPOHolidays.Rows.Add(dr);
                    }
                }
            }
            catch (Exception ex)
            {
                // After the file, method name and message are logged, the bare throw rethrows the
                // same exception with its original stack trace, so callers still see the failure.
                ErrorLog.WriteLog("HolidayMaster.cs", "GetIPOHoliDays()", ex.Message);
                throw;
            }
            return dtIPOHolidays;
        }

        #endregion

    }


}
