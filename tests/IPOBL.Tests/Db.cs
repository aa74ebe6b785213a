using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using MySqlConnector;

namespace LORVETRO.IPOBL.Tests
{
    /// <summary>
    /// Data that no job of this layer makes, written straight into the test database, and reads of what the jobs stored
    /// </summary>
    internal static class Db
    {
        /// <summary>
        /// A new Guid per run keeps files of parallel or earlier runs apart.
        /// </summary>
        private static readonly string strTempFolder = Path.Combine(Path.GetTempPath(), "ipobl_tests", Guid.NewGuid().ToString("N"));

        public static string Connection { get { return GenericConfigManager.IPO_CONN_STRING; } }

        public static void Execute(string strSql)
        {
            using (MySqlConnection conn = new MySqlConnection(Connection))
            {
                conn.Open();
                // Execute may carry several statements separated by ";". AddClient and the tests
                // rely on this.
                new MySqlCommand(strSql, conn).ExecuteNonQuery();
            }
        }

        public static object Scalar(string strSql)
        {
            using (MySqlConnection conn = new MySqlConnection(Connection))
            {
                conn.Open();
                return new MySqlCommand(strSql, conn).ExecuteScalar();
            }
        }

        public static DataTable Query(string strSql)
        {
            DataTable dt = new DataTable();
            using (MySqlConnection conn = new MySqlConnection(Connection))
                new MySqlDataAdapter(strSql, conn).Fill(dt);
            return dt;
        }

        /// <summary>
        /// A registered client (type IND, IPO product allowed; last name its id unless arrMore gives sLName) with its default demat account
        /// and, unless lPaise is 0, that many paise on the IPO product (7) of the PowerGate ledger; arrMore gives further client columns
        /// as "column=SQL literal"
        /// </summary>
        public static void AddClient(string strClientId, string strGroupId, string strFirstName, string strPAN, string strDPId, string strBeneficiaryId,
            long lPaise, params string[] arrMore)
        {
            // The split is on the first "=" only, so an SQL literal may itself hold "=".
            string[][] arrColumns = arrMore.Select(s => s.Split(new[] { '=' }, 2)).ToArray();
            if (!arrColumns.Any(a => a[0] == "sLName"))
                arrColumns = arrColumns.Concat(new[] { new[] { "sLName", "'" + strClientId + "'" } }).ToArray();
            // Client type IND and nProductAllowed 4 are fixed. The demat row takes the new
            // nWAUserId through SELECT, matched on client and group together.
            Execute("INSERT INTO tblWAClientMaster (sLoginUserId, sLoginGroupId, sFName, sPAN, sClientTypeCode, nProductAllowed"
                + string.Concat(arrColumns.Select(a => ", " + a[0])) + $") VALUES ('{strClientId}', '{strGroupId}', '{strFirstName}', '{strPAN}', 'IND', 4"
                + string.Concat(arrColumns.Select(a => ", " + a[1])) + ");"
                + $"INSERT INTO tblWAClientDPDetails SELECT nWAUserId, '{strDPId}', '{strBeneficiaryId}', 1, 'NSDL DP' FROM tblWAClientMaster"
                + $" WHERE sLoginUserId = '{strClientId}' AND sLoginGroupId = '{strGroupId}'");
            Deposit(strClientId, strGroupId, 7, lPaise);
        }

        /// <summary>Puts paise on a product of the client on the PowerGate ledger</summary>
        public static void Deposit(string strClientId, string strGroupId, int nProduct, long lPaise)
        {
            // A zero amount adds no ledger row at all.
            if (lPaise != 0)
                Execute("INSERT INTO tblPGTransaction (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTxnType)"
                    + $" VALUES ('DEP', '{strClientId}', '{strGroupId}', {nProduct}, {lPaise}, 'DEP')");
        }

        /// <summary>A contact as the client record keeps it: GZip-compressed, as an SQL literal (NULL when empty)</summary>
        public static string Packed(string strText)
        {
            // Empty text becomes NULL, not a compressed empty stream.
            if (strText.Length == 0)
                return "NULL";
            using (MemoryStream ms = new MemoryStream())
            {
                // The GZip stream must be disposed before ms.ToArray() so its footer is written,
                // or the stored bytes would be a cut-off stream.
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
                {
                    byte[] arrText = Encoding.UTF8.GetBytes(strText);
                    gz.Write(arrText, 0, arrText.Length);
                }
                // BitConverter joins the bytes with dashes, so they are removed to leave the hex
                // digits of a MySQL X'...' literal.
                return "X'" + BitConverter.ToString(ms.ToArray()).Replace("-", "") + "'";
            }
        }

        /// <summary>A back-office user (inserted once)</summary>
        public static AdminUser Admin(string strAdminId)
        {
            // INSERT IGNORE lets several tests and uploads share one admin id.
            Execute("INSERT IGNORE INTO tblWAAdminUser (sAdminUserId) VALUES ('" + strAdminId + "')");
            return new AdminUser(strAdminId);
        }

        /// <summary>An uploaded file as the caller parses it: the columns named, the fields of a row separated by cSeparator, short rows padded</summary>
        public static DataTable File(string[] arrColumns, char cSeparator, params string[] arrRows)
        {
            DataTable dt = new DataTable();
            foreach (string strColumn in arrColumns)
                dt.Columns.Add(strColumn);
            foreach (string strRow in arrRows)
            {
                // Fields beyond the named columns are dropped and missing ones become empty
                // strings. A trailing separator gives an empty last field.
                string[] arrFields = strRow.Split(cSeparator);
                dt.Rows.Add(arrColumns.Select((c, i) => (object)(i < arrFields.Length ? arrFields[i] : string.Empty)).ToArray());
            }
            return dt;
        }

        /// <summary>An uploaded file of nColumns unnamed columns (C0, C1, ...)</summary>
        public static DataTable File(int nColumns, char cSeparator, params string[] arrRows)
        {
            return File(Enumerable.Range(0, nColumns).Select(i => "C" + i).ToArray(), cSeparator, arrRows);
        }

        /// <summary>A path for a file that a job writes, in a folder of this run only</summary>
        public static string TempFile(string strName)
        {
            Directory.CreateDirectory(strTempFolder);
            return Path.Combine(strTempFolder, strName);
        }
    }
}
