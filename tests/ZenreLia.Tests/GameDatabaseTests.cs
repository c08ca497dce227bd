/*
 * These tests drive the app through a Session, which types commands and returns what was printed,
 * and then check the result directly in the game database with scalar queries. Count and Number
 * read the same database that the app writes to. Most tests take a reading first, run the UI steps
 * and compare the new reading with the old one. Most tests call Connect first so that the saved
 * settings point at that database. Alerts are answered by typing an option number. In these flows
 * "1" goes on or dismisses and "2" cancels, which is why a "2" leaves the sums unchanged.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace ZenreLia.Tests
{
    // Jobs on the game server's database (stubs/sql/mta.sql), typed into the app through the host.
    public class GameDatabaseTests
    {
        /// <summary>
        /// The table name is joined into the SQL unchecked, so a caller can add a WHERE clause
        /// after it, as the cheater-page test does. COUNT(*) comes back boxed, so Convert.ToInt64
        /// turns it into a long for comparisons.
        /// </summary>
        private static long Count(string table) => Convert.ToInt64(Session.Game("SELECT COUNT(*) FROM " + table));

        private static long Number(string sql, string value) => Convert.ToInt64(Session.Game(sql, value));

        [Fact]
        public void SettingsWarnOnAnEmptyFieldThenSaveAndLoadTheCounts()
        {
            using var session = new Session();
            // Saving while every field is empty must raise the warning alert, not try to connect.
            Assert.Contains("يرجى ملئ كافة حقول القاعدة على الأقل", session.Line("click btn_showstats"));
            // "1" dismisses the warning before anything else is typed into the form.
            session.Line("1", "type Entry_username mta", "enter Entry_username");
            // Entering the username alone is expected to fill the database field with the same
            // text.
            Assert.Contains("entry Entry_database: \"mta\"", session.Line("tab 3", "show"));
            // The panel's fields may stay empty.
            session.Line("type Entry_ip 127.0.0.1", "type Entry_port 3306", "type Entry_password mta", "click btn_showstats");
            string home = session.Line("tab 0", "show");
            // The trailing newline pins the whole number, so a count of 12 cannot match a label
            // showing 123.
            Assert.Contains("lbl_0_0: " + Count("accounts") + "\n", home);
            Assert.Contains("lbl_1_0: " + Count("characters") + "\n", home);
        }

        [Fact]
        public void ServerTabPullReloadsTheCountsAndStopsSpinning()
        {
            using var session = new Session();
            session.Connect();
            // The row is keyed by this session's unique device id, so the count on the server
            // really changes after the app loaded it, and the cleanup can delete exactly that row.
            Session.Game("INSERT INTO accounts(username) VALUES(@value)", session.Device);
            try
            {
                session.Line("tab 1", "refresh myRefreshView");
                string server = session.Line("show");
                // Once the pull has finished, the refresh view must no longer report itself as
                // refreshing.
                Assert.DoesNotContain("refreshing", server);
                Assert.Contains("lbl_0_0: " + Count("accounts") + "\n", session.Line("tab 0", "show"));
            }
            finally
            {
                // Deleting in finally puts the shared database back even if an assert fails, since
                // other tests count the accounts table.
                Session.Game("DELETE FROM accounts WHERE username=@value", session.Device);
            }
        }

        [Fact]
        public void PickerListsAccountsGraveyardAndFactionsAndStopsProListsAtTheLicence()
        {
            using var session = new Session();
            session.Connect();
            string accounts = session.Line("tab 0", "pick section_Picker 1", "show");
            Assert.Contains("1. [1] sami (sami@example.com) | Last login:", accounts);
            // Each account prints exactly one line with "| Last login:", so the number of such
            // lines must equal the row count.
            Assert.Equal(Count("accounts"), accounts.Split('\n').Count(l => l.Contains("| Last login:")));
            Assert.Contains("Fadi_Nasser | Shot at the bank robbery", session.Line("pick section_Picker 4", "show"));
            // Turning HaveConstID on changes the prefix of each account line to the ConstID form.
            Assert.Contains("[ConstID:1] sami", session.Line("switch HaveConstID on", "pick section_Picker 1", "show"));
            Assert.Contains("[LSPD]  | bank:$250000", session.Line("pick section_Picker 5", "show"));
            // Picker option 2 is refused without pro mode, and the refusal alert is all that is
            // printed.
            Assert.Contains("يجب تفعيل البرو مود اولا", session.Line("pick section_Picker 2"));
            // Accepting the refusal moves the app to the settings tab (tab 3).
            Assert.Contains("[3 الإعدادات]", session.Line("1", "show"));
            // Tapping an account in the list is also refused without pro mode.
            Assert.Contains("يجب تفعيل البرو مود اولا لعرض شخصيات الحساب", session.Line("tab 0", "pick section_Picker 1", "tap tablesection_1 1"));
        }

        [Fact]
        public void MoneyForAllIsRefusedOutsideItsLimitsAndAddedAfterTheConfirmation()
        {
            using var session = new Session();
            session.Connect();
            long before = Number("SELECT SUM(bankmoney) FROM characters", null);
            // 500001 is one above the accepted limit, so it must be refused.
            Assert.Contains("اقل من 500 الف", session.Line("type Entry_MoneyForAllAmount 500001", "click btn_GiveAllPlayerMoney"));
            Assert.Contains("ماتكون الفلوس سالبة", session.Line("1", "type Entry_MoneyForAllAmount -1", "click btn_GiveAllPlayerMoney"));
            Assert.Contains("يرجى ملئ كافة الحقول", session.Line("1", "type Entry_MoneyForAllAmount abc", "click btn_GiveAllPlayerMoney"));
            // "2" cancels the confirmation, so the total bank money must not move.
            session.Line("1", "type Entry_MoneyForAllAmount 100", "click btn_GiveAllPlayerMoney", "2");
            Assert.Equal(before, Number("SELECT SUM(bankmoney) FROM characters", null));
            // The first "1" confirms and the second dismisses the result alert.
            session.Line("type Entry_MoneyForAllAmount 100", "click btn_GiveAllPlayerMoney", "1", "1");
            // Every character gets the amount. With 4 characters, for example, the total grows by
            // 100 × 4 = 400.
            Assert.Equal(before + 100 * Count("characters"), Number("SELECT SUM(bankmoney) FROM characters", null));
        }

        [Fact]
        public void GameCoinsForAllAccountsAfterTheConfirmation()
        {
            using var session = new Session();
            session.Connect();
            long before = Number("SELECT SUM(credits) FROM accounts", null);
            Assert.Contains("تم توزيع", session.Line("type Entry_GCForAllAmount 5", "click btn_GiveAllPlayerGC", "1"));
            Assert.Equal(before + 5 * Count("accounts"), Number("SELECT SUM(credits) FROM accounts", null));
        }

        [Fact]
        public void GameCoinsForOneAccountWarnOnAnEmptyFieldAndChangeOnlyThatAccount()
        {
            using var session = new Session();
            session.Connect();
            // With the amount left empty the app warns and changes nothing.
            Assert.Contains("يرجى ملئ كافة الحقول", session.Line("type Entry_NameGC sami", "click btn_GivePlayerGC"));
            long sami = Number("SELECT credits FROM accounts WHERE username=@value", "sami");
            long noor = Number("SELECT credits FROM accounts WHERE username=@value", "noor");
            // The leading "1" dismisses the earlier warning before the amount is filled in.
            session.Line("1", "type Entry_NameGC sami", "type Entry_AmountGCForName 7", "click btn_GivePlayerGC", "1");
            Assert.Equal(sami + 7, Number("SELECT credits FROM accounts WHERE username=@value", "sami"));
            // The other account's credits must be untouched, which shows that only the named
            // account was updated.
            Assert.Equal(noor, Number("SELECT credits FROM accounts WHERE username=@value", "noor"));
        }

        [Fact]
        public void BankMoneyGoesToTheChosenCharacterAndAnUnknownAccountIsAnError()
        {
            using var session = new Session();
            session.Connect();
            long omar = Number("SELECT bankmoney FROM characters WHERE charactername=@value", "Omar_Haddad");
            long sami = Number("SELECT bankmoney FROM characters WHERE charactername=@value", "Sami_Haddad");
            string choose = session.Line("type Entry_NameMoney sami", "type Entry_AmountMoneyForName 50", "click btn_GivePlayerMoney");
            // The account's characters are offered as numbered options, followed by a close
            // option.
            Assert.Contains("1) Sami_Haddad\n  2) Omar_Haddad\n  3) إغلاق", choose);
            // The answer is the character's name as typed text, followed by "1" to confirm.
            session.Line("Omar_Haddad", "1");
            Assert.Equal(omar + 50, Number("SELECT bankmoney FROM characters WHERE charactername=@value", "Omar_Haddad"));
            Assert.Equal(sami, Number("SELECT bankmoney FROM characters WHERE charactername=@value", "Sami_Haddad"));
            // An account name with no matching row produces an error instead of a character list.
            Assert.Contains("لم يتم العثور على الحساب", session.Line("type Entry_NameMoney nobody", "type Entry_AmountMoneyForName 50", "click btn_GivePlayerMoney"));
        }

        [Fact]
        public void GunLicencesGoToTheChosenCharacter()
        {
            using var session = new Session();
            session.Connect();
            // Both licence columns are cleared first, so the expected sum does not depend on
            // earlier runs.
            Session.Game("UPDATE characters SET gun_license=0, gun2_license=0 WHERE charactername=@value", "Noor_Saleh");
            session.Line("type Entry_GiveGunLicense noor", "click btn_GiveGunLicense", "1", "1");
            // After the grant, the two columns together must add up to 6.
            Assert.Equal(6, Number("SELECT gun_license+gun2_license FROM characters WHERE charactername=@value", "Noor_Saleh"));
        }

        [Fact]
        public void MaxVehiclesAndInteriorsAreSetOnTheChosenCharacter()
        {
            using var session = new Session();
            session.Connect();
            // The name typed is the account name, but the checks read the character that belongs
            // to that account.
            session.Line("type Entry_NameMaxVeh khaled", "type Entry_MaxVeh 8", "click btn_MaxVeh", "1", "1");
            session.Line("type Entry_NameMaxInt khaled", "type Entry_MaxInt 12", "click btn_MaxInt", "1", "1");
            Assert.Equal(8, Number("SELECT maxvehicles FROM characters WHERE charactername=@value", "Fadi_Nasser"));
            Assert.Equal(12, Number("SELECT maxinteriors FROM characters WHERE charactername=@value", "Fadi_Nasser"));
        }

        [Fact]
        public void LogsAreClearedOnlyAfterTheConfirmation()
        {
            // Rows are inserted before the session starts, so both log tables are surely
            // non-empty.
            Session.Game("INSERT INTO vehicle_logs(vehID, action) VALUES(1, @value)", "test");
            Session.Game("INSERT INTO interior_logs(intID, action) VALUES(1, @value)", "test");
            using var session = new Session();
            session.Connect();
            session.Line("click btn_ClearvehLogs", "2", "click btn_ClearIntLogs", "2");
            // A non-zero product means both tables still hold rows after the two cancels.
            Assert.NotEqual(0, Count("vehicle_logs") * Count("interior_logs"));
            session.Line("click btn_ClearvehLogs", "1", "1", "click btn_ClearIntLogs", "1", "1");
            // A zero sum means both tables were emptied.
            Assert.Equal(0, Count("vehicle_logs") + Count("interior_logs"));
        }

        [Fact]
        public void PasswordBanAndCheaterCheckStopAtTheLicence()
        {
            using var session = new Session();
            session.Connect();
            foreach (string button in new[] { "btn_ChangePlayerPassword", "btn_AccountBan", "btn_CheckHacker" })
            {
                // "tab 2" is typed on every pass because accepting the refusal moves the app to
                // tab 3.
                Assert.Contains("يجب تفعيل البرو مود اولا", session.Line("tab 2", "type Entry_NamePassword sami", "click " + button));
                Assert.Contains("[3 الإعدادات]", session.Line("1", "show"));
            }
        }

        [Fact]
        public void PasswordHashIsTheMd5OfTheMd5WithTheSalt()
        {
            // "abc" is the standard MD5 test vector. Md5Hash gives uppercase hex, which is why
            // lowercase is applied elsewhere.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", MainPage.Md5Hash("abc"));
            string inner = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.ASCII.GetBytes("secret"))).ToLower();
            string expected = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.ASCII.GetBytes(inner + "1234567890"))).ToLower();
            // The stored form is the MD5 of the lowercase hex MD5 of the password, with the salt
            // appended before the second hash.
            Assert.Equal(expected, MainPage.Md5Hash(MainPage.Md5Hash("secret").ToLower() + "1234567890").ToLower());
        }

        [Fact]
        public void CheaterPageListsMoneyOnTheGroundWithLargeSumsInRed()
        {
            using var session = new Session();
            session.Connect();
            // The page is built directly with the same connection values that Connect types, then
            // pushed onto the navigation stack.
            var page = new check("127.0.0.1", "mta", "mta", "3306", "mta");
            Application.Current.MainPage.Navigation.PushAsync(page);
            // An empty Line clears output buffered so far, and Settle lets the page's asynchronous
            // load finish before the cells are read.
            session.Line();
            session.Host.Settle();
            var cells = page.FindByName<TableSection>("tablesection_1").Cast<TextCell>().ToList();
            // There is one cell for each worlditems row with that item id.
            Assert.Equal(Count("worlditems WHERE itemid=134"), cells.Count);
            var small = cells.Single(c => c.Text == "1500$ /setint 0 /setdim 0");
            var large = cells.Single(c => c.Text == "75000$ /setint 3 /setdim 12");
            Assert.Equal("/setxyz 2495.1 -1686.7 13.3", large.Detail);
            // The larger sum is shown in red and the smaller one is not.
            Assert.Equal(Color.Red, large.TextColor);
            Assert.NotEqual(Color.Red, small.TextColor);
        }
    }
}
