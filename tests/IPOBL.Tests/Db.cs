using LORVETRO.GenericBL;
using MySqlConnector;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// Data that no job of this layer makes, written straight into the test database
    /// </summary>
    internal static class Db
    {
        public static string Connection { get { return GenericConfigManager.IPO_CONN_STRING; } }

        public static void Execute(string strSql)
        {
            using (MySqlConnection conn = new MySqlConnection(Connection))
            {
                conn.Open();
                new MySqlCommand(strSql, conn).ExecuteNonQuery();
            }
        }
    }
}
