using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.UserBL
{
    /// <summary>
    /// The trading member (or the member of a group) whose name, address and contacts the TRS shows
    /// </summary>
    public class Member
    {
        #region "Member Variables"
        private string strConnection;
        /// <summary>The first address line (callers test the field and read Address1)</summary>
        public string strAddress1 = string.Empty;
        #endregion

        #region "Properties"
        /// <summary>The member's name</summary>
        public string MemberName { get; private set; }
        /// <summary>The member's syndicate code</summary>
        public string SyndicateCode { get; private set; }
        /// <summary>The first address line</summary>
        public string Address1 { get { return strAddress1; } }
        /// <summary>The second address line</summary>
        public string Address2 { get; private set; }
        /// <summary>The third address line</summary>
        public string Address3 { get; private set; }
        /// <summary>The first phone number</summary>
        public string PhoneNo1 { get; private set; }
        /// <summary>The second phone number</summary>
        public string PhoneNo2 { get; private set; }
        /// <summary>The fax number</summary>
        public string FaxNo1 { get; private set; }
        /// <summary>The e-mail address</summary>
        public string EmailID { get; private set; }
        #endregion

        /// <summary>A member not yet loaded, read from the WebAdmin database given</summary>
        public Member(string strConnString)
        {
            strConnection = strConnString;
            MemberName = SyndicateCode = Address2 = Address3 = PhoneNo1 = PhoneNo2 = FaxNo1 = EmailID = string.Empty;
        }

        /// <summary>
        /// Loads the member of the group ("" = the trading member); false when there is none
        /// </summary>
        public bool GetMember(string strGroupId)
        {
            try
            {
                Database dbConnect = DatabaseFactory.CreateDatabase(strConnection, true);
                DataTable dtMember = dbConnect.ExecuteDataSet("stp_WAGetMemberDetails", strGroupId).Tables[0];
                if (dtMember.Rows.Count == 0)
                    return false;
                DataRow dr = dtMember.Rows[0];
                MemberName = dr["sMemberName"].ToString();
                SyndicateCode = dr["sSyndicateCode"].ToString();
                strAddress1 = dr["sAddress1"].ToString();
                Address2 = dr["sAddress2"].ToString();
                Address3 = dr["sAddress3"].ToString();
                PhoneNo1 = dr["sPhoneNo1"].ToString();
                PhoneNo2 = dr["sPhoneNo2"].ToString();
                FaxNo1 = dr["sFaxNo1"].ToString();
                EmailID = dr["sEmailID"].ToString();
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("Member.cs", "GetMember", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return false;
            }
        }
    }
}
