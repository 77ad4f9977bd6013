/*
 * Gives the tests shared helpers. SQL goes through ClsDataBaseFunctions to one local server, and
 * settings and module rows go into the GoogleDrive database. Other helpers capture what the log
 * gains during an action, list and clear the S3 bucket, and reach the form's private members by
 * reflection. Run hosts the form in its own message loop, where a timer dismisses message boxes
 * and then closes the form. Parallel runs are turned off because every test shares the same
 * databases, bucket and log file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Windows.Forms;
using Amazon.S3;
using Amazon.S3.Model;
using OnlineBackUpE.Class;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OnlineBackUpE.Tests
{
    //Test data through the SQL Server stand-in, and the form driven as the program drives it
    public static class Harness
    {
        /// <summary>
        /// In the host,port form, SQL Server connects on port 11433.
        /// </summary>
        public const string Server = "127.0.0.1,11433";

        public static void Sql(string database, string sql)
        {
            // The reader is closed at once. Closing it closes its connection, and statements that
            // return no rows still run.
            new ClsDataBaseFunctions().SelectQry(sql, Server, database).Close();
        }

        //A registered organisation (id 1001) with its settings; modules are added by each test
        public static void Settings(string liveServer = "TRUE", bool registered = true, string onlineBackupStatus = "N")
        {
            DButil util = new DButil();
            // All six tables are dropped before Schema.sql, read from the working directory,
            // recreates them, so no test sees another test's rows.
            Sql("GoogleDrive", "DROP TABLE IF EXISTS Registry; DROP TABLE IF EXISTS DriveSettings; DROP TABLE IF EXISTS Modules; DROP TABLE IF EXISTS ModuleSettings; DROP TABLE IF EXISTS MonthlyBackUp; DROP TABLE IF EXISTS WeeklyBackUp;");
            Sql("GoogleDrive", File.ReadAllText("Schema.sql"));
            // StartTests asserts the folder "Backup" and the times "02:00" and "14:00".
            // LIVE_SERVER is stored unencrypted.
            Sql("GoogleDrive", "INSERT INTO Registry VALUES ('LIVE_SERVER', '" + liveServer + "', ''); INSERT INTO Registry VALUES ('URL', '127.0.0.1:18080', 'URL');"
                + "INSERT INTO DriveSettings VALUES (1, 'Backup', 7, 12, 4, '02:00', '14:00', '" + onlineBackupStatus + "', NULL);");
            if (registered)
            {
                // Because Encrypt is deterministic, these values equal the ones GetRegistry and
                // FormWithOrgId send. The org id 1001 later heads the S3 keys.
                Sql("GoogleDrive", "INSERT INTO Registry VALUES ('" + util.Encrypt("ORG_ID") + "', '" + util.Encrypt("1001") + "', '" + util.Encrypt("ORGANISATION_ID") + "')");
            }
        }

        public static void Module(int moduleId, string driveFolder, string activeStatus = "Y", string dbPath = "")
        {
            // moduleId fills both of the first two columns. The module's server is this same
            // server, so its backups run there.
            Sql("GoogleDrive", "INSERT INTO ModuleSettings VALUES (" + moduleId + ", " + moduleId + ", '" + driveFolder + "', '" + dbPath + "', '" + Server + "', '" + activeStatus + "', 1)");
        }

        //What the program logs while the action runs
        public static string Logged(Action action)
        {
            // "/" in the culture's short date is replaced by "_" so the date can form a file name.
            string log = AppDomain.CurrentDomain.BaseDirectory + "\\Logs\\ServiceLog_" + DateTime.Now.Date.ToShortDateString().Replace('/', '_') + ".txt";
            long length = File.Exists(log) ? new FileInfo(log).Length : 0;
            action();
            // Returns only the text added during the action. The whole file is returned when it
            // did not exist before, and ReadAllText throws if the file still does not exist.
            return File.ReadAllText(log).Substring((int)length);
        }

        //The tables and rows that the modules' queries read: School 2026-2027, Accounts company ACME, Store company SHOP, Private College PVT2627
        public static void ModuleDatabases()
        {
            Sql("Register", "DROP TABLE IF EXISTS AcademicYear; CREATE TABLE AcademicYear (AcademicYearID INT, Description NVARCHAR(20)); INSERT INTO AcademicYear VALUES (1, '2025-2026'), (2, '2026-2027');");
            // The type 'A' marks the accounts company and 'STORE' the store company.
            Sql("COMPANY", "DROP TABLE IF EXISTS Company; CREATE TABLE Company (DatabaseName NVARCHAR(50), CompanyType NVARCHAR(10), Name NVARCHAR(50)); INSERT INTO Company VALUES ('ACME', 'A', 'Acme Ltd'), ('SHOP', 'STORE', 'Shop');");
            Sql("ACME", "DROP TABLE IF EXISTS FinancialYear; CREATE TABLE FinancialYear (DatabaseID INT, DatabaseName NVARCHAR(50)); INSERT INTO FinancialYear VALUES (1, 'ACME2526'), (2, 'ACME2627');");
            Sql("ACME2627", "SELECT 1");
            Sql("SHOP", "DROP TABLE IF EXISTS FinancialYear; CREATE TABLE FinancialYear (DatabaseID INT, DatabaseName NVARCHAR(50)); INSERT INTO FinancialYear VALUES (1, 'SHOP2627');");
            Sql("SHOP2627", "SELECT 1");
            Sql("PRIVATECOLLEGEREGISTER", "DROP TABLE IF EXISTS AcademicYear; CREATE TABLE AcademicYear (AcademicYearID INT, DBName NVARCHAR(50)); INSERT INTO AcademicYear VALUES (1, 'PVT2526'), (2, 'PVT2627');");
        }

        //As getWebStatus's online branch sets it
        public static frmGoogleUpload FormWithOrgId()
        {
            frmGoogleUpload form = new frmGoogleUpload();
            DButil util = new DButil();
            // Calls the form's private getRegistry with the encrypted key and description, then
            // decrypts what it returns into org_id, which is "1001" after Settings.
            string registry = (string)typeof(frmGoogleUpload).GetMethod("getRegistry", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { util.Encrypt("ORG_ID"), util.Encrypt("ORGANISATION_ID") });
            typeof(frmGoogleUpload).GetField("org_id", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, util.Decrypt(registry));
            return form;
        }

        /// <summary>
        /// Created once when Harness is first used. Its bucket comes from the same setting as the
        /// form's, but the clsAWS_S3 instance is separate.
        /// </summary>
        public static readonly AmazonS3Client S3 = new clsAWS_S3().getS3Client();
        public static readonly string Bucket = ConfigurationManager.AppSettings["AWSBucketName"];

        public static List<string> Keys()
        {
            // Lists one page and sorts the keys so tests can compare them with fixed arrays.
            return S3.ListObjectsV2(new ListObjectsV2Request { BucketName = Bucket }).S3Objects.Select(o => o.Key).OrderBy(k => k).ToList();
        }

        public static void EmptyBucket()
        {
            foreach (string key in Keys())
            {
                S3.DeleteObject(Bucket, key);
            }
        }

        public static object Field(object target, string name)
        {
            // Looks only for non-public instance fields declared on the target's own type.
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        //Runs the form as Program does; closes each MessageBox (its text is returned) and, once loaded, the form after onLoaded
        public static List<string> Run(frmGoogleUpload form, Action onLoaded)
        {
            List<string> messages = new List<string>();
            // A Windows Forms Timer ticks on the UI thread, including while a modal message box
            // runs its own loop, which lets it close that box.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms)
                {
                    // Matches the runtime's message box form by type name and reads its private
                    // text field. Returning after one box leaves any later box to the next tick.
                    if (open.GetType().Name == "MessageBoxForm")
                    {
                        messages.Add((string)Field(open, "msgbox_text"));
                        open.Close();
                        return;
                    }
                }
                // With no box open, the tick runs onLoaded, stops the timer and closes the form,
                // which ends Application.Run.
                timer.Stop();
                onLoaded();
                form.Close();
            };
            timer.Start();
            Application.Run(form);
            timer.Dispose();
            return messages;
        }
    }
}
