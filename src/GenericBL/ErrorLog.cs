using System;
using System.IO;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Writes the error log: one file a day in the folder that the setting ERROR_LOG_PATH names
    /// </summary>
    public static class ErrorLog
    {
        private static readonly object objLock = new object();

        #region "Public Methods"
        /// <summary>Appends a line (time, file, method, message) to the log of the day</summary>
        public static void WriteLog(string strFileName, string strMethodName, string strMessage)
        {
            try
            {
                string strFolder = GenericConfigManager.ERROR_LOG_PATH;
                Directory.CreateDirectory(strFolder);
                string strLine = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + " | " + strFileName + " | " + strMethodName + " | " + strMessage + Environment.NewLine;
                lock (objLock)
                    File.AppendAllText(Path.Combine(strFolder, "ErrorLog_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), strLine);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>Logs an exception: its whole text with the stack trace when bStackTraceStatus, else its message</summary>
        public static void WriteLog(string strFileName, string strMethodName, bool bStackTraceStatus, Exception ex)
        {
            WriteLog(strFileName, strMethodName, bStackTraceStatus ? ex.ToString() : ex.Message);
        }
        #endregion
    }
}
