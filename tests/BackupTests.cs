/*
 * Runs frmGoogleUpload.process() against databases that Harness rebuilds, then checks the .bak and
 * .Zip files and the monthly, weekly and online flags it leaves. Each test resets the settings
 * first because every test shares the same databases.
 */
using System;
using System.IO;
using Xunit;

namespace OnlineBackUpE.Tests
{
    public class BackupTests
    {
        [Fact]
        public void EachSqlServerModuleLeavesItsZips()
        {
            Harness.Settings();
            Harness.ModuleDatabases();
            // Module ids 1 to 7 get the folders "M1" to "M7". The local file names checked below
            // do not include these folders.
            for (int moduleId = 1; moduleId <= 7; moduleId++)
            {
                Harness.Module(moduleId, "M" + moduleId);
            }
            frmGoogleUpload form = new frmGoogleUpload();

            form.process().Wait();

            // Each register or company database is paired with the newest year row that
            // ModuleDatabases inserts, for example ACME2627 rather than ACME2526.
            string[] expected = { "Register", "SCHOOL2627", "ACME", "ACME2627", "SHOP", "SHOP2627", "College", "Library", "SALARY", "PRIVATECOLLEGEREGISTER", "PVT2627" };
            foreach (string name in expected)
            {
                Assert.True(File.Exists(form.BakFolder + "\\" + name + ".bak"), name + ".bak");
                Assert.True(File.Exists(form.ZipBackUp + "\\" + name + ".Zip"), name + ".Zip");
            }
            // An equal count means no zip beyond the expected ones was written.
            Assert.Equal(expected.Length, Directory.GetFiles(".", form.ZipBackUp + "\\*.Zip").Length);
        }

        [Fact]
        public void MonthlyAndWeeklyAreDueUntilRecorded()
        {
            Harness.Settings();
            frmGoogleUpload form = new frmGoogleUpload();

            form.process().Wait();
            // Fresh settings hold no MonthlyBackUp or WeeklyBackUp rows, so both periods are
            // expected to be due.
            Assert.True(form.MonthlyStatus);
            Assert.True(form.WeeklyStatus);

            DateTime today = DateTime.Today;
            // Records the current year, month and week of the month, so the second run expects
            // neither period to be due.
            Harness.Sql("GoogleDrive", "INSERT INTO MonthlyBackUp VALUES (" + today.Year + ", " + today.Month + "); INSERT INTO WeeklyBackUp VALUES ("
                + frmGoogleUpload.GetWeekOfMonth(today) + ", " + today.Year + ", " + today.Month + ");");
            form.process().Wait();
            Assert.False(form.MonthlyStatus);
            Assert.False(form.WeeklyStatus);
        }

        [Fact]
        public void InactiveModuleIsSkippedAndOfflineStatusOnlyZips()
        {
            // Module 4 is inactive and module 5 is active. With online status "N", the bucket is
            // expected to stay empty.
            Harness.Settings(onlineBackupStatus: "N");
            Harness.Module(4, "College", "N");
            Harness.Module(5, "Library");
            Harness.EmptyBucket();
            frmGoogleUpload form = new frmGoogleUpload();

            form.process().Wait();

            Assert.False(form.OnlineBackupStatus);
            Assert.False(File.Exists(form.ZipBackUp + "\\College.Zip"));
            Assert.True(File.Exists(form.ZipBackUp + "\\Library.Zip"));
            Assert.Empty(Harness.Keys());
        }

        [Fact]
        public void AccessModuleFailureIsLogged()
        {
            Harness.Settings();
            // A folder that does not exist makes the Access backup of module 1 fail.
            Harness.Module(1, "School", dbPath: "NoSuchFolder");
            frmGoogleUpload form = new frmGoogleUpload();

            string logged = Harness.Logged(() => form.process().Wait());

            Assert.Contains("Error in Access BackUp : ", logged);
        }
    }
}
