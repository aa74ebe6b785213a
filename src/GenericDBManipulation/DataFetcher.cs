using System;
using System.Data;
using MySqlConnector;

namespace LORVETRO.GenericDBManipulation
{
    /// <summary>
    /// Runs SQL text on one connection of the back office's database and hands back its rows
    /// </summary>
    public class DataFetcher
    {
        #region "Declarations"
        private readonly MySqlConnection objConnection;
        #endregion

        #region "Constructor"
        /// <summary>
        /// Opens the connection that the later calls use
        /// </summary>
        public DataFetcher(string strConnectionString)
        {
            objConnection = new MySqlConnection(strConnectionString);
            objConnection.Open();
        }
        #endregion

        #region "Properties"
        /// <summary>True while the connection is open</summary>
        public bool IsConnected { get { return objConnection.State == ConnectionState.Open; } }
        #endregion

        #region "Public Methods"
        /// <summary>
        /// Runs the SQL text and returns its first result set; on an error iErrNo is -1 and strErrMsg holds the error.
        /// nTimeOut is the command time-out in seconds (0: the default).
        /// </summary>
        public DataTable ExecuteTable(string strSQL, ref int iErrNo, ref string strErrMsg, int nTimeOut)
        {
            DataTable dtResult = new DataTable();
            try
            {
                MySqlCommand objCommand = new MySqlCommand(strSQL, objConnection);
                if (nTimeOut > 0) objCommand.CommandTimeout = nTimeOut;
                new MySqlDataAdapter(objCommand).Fill(dtResult);
                iErrNo = 0;
            }
            catch (Exception ex)
            {
                iErrNo = -1;
                strErrMsg = ex.Message;
            }
            return dtResult;
        }

        /// <summary>
        /// Closes the connection
        /// </summary>
        public void CloseConnection()
        {
            objConnection.Close();
        }
        #endregion
    }
}
