///Purpose	  :	To Perform the data manipulation of IPO


using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.IPOBL
{
	/// <summary>
	/// Holds the fields of one IPO record and moves them to and from the database through stored
	/// procedures, using the Enterprise Library Database class. A caller builds an instance with a
	/// connection string, sets the properties and Mode ("A" or "E"), then calls AddUpdateIPO, which
	/// sends the fields by position and turns the returned code into a status and message.
	/// GetIPOCommonDetails runs the other way: it reads one master row into the same fields and
	/// keeps the detail tables that back the read-only DataTable properties. Instance methods share
	/// dbWebAdmin, which is created on first use. Each static method builds its own Database from
	/// the connection string it is given, runs one procedure and wraps the result in a
	/// GenericResponse.
	/// </summary>
	public class IPO
	{
		/// <summary>
		/// Connection string kept so that dbWebAdmin can be created lazily by the instance methods.
		/// </summary>
		string strConnection=string.Empty;
		/// <summary>
		/// Null until the first instance method call creates it from strConnection; later calls on
		/// the same object reuse it.
		/// </summary>
		Database dbWebAdmin = null;

		#region Constructor

		/// <summary>
		/// The IPODetails helper gets the same connection string, so GetIPOBrokerSpecificDetails
		/// works without setting the IPODetails property first.
		/// </summary>
		public IPO(string strConnString)
		{
			strConnection=strConnString;
			objIPODetails = new IPODetails(strConnString);
		}
		

		#endregion

		#region Public Methods
		
		/// <summary>
		/// The strXPlaza argument is not read; every value sent comes from this object's fields.
		/// Mode must be set beforehand because it picks both the status and the message.
		/// </summary>
		public GenericResponse AddUpdateIPO(string strXPlaza)
		{

			GenericResponse objResponse = new GenericResponse();
			string sQuery=string.Empty;

			objResponse.Messages = new List<string>();
			if(dbWebAdmin==null)
				dbWebAdmin=DatabaseFactory.CreateDatabase(strConnection, true);

			// Arguments are positional and must stay in the order of the parameters of
			// stp_IPOInsertUpdateIPO; adding a field means inserting it at the matching place.
			// Convert.ToDateTime on a DateTime returns it unchanged, and the daily times go
			// through as the strings stored in the fields.
			objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOInsertUpdateIPO", new object[] 
																	{
																		strIPOCode,strIPOName,iIPOType,strStatus,strSeries,iFaceValue,
																		dblTickSize,iMarketLotQty,iMinLotQty,iTotIssueQty,lTotPublicIssue,iAllocMethod,
																		iRegistrarId,strIPORating,strRatingAgency,strLeadManager,strExchangeDetails,strBankDetails,
																		strMode,strLastModifiedBy,
																		strProspecteusLink,strRTALink,strClientType,
																		iOfferType,strApplnNoDetails,strCheqInFavDetails,
																		strPayableAmtFlag,nAppCategoryFlag,strCheqNoDetails,ExternalApplnAllowed,WalkinBidAllowed,
                                                                        dbMinPrice,dbMaxPrice,Convert.ToDateTime(dtFirstDate),Convert.ToDateTime(dtLastDate),
                                                                        dtDailyStartTime,dtDailyEndTime,
                                                                        strBrokerRecommendation,
																		iBidExchange,strISINName,nGenerateManualAppNo
                                                                        ,nListing, bPreApplyAllow
																	});

			object strQRes = null;

			// The code reads Tables[1] and row 0 of Tables[0], so the procedure must return at
			// least two tables and the first one must have a row. Otherwise the indexing throws.
			if(objResponse.ResponseDataset != null)
			{
				DataTable dtErrorCheck = objResponse.ResponseDataset.Tables[1];
				DataTable dtReturnVal = objResponse.ResponseDataset.Tables[0];
				strQRes = dtReturnVal.Rows[0][0];				
			}	
				
			// In add mode only two codes are mapped: 0 sets success with IPO1 and -1 sets failure
			// with IPO9. Any other code, for example 3, leaves ResponseStatus at its default and
			// adds no message.
			if(strMode == "A")
			{
				if(Convert.ToInt32(strQRes) == 0)
				{
					objResponse.ResponseStatus= true;
					objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO1"));
				}
				else if(Convert.ToInt32(strQRes) == -1)
				{
					objResponse.ResponseStatus= false;
					objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO9"));
				}
			}
			else if(strMode == "E")
			{
				if(Convert.ToInt32(strQRes) == 0)
				{
					objResponse.ResponseStatus= true;
					objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO3"));
				}
				else
				{
					objResponse.ResponseStatus= false;
					objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO4"));
				}
			}
			
			return objResponse;
		}
		#endregion

		#region Properties

		private string strIPOCode=string.Empty;
		public string IPOCode
		{
			set
			{
				strIPOCode=value;
			}
			get
			{
				return strIPOCode;
			}
		}

		private string strIPOName=string.Empty;
		public string IPOName
		{
			set
			{
				strIPOName=value;
			}
			get
			{
				return strIPOName;
			}
		}

		/// <summary>
		/// Filled from the nIPOType column by GetIPOCommonDetails and sent third to the
		/// insert/update procedure.
		/// </summary>
		private int iIPOType=0;
		public int IPOType
		{
			set
			{
				iIPOType=value;
			}
			get
			{
				return iIPOType;
			}
		}

		private string strStatus=string.Empty;
		public string Status
		{
			set
			{
				strStatus=value;
			}
			get
			{
				return strStatus;
			}
		}
		
		private string strSeries=string.Empty;
		public string Series
		{
			set
			{
				strSeries=value;
			}
			get
			{
				return strSeries;
			}
		}

		private int iOfferType;
		public int OfferType
		{
			set
			{
				iOfferType=value;
			}
			get
			{
				return iOfferType;
			}
		}

		/// <summary>
		/// Held as a double despite the prefix; it is loaded from nFaceValueRs and sent sixth to
		/// the insert/update procedure.
		/// </summary>
		private double iFaceValue;
		public double FaceValue
		{
			set
			{
				iFaceValue=value;
			}
			get
			{
				return iFaceValue;
			}
		}

		private double dblTickSize;
		public double TickSize
		{
			set
			{
				dblTickSize=value;
			}
			get
			{
				return dblTickSize;
			}
		}

		private int iMarketLotQty;
		public int MarketLotQty
		{
			set
			{
				iMarketLotQty=value;
			}
			get
			{
				return iMarketLotQty;
			}
		}

		private int iMinLotQty;
		public int MinLotQty
		{
			set
			{
				iMinLotQty=value;
			}
			get
			{
				return iMinLotQty;
			}
		}

		/// <summary>
		/// Loaded with Convert.ToInt64, so the nTotalIssueQty column may hold values beyond the int
		/// range.
		/// </summary>
		private long iTotIssueQty;
		public long TotIssueQty
		{
			set
			{
				iTotIssueQty=value;
			}
			get
			{
				return iTotIssueQty;
			}
		}

		private double lTotPublicIssue;
		public double TotPublicIssue
		{
			set
			{
				lTotPublicIssue=value;
			}
			get
			{
				return lTotPublicIssue;
			}
		}

		private string strBrokerRecommendation=string.Empty;
		public string BrokerRecommendation
		{
			set
			{
				strBrokerRecommendation=value;
			}
			get
			{
				return strBrokerRecommendation;
			}
		}

		/// <summary>
		/// Loaded as 0 when the nMinPrice column is null or empty text.
		/// </summary>
		private double dbMinPrice;
		public double MinPrice
		{
			get{return dbMinPrice;}
			set{dbMinPrice=value;}
		}

		private double dbMaxPrice;
		public double MaxPrice
		{
			get{return dbMaxPrice;}
			set{dbMaxPrice=value;}
		}

		/// <summary>
		/// Starts as the time the object was constructed, so an add that never sets FirstDate sends
		/// that moment.
		/// </summary>
		private DateTime dtFirstDate=DateTime.Now;
		public DateTime FirstDate
		{
			get{return dtFirstDate;}
			set{dtFirstDate=value;}
		}

		private DateTime dtLastDate=DateTime.Now;
		public DateTime LastDate
		{
			get{return dtLastDate;}
			set{dtLastDate=value;}
		}

		/// <summary>
		/// Kept as text exactly as the dtDailyStartTime column renders it and sent back as a
		/// string, with no parsing on either side.
		/// </summary>
		private string dtDailyStartTime=string.Empty;
		public string DailyStartTime
		{
			get{return dtDailyStartTime;}
			set{dtDailyStartTime=value;}
		}

		private string dtDailyEndTime=string.Empty;
		public string DailyEndTime
		{
			get{return dtDailyEndTime;}
			set{dtDailyEndTime=value;}
		}
		private int iAllocMethod;
		public int AllocMethod
		{
			set
			{
				iAllocMethod=value;
			}
			get
			{
				return iAllocMethod;
			}
		}

		private int iRegistrarId;
		public int RegistrarId
		{
			set
			{
				iRegistrarId=value;
			}
			get
			{
				return iRegistrarId;
			}
		}
		/// <summary>
		/// Loaded by GetIPOCommonDetails but not among the values AddUpdateIPO sends.
		/// </summary>
		private string strRegistrarName;
		public string RegistrarName
		{
			set
			{
				strRegistrarName=value;
			}
			get
			{
				return strRegistrarName;
			}
		}
		/// <summary>
		/// Read as text from the nIPORating column even though that column name has a numeric
		/// prefix.
		/// </summary>
		private string strIPORating;
		public string IPORating
		{
			set
			{
				strIPORating=value;
			}
			get
			{
				return strIPORating;
			}
		}

		private string strRatingAgency;
		public string RatingAgency
		{
			set
			{
				strRatingAgency=value;
			}
			get
			{
				return strRatingAgency;
			}
		}

		private string strLeadManager;
		public string LeadManager
		{
			set
			{
				strLeadManager=value;
			}
			get
			{
				return strLeadManager;
			}
		}

		private string strExchangeDetails;
		public string ExchangeDetails
		{
			set
			{
				strExchangeDetails=value;
			}
			get
			{
				return strExchangeDetails;
			}
		}

		private string strBankDetails;
		public string BankDetails
		{
			set
			{
				strBankDetails=value;
			}
			get
			{
				return strBankDetails;
			}
		}

		/// <summary>
		/// Compared by AddUpdateIPO against "A" and "E" and also sent to the procedure as an
		/// argument.
		/// </summary>
		private string strMode;
		public string Mode
		{
			set
			{
				strMode=value;
			}
			get
			{
				return strMode;
			}
		}

		/// <summary>
		/// Exposed as Modifiedby and sent to the procedure right after Mode.
		/// </summary>
		private string strLastModifiedBy;
		public string Modifiedby
		{
			set
			{
				strLastModifiedBy=value;
			}
			get
			{
				return strLastModifiedBy;
			}
		}

		/// <summary>
		/// Created by the constructor. Replacing it through the setter changes which object
		/// GetIPOBrokerSpecificDetails delegates to.
		/// </summary>
		private IPODetails objIPODetails;
		public IPODetails IPODetails
		{
			set
			{
				objIPODetails=value;
			}
			get
			{
				return objIPODetails;
			}
		}


		/// <summary>
		/// Has no setter. It is assigned only by GetIPOCommonDetails, and only when its table has
		/// rows, so it stays null before a load or keeps the table from an earlier load.
		/// </summary>
		private DataTable dtExchange;
		public DataTable Exchange
		{
			get
			{
				return dtExchange;
			}
		}
		
		private DataTable dtBank;
		public DataTable Bank
		{
			get
			{
				return dtBank;
			}
		}
		private string strProspecteusLink;
		public string ProspecteusLink
		{
			set
			{
				strProspecteusLink=value;
			}
			get
			{
				return strProspecteusLink;
			}
		}
		private string strRTALink;
		public string RTALink
		{
			set
			{
				strRTALink=value;
			}
			get
			{
				return strRTALink;
			}
		}
		private string strClientType;
		public string ClientType
		{
			set
			{
				strClientType=value;
			}
			get
			{
				return strClientType;
			}
		}

		private string strApplnNoDetails = string.Empty;
		public string ApplnNoDetails
		{
			set
			{
				strApplnNoDetails = value;
			}
			get
			{
				return strApplnNoDetails;
			}
		}

		private string strCheqInFavDetails = string.Empty;
		public string CheqInFavDetails
		{
			set
			{
				strCheqInFavDetails = value;
			}
			get
			{
				return strCheqInFavDetails;
			}
		}

		private string strCheqNoDetails = string.Empty;
		public string CheqNoDetails
		{
			set
			{
				strCheqNoDetails = value;
			}
			get
			{
				return strCheqNoDetails;
			}
		}
		/// <summary>
		/// Loaded as the text of the nExternalApplnAllwdFlag column, so a numeric flag arrives as
		/// its string form.
		/// </summary>
		private string strExternalApplicationAllowed = string.Empty;
		public string ExternalApplnAllowed
		{
			set
			{
				strExternalApplicationAllowed = value;
			}
			get
			{
				return strExternalApplicationAllowed;
			}

		}
		private string strWalkinBidAllowed = string.Empty;
		public string WalkinBidAllowed
		{
			set
			{
				strWalkinBidAllowed = value;
			}
			get
			{
				return strWalkinBidAllowed;
			}

		}
		/// <summary>
		/// Read-only. Set from the fourth detail table (index 3) of the master query when that
		/// table is not empty.
		/// </summary>
		private DataTable dtApplicationNo;
		public DataTable ApplicationRange
		{
			get
			{
				return dtApplicationNo;
			}
		}

		/// <summary>
		/// Set from the sixth detail table (index 5) of the master query.
		/// </summary>
		private DataTable dtChequeNo;
		public DataTable ChequeRange
		{
			get
			{
				return dtChequeNo;
			}
		}

		/// <summary>
		/// Set from the fifth detail table (index 4), between the application and cheque number
		/// ranges.
		/// </summary>
		private DataTable dtCheQueInFav;
		public DataTable ChequeInFav
		{
			get
			{
				return dtCheQueInFav;
			}
		}
		
		/// <summary>
		/// Loaded from the column spelled sPyableAmtFlag and sent as text.
		/// </summary>
		private string strPayableAmtFlag;
		public string PayableAmtFlag
		{
			set
			{
				strPayableAmtFlag = value;
			}
			get
			{
				return strPayableAmtFlag;
			}

		}
		/// <summary>
		/// Loaded with Convert.ToInt32 on the raw cell, so a null cell in nAppCategoryFlag throws
		/// instead of becoming 0.
		/// </summary>
		private int nAppCategoryFlag = 0;
		public int AppCategoryFlag
		{
			set
			{
				nAppCategoryFlag = value;
			}
			get
			{
				return nAppCategoryFlag;
			}

		}
		/// <summary>
		/// Empty column text loads as 0. This is sent near the end of the insert/update argument
		/// list.
		/// </summary>
		private int nGenerateManualAppNo = 0;
		public int GenerateManualAppNo
		{
			set
			{
				nGenerateManualAppNo = value;
			}
			get
			{
				return nGenerateManualAppNo;
			}

		}
        /// <summary>
        /// Loaded only if the master table has a bPreApplyAllow column; a missing column or a null
        /// cell gives false.
        /// </summary>
        bool bPreApplyAllow = false;
        public bool PreApplyAllow
        {
            set
            {
                bPreApplyAllow = value;
            }
            get
            {
                return bPreApplyAllow;
            }
        }
        /// <summary>
        /// Derived on load from nType and not sent by AddUpdateIPO.
        /// </summary>
        private string sType = "";
        public string Type
        {
            get { return sType; }
            set { sType = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The parameter shadows the field of the same name. The procedure must return at least six
        /// tables: the master row first, then exchange, bank, application number range,
        /// cheque-in-favour and cheque number range.
        /// </summary>
        public GenericResponse GetIPOCommonDetails(string strIPOCode)
		{
			GenericResponse objResponse = new GenericResponse();
			objResponse.Messages = new List<string>();
			bool bMaster = false;
			bool bRespExch = false;
			bool bBank = false;
			bool bAppNoRange = false;
			bool bChequeRange = false;
			bool bChequeInFav = false;
			
			if(dbWebAdmin==null)
				dbWebAdmin=DatabaseFactory.CreateDatabase(strConnection, true);

			objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOGetIPOMaster", new object[] {																 
																		strIPOCode
																   });
			
            
			// The status becomes true only when both the master row and the exchange table have
			// rows; the bank and range tables do not affect it.
			if(objResponse.ResponseDataset != null)
			{
				DataTable dtMaster = objResponse.ResponseDataset.Tables[0];
				if(dtMaster.Rows.Count > 0)
				{
					// "this." sends the value to the field. Without it the assignment would go to
					// the shadowing parameter and IPOCode would keep its old value.
					this.strIPOCode =  dtMaster.Rows[0]["sIPOCode"].ToString();
					strIPOName = dtMaster.Rows[0]["sIPOName"].ToString();
					// Unguarded columns such as this one must not be null: DBNull renders as empty
					// text, and Convert.ToInt32 on "" throws FormatException.
					iIPOType = Convert.ToInt32(dtMaster.Rows[0]["nIPOType"].ToString());
					strStatus = dtMaster.Rows[0]["sStatus"].ToString();
					strSeries = dtMaster.Rows[0]["sSeries"].ToString();
					iFaceValue = Convert.ToDouble(dtMaster.Rows[0]["nFaceValueRs"].ToString());
					dblTickSize = Convert.ToDouble(dtMaster.Rows[0]["nTickSize"].ToString());
					iMarketLotQty = Convert.ToInt32(dtMaster.Rows[0]["nMarketLotBidQty"].ToString());
					iMinLotQty = Convert.ToInt32(dtMaster.Rows[0]["nMinimumLotBidQty"].ToString());
					iTotIssueQty = Convert.ToInt64(dtMaster.Rows[0]["nTotalIssueQty"].ToString());
					iAllocMethod = Convert.ToInt32(dtMaster.Rows[0]["nAllocMethod"].ToString());
					lTotPublicIssue = Convert.ToDouble(dtMaster.Rows[0]["nTotalPublicIssue"].ToString());
					// Guarded read. A null nMinPrice renders as "", which gives 0d, while "120.5"
					// gives 120.5.
					dbMinPrice = string.IsNullOrEmpty(dtMaster.Rows[0]["nMinPrice"].ToString()) ? 0d : Convert.ToDouble(dtMaster.Rows[0]["nMinPrice"].ToString());
					dbMaxPrice = string.IsNullOrEmpty(dtMaster.Rows[0]["nMaxPrice"].ToString()) ? 0d : Convert.ToDouble(dtMaster.Rows[0]["nMaxPrice"].ToString());
					dtFirstDate = Convert.ToDateTime(dtMaster.Rows[0]["dtFirstDate"].ToString());
					dtLastDate = Convert.ToDateTime(dtMaster.Rows[0]["dtLastDate"].ToString());
					dtDailyStartTime = dtMaster.Rows[0]["dtDailyStartTime"].ToString();
					dtDailyEndTime = dtMaster.Rows[0]["dtDailyEndTime"].ToString();
					iRegistrarId = Convert.ToInt32(dtMaster.Rows[0]["nRegistrarID"].ToString());
					strRegistrarName = dtMaster.Rows[0]["sRegistrarName"].ToString();
					strIPORating = dtMaster.Rows[0]["nIPORating"].ToString();
					strRatingAgency = dtMaster.Rows[0]["sRatingAgency"].ToString();	
					strLeadManager = dtMaster.Rows[0]["sLeadManager"].ToString();
					strProspecteusLink =dtMaster.Rows[0]["sProspecteusLink"].ToString();	
					strRTALink =dtMaster.Rows[0]["sRTALink"].ToString();	
					strPayableAmtFlag = dtMaster.Rows[0]["sPyableAmtFlag"].ToString();
					// Converts the raw cell rather than its text, so DBNull here raises
					// InvalidCastException.
					nAppCategoryFlag = Convert.ToInt32(dtMaster.Rows[0]["nAppCategoryFlag"]);
					strExternalApplicationAllowed = dtMaster.Rows[0]["nExternalApplnAllwdFlag"].ToString();
					strWalkinBidAllowed = dtMaster.Rows[0]["nWalkinBidAllowedFlag"].ToString();

					bMaster = true;
					// An empty nExchange becomes 0. This value feeds PrefExchange, which
					// AddUpdateIPO does not send.
					iExchange = dtMaster.Rows[0]["nExchange"].ToString()!=""? Convert.ToInt32(dtMaster.Rows[0]["nExchange"].ToString()):0;
					iBidExchange = dtMaster.Rows[0]["nBidPrefExchange"].ToString() != "" ? Convert.ToInt32(dtMaster.Rows[0]["nBidPrefExchange"].ToString()) : 0;
					strISINName = dtMaster.Rows[0]["sISINName"].ToString();
					nGenerateManualAppNo = dtMaster.Rows[0]["nGenerateManualAppNo"].ToString() == string.Empty ? 0 : Convert.ToInt32(dtMaster.Rows[0]["nGenerateManualAppNo"].ToString());
                    // Checking the column first lets this work against result sets that lack the
                    // bPreApplyAllow column.
                    bPreApplyAllow = dtMaster.Columns.Contains("bPreApplyAllow") ? dtMaster.Rows[0]["bPreApplyAllow"] != DBNull.Value && Convert.ToBoolean(dtMaster.Rows[0]["bPreApplyAllow"]) : false;
                    // Both assignments give the same value, because DBNull.Value.ToString()
                    // returns an empty string.
                    BrokerRecommendation = dtMaster.Rows[0]["sBrokerReco"] == DBNull.Value ? "" : dtMaster.Rows[0]["sBrokerReco"].ToString();
                    strBrokerRecommendation = dtMaster.Rows[0]["sBrokerReco"].ToString();
                    // When the nListing column is absent, nListing keeps whatever it held before
                    // this call.
                    if (dtMaster.Columns.Contains("nListing"))
                    {
                        nListing = dtMaster.Rows[0]["nListing"].ToString() == string.Empty ? 0 : Convert.ToInt32(dtMaster.Rows[0]["nListing"].ToString());
                    }
                    // A missing column or null cell gives "", 2 gives "SME", and any other number
                    // gives "Mainboard", so 1 maps to "Mainboard".
                    sType = dtMaster.Columns.Contains("nType") ? dtMaster.Rows[0]["nType"] == DBNull.Value ? "" : (Convert.ToInt32(dtMaster.Rows[0]["nType"]) == 2 ? "SME" : "Mainboard") : "";
                }
					
				// Each detail table is replaced only when it has rows. An empty result therefore
				// leaves the table from a previous load on the same instance in place.
				if(objResponse.ResponseDataset.Tables[1].Rows.Count > 0)
				{
					dtExchange = objResponse.ResponseDataset.Tables[1];
					bRespExch = true;
				}
					
				if(objResponse.ResponseDataset.Tables[2].Rows.Count > 0)
				{
					dtBank = objResponse.ResponseDataset.Tables[2];
					bBank = true;
				}

				if(objResponse.ResponseDataset.Tables[3].Rows.Count > 0)
				{
					dtApplicationNo = objResponse.ResponseDataset.Tables[3];
					bAppNoRange = true;
				}

				if(objResponse.ResponseDataset.Tables[4].Rows.Count > 0)
				{
					dtCheQueInFav = objResponse.ResponseDataset.Tables[4];
					bChequeInFav = true;
				}

				if(objResponse.ResponseDataset.Tables[5].Rows.Count > 0)
				{
					dtChequeNo = objResponse.ResponseDataset.Tables[5];
					bChequeRange = true;
				}

			
				if(bMaster && bRespExch)
					objResponse.ResponseStatus = true;
				else
					objResponse.ResponseStatus = false;
			}
			else
			{
				// A null dataset means nothing was loaded; the fields keep their prior values and
				// IPO5 is reported.
				objResponse.ResponseStatus = false;
				objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO5"));
			}
			
			return objResponse;
		
		}
		/// <summary>
		/// The response built first is replaced by the one from IPODetails.GetIPODetails, so the
		/// status and messages come entirely from that helper.
		/// </summary>
		public GenericResponse GetIPOBrokerSpecificDetails(string strIPOCode)
		{
			GenericResponse objResponse = new GenericResponse();
			objResponse.Messages = new List<string>();
			if(dbWebAdmin==null)
				dbWebAdmin=DatabaseFactory.CreateDatabase(strConnection, true);

			objResponse = objIPODetails.GetIPODetails(strIPOCode);

			return objResponse;
		}

		/// <summary>
		/// Static: it builds a fresh Database from the given connection string on every call. The
		/// status depends only on whether a dataset came back, so an empty list still counts as
		/// success.
		/// </summary>
		public static GenericResponse ListIPOs(string strIPOConnection, string strIPOName, string strIPOCode, string strIPOType, string strFromDate, string strToDate, int iOfferType)
		{
			GenericResponse objResponse=new GenericResponse();

			Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
			
			// "-1" is turned into an empty string before the call, so a type of -1 reaches the
			// procedure as "".
			if(strIPOType == "-1")
				strIPOType = "";
			
			// Order matters: name, code, type, from date, to date, offer type. The dates are
			// passed as the caller's strings.
			objResponse.ResponseDataset = dbConn.ExecuteDataSet("stp_IPOGetIPOList", new object[] 
																				   {
																				       strIPOName
			,strIPOCode
			,strIPOType
			,strFromDate
			,strToDate
			,iOfferType	
																				   });

			

			objResponse.Messages = new List<string>();

			if(objResponse.ResponseDataset == null)
			{
				objResponse.ResponseStatus = false;
				objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
			}
			else
			{
				objResponse.ResponseStatus = true;
			}
			
			return objResponse;
		
		}

        /// <summary>
        /// The argument order here differs from ListIPOs: name, filter, status, offer type, then
        /// the two dates.
        /// </summary>
        public static GenericResponse GetPastPrFutureIPO(string strIPOConnection, string strIPOName, string strIPOFilter, int intIPOStatus, int iOfferType, string strFromDate, string strToDate)
        {
            GenericResponse objResponse = new GenericResponse();

            Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);

            objResponse.ResponseDataset = dbConn.ExecuteDataSet("stp_IPOGetCurrentPastFutureIPO", new object[] 
																				   {
																				       strIPOName,strIPOFilter,intIPOStatus
																				       ,iOfferType,strFromDate,strToDate

																				   });

            objResponse.Messages = new List<string>();

            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
            }
            else
            {
                objResponse.ResponseStatus = true;
            }

            return objResponse;

        }
		

		/// <summary>
		/// Any exception from creating the database or running the procedure is caught and logged
		/// through ErrorLog with the file and method names. When the call succeeds, ResponseStatus
		/// is not set here.
		/// </summary>
		public static GenericResponse DeleteIPO(string strIPOConnection, string strIPOCode)
		{
			GenericResponse objRes=new GenericResponse();
			try
			{
				Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
				objRes.ResponseDataset = dbConn.ExecuteDataSet("stp_IPODeleteIPO", new object[] 
																				   {
																						strIPOCode
																				   });
			}
			catch (Exception e)
			{
				objRes.ResponseStatus = false;
				objRes.Messages.Add(MsgManager.GetMsgCodeValue("IPO11"));
				ErrorLog.WriteLog("IPO.cs", "DeleteIPO", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, e);
			}
			return objRes;
		}
		
		/// <summary>
		/// The dates are compared only when both strings are non-empty; if either is empty the
		/// check passes. A from date later than the to date fails with IPO10, and equal dates pass.
		/// </summary>
		public static GenericResponse ValidateDate(string strFromDate, string strToDate)
		{
			GenericResponse objRes=new GenericResponse();
			objRes.Messages = new List<string>();

			// The code reads .Length before anything else, so the arguments must not be null. Text
			// that Convert.ToDateTime cannot parse under the current culture throws
			// FormatException.
			if(strFromDate.Length > 0 && strToDate.Length > 0)
			{
				if(Convert.ToDateTime(strFromDate) > Convert.ToDateTime(strToDate))
				{
					objRes.ResponseStatus = false;
					objRes.Messages.Add(MsgManager.GetMsgCodeValue("IPO10"));
				}
				else
				{
					objRes.ResponseStatus = true;
				}
			}
			else
			{
				objRes.ResponseStatus = true;
			}

			
			return objRes;
		}

		/// <summary>
		/// Returns only the dataset; ResponseStatus is left at its default.
		/// </summary>
		public static GenericResponse TestGroupID(string strIPOConnection)
		{
			GenericResponse objRes=new GenericResponse();
			Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            objRes.ResponseDataset = dbConn.ExecuteDataSet("stp_TestGroupID");
			return objRes;
		}

		public static GenericResponse ValidateExchangeCodes(string strIPOConnection, string strNSECode, string strBSECode, string strMCXCode)
		{
			GenericResponse objRes=new GenericResponse();
			Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
            // The three codes are passed as a params array, in the order NSE, BSE, MCX, matching
            // the procedure's parameters.
            objRes.ResponseDataset = dbConn.ExecuteDataSet("stp_IPOValidateExchangeCodes"
                                                        , strNSECode
                                                        , strBSECode
                                                        , strMCXCode
                                                       );
			return objRes;
		}


		/// <summary>
		/// A scalar of 0 gives false and any other number gives true. A null scalar converts to 0
		/// and so reads as not existing.
		/// </summary>
		public static GenericResponse IsIPOExists(string strIPOConnection, string strIPOCode)
		{
			GenericResponse objRes=new GenericResponse();
			Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
			object strVal = dbConn.ExecuteScalar("stp_IPOIsIPOExist"
													, strIPOCode
												  );
			if(Convert.ToInt32(strVal) == 0)
				objRes.ResponseStatus = false;
			else
				objRes.ResponseStatus = true;

			return objRes;
			
		}


		/// <summary>
		/// Only a scalar of exactly 1 counts as expired; 0, 2 or null all give false.
		/// </summary>
		public static GenericResponse IsIPOExpired(string strIPOConnection, string strEndDateTime)
		{
			GenericResponse objRes=new GenericResponse();
			Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
			object strVal = dbConn.ExecuteScalar("stp_IPOIsPastIPO"
													, strEndDateTime
												  );

			if(Convert.ToInt32(strVal) == 1)
				objRes.ResponseStatus = true;
			else
				objRes.ResponseStatus = false;

			return objRes;
		}


		/// <summary>
		/// Same rule as IsIPOExpired, but the procedure is sent the start time: only a scalar of 1
		/// gives true.
		/// </summary>
		public static GenericResponse IsIPOForthComing(string strIPOConnection, string strStartDateTime)
		{
			GenericResponse objRes=new GenericResponse();
			Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
			object strVal = dbConn.ExecuteScalar("stp_IPOIsFutureIPO"
													, strStartDateTime
												  );
			if(Convert.ToInt32(strVal) == 1)
				objRes.ResponseStatus = true;
			else
				objRes.ResponseStatus = false;

			return objRes;
		}

		/// <summary>
		/// The five values go to the procedure in parameter order. Only a scalar of 1 allows
		/// deletion, and the scalar is not copied anywhere on refusal.
		/// </summary>
		public static GenericResponse IsDeletionAllowed(string strIPOConnection, string strIPOID, 
											string strGroupID, string strFromNo, string strToNo, string strFlag)
		{
			GenericResponse objRes=new GenericResponse();
			Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
			object strVal = dbConn.ExecuteScalar("stp_IPOAppRangeDeletionAllowed"
													, strIPOID
													, strGroupID
													, strFromNo
													, strToNo
													, strFlag
												  );
			if(Convert.ToInt32(strVal) == 1)
				objRes.ResponseStatus = true;
			else
				objRes.ResponseStatus = false;

			return objRes;
		}

		public static GenericResponse IsEditionAllowed(string strIPOConnection, string strIPOID, 
											string strGroupID, string strFromNo, string strToNo, string strFlag)
		{
			GenericResponse objRes=new GenericResponse();
			Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
			object strVal = dbConn.ExecuteScalar("stp_IPOAppRangeEditionAllowed"
													, strIPOID
													, strGroupID
													, strFromNo
													, strToNo
													, strFlag
												  );
			// On refusal the raw scalar text goes into ResponseString, so the caller can tell
			// apart the codes the procedure returns, for example 0 or 2.
			if(Convert.ToInt32(strVal) == 1)
			{
				objRes.ResponseStatus = true;
			}
			else
			{
				objRes.ResponseStatus = false;
				objRes.ResponseString = strVal.ToString();
			}

			return objRes;
		}

		/// <summary>
		/// The range bounds are converted to int before the call, so non-numeric or out-of-range
		/// text throws here. Unlike the application-range checks, this one takes no group ID.
		/// </summary>
		public static GenericResponse IsChequeEditionAllowed(string strIPOConnection, string strIPOID, 
											string strFromNo, string strToNo, string strFlag)
		{
			GenericResponse objRes=new GenericResponse();
			Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
			object strVal = dbConn.ExecuteScalar("stp_IPOCheqRangeEditionAllowed"
													, strIPOID
													, Convert.ToInt32(strFromNo)
													, Convert.ToInt32(strToNo)
													, strFlag
												  );
			if(Convert.ToInt32(strVal) == 1)
			{
				objRes.ResponseStatus = true;
			}
			else
			{
				objRes.ResponseStatus = false;
				objRes.ResponseString = strVal.ToString();
			}

			return objRes;
		}
		/// <summary>
		/// The IPO code comes before the connection string here, the reverse of most other static
		/// methods.
		/// </summary>
		public static GenericResponse ValidateIPOCodeWithTransaction(string strIPOCode, string strIPOConnection)
		{
			GenericResponse objRes=new GenericResponse();
			Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
			objRes.ResponseDataset  = dbConn.ExecuteDataSet("stp_ValidateIPOCode"
				, strIPOCode
				);
			if(objRes.ResponseDataset.Tables[0] != null)
			{
				objRes.ResponseStatus = true;
			}
			else
				objRes.ResponseStatus = false;
		
			return objRes;
		}
		public static GenericResponse ValidateIPODatesWithTransaction(string strIPOCode,string strEndDateTime,string strStartDateTime,int iFlag,string strIPOConnection)
		{
			GenericResponse objRes=new GenericResponse();
			Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
			// An empty start or end is replaced by the value ConvertToNormalDate returns for
			// "01/01/1990" before the call.
			if(strStartDateTime==string.Empty)
				strStartDateTime=IPOCommonMethods.ConvertToNormalDate("01/01/1990");

			if(strEndDateTime==string.Empty)
                strEndDateTime = IPOCommonMethods.ConvertToNormalDate("01/01/1990");

            // The end date is passed before the start date, followed by iFlag.
            objRes.ResponseDataset =  dbConn.ExecuteDataSet("stp_ValidateIPODates",strIPOCode
				,strEndDateTime
				,strStartDateTime
				,iFlag);
			if(objRes.ResponseDataset.Tables[0] != null)
			{
				objRes.ResponseStatus = true;
			}
			else
				objRes.ResponseStatus = false;

			return objRes;

		}

		/// <summary>
		/// Returns the dataset only; ResponseStatus is not set.
		/// </summary>
		public static GenericResponse GetOfferType(string strIPOConnection,string strIPOCode)
		{
			GenericResponse objRes=new GenericResponse();
			Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
			objRes.ResponseDataset=dbConn.ExecuteDataSet("stp_GetOfferType",strIPOCode);
			return objRes;
		}
		public static GenericResponse ValidateApplicationNumberCategoryWise(string strIPOCode,string strFromApplNo, string strToApplnNo,
                                                                            int iAppCat, string strIPOConnection)
		{
			GenericResponse objRes=new GenericResponse();
			Database dbConn = DatabaseFactory.CreateDatabase(strIPOConnection, true);
			objRes.ResponseDataset= dbConn.ExecuteDataSet("stp_ValidateApplnNo",strIPOCode,strFromApplNo,strToApplnNo,iAppCat);
			
			// Tables.Count is checked before Tables[0] is read, so an empty dataset gives false
			// instead of an index exception.
			if(objRes.ResponseDataset.Tables.Count>0)
			{
				if(objRes.ResponseDataset.Tables[0] != null)
				{
					objRes.ResponseStatus = true;
				}
				else
					objRes.ResponseStatus = false;
			}
			else
				objRes.ResponseStatus = false;
			
			return objRes;
		}
		#endregion
        /// <summary>
        /// Loaded from nExchange by GetIPOCommonDetails; AddUpdateIPO does not send it.
        /// </summary>
        int iExchange = 0;
        public int PrefExchange
        {
            get
            {
                return iExchange;
            }
            set
            {
                iExchange = value;
            }
        }
		/// <summary>
		/// None of the shown loading code sets this field; it holds only what a caller assigns.
		/// </summary>
		string strExchange;
		public string PrefExchangeName
		{
			get
			{
				return strExchange;
			}
			set
			{
				strExchange = value;
			}
		}
		/// <summary>
		/// Loaded from nBidPrefExchange, with empty text becoming 0, and sent to the insert/update
		/// procedure after BrokerRecommendation.
		/// </summary>
		int iBidExchange = 0;
		public int PrefBidExchange
		{
			get
			{
				return iBidExchange;
			}
			set
			{
				iBidExchange = value;
			}
		}
		string strISINName;
		public string ISINName
		{
			get
			{
				return strISINName;
			}
			set
			{
				strISINName = value;
			}
		}

        /// <summary>
        /// Sent second to last by AddUpdateIPO. On load it changes only when the master table has
        /// an nListing column.
        /// </summary>
        private int nListing = 0;
        public int Listing
        {
            get
            {
                return nListing;
            }
            set
            {
                nListing = value;
            }
        }
    }
}
