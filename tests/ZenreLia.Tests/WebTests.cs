/*
 * These tests check the features that talk to outside web servers: downloading the command feed,
 * the server control panel, and the pro mode licence check. The panel tests depend on the saved
 * token and on a 15-second wait between actions, which the host's "wait" command moves past.
 */
using System;
using System.IO;
using Xunit;

namespace ZenreLia.Tests
{
    // Jobs on the outside web servers, answered by the host's stand-ins (stubs/Host/Web.cs).
    public class WebTests
    {
        [Fact]
        public void CommandsDownloadOnceIntoTheirSectionsAndCopyOnTap()
        {
            using var session = new Session();
            // The feed file sits in the test output folder. Emptying it makes the download fail,
            // and the finally block restores it so the retry and later tests see its content.
            string feed = Path.Combine(AppContext.BaseDirectory, "web", "commands.txt");
            string lines = File.ReadAllText(feed);
            File.WriteAllText(feed, "");
            try
            {
                Assert.Contains("ERROR_575", session.Line("tab 4", "click btn_DownloadCommands"));
            }
            finally
            {
                File.WriteAllText(feed, lines);
            }
            // "1" dismisses the error and the download is retried with the restored feed.
            string commands = session.Line("1", "click btn_DownloadCommands", "show");
            // After a successful download the button is removed, so the feed is fetched only once.
            Assert.DoesNotContain("button btn_DownloadCommands", commands);
            Assert.Contains("section MTASERVERS_section: MTA Servers\n  1. الانتقال إلى لاعب | ينقلك إلى مكان اللاعب\n  2. إعطاء رتبة أدمن", commands);
            Assert.Contains("section PROMODE_section: ProMode\n  1. تغيير الداخلية", commands);
            Assert.Contains("section WEBSITE: Website\n  1. الموقع", commands);
            Assert.Contains("section Missions: Missions\n  1. ادعُ صديقا", commands);
            // Tapping an entry and accepting copies its command to the clipboard.
            Assert.Contains("[clipboard] /goto [player]", session.Line("tap MTASERVERS_section 1", "1"));
        }

        [Fact]
        public void PanelStartsStopsAndRestartsWithTheSavedServerAndShowsItsErrors()
        {
            using var session = new Session();
            session.Connect();
            session.Line("tab 3", "type Entry_Token wrong", "click btn_showstats");
            // The panel's error text for the wrong token is shown in the message label.
            Assert.Contains("lbl_OGPMessage: \"Wrong token\"", session.Line("tab 1", "click btn_startServer", "show"));
            // Waiting 16 seconds passes the 15-second wait before the good token is saved and
            // used.
            session.Line("wait 16", "tab 3", "type Entry_Token demo-token", "click btn_showstats");
            string started = session.Line("tab 1", "click btn_startServer", "show");
            Assert.Contains("lbl_OGPMessage: تم تشغيل السيرفر", started);
            Assert.Contains("btn_startServer: تشغيل السيرفر (disabled)", started);
            // Stopping right after starting is refused, because the wait has not passed.
            Assert.Contains("lbl_OGPMessage: يجب الإنتظار 15 ثانية", session.Line("click btn_stopServer", "show"));
            string restarted = session.Line("wait 16", "click btn_restartServer", "show");
            Assert.Contains("lbl_OGPMessage: تمت إعادة تشغيل السيرفر", restarted);
            Assert.Contains("btn_startServer: تشغيل السيرفر (disabled)", restarted);
            // No "(disabled)" after the stop button means it is enabled again after a restart.
            Assert.Contains("btn_stopServer: إيقاف السيرفر\n", restarted);
            string stopped = session.Line("wait 16", "click btn_stopServer", "show");
            Assert.Contains("lbl_OGPMessage: تم إيقاف السيرفر", stopped);
            Assert.Contains("btn_stopServer: إيقاف السيرفر (disabled)", stopped);
            // Restarting a stopped server is answered with the panel's error text.
            Assert.Contains("lbl_OGPMessage: \"Server is not running\"", session.Line("wait 16", "click btn_restartServer", "show"));
        }

        [Fact]
        public void ProModeIsRefusedByTheLicenceServerAndOffersTheContacts()
        {
            using var session = new Session();
            Assert.Contains("يوفر البرو مود المميزات", session.Line("switch ActiveProMode on"));
            // The alert is answered by typing the caption of one of its buttons, not a number.
            Assert.Contains("مراسلة فريق الدعم", session.Line("تفعيل"));
            string contact = session.Line("نسخ", "ديسكورد");
            Assert.Contains("[clipboard] Galsazo-HostRP ارغب بتفعيل البرو مود", contact);
            Assert.Contains("[open] https://galsazo-host.example/discord", contact);
            string settings = session.Line("tab 3", "show");
            // The licence server refuses the request, so the switch ends off and the saved flag
            // stays false.
            Assert.Contains("ActiveProMode: البرو مود off", settings);
            Assert.Contains("lbl_FreeVersion: FreeVersion", settings);
            Assert.False(MainPage.isTrue("ActiveProMode"));
        }
    }
}
