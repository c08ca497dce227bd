/*
 * Drives the whole app through a Session: each test types command lines, checks the text that the
 * Line calls return and reads or changes the backend's accounts and Logs tables with SQL. The
 * three tests cover a rewarded ad up to the daily limit, a mission that is accepted and then
 * proved, and a prize redeemed through the clipboard and an opened link.
 */
using System;
using Xunit;

namespace ZenreLia.Tests
{
    // Credits on the app's own backend (stubs/sql/zenrelia.sql): rewarded ads, missions, prizes.
    public class BackendTests
    {
        /// <summary>
        /// The column name is joined into the SQL text while the device goes in as a parameter;
        /// Convert.ToInt64 needs the column to hold a number.
        /// </summary>
        private static long Backend(string column, string device) => Convert.ToInt64(Session.Backend("SELECT " + column + " FROM accounts WHERE DeviceID=@value", device));

        [Fact]
        public void RewardedAdAddsACreditUntilTheDailyLimitWithTheButtonLockedMeanwhile()
        {
            using var session = new Session();
            // A one-second settle keeps each plain line short; a "wait N" line still runs the full
            // N seconds, because Settle stops early on an idle loop only when no time is given.
            session.Host.SettleSeconds = 1;
            Assert.Contains("banner Ads15", session.Line("tab 6", "show"));
            Assert.Contains("[ad] rewarded video shown", session.Line("click btn_ShowAds"));
            // The prize test shows 3 credits for a new session's device, so one rewarded ad takes
            // it to 4 and leaves 49 ads for the day.
            Assert.Equal(4, Backend("credits", session.Device));
            Assert.Equal(49, Backend("MaxDailyAllow", session.Device));
            string locked = session.Line("wait 2", "show");
            Assert.Contains("btn_ShowAds: مشاهدة إعلان (+1) (disabled)", locked);
            // Two seconds into the lock, the countdown label must read between 10 and 14.
            Assert.Matches("lbl_ads_information: 1[0-4]\n", locked);
            Assert.Contains("btn_ShowAds is disabled", session.Line("click btn_ShowAds"));
            // MaxDailyAllow is set to 0 in the database, and the 16-second wait lets the lock run
            // out, so the next click reaches the daily-limit message and credits stay at 4.
            Session.Backend("UPDATE accounts SET MaxDailyAllow=0 WHERE DeviceID=@value", session.Device);
            Assert.Contains("تم بلوغ الحد الاقصى من الإعلانات اليوم", session.Line("wait 16", "click btn_ShowAds"));
            Assert.Equal(4, Backend("credits", session.Device));
        }

        [Fact]
        public void MissionIsAcceptedThenCompletedWithProofAndDisabledOnceDone()
        {
            using var session = new Session();
            // The first offer is accepted and logged; the second offer's dialog is closed without
            // accepting, so Logs holds only the first offer's name.
            Assert.Contains("  3) قبول المهمة", session.Line("tab 6", "tap Offers 1"));
            session.Line("قبول المهمة");
            Assert.Contains("  3) قبول المهمة", session.Line("tap Offers 2"));
            session.Line("اغلاق");
            Assert.Equal("شارك التطبيق في مجموعة ديسكورد", Session.Backend("SELECT offerName FROM Logs WHERE DeviceID=@value", session.Device));
            string proof = session.Line("tap Offers 1", "إتمام المهمة وإرسال الدليل", "ديسكورد");
            Assert.Contains("[clipboard] شارك التطبيق في مجموعة ديسكورد\n\n My Device ID:" + session.Device, proof);
            Assert.Contains("[open] https://palm-cloud.example/discord", proof);
            Assert.Contains("قيد المراجعة", session.Line("1"));
            session.Line("1");
            // With isDone set to 2, the first offer is listed as done before and its row is
            // disabled.
            Session.Backend("UPDATE Logs SET isDone=2 WHERE DeviceID=@value", session.Device);
            Assert.Contains("1. (Done Before)شارك التطبيق في مجموعة ديسكورد | 10 نقاط (disabled)", session.Line("tap Offers 1", "show"));
        }

        [Fact]
        public void PrizeRedeemCopiesTheRequestWithCreditsAndOpensTheChannel()
        {
            using var session = new Session();
            // A dialog can also be answered by an option's text instead of its number, since
            // Host.Do passes unmatched text on; the copied request carries the account's 3
            // credits.
            string redeem = session.Line("tab 5", "tap Prizes 1", "إستبدال النقاط", "وتساب");
            Assert.Contains("[clipboard] سيرفر MTA:RP لمدة شهر\n\nMy Device ID: " + session.Device + "\n\nMy Credits = 3", redeem);
            Assert.Contains("[open] https://wa.me/+15550100000?text=" + Uri.EscapeDataString("سيرفر MTA:RP لمدة شهر\n\nMy Device ID: "), redeem);
            Assert.Contains("[clipboard] سيرفر MTA:RP لمدة شهر\n\n300 نقطة\n\nhttps://galsazo-host.example/cart.php?gid=1", session.Line("tap Prizes 1", "عرض تفاصيل الجائزة", "1"));
            Assert.Contains("[open] https://galsazo-host.example/cart.php?gid=1", session.Line("tap Prizes 1", "عرض موقع التفاصيل"));
        }
    }
}
