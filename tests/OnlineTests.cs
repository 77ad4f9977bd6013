/*
 * Runs uploads with the organisation id set through Harness.FormWithOrgId and checks the S3 keys
 * and log text they leave. The tests cover daily uploads and monthly and weekly uploads once per
 * period, the NetworkError resend, previous-year copies, and an AMC refusal that stops the
 * program.
 */
using System;
using System.IO;
using Xunit;

namespace OnlineBackUpE.Tests
{
    public class OnlineTests
    {
        [Fact]
        public void ProcessUploadsDailyAndMonthlyWeeklyOncePerPeriod()
        {
            Harness.Settings(onlineBackupStatus: "Y");
            Harness.Module(6, "Payroll");
            Harness.EmptyBucket();
            frmGoogleUpload form = Harness.FormWithOrgId();

            string logged = Harness.Logged(() => form.process().Wait());

            // With no period recorded, the first run is expected to send the daily copy plus the
            // monthly and weekly ones under "<org>/<folder><period>/".
            Assert.Equal(new[] { "1001/PayrollDaily/SALARY.Zip", "1001/PayrollMonthly/SALARY.Zip", "1001/PayrollWeekly/SALARY.Zip" }, Harness.Keys());
            // The expected log line carries the org id and today's date as ddMMyyyy.
            Assert.Contains("{\"OrgId\": \"1001\", \"date\": \"" + DateTime.Now.ToString("ddMMyyyy") + "\"}", logged);

            Harness.EmptyBucket();
            // Both periods are now recorded, so only the daily key is expected.
            form.process().Wait();

            Assert.Equal(new[] { "1001/PayrollDaily/SALARY.Zip" }, Harness.Keys());
        }

        [Fact]
        public void FailureUploadSendsNetworkErrorZipsAndKeepsThemWhenS3Fails()
        {
            Harness.Settings();
            Harness.Module(6, "Payroll");
            Harness.EmptyBucket();
            frmGoogleUpload form = Harness.FormWithOrgId();
            // The form runs once before any file is placed in NetworkError.
            form.process().Wait();
            string folder = form.BakUpFolder + "\\NetworkError";
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + "/Old.Zip", "zip");

            form.CheckFailureUpload();

            Assert.Equal(new[] { "1001/NetworkError/Old.Zip" }, Harness.Keys());
            // A zip that was sent is expected to be removed locally.
            Assert.Empty(Directory.GetFiles(folder));

            File.WriteAllText(folder + "/Old.Zip", "zip");
            object s3 = Harness.Field(form, "clsAmazonS3");
            // Pointing the form's own clsAWS_S3 at a bucket that does not exist makes PutObject
            // throw, so the zip is expected to stay.
            s3.GetType().GetField("bucketName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(s3, "no-such-bucket");

            form.CheckFailureUpload();

            Assert.Single(Directory.GetFiles(folder));
        }

        [Fact]
        public void PreviousYearZipIsKept()
        {
            Harness.Settings();
            Harness.ModuleDatabases();
            Harness.Module(1, "School");
            Harness.Module(2, "Accounts");
            Harness.EmptyBucket();
            // Settings leaves online status at "N", so the expected keys add only the two
            // PreviousYear copies, and both originals stay.
            Harness.S3.PutObject(new Amazon.S3.Model.PutObjectRequest { BucketName = Harness.Bucket, Key = "1001/SchoolDaily/SCHOOL2526.Zip", ContentBody = "zip" });
            Harness.S3.PutObject(new Amazon.S3.Model.PutObjectRequest { BucketName = Harness.Bucket, Key = "1001/AccountsDaily/ACME2526.Zip", ContentBody = "zip" });

            Harness.FormWithOrgId().process().Wait();

            Assert.Equal(new[] { "1001/AccountsDaily/ACME2526.Zip", "1001/PreviousYear/ACME2526.Zip", "1001/PreviousYear/SCHOOL2526.Zip", "1001/SchoolDaily/SCHOOL2526.Zip" }, Harness.Keys());
        }

        [Fact]
        public void AmcRefusalStopsTheProgram()
        {
            // LIVE_SERVER "FALSE" is the case this test expects to refuse the backup.
            Harness.Settings(liveServer: "FALSE");
            Harness.Module(6, "Payroll");
            frmGoogleUpload form = new frmGoogleUpload();

            var messages = Harness.Run(form, () => { });

            Assert.Equal(new[] { "For continuing Automatic backup Please Renew AMC" }, messages);
            Assert.True(form.FlagExit);
            // The cross join has one DriveSettings row and one module, so row 0 is that module.
            var settings = new Class.DButil().gettable("SELECT ModuleSettings.ActiveStatus, DriveSettings.AMCDate FROM ModuleSettings, DriveSettings").Rows[0];
            Assert.Equal("N", settings["ActiveStatus"]);
            Assert.Equal(DateTime.Today.AddDays(-1), Convert.ToDateTime(settings["AMCDate"]));
        }
    }
}
