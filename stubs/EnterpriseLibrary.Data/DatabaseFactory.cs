// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory (Enterprise Library is not served by NuGet).
// CreateDatabase(name) looks the name up in connectionStrings and otherwise takes it as a connection string;
// CreateDatabase(connection, true) takes the argument as a connection string.
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>Makes the Database of a connection</summary>
    public static class DatabaseFactory
    {
        /// <summary>The database of the connection string of that name, else of the text as a connection string</summary>
        public static Database CreateDatabase(string strName)
        {
            ConnectionStringSettings objSetting = ConfigurationManager.ConnectionStrings[strName];
            return new Database(objSetting != null ? objSetting.ConnectionString : strName);
        }

        /// <summary>The database of the text as a connection string (bIsConnectionString true), else as CreateDatabase(name)</summary>
        public static Database CreateDatabase(string strConnection, bool bIsConnectionString)
        {
            return bIsConnectionString ? new Database(strConnection) : CreateDatabase(strConnection);
        }
    }
}
