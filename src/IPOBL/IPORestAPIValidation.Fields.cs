/*
 * Holds per-instance string state for the class, covering session, key, user, group and product
 * identifiers, each initialised to an empty string.
 */
using System.Data.Common;
using System.Web.SessionState;
using Microsoft.Practices.EnterpriseLibrary.Data;

using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using System.ServiceModel.Configuration;
using System.Data.SqlClient;
using System.Dynamic;
using System.Xml.XPath;

namespace LORVETRO.IPOBL
{
    public partial class IPORestAPIValidation
    {
        /// <summary>
        /// Starts empty rather than null, so string calls on it don't throw before a value is
        /// assigned.
        /// </summary>
        private string strJSessionId = string.Empty;
        private string strJKey = string.Empty;
        private string strUserID = string.Empty;
        private string strGroupID = string.Empty;
        /// <summary>
        /// Kept apart from strUserID and strGroupID.
        /// </summary>
        private string strUCCClientId = string.Empty;
        private string strUCCGroupId = string.Empty;
        private string strProductCode = string.Empty;



    }
}
