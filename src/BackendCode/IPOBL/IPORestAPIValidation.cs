using System.Data.Common;
using System.Web.SessionState;
using Microsoft.Practices.EnterpriseLibrary.Data;

using FTHostResultSet;
using GenericDBManipulation;
using System.Net.Http;
using System.Net.Http.Headers;
using LORVETRO.RMSComp;
using LORVETRO.UserBL;
using FT.ErrorHandling;
using FT.Constants;
using System.Runtime.Serialization.Json;
using RestDataContracts;
using Newtonsoft.Json;
using System.ServiceModel.Configuration;
using System.Data.SqlClient;
using System.Dynamic;
using OsnSocket;
using System.Xml.XPath;
using System.Net.Http.Json;

namespace LORVETRO.IPOBL
{
    public partial class IPORestAPIValidation
    {
        private string strJSessionId = string.Empty;
        private string strJKey = string.Empty;
        private string strUserID = string.Empty;
        private string strGroupID = string.Empty;
        private string strUCCClientId = string.Empty;
        private string strUCCGroupId = string.Empty;
        private string strProductCode = string.Empty;



    }
}
