/*
 * Records a DP verification result for an IPO application. UpdateDpStatus reads the flag, reason,
 * failure code and application number from a dynamic parameter object and checks the number
 * through IPOCommonMethods. It then runs a stored procedure and turns its first result row into a
 * success or failed status. Any exception yields failed and is logged.
 */
using NetNetSL;
using System;
using System.Data;
using System.Web;
using System.Xml;
using System.Xml.XPath;//For XML
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;



namespace LORVETRO.IPOBL
{
    public partial class IPODataFetcher
    {
        #region Update Dp Status
        public static IPOPushStatusResponse UpdateDpStatus(dynamic queryParameters)
        {
            int applicationNumber = 0;
            var dpFlag = string.Empty;
            var dpReason = string.Empty;
            var dpFailureCode = string.Empty;

            // Convert.ToString turns a null value into an empty string.
            dpFlag = Convert.ToString(queryParameters.dpVerStatusFlag);

            dpReason = Convert.ToString(queryParameters.dpVerReason);

            dpFailureCode = Convert.ToString(queryParameters.dpVerFailCode);

            IPOPushStatusResponse updateDpStatusResponse = new IPOPushStatusResponse();

            try
            {
                // A null or empty number becomes 0, which is still sent to the validator;
                // non-numeric text makes Convert.ToInt32 throw and ends in the catch block.
                applicationNumber = string.IsNullOrEmpty(queryParameters.applicationNumber) ? 0 : Convert.ToInt32(queryParameters.applicationNumber);
                // The validator's response is reused as the result, so a non-success status is
                // returned unchanged with its own reason.
                updateDpStatusResponse = IPOCommonMethods.CheckIsValidApplicationNO(applicationNumber);

                if (updateDpStatusResponse.status == "success")
                {
                    Database DB = DatabaseFactory.CreateDatabase(GenericConfigManager.IPO_CONN_STRING, true);

                    // These values are positional and must keep this order to match the
                    // procedure's parameters.
                    DataSet ds = DB.ExecuteDataSet("stp_IPOUpdateDPStatus", new object[]
                   {
                      1,applicationNumber,dpFlag,dpReason,dpFailureCode
                    
                   });
                    if (ds.Tables.Count > 0)
                    {
                        // Only an Error value of "1" counts as success; an empty first table makes
                        // Rows[0] throw, which is reported as failed.
                        if (Convert.ToString(ds.Tables[0].Rows[0]["Error"]) == "1")
                        {
                            updateDpStatusResponse.status = "success";
                        }
                        else
                        {
                            updateDpStatusResponse.status = "failed";
                            updateDpStatusResponse.reason = "DP Status not Updated";
                        }
                    }
                    else
                    {
                        updateDpStatusResponse.status = "failed";
                        updateDpStatusResponse.reason = "DP Status not Updated";
                    }
                }
              
            }
            catch (Exception ex)
            {
                updateDpStatusResponse.status = "failed";
                updateDpStatusResponse.reason = "DP Status not Updated";
                LORVETRO.GenericBL.ErrorLog.WriteLog("IPODataFetcher.cs", "UpdateDpStatus", ex.ToString());
            }
            return updateDpStatusResponse;
        }
        #endregion

    }
}
