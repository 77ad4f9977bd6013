/*
 * Builds SQL Server connections that keep the login and options of the GoogleDrive connection
 * string in App.config but point at another server and database, then backs up, reads tables from
 * or opens readers on those databases. Backup and gettable use the stored ConnectionString, so
 * getSqlConnection must run first. SelectQry takes its own server and database and ignores the
 * stored string.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace OnlineBackUpE.Class
{
    //SQL Server databases of the modules, on the settings database's login
    public class ClsDataBaseFunctions
    {
        /// <summary>
        /// Empty until getSqlConnection sets it.
        /// </summary>
        private string ConnectionString = "";

        private static string GetConnectionString(string server, string database)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["GoogleDrive"].ConnectionString);
            builder.DataSource = server;
            builder.InitialCatalog = database;
            return builder.ConnectionString;
        }

        public void getSqlConnection(string server, string database)
        {
            ConnectionString = GetConnectionString(server, database);
        }

        public void Backup(string folder, string database)
        {
            using (SqlConnection con = new SqlConnection(ConnectionString))
            {
                con.Open();
                // BACKUP DATABASE accepts variables for both the database name and the disk path,
                // so neither value is pasted into the statement. The server process writes the
                // file, so the path is resolved on the server's machine.
                SqlCommand cmd = new SqlCommand("BACKUP DATABASE @Database TO DISK = @Path", con);
                cmd.Parameters.AddWithValue("@Database", database);
                // For example, folder "C:\Bak" and database "ACME" give "C:\Bak\ACME.bak".
                cmd.Parameters.AddWithValue("@Path", folder + "\\" + database + ".bak");
                cmd.ExecuteNonQuery();
            }
        }

        //null when the query fails
        public DataTable gettable(string qry)
        {
            try
            {
                DataTable dt = new DataTable();
                using (SqlConnection con = new SqlConnection(ConnectionString))
                {
                    // Fill opens a closed connection itself and closes it afterwards, so no Open
                    // call is needed.
                    new SqlDataAdapter(qry, con).Fill(dt);
                }
                return dt;
            }
            catch (Exception)
            {
                // Any exception lands here, including one from an unset connection string, so
                // callers must test for null.
                return null;
            }
        }

        //The reader keeps its own connection open
        public SqlDataReader SelectQry(string qry, string server, string database)
        {
            SqlConnection con = new SqlConnection(GetConnectionString(server, database));
            con.Open();
            // With CloseConnection, closing the reader also closes the connection, and the caller
            // must close it, as Harness.Sql does.
            return new SqlCommand(qry, con).ExecuteReader(CommandBehavior.CloseConnection);
        }
    }
}
