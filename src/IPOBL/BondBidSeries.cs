/*
 * Holds one bond series entry, made of a name, a bond count, buy-back text, a revision number, an
 * id and a total amount, as plain get/set properties. The class does no database access and
 * derives nothing; the total amount is stored as given and not computed from the bond count.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using System.Data.Common;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LORVETRO.IPOBL
{
    public class BondsBidSeries
    {
        #region PRIVATE VARIABLES

        private string strConnection = string.Empty;
        private Database dbWebAdmin = null;        
        private string strSeriesName = string.Empty;
        private int intNoOfBonds = 0;
        private string strBuyBackFacility = string.Empty;
        private int intRevisionNo = 0;
        private double dSeriesTotalAmount = 0;
        private int intSeriesId = 0;
        #endregion
        #region PUBLIC PROPERTIES

        
        public string SeriesName
        {
            get { return strSeriesName; }
            set { strSeriesName = value; }
        }
        public int NoOfBonds
        {
            get { return intNoOfBonds; }
            set { intNoOfBonds = value; }
        }
        public string BuyBackFacility
        {
            get { return strBuyBackFacility; }
            set { strBuyBackFacility = value; }
        }
        public int RevisionNo
        {
            get { return intRevisionNo; }
            set { intRevisionNo = value; }
        }        
        public int SeriesId
        {
            get { return intSeriesId; }
            set { intSeriesId = value; }
        }
        public double SeriesTotalAmount
        {
            get { return dSeriesTotalAmount; }
            set { dSeriesTotalAmount = value; }
        }
        
        #endregion
        
        /// <summary>
        /// Leaves every value at its field initializer: empty strings and zeros.
        /// </summary>
        public BondsBidSeries()
        {

        }
    }

}
