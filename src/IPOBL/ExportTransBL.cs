using System;
using System.IO;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

using System.Collections.Generic;

using LORVETRO.GenericBL; 
using Constants;

namespace LORVETRO.IPOBL
{
	/// <summary>
	/// Each method builds a GenericResponse. ResponseStatus is false when a query returns no
	/// dataset, and message IPO5 is added in that case.
	/// </summary>
	public class ImportExportTransaction
	{
		private string strConnection = string.Empty;
		private Database dbWebAdmin = null;

		public ImportExportTransaction(string strConnString)
		{
			strConnection = strConnString;
		}


		public GenericResponse BindCurrPastIPO()
		{
			GenericResponse responseIPO = new GenericResponse();
			responseIPO.Messages = new List<string>();            

			// The database object is created on first use and reused by every later call on this
			// instance.
			if (dbWebAdmin == null)
				dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

			responseIPO.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetCurrPastIPO", new object[] { });

			if (responseIPO.ResponseDataset != null)
			{
				responseIPO.ResponseStatus = true;
			}
			else
			{
				responseIPO.ResponseStatus = false;
                responseIPO.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
			}

			return responseIPO;
		}

		public GenericResponse BindCurrPastIPOFPO()
		{
			GenericResponse responseIPOFPO = new GenericResponse();
			responseIPOFPO.Messages = new List<string>();

			if (dbWebAdmin == null)
				dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

			responseIPOFPO.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetCurrPastIPOFPO", new object[] { });

			if (responseIPOFPO.ResponseDataset != null)
			{
				responseIPOFPO.ResponseStatus = true;
			}
			else
			{
				responseIPOFPO.ResponseStatus = false;
                responseIPOFPO.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
			}
			return responseIPOFPO;
		}

		public GenericResponse BindCurrPastIPOForExport(int iOfferType)
		{
			GenericResponse response = new GenericResponse();
			response.Messages = new List<string>();

			if (dbWebAdmin == null)
				dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

			response.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetCurrPastIPOForExport", new object[] { iOfferType });

			if (response.ResponseDataset != null)
			{
				response.ResponseStatus = true;
			}
			else
			{
				response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
			}
			return response;

		}

        public GenericResponse BindPostIssueIPO()
        {
            GenericResponse responsePIIPO = new GenericResponse();
            responsePIIPO.Messages = new List<string>();
            int iPostIssueModifyDays; 

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // A non-numeric setting throws a FormatException before the procedure runs, while a
            // null setting converts to 0.
            iPostIssueModifyDays = Convert.ToInt32(IPOConfigManager.IPO_PIMODIFICATION_ALLOWED_DAYS);
            responsePIIPO.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_PostIssueIPO", new object[] { iPostIssueModifyDays });

            if (responsePIIPO.ResponseDataset != null)
            {
                responsePIIPO.ResponseStatus = true;
            }
            else
            {
                responsePIIPO.ResponseStatus = false;
                responsePIIPO.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
                
            }

            return responsePIIPO;
        }

        public GenericResponse GetIPOExportDetailsForView(int iOfferType, string strIPOCode, string strBidStatus, string strFromDate,
           string strToDate, string strAdminId, string strAdminGroupId, int iDateFlag, int iExchange, string strGroupId)
        {
            GenericResponse responseIPOExport = new GenericResponse();
            responseIPOExport.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            responseIPOExport.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetTransactionForExport", new object[] {iOfferType, strIPOCode, strBidStatus,
                strFromDate, strToDate, strAdminId,strAdminGroupId,iDateFlag,iExchange,strGroupId});

            if (responseIPOExport.ResponseDataset != null)
                responseIPOExport.ResponseStatus = true;
            else
            {
                responseIPOExport.ResponseStatus = false;
                responseIPOExport.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }

            return responseIPOExport;
        }

		public GenericResponse ExportNSEFile(DataTable dtDirectExport, string strBidStatus, string strFilePath, string strFileName, string strExportedBy,
			string strGroupId, string strExportFlag, string strFailedFilePath, ref bool bFailedRecordExists, ref int iCount, ref int iFailedCount)
		{
			GenericResponse response = new GenericResponse();
			StreamWriter exportFileNSEDirect = null, failedFileNSEDirect = null;
			try
			{
				string strExchangeCode;
				string strBidId = string.Empty;
				string strUCC = string.Empty;
				string strExchangeQty;
				string strIPOPrice;
				string strBidType;
				string strNSEBidType;
				string strSeries;
				string strDPType;
				string strDPId;
				string strBeneficiaryId;
				string strClientType;
				string strNSEClientType = string.Empty;
				string strCutOffFlag = string.Empty;
				string strPaymentAmount;
				string strChequeNo;
				string strPAN;
				string strBankName;
				string strLocation;
				string strAccountNo;
				string strUserId;
				string strPaymentMode;

				string strCompanyMarginAmount;
				string strDisountFlag;
				double dblIPOPrice;
				double dblNetAmt;
				double dblSpend;
				string strAmtPayable = string.Empty;
				string strPriceNotEntered;
				string strAppNoQSN;
				int iRevisionNo;


				string strSeperator = IPOConfigManager.IPO_NSE_FILESEPERATOR;
				int nTransactionNo = 0;               

				DataTable dtExchangeCode = null;
				GenericResponse responseExchange = null;
				GenericResponse responseExportInfo = new GenericResponse();
				// Both files are created before the first row is read, so an empty table still
				// leaves two empty files behind.
				exportFileNSEDirect = File.CreateText(strFilePath);
				failedFileNSEDirect = File.CreateText(strFailedFilePath);


				for (int iCnt = 0; iCnt < dtDirectExport.Rows.Count; iCnt++)
				{

					nTransactionNo = Convert.ToInt32(dtDirectExport.Rows[iCnt]["nTransactionNo"].ToString());

					strExchangeCode = dtDirectExport.Rows[iCnt]["sExchangeCode"].ToString().Trim();
					// NSE takes at most 12 characters of the exchange code, while the BSE and OFS
					// files take 10.
					if (strExchangeCode.Length > 12 && strExchangeCode != string.Empty)
					{
						strExchangeCode = strExchangeCode.Substring(0, 12);
					}

					strSeries = dtDirectExport.Rows[iCnt]["sSeries"].ToString().Trim();
					if (strSeries.Length > 2)
					{
						strSeries = strSeries.Substring(0, 2);
					}

					strBeneficiaryId = dtDirectExport.Rows[iCnt]["sBeneficiaryId"].ToString();
					strDPId = dtDirectExport.Rows[iCnt]["sDPId"].ToString();
					strDPType = dtDirectExport.Rows[iCnt]["sDPType"].ToString();
					// A 16-character beneficiary id is written with DP id "0", whatever sDPId
					// holds.
					if (strBeneficiaryId.Length == 16)
						strDPId = "0";

					dblIPOPrice = (Convert.ToDouble(dtDirectExport.Rows[iCnt]["nPrice"]));
					// The price goes through ConvertToRupee and is formatted with two decimals. It
					// is kept in the same unit as nPrice for SetExportInfo.
					strIPOPrice = IPOCommonMethods.ConvertToRupee(dblIPOPrice).ToString("0.00");

					strBidType = dtDirectExport.Rows[iCnt]["nBidType"].ToString().Trim();

					// Bid types "2" and "3" send the literal MKT in place of a price, but only
					// type "2" sets the NSE bid type flag to "1".
					if ("2" == strBidType || "3" == strBidType)
					{
						strIPOPrice = "MKT";
					}

					strNSEBidType = strBidType == "2" ? "1" : "0";

					strClientType = dtDirectExport.Rows[iCnt]["sClientTypeCode"].ToString();
					// Reset on every row, so a failed lookup yields an empty client type rather
					// than the previous row's value.
					strNSEClientType = string.Empty;
					
					// This makes one database round trip per row. The type is set only when the
					// first returned row exists, and it is cut to 5 characters.
					responseExchange = GetExchangeCode(strClientType, (int)ExchangeDataSheet.NSE);

					if ((responseExchange.ResponseDataset != null) && (responseExchange.ResponseStatus))
					{
						dtExchangeCode = responseExchange.ResponseDataset.Tables[0];
						if (dtExchangeCode.Rows.Count > 0)
							strCutOffFlag = Convert.ToString(dtExchangeCode.Rows[0]["sExchangeCode"]);
						if (strCutOffFlag.Length > 5 && strCutOffFlag != string.Empty)
						{
							strCutOffFlag = strCutOffFlag.Substring(0, 5);
						}

						if (dtExchangeCode.Rows.Count > 0)
							strNSEClientType = Convert.ToString(dtExchangeCode.Rows[0]["sExchangeCode"]);
						if (strNSEClientType.Length > 5 && strNSEClientType != string.Empty)
						{
							strNSEClientType = strNSEClientType.Substring(0, 5);
						}
					}

					strExchangeQty = dtDirectExport.Rows[iCnt]["nQuantity"].ToString();

					strPAN = dtDirectExport.Rows[iCnt]["sPAN"].ToString();


					// The margin is divided by 100 on the same scale as the net amount above.
					strCompanyMarginAmount = Convert.ToString(Convert.ToDouble(dtDirectExport.Rows[iCnt]["nMarginAmount"].ToString()) / 100.0);


					// Parsing to int and back normalises values such as " 1" or "01" to "1". A
					// non-numeric value throws a FormatException, which aborts the whole file.
					strDisountFlag = Convert.ToInt32(dtDirectExport.Rows[iCnt]["sDiscountFlag"].ToString()).ToString();

					dblSpend = Convert.ToDouble(dtDirectExport.Rows[iCnt]["nAmtPayable"].ToString());

					// The net amount divides quantity times price by 100. For example, nQuantity
					// 100 and nPrice 25000 give 25000.0.
					dblNetAmt = Convert.ToDouble(dtDirectExport.Rows[iCnt]["nQuantity"]) * Convert.ToDouble(dtDirectExport.Rows[iCnt]["nPrice"]) / 100.0;

					// Flag "1" treats nAmtPayable as a percentage discount: 25000.0 with 10 gives
					// 25000 * (1 - 0.10) = 22500.
					if (strDisountFlag == "1")
					{
						strAmtPayable = Convert.ToString(dblNetAmt * (1 - dblSpend / 100));
					}
					else if (strDisountFlag == "0")
					{
						// Flag "0" treats nAmtPayable as a per-share amount, so it is multiplied
						// by the quantity: 5 * 100 = 500, which leaves 25000 - 500 = 24500.
						dblSpend = dblSpend * Convert.ToDouble(strExchangeQty);
						strAmtPayable = Convert.ToString(dblNetAmt - dblSpend);
					}
					strPriceNotEntered = dtDirectExport.Rows[iCnt]["sPyableAmtFlag"].ToString();
					// A payable flag of "M" replaces the computed amount with the margin amount.
					// For example, nMarginAmount 150000 becomes 1500.
					if (strPriceNotEntered == "M")
						strAmtPayable = strCompanyMarginAmount;

					strAppNoQSN = dtDirectExport.Rows[iCnt]["nApplicationNo"].ToString();

					strChequeNo = dtDirectExport.Rows[iCnt]["sChequeNo"].ToString();

					iRevisionNo = Convert.ToInt32(dtDirectExport.Rows[iCnt]["nRevisionNo"].ToString());

					// Status "P" writes bid id 0 with UCC "N". RR and PIMR take the stored bid id
					// with "M", and CR takes it with "D".
					if (strBidStatus == "P")
					{
						strBidId = "0";
						strUCC = "N";
					}
					if (strBidStatus == "RR")
					{
						strBidId = dtDirectExport.Rows[iCnt]["sBidId"].ToString();
						strUCC = "M";
					}
					else if (strBidStatus == "CR")
					{
						strBidId = dtDirectExport.Rows[iCnt]["sBidId"].ToString();
						strUCC = "D";
					}

					if (strBidStatus == "PIMR")
					{
						strBidId = dtDirectExport.Rows[iCnt]["sBidId"].ToString();
						strUCC = "M";
					}


					strUserId = dtDirectExport.Rows[iCnt]["sUserName"].ToString();
					// Names longer than 50 characters are cut to 50 in all direct export files.
					if (strUserId.Length > 50)
					{
						strUserId = strUserId.Substring(0, 50);
					}

					strPaymentMode = dtDirectExport.Rows[iCnt]["nPaymentMode"].ToString();

					// Non-ASBA rows use the configured bank and location codes with a blank
					// account. Payment mode "3" takes them from the row instead, cut to 6, 6 and
					// 16 characters.
					strBankName = IPOConfigManager.IPO_NON_ASBA_BANK_CODE_FOR_NSE;
					strAccountNo = string.Empty;
					strLocation = IPOConfigManager.IPO_NON_ASBA_LOCATION_CODE_FOR_NSE;
					if (strPaymentMode == "3")
					{
						strBankName = dtDirectExport.Rows[iCnt]["sBankName"].ToString();
						strBankName = strBankName.Length > 6 ? strBankName.Substring(0, 6) : strBankName;

						strLocation = dtDirectExport.Rows[iCnt]["sLocation"].ToString();
						strLocation = strLocation.Length > 6 ? strLocation.Substring(0, 6) : strLocation;

						strAccountNo = dtDirectExport.Rows[iCnt]["sAccountNo"].ToString();
						strAccountNo = strAccountNo.Length > 16 ? strAccountNo.Substring(0, 16) : strAccountNo;
					}

					// Only payment mode "2" is flagged "Y" in the payment column; every other mode
					// writes "N".
					if (strPaymentMode == "2")
					{
						strPaymentAmount = "Y";
					}
					else
					{
						strPaymentAmount = "N";
					}

                    // A row is routed to the failed file, not the export file, when payment mode
                    // "1" has no cheque number or mode "3" lacks a bank or location code.
                    if (strPaymentMode == "1" && strChequeNo == string.Empty)
                    {
                        // Failed lines carry transaction number, IPO code, application number and
                        // user id, so they can be traced back. The counters are passed by ref and
                        // only incremented, never reset, so callers can total across several
                        // calls.
                        failedFileNSEDirect.WriteLine(nTransactionNo.ToString() + strSeperator + dtDirectExport.Rows[iCnt]["sIPOCode"].ToString().Trim() + strSeperator + strAppNoQSN + strSeperator + dtDirectExport.Rows[iCnt]["sUserId"].ToString().Trim() + strSeperator + "Cheque No is blank");
                        bFailedRecordExists = true;
                        iFailedCount = iFailedCount + 1;
                    }
                    else if (strPaymentMode == "3" && (strBankName == string.Empty || strLocation == string.Empty))
                    {
                        failedFileNSEDirect.WriteLine(nTransactionNo.ToString() + strSeperator + dtDirectExport.Rows[iCnt]["sIPOCode"].ToString().Trim() + strSeperator + strAppNoQSN + strSeperator + dtDirectExport.Rows[iCnt]["sUserId"].ToString().Trim() + strSeperator + "ASBA Bank Code or Location Code is blank" + strSeperator + strBankName + strSeperator + strAccountNo + strSeperator + strLocation);
                        bFailedRecordExists = true;
                        iFailedCount = iFailedCount + 1;
                    }
                    else
                    {
                        // The field order in this line is the file layout. Inserting, removing or
                        // reordering a field shifts every later column.
                        exportFileNSEDirect.WriteLine(strExchangeCode + /* Exchange code */
                                   strSeperator + strAppNoQSN + /* Borrwer Id */
                                   strSeperator + strNSEClientType + /* Client Type */
                                   strSeperator + strUserId +  /* Name */
                                    strSeperator + strDPType + /* DP Type */
                                   strSeperator + strDPId + /* DP ID */
                                   strSeperator + strBeneficiaryId +  /* Benefiaciry Id */
                                   strSeperator + strExchangeQty + /* Qty */
                                   strSeperator + strNSEBidType + /* Bid Type */
                                   strSeperator + strIPOPrice + /* Price */
                                   strSeperator + strPaymentAmount +
                                   strSeperator + strAmtPayable + /* Amt to Pay */
                                   strSeperator + strChequeNo.Trim() + /* Cheque No */
                                   strSeperator + strPAN +
                                   strSeperator + strBankName +
                                   strSeperator + strLocation +
                                   strSeperator + strAccountNo +
                                   strSeperator + strBidId +  /* Bid Id */
                                   strSeperator + strUCC); /* UCC */


                        iCount = iCount + 1;
                        // Only rows actually written to the export file are recorded. Rows sent to
                        // the failed file never reach SetExportInfo, and with flag "R" nothing is
                        // recorded at all.
                        if (strExportFlag != "R")
                            responseExportInfo.ResponseStatus &= SetExportInfo(nTransactionNo, strBidStatus, strFileName, strExportedBy,
                                (int)ExchangeDataSheet.NSE, Convert.ToInt32(strExchangeQty), dblIPOPrice, strGroupId, iRevisionNo, strBankName, strLocation, strAccountNo,string.Empty).ResponseStatus;
                        // This status is set only when a line is written. If the table is empty or
                        // every row fails, it is never set here.
                        response.ResponseStatus = true;
                    }
				}

                // IPO13 is added when no row set the status or when any SetExportInfo call
                // returned false. The file is still kept in both cases.
                if ((response.ResponseStatus == false) || (responseExportInfo.ResponseStatus == false))
                {
                    response.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));
				}
			}
			catch (Exception ex)
			{
				// The exception is logged and rethrown, so callers see it. Lines already written
				// and counters already incremented are not undone.
				ErrorLog.WriteLog("ImportExportTransaction.cs", "ExportNSEFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
				throw;
			}
			finally
			{
				// The writers are closed here, whether the loop ends normally or throws.
				// File.CreateText overwrites any existing file at either path.
				if (exportFileNSEDirect != null)
					exportFileNSEDirect.Close();
				if (failedFileNSEDirect != null)
					failedFileNSEDirect.Close();
			}

			return response;
		}

		public GenericResponse ExportBSEFile(DataTable dtDirectExport, string strBidStatus, string strFilePath, string strFileName, string strExportedBy, 
			string strGroupId, string strExportFlag, string strFailedFilePath, ref bool bFailedRecordExists, ref int iCount, ref int iFailedCount)
		{
			GenericResponse response = new GenericResponse();
			StreamWriter exportFileBSEDirect = null, failedFileBSEDirect = null;
			try
			{
				string strSeperator = IPOConfigManager.IPO_BSE_FILESEPERATOR;

				int nTransactionNo = 0;
				string strExchangeCode;
				string strQty;
				string strBidType;
				string strBSEBidType = "0";
				string strPrice;
				string strPAN;
				string strChequeNo;
				string bOneLot;
				string strApplicationNo;
				string strUserId;
				string strClientType;
				string strBSEClientType = string.Empty;
				string strDPType;
				string strDPId;
				string strBeneficiaryId;
				string strPaymentMode;
				string strPaymentFlag;
				string strBSEQRBankCode;
				string strBSEBranchCode;
				string strBSEAccountNo;
				string strBidId = string.Empty;
				string strUCCCode = string.Empty;


				string strCompanyMarginAmount;
				string strDisountFlag;
				double dblIPOPrice;
				double dblNetAmt;
				double dblSpend;
				string strAmtPayable = string.Empty;
				string strPriceNotEntered;
				int iRevisionNo;

				DataTable dtExchangeCode = null;

				GenericResponse responseExchange = null;
				GenericResponse responseExportInfo = new GenericResponse();
				// Both files are created up front. An empty table therefore produces two empty
				// files, and no status is set.
				exportFileBSEDirect = File.CreateText(strFilePath);
				failedFileBSEDirect = File.CreateText(strFailedFilePath);

				for (int iCnt = 0; iCnt < dtDirectExport.Rows.Count; iCnt++)
				{
					nTransactionNo = Convert.ToInt32(dtDirectExport.Rows[iCnt]["nTransactionNo"].ToString());

					strExchangeCode = dtDirectExport.Rows[iCnt]["sExchangeCode"].ToString().Trim();
					if (strExchangeCode.Length > 10 && strExchangeCode != string.Empty)
					{
						strExchangeCode = strExchangeCode.Substring(0, 10);
					}

					strQty = dtDirectExport.Rows[iCnt]["nQuantity"].ToString();

					strBidType = dtDirectExport.Rows[iCnt]["nBidType"].ToString().Trim();

					// Reset per row, so the flag is "1" only when this row's bid type is "2".
					strBSEBidType = "0";
					if ("2" == strBidType)
					{
						strBSEBidType = "1";
					}


					dblIPOPrice = (Convert.ToDouble(dtDirectExport.Rows[iCnt]["nPrice"]));
					strPrice = IPOCommonMethods.ConvertToRupee(dblIPOPrice).ToString("0.00");

					strPAN = dtDirectExport.Rows[iCnt]["sPAN"].ToString();
					strChequeNo = dtDirectExport.Rows[iCnt]["sChequeNo"].ToString();

					bOneLot = "1";

					strApplicationNo = dtDirectExport.Rows[iCnt]["nApplicationNo"].ToString();
					strUserId = dtDirectExport.Rows[iCnt]["sUserName"].ToString();
					if (strUserId.Length > 50)
					{
						strUserId = strUserId.Substring(0, 50);
					}
					strClientType = dtDirectExport.Rows[iCnt]["sClientTypeCode"].ToString();
					// Reset per row for the same reason as in the NSE export: a failed lookup
					// writes an empty category.
					strBSEClientType = string.Empty;

					responseExchange = GetExchangeCode(strClientType, (int)ExchangeDataSheet.BSE);
					if ((responseExchange.ResponseDataset != null) && (responseExchange.ResponseStatus))
					{
						dtExchangeCode = responseExchange.ResponseDataset.Tables[0];
						if (dtExchangeCode.Rows.Count > 0)
							strBSEClientType = Convert.ToString(dtExchangeCode.Rows[0]["sExchangeCode"]);
						if (strBSEClientType.Length > 5 && strBSEClientType != string.Empty)
						{
							strBSEClientType = strBSEClientType.Substring(0, 5);
						}
					}

					strDPType = dtDirectExport.Rows[iCnt]["sDPType"].ToString();
					strBeneficiaryId = dtDirectExport.Rows[iCnt]["sBeneficiaryId"].ToString();
					strDPId = dtDirectExport.Rows[iCnt]["sDPId"].ToString();
					// The same rule as the NSE file applies: a 16-character beneficiary id always
					// goes out with DP id "0".
					if (strBeneficiaryId.Length == 16)
						strDPId = "0";

					strPaymentMode = dtDirectExport.Rows[iCnt]["nPaymentMode"].ToString();


					strBSEQRBankCode = IPOConfigManager.IPO_NON_ASBA_BANK_CODE_FOR_BSE; //Changed for brokers
					strBSEAccountNo = string.Empty;
					strBSEBranchCode = IPOConfigManager.IPO_NON_ASBA_LOCATION_CODE_FOR_BSE; //Changed for brokers
					if (strPaymentMode == "3")
					{
						strBSEQRBankCode = dtDirectExport.Rows[iCnt]["sBankName"].ToString();
						strBSEQRBankCode = strBSEQRBankCode.Length > 6 ? strBSEQRBankCode.Substring(0, 6) : strBSEQRBankCode;

						strBSEBranchCode = dtDirectExport.Rows[iCnt]["sLocation"].ToString();
						strBSEBranchCode = strBSEBranchCode.Length > 6 ? strBSEBranchCode.Substring(0, 6) : strBSEBranchCode;

						strBSEAccountNo = dtDirectExport.Rows[iCnt]["sAccountNo"].ToString();
						strBSEAccountNo = strBSEAccountNo.Length > 16 ? strBSEAccountNo.Substring(0, 16) : strBSEAccountNo;
					}

					/* Updated on 02-12-2008 to resolve backlog export issue*/
					if (strExportFlag == "R")
					{
						// When strExportFlag is "R", each row supplies its own bid status, and
						// that value overwrites strBidStatus for every later row too. A status
						// other than P, RR, CR or PIMR leaves strBidId and strUCCCode as the
						// previous row set them.
						strBidStatus = dtDirectExport.Rows[iCnt]["sBidStatus"].ToString();
					}

					if (strBidStatus == "P")
					{
						strBidId = "0";
						strUCCCode = "N";
					}
					else if (strBidStatus == "RR")
					{
						strBidId = dtDirectExport.Rows[iCnt]["sBidId"].ToString();
						strUCCCode = "M";
					}
					else if (strBidStatus == "CR")
					{
						strBidId = dtDirectExport.Rows[iCnt]["sBidId"].ToString();
						strUCCCode = "D";
					}
					else if (strBidStatus == "PIMR")
					{
						strBidId = dtDirectExport.Rows[iCnt]["sBidId"].ToString();
						strUCCCode = "M";
					}
					/* Updated on 02-12-2008 to resolve backlog export issue*/

					/* Start Changes for saving the export information */
					iRevisionNo = Convert.ToInt32(dtDirectExport.Rows[iCnt]["nRevisionNo"].ToString());
					/* End Changes for saving the export information */

					strCompanyMarginAmount = Convert.ToString(Convert.ToDouble(dtDirectExport.Rows[iCnt]["nMarginAmount"].ToString()) / 100.0);
					strDisountFlag = Convert.ToInt32(dtDirectExport.Rows[iCnt]["sDiscountFlag"].ToString()).ToString();
					dblSpend = Convert.ToDouble(dtDirectExport.Rows[iCnt]["nAmtPayable"].ToString());
					dblNetAmt = Convert.ToDouble(dtDirectExport.Rows[iCnt]["nQuantity"]) * Convert.ToDouble(dtDirectExport.Rows[iCnt]["nPrice"]) / 100.0;
					if (strDisountFlag == "1")
					{
						strAmtPayable = Convert.ToString(dblNetAmt * (1 - dblSpend / 100));
					}
					else if (strDisountFlag == "0")
					{
						dblSpend = dblSpend * Convert.ToDouble(strQty);
						strAmtPayable = Convert.ToString(dblNetAmt - dblSpend);
					}

					strPriceNotEntered = dtDirectExport.Rows[iCnt]["sPyableAmtFlag"].ToString();
					if (strPriceNotEntered == "M")
						strAmtPayable = strCompanyMarginAmount;


					if (strPaymentMode == "2")
					{
						strPaymentFlag = "Y";
					}
					else
					{
						strPaymentFlag = "N";
					}

                    if (strPaymentMode == "1" && strChequeNo == string.Empty)
                    {
                        failedFileBSEDirect.WriteLine(nTransactionNo.ToString() + strSeperator +
                            dtDirectExport.Rows[iCnt]["sIPOCode"].ToString().Trim() + strSeperator +
                            strApplicationNo + strSeperator +
                            dtDirectExport.Rows[iCnt]["sUserId"].ToString().Trim() + strSeperator +
                            "Cheque No is blank" + strSeperator +
                            strBSEQRBankCode + strSeperator +
                            strBSEAccountNo + strSeperator +
                            strBSEBranchCode);
                        bFailedRecordExists = true;
                        iFailedCount = iFailedCount + 1;
                    }
                    else if (strPaymentMode == "3" && (strBSEQRBankCode == string.Empty || strBSEBranchCode == string.Empty))
                    {
                        failedFileBSEDirect.WriteLine(nTransactionNo.ToString() + strSeperator +
                            dtDirectExport.Rows[iCnt]["sIPOCode"].ToString().Trim() + strSeperator +
                            strApplicationNo + strSeperator +
                            dtDirectExport.Rows[iCnt]["sUserId"].ToString().Trim() + strSeperator +
                            "ASBA Bank Code or Location Code is blank" + strSeperator +
                            strBSEQRBankCode + strSeperator +
                            strBSEAccountNo + strSeperator +
                            strBSEBranchCode);
                        bFailedRecordExists = true;
                        iFailedCount = iFailedCount + 1;
                    }
                    else
                    {


                        exportFileBSEDirect.WriteLine(strExchangeCode + /* Exchange code */
                                        strSeperator + strApplicationNo + /* Borrwer Id */
                                        strSeperator + strBSEClientType + /* Client Cat */
                                        strSeperator + strUserId.Trim() +  /* Name */
                                        strSeperator + strDPType + /* DP Type */
                                        strSeperator + strDPId + /* DP ID */
                                        strSeperator + strBeneficiaryId + /* Beneficiary Id */
                                        strSeperator + strQty + /* Qty */
                                        strSeperator + strBSEBidType + /* Bid Type */
                                        strSeperator + strPrice + /* Price */
                                        strSeperator + strPaymentFlag + /* Payment Mode */
                                        strSeperator + strAmtPayable + /* Amount To be paid */
                                        strSeperator + strChequeNo + /* Cheque No */
                                        strSeperator + strPAN + /* PAN */
                                        strSeperator + strBSEQRBankCode + /*QR Bank Code */
                                        strSeperator + strBSEBranchCode + /*QR Branch Code*/
                                        strSeperator + strBSEAccountNo + /*Account No*/
                                        strSeperator + strBidId + /* Bid Id */
                                        strSeperator + strUCCCode);  /* UCC */

                        response.ResponseStatus = true;
                        iCount = iCount + 1;
                        // For re-exports ("R") nothing is recorded through SetExportInfo, so a
                        // rerun does not add a second export record for the same transaction.
                        if (strExportFlag != "R")
                            responseExportInfo.ResponseStatus &= SetExportInfo(nTransactionNo, strBidStatus, strFileName, strExportedBy,
                                (int)ExchangeDataSheet.BSE, Convert.ToInt32(strQty), dblIPOPrice, strGroupId, iRevisionNo,
                                strBSEQRBankCode, strBSEBranchCode, strBSEAccountNo, string.Empty).ResponseStatus;
                    }
				}

				if ((response.ResponseStatus == false) || (responseExportInfo.ResponseStatus == false))
				{
                    response.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));
				}
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog("ImportExportTransaction.cs", "ExportBSEFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
				throw;
			}
			finally
			{
				if (exportFileBSEDirect != null)
					exportFileBSEDirect.Close();
				if (failedFileBSEDirect != null)
					failedFileBSEDirect.Close();
			}
			return response;
		}

		public GenericResponse ExportOFSBSEFile(DataTable dtDirectExport, string strBidStatus, string strFilePath, string strFileName, string strExportedBy,
			string strGroupId, string strExportFlag, string strFailedFilePath, ref bool bFailedRecordExists, ref int iCount, ref int iFailedCount)
		{
			GenericResponse response = new GenericResponse();
			StreamWriter exportFileBSEDirect = null, failedFileBSEDirect = null;
			try
			{
				string strSeperator = IPOConfigManager.OFS_BSE_EXPORTSEPERATOR;
                string strBSEMaxExportAllowed = IPOConfigManager.OFS_NO_OF_RECORDS_BSE_EXPORT_ALLOWED;

				int nTransactionNo = 0;
				string strApplicationNo;
				string strExchangeCode;
				string strBidId = string.Empty;
				string strTransactionStatus = string.Empty;
				string strQty;
				string strPrice;
				string strUCCCode;
				string strClientType;
				string strBSEClientType = string.Empty;

				int iRevisionNo;

				DataTable dtExchangeCode = null;

				GenericResponse responseExchange = null;
				GenericResponse responseExportInfo = new GenericResponse();
				exportFileBSEDirect = File.CreateText(strFilePath);
				failedFileBSEDirect = File.CreateText(strFailedFilePath);

				// OFS BSE exports at most the configured number of rows, taking them from the top
				// of the table. Rows beyond the cap are neither written nor recorded. A
				// non-numeric setting throws before any row is written.
				int iMaxBSELimit = dtDirectExport.Rows.Count;
				if (iMaxBSELimit > Convert.ToInt32(strBSEMaxExportAllowed))
					iMaxBSELimit = Convert.ToInt32(strBSEMaxExportAllowed);

				for (int iCnt = 0; iCnt < iMaxBSELimit; iCnt++)
				{
					nTransactionNo = Convert.ToInt32(dtDirectExport.Rows[iCnt]["nTransactionNo"].ToString());
					strApplicationNo = dtDirectExport.Rows[iCnt]["nApplicationNo"].ToString();
					strExchangeCode = dtDirectExport.Rows[iCnt]["sExchangeCode"].ToString().Trim();
					if (strExchangeCode.Length > 10 && strExchangeCode != string.Empty)
					{
						strExchangeCode = strExchangeCode.Substring(0, 10);
					}

					strQty = dtDirectExport.Rows[iCnt]["nQuantity"].ToString();
					double dblIPOPrice = (Convert.ToDouble(dtDirectExport.Rows[iCnt]["nPrice"]));
					strPrice = IPOCommonMethods.ConvertToRupee(dblIPOPrice).ToString("0.00");

					// In OFS files, the status letter goes in the transaction status column. Here
					// RR maps to "M" and CR maps to "D".
					if (strBidStatus == "P")
					{
						strBidId = "0";
						strTransactionStatus = "N";
					}
					else if (strBidStatus == "RR")
					{
						strBidId = dtDirectExport.Rows[iCnt]["sBidId"].ToString();
						strTransactionStatus = "M";
					}
					else if (strBidStatus == "CR")
					{
						strBidId = dtDirectExport.Rows[iCnt]["sBidId"].ToString();
						strTransactionStatus = "D";
					}

					strClientType = dtDirectExport.Rows[iCnt]["sClientTypeCode"].ToString();
					strBSEClientType = string.Empty;

					responseExchange = GetExchangeCode(strClientType, (int)ExchangeDataSheet.OFSBSE);

					if ((responseExchange.ResponseDataset != null) && (responseExchange.ResponseStatus))
					{
						dtExchangeCode = responseExchange.ResponseDataset.Tables[0];
						if (dtExchangeCode.Rows.Count > 0)
							strBSEClientType = Convert.ToString(dtExchangeCode.Rows[0]["sExchangeCode"]);
						if (strBSEClientType.Length > 5 && strBSEClientType != string.Empty)
						{
							strBSEClientType = strBSEClientType.Substring(0, 5);
						}
					}

					iRevisionNo = Convert.ToInt32(dtDirectExport.Rows[iCnt]["nRevisionNo"].ToString());

					strUCCCode = dtDirectExport.Rows[iCnt]["sUCCCode"].ToString();


					// The column order is the OFS BSE layout. Column 5 is always written empty,
					// and the trade side is always "2".
					exportFileBSEDirect.WriteLine(strExchangeCode + /* Exchange code 1*/
											strSeperator + strBSEClientType + /* Client Cat 2*/
											strSeperator + strApplicationNo + /* Borrwer Id 3*/
											strSeperator + strUCCCode.Trim() + /* UCC Code 4*/
                                            strSeperator + string.Empty +/* EXCH vch(20) wetherExchange=Y then 'Cash' otherwise 'Market' 5*/
											strSeperator + strQty + /* Qty 6*/
											strSeperator + strPrice + /* Price 7*/
											strSeperator + "2" + /* Trade Buy/Sell 8*/
											strSeperator + strBidId + /* Bid Id */
											strSeperator + strTransactionStatus); /* Trancation Status */

					iCount = iCount + 1;
					if (strExportFlag != "R")
						responseExportInfo.ResponseStatus &= SetExportInfo(nTransactionNo, strBidStatus, strFileName, strExportedBy, (int)ExchangeDataSheet.BSE,
						    Convert.ToInt32(strQty), dblIPOPrice, strGroupId, iRevisionNo, string.Empty, string.Empty, string.Empty,strUCCCode).ResponseStatus;
					response.ResponseStatus = true;
				}

				if ((response.ResponseStatus == false) || (responseExportInfo.ResponseStatus == false))
				{
					response.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));
				}
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog("ImportExportTransaction.cs", "ExportOFSBSEFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
				throw;
			}
			finally
			{
				if (exportFileBSEDirect != null)
					exportFileBSEDirect.Close();
				if (failedFileBSEDirect != null)
					failedFileBSEDirect.Close();
			}
			return response;
		}


		public GenericResponse ExportOFSNSEFile(DataTable dtDirectExport, string strBidStatus, string strFilePath, string strFileName, string strExportedBy,
			string strGroupId, string strExportFlag, string strFailedFilePath, ref bool bFailedRecordExists, ref int iCount, ref int iFailedCount)
		{
			GenericResponse response = new GenericResponse();
			StreamWriter exportFileNSEDirect = null, failedFileNSEDirect = null;
			try
			{
				string strSeperator = IPOConfigManager.OFS_NSE_EXPORTSEPERATOR;

				int nTransactionNo = 0;
				string strExchangeCode;
				string strBidId = string.Empty;
				string strUCC;
				string strExchangeQty;
				string strIPOPrice;
				string strClientType;
				string strNSEClientType = string.Empty;
                string strCPCode;
				string strClientCode;
                string strSettlorType = string.Empty;

				int iRevisionNo;

				DataTable dtExchangeCode = null;
				GenericResponse responseExchange = null;
				GenericResponse responseExportInfo = new GenericResponse();
				exportFileNSEDirect = File.CreateText(strFilePath);
				failedFileNSEDirect = File.CreateText(strFailedFilePath);


				for (int iCnt = 0; iCnt < dtDirectExport.Rows.Count; iCnt++)
				{

					nTransactionNo = Convert.ToInt32(dtDirectExport.Rows[iCnt]["nTransactionNo"].ToString());

					strExchangeCode = dtDirectExport.Rows[iCnt]["sExchangeCode"].ToString().Trim();
					if (strExchangeCode.Length > 10 && strExchangeCode != string.Empty)
					{
						strExchangeCode = strExchangeCode.Substring(0, 10);
					}
					// In the OFS NSE file, the sSeries column supplies the client code.
					strClientCode = dtDirectExport.Rows[iCnt]["sSeries"].ToString();
					strExchangeQty = dtDirectExport.Rows[iCnt]["nQuantity"].ToString();

					double dblIPOPrice = (Convert.ToDouble(dtDirectExport.Rows[iCnt]["nPrice"]));
					strIPOPrice = IPOCommonMethods.ConvertToRupee(dblIPOPrice).ToString("0.00");

					if (strBidStatus == "P")
					{
						strBidId = "0";
                        strSettlorType = "0";
					}
					else if (strBidStatus == "RR")
					{
						strBidId = dtDirectExport.Rows[iCnt]["sBidId"].ToString();
                        strSettlorType = "1";
					}
					else if (strBidStatus == "CR")
					{
						strBidId = dtDirectExport.Rows[iCnt]["sBidId"].ToString();
                        strSettlorType = "2";
					}

                    strClientType = dtDirectExport.Rows[iCnt]["sClientTypeCode"].ToString();

					responseExchange = GetExchangeCode(strClientType, (int)ExchangeDataSheet.OFSBSE);

					if ((responseExchange.ResponseDataset != null) && (responseExchange.ResponseStatus))
					{
						dtExchangeCode = responseExchange.ResponseDataset.Tables[0];
						if (dtExchangeCode.Rows.Count > 0)
							strNSEClientType = Convert.ToString(dtExchangeCode.Rows[0]["sExchangeCode"]);
						if (strNSEClientType.Length > 5 && strNSEClientType != string.Empty)
						{
							strNSEClientType = strNSEClientType.Substring(0, 5);
						}
					}

					iRevisionNo = Convert.ToInt32(dtDirectExport.Rows[iCnt]["nRevisionNo"].ToString());

					// The UCC is cut to 10 characters, and the cut value is also what
					// SetExportInfo stores.
					strUCC = dtDirectExport.Rows[iCnt]["sUCCCode"].ToString();
					if (strUCC.Length > 10 && strUCC != string.Empty)
					{
						strUCC = strUCC.Substring(0, 10);
					}
                    // The client type column is always written as CLI.
                    strClientType = "CLI";
                    strCPCode = IPOConfigManager.OFS_CP_CODE;

                    // Detail code, settlement type and settlor type are written as the fixed value
                    // "01" on every line.
                    exportFileNSEDirect.WriteLine("01" +			/* Detail code */
                              strSeperator + "01" + //settlement type
                              strSeperator + strExchangeCode + /* Exchange code */
                              strSeperator + strClientCode.Trim() +       /* Client Code */
                              strSeperator + strExchangeQty +			/* Qty */
                              strSeperator + strIPOPrice +				/* Price */
                              strSeperator + strClientType +			/* Client Type */
                              strSeperator + strUCC +				/* UCC code */
                              strSeperator + strCPCode +				/* CP Code */
                              strSeperator + "01");			/* Settlor Type */
                    
					iCount = iCount + 1;
					if (strExportFlag != "R")
                        responseExportInfo.ResponseStatus &= SetExportInfo(nTransactionNo, strBidStatus, strFileName, strExportedBy,
                            (int)ExchangeDataSheet.NSE, Convert.ToInt32(strExchangeQty), dblIPOPrice, strGroupId, iRevisionNo, string.Empty, string.Empty, string.Empty,strUCC).ResponseStatus;
                    response.ResponseStatus = true;
				}

                if ((response.ResponseStatus == false) || (responseExportInfo.ResponseStatus == false))
                {
                    response.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));
                }
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog("ImportExportTransaction.cs", "ExportOFSNSEFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
				throw;
			}
			finally
			{
				if (exportFileNSEDirect != null)
					exportFileNSEDirect.Close();
				if (failedFileNSEDirect != null)
					failedFileNSEDirect.Close();
			}

			return response;
		}

		/// <summary>
		/// Looks up the exchange-specific code for a client type through stp_IPOGetExchangeCode.
		/// Callers read the sExchangeCode column of the first row.
		/// </summary>
		public GenericResponse GetExchangeCode(string strClientType, int iExchange)
		{
			GenericResponse response = new GenericResponse();
			response.Messages = new List<string>();

			if (dbWebAdmin == null)
				dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            response.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOGetExchangeCode", new object[] { strClientType, iExchange});

			if (response.ResponseDataset != null)
			{
				response.ResponseStatus = true;
			}
			else
			{
				response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
			}

			return response;
		}

        public GenericResponse GetExchangeCode_IPO(string strIPOName)
        {
            GenericResponse response = new GenericResponse();
            response.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            response.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOGetExchangeCodesForIPO", new object[] { strIPOName });

            if (response.ResponseDataset != null)
            {
                response.ResponseStatus = true;
            }
            else
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }

            return response;
        }

        public GenericResponse GetStartEndDates_IPO(string strIPOName)
        {
            GenericResponse response = new GenericResponse();
            response.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            response.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOGetStartEndDatesForIPO", new object[] { strIPOName });

            if (response.ResponseDataset != null)
            {
                response.ResponseStatus = true;
            }
            else
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }

            return response;
        }

        /// <summary>
        /// Records one exported transaction. The status is true when the procedure returns 0 and
        /// false when it returns -1.
        /// </summary>
        public GenericResponse SetExportInfo(int nTransNo, string strBidStatus, string strExportFileName, string strExportedBy, int iExchange,
            int iQty, double dblPrice, string strGroupId, int iRevisionNo, string strBankName, string strLocation, string strAccountNo,string strUCCCode)
		{
			GenericResponse response = new GenericResponse();
			response.Messages = new List<string>();

			if (dbWebAdmin == null)
				dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

			// The thirteen arguments are passed by position and must match the parameter order of
			// stp_SetExportInfo.
			object scalar = dbWebAdmin.ExecuteScalar("stp_SetExportInfo", new object[] { nTransNo, strBidStatus, strExportFileName, strExportedBy, iExchange, iQty, dblPrice,
                strGroupId,
                iRevisionNo,
                strBankName,
                strLocation,
                strAccountNo,
                strUCCCode });

			// A null scalar converts to 0 and so counts as success. Any value other than 0 or -1
			// sets no status here.
			if (Convert.ToInt32(scalar) == 0)
			{
				response.ResponseStatus = true;
			}
			else if (Convert.ToInt32(scalar) == -1)
			{
				response.ResponseStatus = false;
			}

			return response;
		}

		/// <summary>
		/// strTransXML is passed through unchanged as the first procedure parameter.
		/// </summary>
		public GenericResponse GetIPOSelectedExport(string strTransXML, int iExchange, string strBidStatus)
		{
			GenericResponse responseIPOSelectedExp = new GenericResponse();
			responseIPOSelectedExp.Messages = new List<string>();

			if (dbWebAdmin == null)
				dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

			responseIPOSelectedExp.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetTransactionForSelExport", new object[] { strTransXML, iExchange, strBidStatus });

			if (responseIPOSelectedExp.ResponseDataset != null)
				responseIPOSelectedExp.ResponseStatus = true;
			else
			{
				responseIPOSelectedExp.ResponseStatus = false;
                responseIPOSelectedExp.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
			}

			return responseIPOSelectedExp;
		}

        //Changes for Post Issue

        public GenericResponse GetPIIPOSelectedExport(string strTransXML, int iExchange, string strBidStatus)
        {
            GenericResponse responseIPOPISelectedExp = new GenericResponse();
            responseIPOPISelectedExp.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            responseIPOPISelectedExp.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetPITransactionForSelExport", new object[] { strTransXML, iExchange, strBidStatus });

            if (responseIPOPISelectedExp.ResponseDataset != null)
                responseIPOPISelectedExp.ResponseStatus = true;
            else
            {
                responseIPOPISelectedExp.ResponseStatus = false;
                responseIPOPISelectedExp.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }

            return responseIPOPISelectedExp;
        }




        public GenericResponse GetIPOExportFile(string strRegenDate,string strAdminId,string strAdminGroupId,string strSelGroupId)
		{
			GenericResponse response = new GenericResponse();
			response.Messages = new List<string>();

			if (dbWebAdmin == null)
				dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            response.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOGetExportFile", new object[] { strRegenDate,strAdminId,strAdminGroupId,strSelGroupId });

			if (response.ResponseDataset != null)
				response.ResponseStatus = true;
			else
			{
				response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
			}

			return response;

		}

		public GenericResponse GetIPOExportDetailsRegenerate(string strFileName, string strRegenDate)
		{
			GenericResponse responseExport = new GenericResponse();
			DataTable dtIPO = new DataTable();
			responseExport.Messages = new List<string>();

			if (dbWebAdmin == null)
				dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

			responseExport.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOExportRegenerate", new object[] { strFileName, strRegenDate });

			// Regeneration counts as successful only when the first table has at least one row, so
			// an empty result reports IPO5 just like a failed query.
			if ((responseExport.ResponseDataset != null) && (responseExport.ResponseDataset.Tables[0].Rows.Count > 0))
			{
				responseExport.ResponseStatus = true;
			}
			else
			{
				responseExport.ResponseStatus = false;
                responseExport.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
				
			}

			return responseExport;
		}

        /* PostIssue START */

        public GenericResponse GetIPOPIExportDetailsForView(string strIPOCode, string strBidStatus, string strFromDate,
    string strToDate, string strAdminId, string strAdminGroupId, int iDateFlag, int iExchange, string strGroupId)
        {
            GenericResponse responsePIExport = new GenericResponse();
            responsePIExport.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            responsePIExport.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetTransactionForPIExport", new object[] {strIPOCode, strBidStatus,
                strFromDate, strToDate, strAdminId,strAdminGroupId,iDateFlag,iExchange,strGroupId});

            if (responsePIExport.ResponseDataset != null)
                responsePIExport.ResponseStatus = true;
            else
            {
                responsePIExport.ResponseStatus = false;
                responsePIExport.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
            }

            return responsePIExport;
        }

        /* PostIssue END */
        
	}
}
