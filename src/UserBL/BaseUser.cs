namespace LORVETRO.UserBL
{
    /// <summary>
    /// What every user of the back office has: its login id and its settings
    /// </summary>
    public class BaseUser
    {
        #region "Properties"
        public string UserId { get; protected set; }
        public UserInfo UserInfo { get; protected set; }
        #endregion
    }
}
