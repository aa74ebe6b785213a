/*
 * Loads one IPO's settings for each applicant category from a stored procedure and exposes them as
 * read/write properties. GetIPODetails runs the procedure once and walks the rows of the first
 * result set. It routes each row by its category code into the matching group of private fields:
 * amounts, margins, discounts, floor, cap and partial prices, bidding window dates, and
 * bid-modification flags. The second and third result sets are kept whole as tables. Callers
 * construct the object with a connection string, call GetIPODetails, check ResponseStatus, and
 * then read the properties; before that call every property holds its field default.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;


namespace LORVETRO.IPOBL
{
    /// <summary>
    /// One instance holds the settings of its latest fetch, plus anything callers assign through
    /// the setters. GetIPODetails overwrites only the fields of categories that appear in the first
    /// result set. Values for an absent category stay as they were: the field defaults, values from
    /// an earlier fetch, or values set by a caller. All state is plain instance fields with no
    /// locking.
    /// </summary>
    public class IPODetails
    {
        /// <summary>
        /// Stays null until the first GetIPODetails call, which creates it from strConnection.
        /// Later calls on the same instance reuse this object instead of creating another.
        /// </summary>
        private Database dbWebAdmin = null;
        /// <summary>
        /// Set only by the constructor and read only when dbWebAdmin is first created, so it cannot
        /// change for the life of the instance.
        /// </summary>
        private string strConnection = string.Empty;

        /// <summary>
        /// Both tables are replaced only when their result set has at least one row. They stay null
        /// until such a fetch, and an empty set on a later fetch leaves the earlier table in place.
        /// </summary>
        private DataTable dtApplicationNo;
        private DataTable dtCheQueInFav;

        /// <summary>
        /// Changed only through the IPOCode property. GetIPODetails takes a parameter with the same
        /// name, which hides this field inside the method, so a fetch never updates it.
        /// </summary>
        private string strIPOCode = string.Empty;
        private string strGroupID = string.Empty;
        /// <summary>
        /// Raw text copied from the sMinMarginFlag column without checking or trimming. Each stays
        /// empty until a row of its category is loaded.
        /// </summary>
        private string strMinRetailMarginFlag = string.Empty;
        private string strMinNIBMarginFlag = string.Empty;
        private string strMinQIBMarginFlag = string.Empty;
        private string strMinEMPMarginFlag = string.Empty;
        private string strMinSHAMarginFlag = string.Empty;
        private string strMinNonCustMarginFlag = string.Empty;

        private double dblMinRetailMargin = 0.0d;
        private double dblMinNIBMargin = 0.0d;
        private double dblMinQIBMargin = 0.0d;
        private double dblMinEMPMargin = 0.0d;
        private double dblMinSHAMargin = 0.0d;
        private double dblMinNonCustMargin = 0.0d;

        /// <summary>
        /// These hold doubles despite the i prefix, so fractional amounts from nMinAmt are kept as
        /// they are.
        /// </summary>
        private double iMinRetailAmount = 0.0d;
        private double iMinNIBAmount = 0.0d;
        private double iMinQIBAmount = 0.0d;
        private double iMinEMPAmount = 0.0d;
        private double iMinSHAAmount = 0.0d;
        private double iMinNonCustAmount = 0.0d;

        /// <summary>
        /// Filled from nMaxBidQtyInLots through Convert.ToInt32 on the cell's text. The text must
        /// be a whole number such as "10"; text such as "10.5" or "10.00" makes the conversion
        /// throw FormatException.
        /// </summary>
        private int iRetailMaxBidQtyLot = 0;
        private int iNIBMaxBidQtyLot = 0;
        private int iQIBMaxBidQtyLot = 0;
        private int iEMPMaxBidQtyLot = 0;
        private int iSHAMaxBidQtyLot = 0;
        private int iNonCustMaxBidQtyLot = 0;

        /// <summary>
        /// Filled from the nMaxAmt column; these are doubles despite the i prefix, like the minimum
        /// amounts above.
        /// </summary>
        private double iMaxRetailAmount = 0.0d;
        private double iMaxNIBAmount = 0.0d;
        private double iMaxQIBAmount = 0.0d;
        private double iMaxEMPAmount = 0.0d;
        private double iMaxSHAAmount = 0.0d;
        private double iMaxNonCustAmount = 0.0d;

        /// <summary>
        /// Raw text from sDiscountFlag. The NonCust flag is still read from its row even though its
        /// discount value is not.
        /// </summary>
        private string strRetailDiscountFlag = string.Empty;
        private string strNIBDiscountFlag = string.Empty;
        private string strQIBDiscountFlag = string.Empty;
        private string strEMPDiscountFlag = string.Empty;
        private string strSHADiscountFlag = string.Empty;
        private string strNonCustDiscountFlag = string.Empty;

        /// <summary>
        /// Parsed from nDiscount for every category except NonCust, whose value is set to 0 on each
        /// load.
        /// </summary>
        private double dblRetailDiscount = 0.0d;
        private double dblNIBDiscount = 0.0d;
        private double dblQIBDiscount = 0.0d;
        private double dblEMPDiscount = 0.0d;
        private double dblSHADiscount = 0.0d;
        private double dblNonCustDiscount = 0.0d;

        /// <summary>
        /// Stored and returned as given; GetIPODetails neither reads nor writes it.
        /// </summary>
        private string strModifiedBy = string.Empty;
        /// <summary>
        /// These three strings are only set and returned through their properties; nothing in this
        /// class builds, parses or checks them.
        /// </summary>
        private string strApplnNoDetails = string.Empty;
        private string strCheqInFavDetails = string.Empty;
        private string strMode = string.Empty;

        /// <summary>
        /// Floor prices come from the nMinPrice column and cap prices, below, from nMaxPrice.
        /// </summary>
        private double dblRetFloorPrice = 0.0d;
        private double dblNIBFloorPrice = 0.0d;
        private double dblQIBFloorPrice = 0.0d;
        private double dblEMPFloorPrice = 0.0d;
        private double dblSHAFloorPrice = 0.0d;
        private double dblNonCustFloorPrice = 0.0d;

        private double dblRetCapPrice = 0.0d;
        private double dblNIBCapPrice = 0.0d;
        private double dblQIBCapPrice = 0.0d;
        private double dblEMPCapPrice = 0.0d;
        private double dblSHACapPrice = 0.0d;
        private double dblNonCustCapPrice = 0.0d;

        /// <summary>
        /// Every date starts as the local time at which the instance was built. Until a row of the
        /// category loads, or for a category that never appears, the property reports that
        /// construction time rather than a real date.
        /// </summary>
        private DateTime dtRetStartDate = System.DateTime.Now;
        private DateTime dtRetEndDate = System.DateTime.Now;
        private DateTime dtNIBStartDate = System.DateTime.Now;
        private DateTime dtNIBEndDate = System.DateTime.Now;
        private DateTime dtQIBStartDate = System.DateTime.Now;
        private DateTime dtQIBEndDate = System.DateTime.Now;
        private DateTime dtEMPStartDate = System.DateTime.Now;
        private DateTime dtNonCustStartDate = System.DateTime.Now;
        private DateTime dtEMPEndDate = System.DateTime.Now;
        private DateTime dtNonCustEndDate = System.DateTime.Now;
        private DateTime dtSHAStartDate = System.DateTime.Now;
        private DateTime dtSHAEndDate = System.DateTime.Now;

        /// <summary>
        /// Only stores the connection string; no database object is created and no connection is
        /// opened until GetIPODetails runs.
        /// </summary>
        public IPODetails(string strConnString)
        {
            strConnection = strConnString;
        }

        /// <summary>
        /// Runs stp_IPOGetIPOMasterDetails for the given code and copies each category row of the
        /// first result set into fields. It keeps the second and third result sets as tables and
        /// returns the whole DataSet in the response. Conversion errors are not caught. A bad cell
        /// throws out of the method, leaving fields from earlier rows, and from earlier columns of
        /// the failing row, already overwritten.
        /// </summary>
        public GenericBL.GenericResponse GetIPODetails(string strIPOCode)
        {
            // Messages is created here so callers can read it without a null check; only the
            // null-DataSet path adds to it.
            GenericBL.GenericResponse ObjGenResp = new GenericBL.GenericResponse();
            ObjGenResp.Messages = new System.Collections.Generic.List<string>();

            // Becomes true once any row of the first result set has been visited, whether or not
            // its category code matched a branch.
            bool bIsDataFetched = false;
            bool bIsApplnNoDtlsFetched = false;
            bool bIsCheqInFavourFetched = false;

            // Lazy creation: the first call builds the Database and every later call on this
            // instance reuses it.
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // Uses the Enterprise Library overload that takes a stored procedure name and
            // parameter values, so the IPO code is passed by position as the procedure's parameter
            // value. The DataSet is stored straight into the response, so callers also get the raw
            // result sets.
            ObjGenResp.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_IPOGetIPOMasterDetails", strIPOCode);
            // When the DataSet is null, the else branch sets a false status and adds the IPO5
            // message; a non-null DataSet never adds a message.
            if (ObjGenResp.ResponseDataset != null)
            {
                // Assumes the DataSet has at least one table; the indexer throws if it has none.
                DataTable dtIPOMasterDetails = ObjGenResp.ResponseDataset.Tables[0];
                // With zero rows no field changes and, since bIsDataFetched stays false, the
                // response status ends false without any message.
                if (dtIPOMasterDetails.Rows.Count > 0)
                {
                    // Rows are handled in order, and a later row with the same category code
                    // overwrites every field the earlier row set. For example, with two retail
                    // rows whose nMinAmt are 100 and 200, MinRetailAmount ends as 200.
                    for (int icount = 0; icount < dtIPOMasterDetails.Rows.Count; icount++)
                    {
                        // The cell's text is compared with the enum member's integer rendered as
                        // text. If the member's value were 1, only the text "1" would match; "01",
                        // " 1" or a null cell (which renders as "") match no branch, and the row
                        // changes nothing.
                        if (dtIPOMasterDetails.Rows[icount]["nAppCategoryCode"].ToString() == ((int)GenericBL.IPOEnums.enCategory.RetailMember).ToString())
                        {

                            // Each field is assigned as soon as its column converts, so an
                            // exception partway through this block leaves the earlier fields
                            // already holding this row's values.
                            strMinRetailMarginFlag = dtIPOMasterDetails.Rows[icount]["sMinMarginFlag"].ToString();
                            iMinRetailAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinAmt"].ToString());
                            dblMinRetailMargin = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinMargin"].ToString());
                            iRetailMaxBidQtyLot = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nMaxBidQtyInLots"].ToString());
                            iMaxRetailAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxAmt"].ToString());

                            // Unlike the other branches, retail reads its discount flag and
                            // discount here, after the amount fields; the values loaded are the
                            // same either way.
                            strRetailDiscountFlag = dtIPOMasterDetails.Rows[icount]["sDiscountFlag"].ToString();
                            dblRetailDiscount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nDiscount"].ToString());

                            dblRetFloorPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinPrice"].ToString());
                            dblRetCapPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxPrice"].ToString());
                            // The date is rendered with the default DateTime format and parsed
                            // back, which drops fractions of a second. A start of 09:30:15.750
                            // comes back as 09:30:15.
                            dtRetStartDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtStartDate"].ToString());
                            dtRetEndDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtEndDate"].ToString());
                            // nPartialPriceRs supplies the partial price for every category,
                            // NonCust included.
                            dblRetPartialPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nPartialPriceRs"].ToString());

                            // Convert.ToBoolean on text accepts only "True" or "False", ignoring
                            // case. A bit column renders that way, but a numeric cell rendering
                            // "1" or "0" would throw FormatException.
                            bRetManual = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["bBidManualFlag"].ToString());
                            bRetCutOff = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["bBidCutOffFlag"].ToString());
                            // The partial flag column is read with the same boolean text rule as
                            // the two above, despite its n prefix.
                            bRetPartial = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["nBidPartialFlag"].ToString());
                            // The three modify flags are kept as plain integers; this class does
                            // not interpret their values.
                            iRetModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlag"].ToString());
                            iRetQtyModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlag"].ToString());
                            iRetPriceModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlag"].ToString());

                            // The Walkin columns fill a second set of modify flags that follows
                            // the same integer parsing as the three above.
                            iRetModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlagWalkin"].ToString());
                            iRetQtyModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlagWalkin"].ToString());
                            iRetPriceModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlagWalkin"].ToString());
                            



                        }
                        else if (dtIPOMasterDetails.Rows[icount]["nAppCategoryCode"].ToString() == ((int)GenericBL.IPOEnums.enCategory.Others).ToString()) //NIB
                        {
                            // Rows whose code equals enCategory.Others fill the NIB fields. The
                            // columns read and the parsing rules match the retail branch.
                            strMinNIBMarginFlag = dtIPOMasterDetails.Rows[icount]["sMinMarginFlag"].ToString();
                            strNIBDiscountFlag = dtIPOMasterDetails.Rows[icount]["sDiscountFlag"].ToString();

                            // Same conversions as retail: a null cell or non-numeric text throws
                            // and ends the method with the NIB fields partly updated.
                            iMinNIBAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinAmt"].ToString());
                            dblMinNIBMargin = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinMargin"].ToString());
                            iNIBMaxBidQtyLot = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nMaxBidQtyInLots"].ToString());
                            iMaxNIBAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxAmt"].ToString());
                            dblNIBDiscount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nDiscount"].ToString());

                            dblNIBFloorPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinPrice"].ToString());
                            dblNIBCapPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxPrice"].ToString());
                            dtNIBStartDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtStartDate"].ToString());
                            dtNIBEndDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtEndDate"].ToString());
                            dblNIBPartialPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nPartialPriceRs"].ToString());

                            // Same boolean text rule as retail; all three flags are read from the
                            // row for this category.
                            bNIBManual = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["bBidManualFlag"].ToString());
                            bNIBCutOff = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["bBidCutOffFlag"].ToString());
                            bNIBPartial = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["nBidPartialFlag"].ToString());
                            
                            iNIBModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlag"].ToString());
                            iNIBQtyModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlag"].ToString());
                            iNIBPriceModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlag"].ToString());

                            // Walk-in modify flags for NIB, parsed as integers like the retail
                            // ones.
                            iNIBModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlagWalkin"].ToString());
                            iNIBQtyModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlagWalkin"].ToString());
                            iNIBPriceModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlagWalkin"].ToString());
                        }
                        else if (dtIPOMasterDetails.Rows[icount]["nAppCategoryCode"].ToString() == 3.ToString())  //QIB
                        {
                            // This branch is chosen by comparing the code with the literal 3
                            // instead of an enum member, so it does not follow any change to the
                            // enum's values.
                            strMinQIBMarginFlag = dtIPOMasterDetails.Rows[icount]["sMinMarginFlag"].ToString();
                            strQIBDiscountFlag = dtIPOMasterDetails.Rows[icount]["sDiscountFlag"].ToString();

                            iMinQIBAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinAmt"].ToString());
                            dblMinQIBMargin = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinMargin"].ToString());
                            iQIBMaxBidQtyLot = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nMaxBidQtyInLots"].ToString());
                            iMaxQIBAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxAmt"].ToString());
                            dblQIBDiscount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nDiscount"].ToString());

                            // QIB reads floor, cap, dates and partial price from the same columns
                            // as the other categories.
                            dblQIBFloorPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinPrice"].ToString());
                            dblQIBCapPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxPrice"].ToString());
                            dtQIBStartDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtStartDate"].ToString());
                            dtQIBEndDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtEndDate"].ToString());
                            dblQIBPartialPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nPartialPriceRs"].ToString());

                            // Unlike NonCust, QIB takes its cut-off and partial flags from the
                            // row.
                            bQIBManual = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["bBidManualFlag"].ToString());
                            bQIBCutOff = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["bBidCutOffFlag"].ToString());
                            bQIBPartial = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["nBidPartialFlag"].ToString());
                            iQIBModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlag"].ToString());
                            iQIBQtyModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlag"].ToString());
                            iQIBPriceModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlag"].ToString());

                            // QIB walk-in modify flags, same integer parsing.
                            iQIBModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlagWalkin"].ToString());
                            iQIBQtyModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlagWalkin"].ToString());
                            iQIBPriceModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlagWalkin"].ToString());



                        }
                        else if (dtIPOMasterDetails.Rows[icount]["nAppCategoryCode"].ToString() == ((int)GenericBL.IPOEnums.enCategory.Employee).ToString()) //EMP
                        {
                            // Rows whose code equals enCategory.Employee fill the EMP fields,
                            // reading the same columns as retail.
                            strMinEMPMarginFlag = dtIPOMasterDetails.Rows[icount]["sMinMarginFlag"].ToString();
                            strEMPDiscountFlag = dtIPOMasterDetails.Rows[icount]["sDiscountFlag"].ToString();

                            iMinEMPAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinAmt"].ToString());
                            dblMinEMPMargin = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinMargin"].ToString());
                            iEMPMaxBidQtyLot = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nMaxBidQtyInLots"].ToString());
                            iMaxEMPAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxAmt"].ToString());
                            dblEMPDiscount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nDiscount"].ToString());

                            // The EMP floor and cap prices loaded here are exposed as
                            // EmpFloorPrice and EmpCapPrice, with different casing from the
                            // fields.
                            dblEMPFloorPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinPrice"].ToString());
                            dblEMPCapPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxPrice"].ToString());
                            dtEMPStartDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtStartDate"].ToString());
                            dtEMPEndDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtEndDate"].ToString());
                            dblEMPPartialPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nPartialPriceRs"].ToString());

                            // Cut-off and partial flags are read from the row for EMP.
                            bEMPManual = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["bBidManualFlag"].ToString());
                            bEMPCutOff = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["bBidCutOffFlag"].ToString());
                            bEMPPartial = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["nBidPartialFlag"].ToString());
                            
                            iEMPModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlag"].ToString());
                            iEMPQtyModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlag"].ToString());
                            iEMPPriceModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlag"].ToString());

                            // EMP walk-in modify flags.
                            iEMPModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlagWalkin"].ToString());
                            iEMPQtyModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlagWalkin"].ToString());
                            iEMPPriceModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlagWalkin"].ToString());

                        }
                        else if (dtIPOMasterDetails.Rows[icount]["nAppCategoryCode"].ToString() == ((int)GenericBL.IPOEnums.enCategory.Corporate).ToString()) //POL
                        {
                            // Rows whose code equals enCategory.Corporate fill the fields declared
                            // in the POL region at the end of the class.
                            strMinPOLMarginFlag = dtIPOMasterDetails.Rows[icount]["sMinMarginFlag"].ToString();
                            strPOLDiscountFlag = dtIPOMasterDetails.Rows[icount]["sDiscountFlag"].ToString();

                            iMinPOLAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinAmt"].ToString());
                            dblMinPOLMargin = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinMargin"].ToString());
                            iPOLMaxBidQtyLot = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nMaxBidQtyInLots"].ToString());
                            iMaxPOLAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxAmt"].ToString());
                            dblPOLDiscount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nDiscount"].ToString());

                            // POL floor, cap, dates and partial price use the same columns and
                            // conversion rules as the other categories.
                            dblPOLFloorPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinPrice"].ToString());
                            dblPOLCapPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxPrice"].ToString());
                            dtPOLStartDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtStartDate"].ToString());
                            dtPOLEndDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtEndDate"].ToString());
                            dblPOLPartialPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nPartialPriceRs"].ToString());

                            // POL flags are read from the row, including cut-off and partial.
                            bPOLManual = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["bBidManualFlag"].ToString());
                            bPOLCutOff = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["bBidCutOffFlag"].ToString());
                            bPOLPartial = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["nBidPartialFlag"].ToString());

                            iPOLModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlag"].ToString());
                            iPOLQtyModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlag"].ToString());
                            iPOLPriceModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlag"].ToString());

                            // POL walk-in modify flags.
                            iPOLModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlagWalkin"].ToString());
                            iPOLQtyModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlagWalkin"].ToString());
                            iPOLPriceModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlagWalkin"].ToString());

                        }

                        else if (dtIPOMasterDetails.Rows[icount]["nAppCategoryCode"].ToString() == ((int)GenericBL.IPOEnums.enCategory.RetailNonmember).ToString()) //NonCustomer
                        {
                            // The NonCust branch matches enCategory.RetailNonmember. It differs
                            // from the others: it also reads four disclose flags and a
                            // bid-cancellation flag, and it forces the discount, cut-off and
                            // partial values instead of reading them.
                            strMinNonCustMarginFlag = dtIPOMasterDetails.Rows[icount]["sMinMarginFlag"].ToString();
                            strNonCustDiscountFlag = dtIPOMasterDetails.Rows[icount]["sDiscountFlag"].ToString();

                            // The four disclose flags exist only for this category; the other
                            // branches never read nDiscloseFloorPrice, nDiscloseCapPrice,
                            // nDiscloseMinAmt or nDiscloseMaxAmt.
                            iNonCustDisclosedFloorFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nDiscloseFloorPrice"].ToString());
                            iNonCustDisclosedCapFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nDiscloseCapPrice"].ToString());
                            iNonCustDisclosedMinAmtFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nDiscloseMinAmt"].ToString());
                            iNonCustDisclosedMaxAmtFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nDiscloseMaxAmt"].ToString());

                            iMinNonCustAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinAmt"].ToString());
                            dblMinNonCustMargin = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinMargin"].ToString());
                            iNonCustMaxBidQtyLot = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nMaxBidQtyInLots"].ToString());
                            iMaxNonCustAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxAmt"].ToString());
                            // The discount is set to 0 on every load and nDiscount is not read for
                            // this category, though the discount flag above is still copied from
                            // the row.
                            dblNonCustDiscount = 0;

                            dblNonCustFloorPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinPrice"].ToString());
                            dblNonCustCapPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxPrice"].ToString());
                            dtNonCustStartDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtStartDate"].ToString());
                            dtNonCustEndDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtEndDate"].ToString());
                            dblNonCustPartialPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nPartialPriceRs"].ToString());

                            bNonCustManual = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["bBidManualFlag"].ToString());
                            // Cut-off and partial are forced to false whatever the row holds,
                            // while the partial price above is still read from nPartialPriceRs.
                            bNonCustCutOff = false;
                            bNonCustPartial = false;
                            
                            // NonCust modify flags, parsed like the other categories.
                            iNonCustModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlag"].ToString());
                            iNonCustQtyModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlag"].ToString());
                            iNonCustPriceModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlag"].ToString());

                            iNonCustModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlagWalkin"].ToString());
                            iNonCustQtyModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlagWalkin"].ToString());
                            iNonCustPriceModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlagWalkin"].ToString());

                            // nBidCancellation is read only for this category and is exposed
                            // through NonCustBidCancelFlag.
                            iNonCustBidCancelFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidCancellation"].ToString());
                        }
                        else if (dtIPOMasterDetails.Rows[icount]["nAppCategoryCode"].ToString() == ((int)GenericBL.IPOEnums.enCategory.Shareholder).ToString()) //SHA
                        {


                            // Rows whose code equals enCategory.Shareholder fill the SHA fields;
                            // the columns and rules match retail.
                            strMinSHAMarginFlag = dtIPOMasterDetails.Rows[icount]["sMinMarginFlag"].ToString();   
                            
                            iMinSHAAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinAmt"].ToString());
                            dblMinSHAMargin = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinMargin"].ToString());
                            iSHAMaxBidQtyLot = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nMaxBidQtyInLots"].ToString());
                            iMaxSHAAmount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxAmt"].ToString());

                            // SHA reads its discount flag and discount after the amount fields, as
                            // retail does.
                            strSHADiscountFlag = dtIPOMasterDetails.Rows[icount]["sDiscountFlag"].ToString();
                            dblSHADiscount = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nDiscount"].ToString());

                            dblSHAFloorPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMinPrice"].ToString());
                            dblSHACapPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nMaxPrice"].ToString());
                            dtSHAStartDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtStartDate"].ToString());
                            dtSHAEndDate = Convert.ToDateTime(dtIPOMasterDetails.Rows[icount]["dtEndDate"].ToString());
                            dblSHAPartialPrice = Convert.ToDouble(dtIPOMasterDetails.Rows[icount]["nPartialPriceRs"].ToString());       

                            // SHA takes its manual, cut-off and partial flags from the row.
                            bSHAManual = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["bBidManualFlag"].ToString());     
                            bSHACutOff = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["bBidCutOffFlag"].ToString());     
                            bSHAPartial = Convert.ToBoolean(dtIPOMasterDetails.Rows[icount]["nBidPartialFlag"].ToString());

                            iSHAModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlag"].ToString());
                            iSHAQtyModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlag"].ToString());
                            iSHAPriceModifyFlag = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlag"].ToString());

                            // SHA walk-in modify flags.
                            iSHAModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidModifyFlagWalkin"].ToString());
                            iSHAQtyModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nBidQtyModifyFlagWalkin"].ToString());
                            iSHAPriceModifyFlagW = Convert.ToInt32(dtIPOMasterDetails.Rows[icount]["nPriceModifyFlagWalkin"].ToString());
                        }
                        // Set after the branch chain, inside the loop, so a row with an unmatched
                        // category code still counts. For example, a first result set with one
                        // unrecognised row gives a true status while no setting field changes.
                        bIsDataFetched = true;
                    }
                }
                // Assumes a second result set exists; the indexer throws if the DataSet has fewer
                // than two tables.
                if ((ObjGenResp.ResponseDataset.Tables[1].Rows.Count > 0))
                {
                    // Keeps a reference to the table inside ResponseDataset, so ApplicationRange
                    // and ResponseDataset.Tables[1] are the same object and changes through one
                    // show in the other.
                    dtApplicationNo = ObjGenResp.ResponseDataset.Tables[1];
                    bIsApplnNoDtlsFetched = true;
                }
                // Assumes a third result set exists; the indexer throws if the DataSet has fewer
                // than three tables.
                if (ObjGenResp.ResponseDataset.Tables[2].Rows.Count > 0)
                {
                    // As with the application table, this is the same DataTable object held in the
                    // returned DataSet.
                    dtCheQueInFav = ObjGenResp.ResponseDataset.Tables[2];
                    bIsCheqInFavourFetched = true;
                }
                // The status reflects only the first result set; empty second or third sets do not
                // make it false.
                if (bIsDataFetched == true)
                    ObjGenResp.ResponseStatus = true;
                else
                    ObjGenResp.ResponseStatus = false;
            }
            else
            {
                // A null DataSet is the only case reported with a message; the status is false and
                // no field is touched.
                ObjGenResp.ResponseStatus = false;
                // The message text is looked up by the key IPO5 through MsgManager.
                ObjGenResp.Messages.Add(GenericBL.MsgManager.GetMsgCodeValue("IPO5"));
            }

            // The response is returned only when no conversion or table access threw; any
            // exception leaves the method without one.
            return ObjGenResp;
        }

        /// <summary>
        /// Set only by callers; GetIPODetails does not assign it, because its parameter hides the
        /// backing field.
        /// </summary>
        public string IPOCode
        {
            get
            {
                return strIPOCode;
            }
            set
            {
                strIPOCode = value;
            }
        }

        /// <summary>
        /// Stored and returned as given; nothing in this class reads it.
        /// </summary>
        public string GroupID
        {
            get
            {
                return strGroupID;
            }
            set
            {
                strGroupID = value;
            }
        }

        /// <summary>
        /// The margin flag properties expose the raw sMinMarginFlag text for each category. A
        /// setter overrides a loaded value until the next fetch that includes that category.
        /// </summary>
        public string MinRetailMarginFlag
        {
            get
            {
                return strMinRetailMarginFlag;
            }
            set
            {
                strMinRetailMarginFlag = value;
            }
        }

        public string MinNIBMarginFlag
        {
            get
            {
                return strMinNIBMarginFlag;
            }
            set
            {
                strMinNIBMarginFlag = value;
            }
        }

        public string MinQIBMarginFlag
        {
            get
            {
                return strMinQIBMarginFlag;
            }
            set
            {
                strMinQIBMarginFlag = value;
            }
        }

        public string MinEMPMarginFlag
        {
            get
            {
                return strMinEMPMarginFlag;
            }
            set
            {
                strMinEMPMarginFlag = value;
            }
        }

        /// <summary>
        /// Holds the NonCust row's sMinMarginFlag text; NonCust has no forced value here, unlike
        /// its discount.
        /// </summary>
        public string MinNonCustMarginFlag
        {
            get
            {
                return strMinNonCustMarginFlag;
            }
            set
            {
                strMinNonCustMarginFlag = value;
            }
        }

        public string MinSHAMarginFlag
        {
            get
            {
                return strMinSHAMarginFlag;
            }
            set
            {
                strMinSHAMarginFlag = value;
            }
        }

        /// <summary>
        /// Margin properties return the parsed nMinMargin values, or 0 when no row of the category
        /// has been loaded.
        /// </summary>
        public double MinRetailMargin
        {
            get
            {
                return dblMinRetailMargin;
            }
            set
            {
                dblMinRetailMargin = value;
            }
        }

        public double MinNIBMargin
        {
            get
            {
                return dblMinNIBMargin;
            }
            set
            {
                dblMinNIBMargin = value;
            }
        }

        public double MinQIBMargin
        {
            get
            {
                return dblMinQIBMargin;
            }
            set
            {
                dblMinQIBMargin = value;
            }
        }

        public double MinEMPMargin
        {
            get
            {
                return dblMinEMPMargin;
            }
            set
            {
                dblMinEMPMargin = value;
            }
        }

        public double MinNonCustMargin
        {
            get
            {
                return dblMinNonCustMargin;
            }
            set
            {
                dblMinNonCustMargin = value;
            }
        }

        public double MinSHAMargin
        {
            get
            {
                return dblMinSHAMargin;
            }
            set
            {
                dblMinSHAMargin = value;
            }
        }

        /// <summary>
        /// Returns the category's nMinAmt value from the last row of that category loaded; 0 before
        /// any load.
        /// </summary>
        public double MinRetailAmount
        {
            get
            {
                return iMinRetailAmount;
            }
            set
            {
                iMinRetailAmount = value;
            }
        }

        public double MinNIBAmount
        {
            get
            {
                return iMinNIBAmount;
            }
            set
            {
                iMinNIBAmount = value;
            }
        }

        public double MinQIBAmount
        {
            get
            {
                return iMinQIBAmount;
            }
            set
            {
                iMinQIBAmount = value;
            }
        }

        public double MinEMPAmount
        {
            get
            {
                return iMinEMPAmount;
            }
            set
            {
                iMinEMPAmount = value;
            }
        }

        public double MinSHAAmount
        {
            get
            {
                return iMinSHAAmount;
            }
            set
            {
                iMinSHAAmount = value;
            }
        }

        public double MinNonCustAmount
        {
            get
            {
                return iMinNonCustAmount;
            }
            set
            {
                iMinNonCustAmount = value;
            }
        }

        /// <summary>
        /// Returns the value of nMaxBidQtyInLots, a count in lots, as the backing field's name
        /// shows; the property name omits "Lot".
        /// </summary>
        public int RetailMaxBidQty
        {
            get
            {
                return iRetailMaxBidQtyLot;
            }
            set
            {
                iRetailMaxBidQtyLot = value;
            }
        }

        public int NIBMaxBidQty
        {
            get
            {
                return iNIBMaxBidQtyLot;
            }
            set
            {
                iNIBMaxBidQtyLot = value;
            }
        }

        public int QIBMaxBidQty
        {
            get
            {
                return iQIBMaxBidQtyLot;
            }
            set
            {
                iQIBMaxBidQtyLot = value;
            }
        }

        public int EMPMaxBidQty
        {
            get
            {
                return iEMPMaxBidQtyLot;
            }
            set
            {
                iEMPMaxBidQtyLot = value;
            }
        }
        public int SHAMaxBidQty
        {
            get
            {
                return iSHAMaxBidQtyLot;
            }
            set
            {
                iSHAMaxBidQtyLot = value;
            }
        }

        public int NonCustMaxBidQty
        {
            get
            {
                return iNonCustMaxBidQtyLot;
            }
            set
            {
                iNonCustMaxBidQtyLot = value;
            }
        }

        /// <summary>
        /// Returns nMaxAmt for the category; 0 until a row of that category loads.
        /// </summary>
        public double MaxRetailAmount
        {
            get
            {
                return iMaxRetailAmount;
            }
            set
            {
                iMaxRetailAmount = value;
            }
        }

        public double MaxNIBAmount
        {
            get
            {
                return iMaxNIBAmount;
            }
            set
            {
                iMaxNIBAmount = value;
            }
        }

        public double MaxQIBAmount
        {
            get
            {
                return iMaxQIBAmount;
            }
            set
            {
                iMaxQIBAmount = value;
            }
        }

        public double MaxEMPAmount
        {
            get
            {
                return iMaxEMPAmount;
            }
            set
            {
                iMaxEMPAmount = value;
            }
        }
        public double MaxSHAAmount
        {
            get
            {
                return iMaxSHAAmount;
            }
            set
            {
                iMaxSHAAmount = value;
            }
        }

        public double MaxNonCustAmount
        {
            get
            {
                return iMaxNonCustAmount;
            }
            set
            {
                iMaxNonCustAmount = value;
            }
        }

        /// <summary>
        /// Raw sDiscountFlag text for retail; the property name puts Discount first, unlike the
        /// field.
        /// </summary>
        public string DiscountRetFlag
        {
            get
            {
                return strRetailDiscountFlag;
            }
            set
            {
                strRetailDiscountFlag = value;
            }
        }

        public string DiscountNIBFlag
        {
            get
            {
                return strNIBDiscountFlag;
            }
            set
            {
                strNIBDiscountFlag = value;
            }
        }

        public string DiscountQIBFlag
        {
            get
            {
                return strQIBDiscountFlag;
            }
            set
            {
                strQIBDiscountFlag = value;
            }
        }

        public string DiscountEMPFlag
        {
            get
            {
                return strEMPDiscountFlag;
            }
            set
            {
                strEMPDiscountFlag = value;
            }
        }
        public string DiscountSHAFlag
        {
            get
            {
                return strSHADiscountFlag;
            }
            set
            {
                strSHADiscountFlag = value;
            }
        }

        /// <summary>
        /// Still loaded from the NonCust row even though NonCustDiscount is forced to 0.
        /// </summary>
        public string DiscountNonCustFlag
        {
            get
            {
                return strNonCustDiscountFlag;
            }
            set
            {
                strNonCustDiscountFlag = value;
            }
        }

        /// <summary>
        /// Parsed nDiscount for retail; 0 until loaded.
        /// </summary>
        public double RetailDiscount
        {
            get
            {
                return dblRetailDiscount;
            }
            set
            {
                dblRetailDiscount = value;
            }
        }

        public double NIBDiscount
        {
            get
            {
                return dblNIBDiscount;
            }
            set
            {
                dblNIBDiscount = value;
            }
        }

        public double QIBDiscount
        {
            get
            {
                return dblQIBDiscount;
            }
            set
            {
                dblQIBDiscount = value;
            }
        }

        public double EMPDiscount
        {
            get
            {
                return dblEMPDiscount;
            }
            set
            {
                dblEMPDiscount = value;
            }
        }
        public double SHADiscount
        {
            get
            {
                return dblSHADiscount;
            }
            set
            {
                dblSHADiscount = value;
            }
        }

        /// <summary>
        /// After any fetch that includes a NonCust row this reads 0, because the loader assigns 0
        /// and never reads nDiscount for that category.
        /// </summary>
        public double NonCustDiscount
        {
            get
            {
                return dblNonCustDiscount;
            }
            set
            {
                dblNonCustDiscount = value;
            }
        }

        /// <summary>
        /// Caller-supplied value; GetIPODetails leaves it unchanged.
        /// </summary>
        public string ModifiedBy
        {
            get
            {
                return strModifiedBy;
            }
            set
            {
                strModifiedBy = value;
            }
        }

        /// <summary>
        /// Format of ApplnNoDetails string would be "N,startappno,endappno#R,startappno,endappno"
        /// N -NIBBidder
        /// R -RetailBidder
        /// Q -QIBBidder
        /// E -EmplyeeBidder
        /// Application No is separated by , and each batch is separated by #
        /// </summary>
        public string ApplnNoDetails
        {
            // Returns the string exactly as set; no code in this class splits or checks the format
            // described above.
            get
            {
                return strApplnNoDetails;
            }
            set
            {
                strApplnNoDetails = value;
            }
        }


        /// <summary>
        /// Format of CheqInFavDetails string would be "startdate,enddate,Favouring,branchcode#"
        /// Each batch is separated by #
        /// </summary>
        public string CheqInFavDetails
        {
            // Returns the string exactly as set; the # and comma layout above is not enforced
            // here.
            get
            {
                return strCheqInFavDetails;
            }
            set
            {
                strCheqInFavDetails = value;
            }
        }

        /// <summary>
        /// This has to be Save or Update
        /// </summary>
        public string Mode
        {
            // The getter returns whatever was set; the setter accepts any text and does not
            // restrict it to the two values named above.
            get
            {
                return strMode;
            }
            set
            {
                strMode = value;
            }
        }

        public DataTable ApplicationRange
        {
            // Read-only: null until a fetch returns rows in the second result set, then the last
            // such table.
            get
            {
                return dtApplicationNo;
            }
        }

        public DataTable ChequeInFav
        {
            // Read-only: null until a fetch returns rows in the third result set, then the last
            // such table.
            get
            {
                return dtCheQueInFav;
            }
        }

        /// <summary>
        /// Floor price properties return nMinPrice per category; 0 until loaded.
        /// </summary>
        public double RetFloorPrice
        {
            get
            {
                return dblRetFloorPrice;
            }
            set
            {
                dblRetFloorPrice = value;
            }
        }

        public double NIBFloorPrice
        {
            get
            {
                return dblNIBFloorPrice;
            }
            set
            {
                dblNIBFloorPrice= value;
            }
        }

        public double QIBFloorPrice
        {
            get
            {
                return dblQIBFloorPrice;
            }
            set
            {
                dblQIBFloorPrice = value;
            }
        }

        /// <summary>
        /// Maps to dblEMPFloorPrice despite the mixed-case Emp in the property name.
        /// </summary>
        public double EmpFloorPrice
        {
            get
            {
                return dblEMPFloorPrice;
            }
            set
            {
                dblEMPFloorPrice = value;
            }
        }
        public double SHAFloorPrice
        {
            get
            {
                return dblSHAFloorPrice;
            }
            set
            {
                dblSHAFloorPrice = value;
            }
        }

        public double NonCustFloorPrice
        {
            get
            {
                return dblNonCustFloorPrice;
            }
            set
            {
                dblNonCustFloorPrice = value;
            }
        }

        /// <summary>
        /// Cap price properties return nMaxPrice per category; 0 until loaded.
        /// </summary>
        public double RetCapPrice
        {
            get
            {
                return dblRetCapPrice;
            }
            set
            {
                dblRetCapPrice = value;
            }
        }

        public double NIBCapPrice
        {
            get
            {
                return dblNIBCapPrice;
            }
            set
            {
                dblNIBCapPrice = value;
            }
        }

        public double QIBCapPrice
        {
            get
            {
                return dblQIBCapPrice;
            }
            set
            {
                dblQIBCapPrice = value;
            }
        }

        /// <summary>
        /// Maps to dblEMPCapPrice, with the same casing difference as EmpFloorPrice.
        /// </summary>
        public double EmpCapPrice
        {
            get
            {
                return dblEMPCapPrice;
            }
            set
            {
                dblEMPCapPrice = value;
            }
        }
        public double SHACapPrice
        {
            get
            {
                return dblSHACapPrice;
            }
            set
            {
                dblSHACapPrice = value;
            }
        }

        public double NonCustCapPrice
        {
            get
            {
                return dblNonCustCapPrice;
            }
            set
            {
                dblNonCustCapPrice = value;
            }
        }

        /// <summary>
        /// Partial price properties return nPartialPriceRs per category; NonCust's is loaded too,
        /// though NonCustPartial is forced false.
        /// </summary>
        public double RetPartialPrice
        {
            get
            {
                return dblRetPartialPrice;
            }
            set
            {
                dblRetPartialPrice = value;
            }
        }

        public double NIBPartialPrice
        {
            get
            {
                return dblNIBPartialPrice;
            }
            set
            {
                dblNIBPartialPrice = value;
            }
        }

        public double QIBPartialPrice
        {
            get
            {
                return dblQIBPartialPrice;
            }
            set
            {
                dblQIBPartialPrice = value;
            }
        }

        public double EMPPartialPrice
        {
            get
            {
                return dblEMPPartialPrice;
            }
            set
            {
                dblEMPPartialPrice = value;
            }
        }

        public double SHAPartialPrice
        {
            get
            {
                return dblSHAPartialPrice;
            }
            set
            {
                dblSHAPartialPrice = value;
            }
        }

        public double NonCustPartialPrice
        {
            get
            {
                return dblNonCustPartialPrice;
            }
            set
            {
                dblNonCustPartialPrice = value;
            }
        }

        /// <summary>
        /// Start date properties return the loaded dtStartDate, or the instance's construction time
        /// when the category was never loaded.
        /// </summary>
        public DateTime RetStartDate
        {
            get
            {
                return dtRetStartDate;
            }
            set
            {
                dtRetStartDate = value;
            }
        }

        public DateTime NIBStartDate
        {
            get
            {
                return dtNIBStartDate;
            }
            set
            {
                dtNIBStartDate = value;
            }
        }

        public DateTime QIBStartDate
        {
            get
            {
                return dtQIBStartDate;
            }
            set
            {
                dtQIBStartDate = value;
            }
        }

        public DateTime EMPStartDate
        {
            get
            {
                return dtEMPStartDate;
            }
            set
            {
                dtEMPStartDate = value;
            }
        }
        public DateTime SHAStartDate
        {
            get
            {
                return dtSHAStartDate;
            }
            set
            {
                dtSHAStartDate = value;
            }
        }

        public DateTime NonCustStartDate
        {
            get
            {
                return dtNonCustStartDate;
            }
            set
            {
                dtNonCustStartDate = value;
            }
        }

        /// <summary>
        /// End date properties return the loaded dtEndDate, with the same construction-time default
        /// as the start dates.
        /// </summary>
        public DateTime RetEndDate
        {
            get
            {
                return dtRetEndDate;
            }
            set
            {
                dtRetEndDate = value;
            }
        }

        public DateTime NIBEndDate
        {
            get
            {
                return dtNIBEndDate;
            }
            set
            {
                dtNIBEndDate = value;
            }
        }

        public DateTime QIBEndDate
        {
            get
            {
                return dtQIBEndDate;
            }
            set
            {
                dtQIBEndDate = value;
            }
        }

        public DateTime EMPEndDate
        {
            get
            {
                return dtEMPEndDate;
            }
            set
            {
                dtEMPEndDate = value;
            }
        }
        public DateTime SHAEndDate
        {
            get
            {
                return dtSHAEndDate;
            }
            set
            {
                dtSHAEndDate = value;
            }
        }

        public DateTime NonCustEndDate
        {
            get
            {
                return dtNonCustEndDate;
            }
            set
            {
                dtNonCustEndDate = value;
            }
        }

        /// <summary>
        /// Partial price fields are declared after the properties that use them; field order does
        /// not affect their use, and all start at 0.
        /// </summary>
        private double dblRetPartialPrice = 0.0d;
        private double dblNIBPartialPrice = 0.0d;
        private double dblQIBPartialPrice = 0.0d;
        private double dblEMPPartialPrice = 0.0d;
        private double dblSHAPartialPrice = 0.0d;
        private double dblNonCustPartialPrice = 0.0d;

        /// <summary>
        /// Manual flags start false and are read from bBidManualFlag for every category.
        /// </summary>
        private bool bRetManual = false;
        private bool bNIBManual = false;
        private bool bQIBManual = false;
        private bool bNonCustManual = false;
        private bool bSHAManual = false;
        private bool bEMPManual = false;

        /// <summary>
        /// Cut-off flags start false; the NonCust one is set to false on each load instead of being
        /// read.
        /// </summary>
        private bool bRetCutOff = false;
        private bool bNIBCutOff = false;
        private bool bQIBCutOff = false;
        private bool bEMPCutOff = false;
        private bool bNonCustCutOff = false;
        private bool bSHACutOff = false;

        /// <summary>
        /// Partial flags start false; the NonCust one is set to false on each load instead of being
        /// read.
        /// </summary>
        private bool bRetPartial = false;
        private bool bNIBPartial = false;
        private bool bQIBPartial = false;
        private bool bEMPPartial = false;
        private bool bNonCustPartial = false;
        private bool bSHAPartial = false;

        /// <summary>
        /// The modify flag fields have no initializer, so they start at the int default of 0 until
        /// a row loads.
        /// </summary>
        private int iRetModifyFlag;
        private int iRetQtyModifyFlag;
        private int iRetPriceModifyFlag;

        private int iNIBModifyFlag;
        private int iNIBQtyModifyFlag;
        private int iNIBPriceModifyFlag;

        private int iQIBModifyFlag;
        private int iQIBQtyModifyFlag;
        private int iQIBPriceModifyFlag;

        private int iEMPModifyFlag;
        private int iEMPQtyModifyFlag;
        private int iEMPPriceModifyFlag;

        private int iNonCustModifyFlag;
        private int iNonCustQtyModifyFlag;
        private int iNonCustPriceModifyFlag;
        
        private int iSHAModifyFlag;
        private int iSHAQtyModifyFlag;
        private int iSHAPriceModifyFlag;


        /// <summary>
        /// Walk-in counterparts of the modify flags, filled from the Walkin columns and also
        /// starting at 0.
        /// </summary>
        private int iRetModifyFlagW;
        private int iRetQtyModifyFlagW;
        private int iRetPriceModifyFlagW;

        private int iNIBModifyFlagW;
        private int iNIBQtyModifyFlagW;
        private int iNIBPriceModifyFlagW;

        private int iQIBModifyFlagW;
        private int iQIBQtyModifyFlagW;
        private int iQIBPriceModifyFlagW;

        private int iEMPModifyFlagW;
        private int iEMPQtyModifyFlagW;
        private int iEMPPriceModifyFlagW;

        private int iNonCustModifyFlagW;
        private int iNonCustQtyModifyFlagW;
        private int iNonCustPriceModifyFlagW;
        /// <summary>
        /// Filled only in the NonCust branch, from nBidCancellation; no other category has a
        /// cancellation flag.
        /// </summary>
        private int iNonCustBidCancelFlag;        

        private int iSHAModifyFlagW;
        private int iSHAQtyModifyFlagW;
        private int iSHAPriceModifyFlagW;

        /// <summary>
        /// The RET prefix of the bool properties maps to the Ret fields.
        /// </summary>
        public bool RETManual
        {
            get
            {
                return bRetManual;
            }
            set
            {
                bRetManual = value;
            }
        }

        /// <summary>
        /// Returns bRetCutOff, read from bBidCutOffFlag with the True/False text rule.
        /// </summary>
        public bool RETCutOff
        {
            get
            {
                return bRetCutOff;
            }
            set
            {
                bRetCutOff = value;
            }
        }

        /// <summary>
        /// Returns bRetPartial, read from nBidPartialFlag with the same text rule.
        /// </summary>
        public bool RETPartial
        {
            get
            {
                return bRetPartial;
            }
            set
            {
                bRetPartial = value;
            }
        }

        public bool NIBManual
        {
            get
            {
                return bNIBManual;
            }
            set
            {
                bNIBManual = value;
            }
        }

        public bool NIBCutOff
        {
            get
            {
                return bNIBCutOff;
            }
            set
            {
                bNIBCutOff = value;
            }
        }

        public bool NIBPartial
        {
            get
            {
                return bNIBPartial;
            }
            set
            {
                bNIBPartial = value;
            }
        }

        public bool QIBManual
        {
            get
            {
                return bQIBManual;
            }
            set
            {
                bQIBManual = value;
            }
        }

        public bool QIBCutOff
        {
            get
            {
                return bQIBCutOff;
            }
            set
            {
                bQIBCutOff = value;
            }
        }

        public bool QIBPartial
        {
            get
            {
                return bQIBPartial;
            }
            set
            {
                bQIBPartial = value;
            }
        }

        public bool EMPManual
        {
            get
            {
                return bEMPManual;
            }
            set
            {
                bEMPManual = value;
            }
        }

        public bool EMPCutOff
        {
            get
            {
                return bEMPCutOff;
            }
            set
            {
                bEMPCutOff = value;
            }
        }

        public bool EMPPartial
        {
            get
            {
                return bEMPPartial;
            }
            set
            {
                bEMPPartial = value;
            }
        }

        public bool NonCustManual
        {
            get
            {
                return bNonCustManual;
            }
            set
            {
                bNonCustManual = value;
            }
        }

        /// <summary>
        /// After a fetch that includes a NonCust row this is false, because the loader forces it.
        /// </summary>
        public bool NonCustCutOff
        {
            get
            {
                return bNonCustCutOff;
            }
            set
            {
                bNonCustCutOff = value;
            }
        }

        /// <summary>
        /// Also forced to false by each fetch that includes a NonCust row.
        /// </summary>
        public bool NonCustPartial
        {
            get
            {
                return bNonCustPartial;
            }
            set
            {
                bNonCustPartial = value;
            }
        }

        public bool SHAManual
        {
            get
            {
                return bSHAManual;
            }
            set
            {
                bSHAManual = value;
            }
        }

        public bool SHACutOff
        {
            get
            {
                return bSHACutOff;
            }
            set
            {
                bSHACutOff = value;
            }
        }
        public bool SHAPartial
        {
            get
            {
                return bSHAPartial;
            }
            set
            {
                bSHAPartial = value;
            }
        }

        /// <summary>
        /// Returns the raw nBidModifyFlag integer for retail; this class does not interpret its
        /// values.
        /// </summary>
        public int RetModifyFlag
        {
            get
            {
                return iRetModifyFlag;
            }
            set
            {
                iRetModifyFlag = value;
            }
        }

        /// <summary>
        /// The property name puts Modify before Qty, while the backing field puts Qty before
        /// Modify; the same pattern holds for every category's Qty and Price flags.
        /// </summary>
        public int RetModifyQtyFlag
        {
            get
            {
                return iRetQtyModifyFlag;
            }
            set
            {
                iRetQtyModifyFlag = value;
            }
        }

        public int RetModifyPriceFlag
        {
            get
            {
                return iRetPriceModifyFlag;
            }
            set
            {
                iRetPriceModifyFlag = value;
            }
        }

        public int NIBModifyFlag
        {
            get
            {
                return iNIBModifyFlag;
            }
            set
            {
                iNIBModifyFlag = value;
            }
        }

        public int NIBModifyQtyFlag
        {
            get
            {
                return iNIBQtyModifyFlag;
            }
            set
            {
                iNIBQtyModifyFlag = value;
            }
        }

        public int NIBModifyPriceFlag
        {
            get
            {
                return iNIBPriceModifyFlag;
            }
            set
            {
                iNIBPriceModifyFlag = value;
            }
        }

        public int QIBModifyFlag
        {
            get
            {
                return iQIBModifyFlag;
            }
            set
            {
                iQIBModifyFlag = value;
            }
        }

        public int QIBModifyQtyFlag
        {
            get
            {
                return iQIBQtyModifyFlag;
            }
            set
            {
                iQIBQtyModifyFlag = value;
            }
        }

        public int QIBModifyPriceFlag
        {
            get
            {
                return iQIBPriceModifyFlag;
            }
            set
            {
                iQIBPriceModifyFlag = value;
            }
        }

        public int EMPModifyFlag
        {
            get
            {
                return iEMPModifyFlag;
            }
            set
            {
                iEMPModifyFlag = value;
            }
        }

        public int EMPModifyQtyFlag
        {
            get
            {
                return iEMPQtyModifyFlag;
            }
            set
            {
                iEMPQtyModifyFlag = value;
            }
        }

        public int EMPModifyPriceFlag
        {
            get
            {
                return iEMPPriceModifyFlag;
            }
            set
            {
                iEMPPriceModifyFlag = value;
            }
        }

        public int NonCustModifyFlag
        {
            get
            {
                return iNonCustModifyFlag;
            }
            set
            {
                iNonCustModifyFlag = value;
            }
        }

        public int NonCustModifyQtyFlag
        {
            get
            {
                return iNonCustQtyModifyFlag;
            }
            set
            {
                iNonCustQtyModifyFlag = value;
            }
        }

        public int NonCustModifyPriceFlag
        {
            get
            {
                return iNonCustPriceModifyFlag;
            }
            set
            {
                iNonCustPriceModifyFlag = value;
            }
        }

        /// <summary>
        /// Returns nBidCancellation from the NonCust row; 0 until one is loaded.
        /// </summary>
        public int NonCustBidCancelFlag
        {
            get
            {
                return iNonCustBidCancelFlag;
            }
            set
            {
                iNonCustBidCancelFlag = value;
            }
        }

        public int SHAModifyFlag
        {
            get
            {
                return iSHAModifyFlag;
            }
            set
            {
                iSHAModifyFlag = value;
            }
        }

        public int SHAModifyQtyFlag
        {
            get
            {
                return iSHAQtyModifyFlag;
            }
            set
            {
                iSHAQtyModifyFlag = value;
            }
        }

        public int SHAModifyPriceFlag
        {
            get
            {
                return iSHAPriceModifyFlag;
            }
            set
            {
                iSHAPriceModifyFlag = value;
            }
        }

        /// <summary>
        /// Walk-in flag properties return the nBidModifyFlagWalkin family of values for retail.
        /// </summary>
        public int RetModifyFlagW
        {
            get
            {
                return iRetModifyFlagW;
            }
            set
            {
                iRetModifyFlagW = value;
            }
        }

        public int RetModifyQtyFlagW
        {
            get
            {
                return iRetQtyModifyFlagW;
            }
            set
            {
                iRetQtyModifyFlagW = value;
            }
        }

        public int RetModifyPriceFlagW
        {
            get
            {
                return iRetPriceModifyFlagW;
            }
            set
            {
                iRetPriceModifyFlagW = value;
            }
        }

        public int NIBModifyFlagW
        {
            get
            {
                return iNIBModifyFlagW;
            }
            set
            {
                iNIBModifyFlagW = value;
            }
        }

        public int NIBModifyQtyFlagW
        {
            get
            {
                return iNIBQtyModifyFlagW;
            }
            set
            {
                iNIBQtyModifyFlagW = value;
            }
        }

        public int NIBModifyPriceFlagW
        {
            get
            {
                return iNIBPriceModifyFlagW;
            }
            set
            {
                iNIBPriceModifyFlagW = value;
            }
        }

        public int QIBModifyFlagW
        {
            get
            {
                return iQIBModifyFlagW;
            }
            set
            {
                iQIBModifyFlagW = value;
            }
        }

        public int QIBModifyQtyFlagW
        {
            get
            {
                return iQIBQtyModifyFlagW;
            }
            set
            {
                iQIBQtyModifyFlagW = value;
            }
        }

        public int QIBModifyPriceFlagW
        {
            get
            {
                return iQIBPriceModifyFlagW;
            }
            set
            {
                iQIBPriceModifyFlagW = value;
            }
        }

        public int EMPModifyFlagW
        {
            get
            {
                return iEMPModifyFlagW;
            }
            set
            {
                iEMPModifyFlagW = value;
            }
        }

        public int EMPModifyQtyFlagW
        {
            get
            {
                return iEMPQtyModifyFlagW;
            }
            set
            {
                iEMPQtyModifyFlagW = value;
            }
        }

        public int EMPModifyPriceFlagW
        {
            get
            {
                return iEMPPriceModifyFlagW;
            }
            set
            {
                iEMPPriceModifyFlagW = value;
            }
        }

        /// <summary>
        /// NonCust walk-in flags are read from the row like the other categories; only the cut-off,
        /// partial and discount values are forced.
        /// </summary>
        public int NonCustModifyFlagW
        {
            get
            {
                return iNonCustModifyFlagW;
            }
            set
            {
                iNonCustModifyFlagW = value;
            }
        }

        public int NonCustModifyQtyFlagW
        {
            get
            {
                return iNonCustQtyModifyFlagW;
            }
            set
            {
                iNonCustQtyModifyFlagW = value;
            }
        }

        public int NonCustModifyPriceFlagW
        {
            get
            {
                return iNonCustPriceModifyFlagW;
            }
            set
            {
                iNonCustPriceModifyFlagW = value;
            }
        }

        /// <summary>
        /// Disclose flags for NonCust only, filled from the four nDisclose columns and starting at
        /// 0.
        /// </summary>
        private int iNonCustDisclosedFloorFlag;
        private int iNonCustDisclosedCapFlag;
        private int iNonCustDisclosedMinAmtFlag;
        private int iNonCustDisclosedMaxAmtFlag;

        /// <summary>
        /// Returns the nDiscloseFloorPrice integer as loaded; its meaning is not interpreted here.
        /// </summary>
        public int NonCustDisclosedFloorFlag
        {
            get
            {
                return iNonCustDisclosedFloorFlag;
            }
            set
            {
                iNonCustDisclosedFloorFlag = value;
            }
        }

        public int NonCustDisclosedCapFlag
        {
            get
            {
                return iNonCustDisclosedCapFlag;
            }
            set
            {
                iNonCustDisclosedCapFlag = value;
            }
        }

        /// <summary>
        /// Returns the nDiscloseMinAmt integer as loaded.
        /// </summary>
        public int NonCustDisclosedMinAmtFlag
        {
            get
            {
                return iNonCustDisclosedMinAmtFlag;
            }
            set
            {
                iNonCustDisclosedMinAmtFlag = value;
            }
        }

        public int NonCustDisclosedMaxAmtFlag
        {
            get
            {
                return iNonCustDisclosedMaxAmtFlag;
            }
            set
            {
                iNonCustDisclosedMaxAmtFlag = value;
            }
        }

        /// <summary>
        /// SHA walk-in flag properties, filled from the Walkin columns of the SHA row.
        /// </summary>
        public int SHAModifyFlagW
        {
            get
            {
                return iSHAModifyFlagW;
            }
            set
            {
                iSHAModifyFlagW = value;
            }
        }

        public int SHAModifyQtyFlagW
        {
            get
            {
                return iSHAQtyModifyFlagW;
            }
            set
            {
                iSHAQtyModifyFlagW = value;
            }
        }

        public int SHAModifyPriceFlagW
        {
            get
            {
                return iSHAPriceModifyFlagW;
            }
            set
            {
                iSHAPriceModifyFlagW = value;
            }
        }

        #region "POL"

        /// <summary>
        /// POL fields start with the same defaults as the other categories: empty strings, 0, and
        /// the construction time for dates.
        /// </summary>
        private string strMinPOLMarginFlag = string.Empty;
        private double dblMinPOLMargin = 0.0d;
        /// <summary>
        /// A double despite the i prefix, like the other amount fields.
        /// </summary>
        private double iMinPOLAmount = 0.0d;
        private int iPOLMaxBidQtyLot = 0;
        private double iMaxPOLAmount = 0.0d;
        private string strPOLDiscountFlag = string.Empty;
        private double dblPOLDiscount = 0.0d;
        private double dblPOLFloorPrice = 0.0d;
        private double dblPOLCapPrice = 0.0d;
        /// <summary>
        /// These dates hold the construction time until a Corporate row is loaded.
        /// </summary>
        private DateTime dtPOLStartDate = System.DateTime.Now;
        private DateTime dtPOLEndDate = System.DateTime.Now;
        private double dblPOLPartialPrice = 0.0d;

        /// <summary>
        /// The POL properties expose what the Corporate branch of GetIPODetails loads.
        /// </summary>
        public string MinPOLMarginFlag
        {
            get
            {
                return strMinPOLMarginFlag;
            }
            set
            {
                strMinPOLMarginFlag = value;
            }
        }

        public double MinPOLMargin
        {
            get
            {
                return dblMinPOLMargin;
            }
            set
            {
                dblMinPOLMargin = value;
            }
        }

        public double MinPOLAmount
        {
            get
            {
                return iMinPOLAmount;
            }
            set
            {
                iMinPOLAmount = value;
            }
        }

        /// <summary>
        /// Returns the nMaxBidQtyInLots count for the Corporate row.
        /// </summary>
        public int POLMaxBidQty
        {
            get
            {
                return iPOLMaxBidQtyLot;
            }
            set
            {
                iPOLMaxBidQtyLot = value;
            }
        }

        public double MaxPOLAmount
        {
            get
            {
                return iMaxPOLAmount;
            }
            set
            {
                iMaxPOLAmount = value;
            }
        }

        public string DiscountPOLFlag
        {
            get
            {
                return strPOLDiscountFlag;
            }
            set
            {
                strPOLDiscountFlag = value;
            }
        }

        public double POLDiscount
        {
            get
            {
                return dblPOLDiscount;
            }
            set
            {
                dblPOLDiscount = value;
            }
        }

        public double POLFloorPrice
        {
            get
            {
                return dblPOLFloorPrice;
            }
            set
            {
                dblPOLFloorPrice = value;
            }
        }

        public double POLCapPrice
        {
            get
            {
                return dblPOLCapPrice;
            }
            set
            {
                dblPOLCapPrice = value;
            }
        }

        public double POLPartialPrice
        {
            get
            {
                return dblPOLPartialPrice;
            }
            set
            {
                dblPOLPartialPrice = value;
            }
        }

        public DateTime POLStartDate
        {
            get
            {
                return dtPOLStartDate;
            }
            set
            {
                dtPOLStartDate = value;
            }
        }

        public DateTime POLEndDate
        {
            get
            {
                return dtPOLEndDate;
            }
            set
            {
                dtPOLEndDate = value;
            }
        }

        /// <summary>
        /// POL flags are read from the Corporate row, including cut-off and partial, unlike
        /// NonCust.
        /// </summary>
        private bool bPOLManual = false;
        private bool bPOLCutOff = false;
        private bool bPOLPartial = false;
        private int iPOLModifyFlag;
        private int iPOLQtyModifyFlag;
        private int iPOLPriceModifyFlag;
        private int iPOLModifyFlagW;
        private int iPOLQtyModifyFlagW;
        private int iPOLPriceModifyFlagW;


        /// <summary>
        /// Returns bBidManualFlag from the Corporate row, parsed with the True/False text rule.
        /// </summary>
        public bool POLManual
        {
            get
            {
                return bPOLManual;
            }
            set
            {
                bPOLManual = value;
            }
        }

        public bool POLCutOff
        {
            get
            {
                return bPOLCutOff;
            }
            set
            {
                bPOLCutOff = value;
            }
        }

        public bool POLPartial
        {
            get
            {
                return bPOLPartial;
            }
            set
            {
                bPOLPartial = value;
            }
        }

        /// <summary>
        /// Returns the raw nBidModifyFlag integer for POL; 0 until loaded.
        /// </summary>
        public int POLModifyFlag
        {
            get
            {
                return iPOLModifyFlag;
            }
            set
            {
                iPOLModifyFlag = value;
            }
        }

        public int POLModifyQtyFlag
        {
            get
            {
                return iPOLQtyModifyFlag;
            }
            set
            {
                iPOLQtyModifyFlag = value;
            }
        }

        public int POLModifyPriceFlag
        {
            get
            {
                return iPOLPriceModifyFlag;
            }
            set
            {
                iPOLPriceModifyFlag = value;
            }
        }

        /// <summary>
        /// POL walk-in modify flag, read from nBidModifyFlagWalkin.
        /// </summary>
        public int POLModifyFlagW
        {
            get
            {
                return iPOLModifyFlagW;
            }
            set
            {
                iPOLModifyFlagW = value;
            }
        }

        public int POLModifyQtyFlagW
        {
            get
            {
                return iPOLQtyModifyFlagW;
            }
            set
            {
                iPOLQtyModifyFlagW = value;
            }
        }

        /// <summary>
        /// The last walk-in flag for POL, from nPriceModifyFlagWalkin; 0 until a Corporate row
        /// loads.
        /// </summary>
        public int POLModifyPriceFlagW
        {
            get
            {
                return iPOLPriceModifyFlagW;
            }
            set
            {
                iPOLPriceModifyFlagW = value;
            }
        }
        #endregion
    }
}
