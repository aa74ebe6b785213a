/*
 * Records a UPI payment-status update for an IPO application. It reads string fields from a
 * dynamic parameter object, checks the application number, then runs a stored procedure and turns
 * its Error column into a success or failed response. Any exception inside the try block becomes a
 * failed response and a log entry.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Xml.Serialization;
using NetNetSL;

namespace LORVETRO.IPOBL
{
    public partial class IPODataFetcher
    {

        public static IPOPushStatusResponse UpdatePayStatus(dynamic queryParameters)
        {
            int applicationNumber = 0;
            string upiPaymentStatusFlag = string.Empty;
            decimal upiAmtBlocked = 0;
            string upiPayReason = string.Empty;
            string Symbol = string.Empty;

            // A null or empty value becomes 0, which then goes to the validity check. A
            // non-numeric string throws here, outside the try block, so the exception leaves the
            // method.
            applicationNumber = String.IsNullOrEmpty(queryParameters.applicationNumber) ? 0 : Convert.ToInt32(queryParameters.applicationNumber);

            upiPaymentStatusFlag = Convert.ToString(queryParameters.upiPaymentStatusFlag);

            upiAmtBlocked = String.IsNullOrEmpty(queryParameters.upiAmtBlocked) ? 0 : Convert.ToDecimal(queryParameters.upiAmtBlocked);

            upiPayReason = Convert.ToString(queryParameters.upiPayReason);

            Symbol = Convert.ToString(queryParameters.symbol);


            // The amount is scaled by 100 before it is sent, so 150.25 becomes 15025.
            upiAmtBlocked = (upiAmtBlocked * 100);

            IPOPushStatusResponse response = new IPOPushStatusResponse();
            try
            {
                // The check's response is reused. If its status is not "success", it is returned
                // unchanged and the database is never called.
                response = IPOCommonMethods.CheckIsValidApplicationNO(applicationNumber);

                if (response.status == "success")
                {
                    Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.IPO_CONN_STRING, true);

                    // Arguments are passed by position, so their order must match the procedure's
                    // parameter order.
                    DataSet ds = db.ExecuteDataSet("stp_IPOUpdatePayStatus", 1, applicationNumber, upiPaymentStatusFlag, upiAmtBlocked, upiPayReason, Symbol);

                    if (ds.Tables.Count > 0)
                    {
                        // An Error value of "1" means success here. If the first table has no
                        // rows, reading Rows[0] throws and the catch block produces a failed
                        // response.
                        if (Convert.ToString(ds.Tables[0].Rows[0]["Error"]) == "1")
                        {
                            response.status = "success";
                        }
                        else
                        {
                            response.status = "failed";
                            response.reason = "Pay Status not Updated";
                        }
                    }
                    else
                    {
                        response.status = "failed";
                        response.reason = "Pay Status not Updated";
                    }

                }
            }
            catch (Exception ex)
            {
                response.status = "failed";
                response.reason = "Pay Status not Updated";
                ErrorLog.WriteLog("IPODataFetcher.cs", "UpdatePayStatus", ex.ToString());
            }
            return response;
        }
    }
}
