// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data.Database (Enterprise Library is not served by NuGet).
// Runs stored procedures on MySqlConnector: the procedure's parameters are derived from the server and the
// caller's values are assigned by position; trailing parameters that the caller leaves out go as NULL,
// as SQL Server's NULL defaults would.
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>A database reached through one connection string, whose stored procedures it runs</summary>
    public class Database
    {
        private static readonly ConcurrentDictionary<string, MySqlParameter[]> dictParameters = new ConcurrentDictionary<string, MySqlParameter[]>();
        private readonly string strConnection;

        /// <summary>The database of the connection string</summary>
        public Database(string strConnectionString)
        {
            strConnection = strConnectionString;
        }

        /// <summary>A command of the procedure with the values given assigned to its parameters in order; the rest NULL</summary>
        public DbCommand GetStoredProcCommand(string strProcedure, params object[] objValues)
        {
            MySqlCommand cmd = new MySqlCommand(strProcedure) { CommandType = CommandType.StoredProcedure };
            MySqlParameter[] arrParameters = dictParameters.GetOrAdd(strConnection + "|" + strProcedure, DeriveParameters);
            objValues = objValues ?? new object[] { null };
            if (objValues.Length > arrParameters.Length)
                throw new ArgumentException(strProcedure + " takes " + arrParameters.Length + " parameters, " + objValues.Length + " given");
            for (int i = 0; i < arrParameters.Length; i++)
            {
                MySqlParameter objParam = (MySqlParameter)((ICloneable)arrParameters[i]).Clone();
                objParam.Value = i < objValues.Length && objValues[i] != null ? objValues[i] : DBNull.Value;
                cmd.Parameters.Add(objParam);
            }
            return cmd;
        }

        /// <summary>Runs the procedure with the values given; its result sets in order</summary>
        public DataSet ExecuteDataSet(string strProcedure, params object[] objValues)
        {
            return ExecuteDataSet(GetStoredProcCommand(strProcedure, objValues));
        }

        /// <summary>Runs the command; its result sets in order</summary>
        public DataSet ExecuteDataSet(DbCommand cmd)
        {
            DataSet ds = new DataSet();
            Run((MySqlCommand)cmd, c => new MySqlDataAdapter(c).Fill(ds));
            return ds;
        }

        /// <summary>Runs the procedure with the values given; the first column of its first row</summary>
        public object ExecuteScalar(string strProcedure, params object[] objValues)
        {
            object objResult = null;
            Run((MySqlCommand)GetStoredProcCommand(strProcedure, objValues), c => objResult = c.ExecuteScalar());
            return objResult;
        }

        /// <summary>Runs the procedure with the values given; the rows it changed</summary>
        public int ExecuteNonQuery(string strProcedure, params object[] objValues)
        {
            int nRows = 0;
            Run((MySqlCommand)GetStoredProcCommand(strProcedure, objValues), c => nRows = c.ExecuteNonQuery());
            return nRows;
        }

        private void Run(MySqlCommand cmd, Action<MySqlCommand> action)
        {
            using (MySqlConnection conn = new MySqlConnection(strConnection))
            {
                conn.Open();
                cmd.Connection = conn;
                action(cmd);
            }
        }

        private MySqlParameter[] DeriveParameters(string strKey)
        {
            using (MySqlConnection conn = new MySqlConnection(strConnection))
            using (MySqlCommand cmd = new MySqlCommand(strKey.Substring(strKey.LastIndexOf('|') + 1), conn) { CommandType = CommandType.StoredProcedure })
            {
                conn.Open();
                MySqlCommandBuilder.DeriveParameters(cmd);
                MySqlParameter[] arrParameters = new MySqlParameter[cmd.Parameters.Count];
                cmd.Parameters.CopyTo(arrParameters, 0);
                cmd.Parameters.Clear();
                return arrParameters;
            }
        }
    }
}
