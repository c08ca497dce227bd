/*
 * These tests cover start-up: the first-open agreement, the default settings, device registration
 * on the backend with its daily credits, and what is kept across restarts. A later start reuses
 * the device id and the data folder from an earlier Session, so the host sees the same phone
 * again. The backend rows are read and changed directly to check the credits or to move the last
 * login back.
 */
using System;
using Xunit;

namespace ZenreLia.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstOpenAsksTheAgreementThenSavesDefaultsAndShowsTheTabs()
        {
            // firstOpen is false, so the agreement is left unanswered and its prompt stays in the
            // output.
            using var session = new Session(firstOpen: false);
            string start = session.Line();
            Assert.Contains("label lbl_galsazoHost: Galsazo-Host.com", start);
            Assert.Contains("[alert] حول", start);
            // These two answers accept the About text and the daily reward, just as the default
            // Session does.
            session.Line("1", "1");
            Assert.True(MainPage.isTrue("isFirstOpenAppV1.0.1"));
            // The default port is written to the local settings store at first open.
            Assert.Equal("3306", new Service().ReadRow("port")[0].stringsettingValue);
            string home = session.Line("show");
            Assert.Contains("picker section_Picker", home);
            Assert.Contains("label lbl_0_0", home);
            string settings = session.Line("tab 3", "show");
            foreach (string name in new[] { "Entry_ip", "Entry_username", "Entry_database", "Entry_port", "Entry_password", "Entry_Serverip_Port", "Entry_Token" })
                Assert.Contains("entry " + name, settings);
            foreach (string name in new[] { "DisappearStats", "HaveConstID", "ActiveProMode" })
                Assert.Contains("switch " + name + ":", settings);
        }

        [Fact]
        public void NewDeviceIsRegisteredWithThreeCreditsAndGetsThreeMoreOnANewDayOnly()
        {
            string device, folder;
            // The device and folder are captured so that the later sessions act as the same phone
            // with the same settings file.
            using (var session = new Session())
            {
                (device, folder) = (session.Device, session.Folder);
                session.Connect();
                // A new device is registered with 3 credits, and the connecting IP is recorded.
                Assert.Equal(3, Session.Backend("SELECT credits FROM accounts WHERE DeviceID=@value", device));
                Assert.Equal("127.0.0.1", Session.Backend("SELECT ip FROM accounts WHERE DeviceID=@value", device));
                string earn = session.Line("tab 6", "show");
                Assert.Contains("Galsazo-Host.example - Credits: 3", earn);
                Assert.Contains("lbl_Credits: Your Credits is: 3", earn);
            }
            // Moving LastLogin back one day makes the next start count as a new day.
            Session.Backend("UPDATE accounts SET LastLogin=CURRENT_DATE() - INTERVAL 1 DAY WHERE DeviceID=@value", device);
            using (var session = new Session(false, device, folder))
            {
                // The returning-user alert offers the reward, and accepting it adds 3 credits,
                // giving 6.
                Assert.Contains("مرحبا بك مجددا", session.Line());
                session.Line("1");
                Assert.Equal(6, Session.Backend("SELECT credits FROM accounts WHERE DeviceID=@value", device));
            }
            // A third start on the same day shows no alert and leaves the credits at 6.
            using (var session = new Session(false, device, folder))
            {
                Assert.DoesNotContain("[alert]", session.Line());
                Assert.Equal(6, Session.Backend("SELECT credits FROM accounts WHERE DeviceID=@value", device));
            }
        }

        [Fact]
        public void UpdateCheckSaysTheInstalledVersionIsTheLatest()
        {
            using var session = new Session();
            Assert.Contains("لديك بالفعل احدث نسخة من التطبيق\n Your Version: 1", session.Line("click btn_checkUpdate"));
        }

        [Fact]
        public void SwitchesAreSavedAndReadBackAtTheNextStartWithoutTheAgreement()
        {
            string device, folder;
            using (var session = new Session())
            {
                (device, folder) = (session.Device, session.Folder);
                session.Connect();
                session.Line("switch DisappearStats on", "switch HaveConstID on");
            }
            using (var session = new Session(false, device, folder))
            {
                // The agreement is asked only once per settings folder.
                Assert.DoesNotContain("[alert] حول", session.Line());
                string settings = session.Line("tab 3", "show");
                Assert.Contains("DisappearStats: إخفاء الإحصائيات on", settings);
                Assert.Contains("HaveConstID: ConstID on", settings);
                Assert.Contains("entry Entry_username: \"mta\"", settings);
                // With DisappearStats on, the stats label stays empty even though the database is
                // configured.
                Assert.Contains("label lbl_0_0: \n", session.Line("tab 0", "show"));
            }
        }

        [Fact]
        public void ShortcutsChangeTabAndLinksOpen()
        {
            using var session = new Session();
            // Each shortcut button moves the app to a tab, and "show" prints the tab header.
            Assert.Contains("[6 كسب النقاط]", session.Line("click btn_EarnCredits", "show"));
            Assert.Contains("[5 الجوائز]", session.Line("click btn_replaceCredits", "show"));
            Assert.Contains("[3 الإعدادات]", session.Line("click btnActiveProMode", "show"));
            Assert.Contains("[alert] حول", session.Line("click btn_About"));
            // The About alert must be dismissed before the next click is handled.
            session.Line("1");
            Assert.Contains("[open] https://galsazo-host.com/cart.php?gid=1", session.Line("click btn_OpenWebsite"));
            Assert.Contains("[open] https://hosting.example/ZenreLia/", session.Line("click btn_FAQ"));
        }
    }
}
