namespace LORVETRO.UserBL
{
    /// <summary>
    /// What every user of the back office has: its login id and its settings
    /// </summary>
    public class BaseUser
    {
        #region "Properties"
        /// <summary>The login id</summary>
        public string UserId { get; protected set; }
        /// <summary>The session data and database connections of the user</summary>
        public UserInfo UserInfo { get; protected set; }
        #endregion
    }
}
