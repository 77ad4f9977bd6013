/*
 * Starts the form through Harness.Run as Program does and checks what loading leaves behind. A
 * registered organisation should get its settings fields and a running timer. An unregistered one
 * should get a single refusal message and no settings.
 */
using System.Windows.Forms;
using Xunit;

namespace OnlineBackUpE.Tests
{
    public class StartTests
    {
        [Fact]
        public void RegisteredStartLoadsSettingsAndStartsTimer()
        {
            Harness.Settings(onlineBackupStatus: "Y");
            frmGoogleUpload form = new frmGoogleUpload();
            bool timerEnabled = false;

            // Enabled is read inside onLoaded, while the form is still open.
            var messages = Harness.Run(form, () => timerEnabled = ((Timer)Harness.Field(form, "timer1")).Enabled);

            Assert.Empty(messages);
            Assert.Equal("Backup", form.BakUpFolder);
            Assert.Equal("02:00", form.BackUpTime1);
            Assert.Equal("14:00", form.BackUpTime2);
            Assert.True(form.OnlineBackupStatus);
            Assert.True(timerEnabled);
        }

        [Fact]
        public void UnregisteredStartRefuses()
        {
            Harness.Settings(registered: false);
            frmGoogleUpload form = new frmGoogleUpload();

            var messages = Harness.Run(form, () => { });

            Assert.Equal(new[] { "Please Contact Software Vendor" }, messages);
            // The settings were never loaded, so the folder stays null.
            Assert.Null(form.BakUpFolder);
        }
    }
}
