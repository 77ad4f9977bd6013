/*
 * Reads and writes the settings database named by the GoogleDrive connection string, opening a new
 * connection on each call, and builds OLE DB connections to Access files. Encrypt and Decrypt use
 * a fixed key and no IV, so the same plaintext always yields the same Base64 text. GetRegistry
 * depends on that: it finds the organisation row by encrypting its key and description and
 * comparing them in SQL. Harness writes that row in the same way.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;

namespace OnlineBackUpE.Class
{
    //Settings (GoogleDrive) database access and Registry encryption
    public class DButil
    {
        /// <summary>
        /// MD5 yields 16 bytes, a length TripleDES accepts as a key. The key is computed once per
        /// process.
        /// </summary>
        private static readonly byte[] CipherKey = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes("OnlineBackUpE"));

        private string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["GoogleDrive"].ConnectionString; }
        }

        /// <summary>
        /// Returns an already opened connection that the caller owns and must dispose.
        /// </summary>
        public SqlConnection getConnection()
        {
            SqlConnection con = new SqlConnection(ConnectionString);
            con.Open();
            return con;
        }

        //The reader keeps its own connection open
        public SqlDataReader SelectQry(string qry)
        {
            SqlCommand cmd = new SqlCommand(qry, getConnection());
            // Closing the reader is what closes the connection that getConnection opened.
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        public DataTable gettable(string qry)
        {
            DataTable dt = new DataTable();
            using (SqlConnection con = getConnection())
            {
                new SqlDataAdapter(qry, con).Fill(dt);
            }
            return dt;
        }

        public int UpdateQry(string qry)
        {
            using (SqlConnection con = getConnection())
            {
                // Returns the affected row count. Returning inside the using block still disposes
                // the connection.
                return new SqlCommand(qry, con).ExecuteNonQuery();
            }
        }

        public int InsertQry(string qry)
        {
            // Runs any statement, exactly as UpdateQry does.
            return UpdateQry(qry);
        }

        public string Encrypt(string text)
        {
            using (ICryptoTransform transform = CreateCipher().CreateEncryptor())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                // PKCS7 pads to 8-byte blocks. For example, "ORG_ID" is 6 UTF-8 bytes, which pad
                // to one 8-byte block and then 12 Base64 characters.
                return Convert.ToBase64String(transform.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public string Decrypt(string text)
        {
            using (ICryptoTransform transform = CreateCipher().CreateDecryptor())
            {
                // Text that is not valid Base64 throws FormatException here.
                byte[] bytes = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        private static TripleDES CreateCipher()
        {
            TripleDES cipher = TripleDES.Create();
            cipher.Key = CipherKey;
            // In ECB mode each block is ciphered independently with no IV, so the output depends
            // only on the key and the plaintext.
            cipher.Mode = CipherMode.ECB;
            cipher.Padding = PaddingMode.PKCS7;
            return cipher;
        }

        //MS Access database of the school module
        public OleDbConnection setConnection(string path)
        {
            // The connection is returned unopened, and the caller opens it.
            return new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path);
        }

        //The organisation is registered when its encrypted ORG_ID row holds a value
        public string GetRegistry()
        {
            using (SqlConnection con = getConnection())
            {
                SqlCommand cmd = new SqlCommand("SELECT SValue FROM Registry WHERE SKey = @SKey AND Description = @Description", con);
                cmd.Parameters.AddWithValue("@SKey", Encrypt("ORG_ID"));
                cmd.Parameters.AddWithValue("@Description", Encrypt("ORGANISATION_ID"));
                object value = cmd.ExecuteScalar();
                // No row gives null. A NULL SValue comes back as DBNull, whose ToString is "", so
                // it also gives "Failed", as does a blank value.
                return value == null || value.ToString().Trim() == "" ? "Failed" : "Success";
            }
        }
    }
}
