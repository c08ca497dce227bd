/*
 * Manages a user's own MySQL server from a tabbed page and separately keeps a per-device account
 * on the app's backend database. The connection details are stored locally through Service, and
 * LoadInformation copies them into the ip2/user2/database2/port2/password2 fields. CountAccounts,
 * section_Picker_SelectedIndexChanged and Faction_Tapped join those fields into a connection
 * string, so the fields must be filled before these methods run. The backend part reads the
 * device's row, adds new devices, grants a daily credit bonus and enforces a ban value. The
 * process is ended through Environment.Exit when the user declines the terms, when the ban value
 * is 2, when the app version is older than the published one, when there is no network, or when
 * the update check fails.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net;
using Xamarin.Essentials;
using MySqlConnector;
using System.Threading.Tasks;

namespace ZenreLia
{
    public partial class MainPage : TabbedPage
    {
        // The app's own backend database; the host points its server at this machine.
        public static string BackendConnectionString = "server=203.0.113.10;user=ZenreLia;database=ZenreLia;port=3306;password=YOUR_DB_PASSWORD";

        /// <summary>
        /// Connection parts for the managed database, filled by LoadInformation; each query method
        /// concatenates them into a fresh connection string instead of keeping an open connection.
        /// </summary>
        private string ip2, user2, database2, port2, password2;
        /// <summary>
        /// ip and port are split from the stored "ip_Port" value; Token is the stored "Token"
        /// setting.
        /// </summary>
        private string ip, port, Token;
        /// <summary>
        /// Text colour shared by every list cell that the picker and faction handlers create.
        /// </summary>
        private readonly Color allColor = Color.FromHex("#1e7e1c");
        private int credits;
        /// <summary>
        /// canClick gates myRefreshView_Refreshing; while it is false, a pull only shows a wait
        /// message.
        /// </summary>
        private bool canClick = true, isLoadedBefore = false, isNeedToCheck = true;
        private bool AntiSpam_1 = true, AntiSpam_2 = true, AntiSpam_3 = true;
        /// <summary>
        /// Shown both on first run (as an agree-or-close choice) and from the About button (close
        /// only).
        /// </summary>
        private const string About = "ZenreLia\n\nتطبيق لإدارة قاعدة بيانات سيرفرك وتشغيله وإيقافه من جوالك.\n" +
            "أنت وحدك المسؤول عن التعديلات التي تجريها على قاعدة بياناتك, ولا يمكن عكس أغلبها.\n" +
            "تُحفظ بيانات الاتصال على جهازك فقط, ويُسجَّل معرف جهازك لدينا لحساب النقاط.\n" +
            "النسخة المجانية تعرض الإعلانات.";

        /// <summary>
        /// The stored flag "isFirstOpenAppV1.0.1" is only written by isFirstOpenApp, so the very
        /// first launch takes the first-run path.
        /// </summary>
        public MainPage()
        {
            if (!isTrue("isFirstOpenAppV1.0.1"))
            {
                // isFirstOpenApp is async void, so the constructor returns before the dialog is
                // answered; the UI is built inside it only after the user agrees.
                isFirstOpenApp();
                return;
            }
            // InitializeComponent must run before LoadSettings and LoadInformation, because those
            // write into XAML controls.
            InitializeComponent();
            LoadSettings();
            // None of these calls is awaited; each async one runs its network work concurrently
            // with the ones after it.
            checkUpdates(false);
            LoadInformation();
            registerInGalsazoHost();
            ShowNewAds("Appstart");
        }

        /// <summary>
        /// Copies the stored settings into both the entry controls and the fields used to build
        /// connection strings, then starts the statistics load.
        /// </summary>
        private void LoadInformation()
        {
            Service service = new Service();
            // Returns the value of the first matching settings row; a missing row or a null value
            // both give "", so the entries never receive null.
            string read(string name)
            {
                foreach (Model row in service.ReadRow(name))
                    return row.stringsettingValue ?? "";
                return "";
            }
            // The backing fields are set together with the entries, so queries use the stored
            // values even if the user never edits the form.
            Entry_ip.Text = ip2 = read("ip");
            Entry_username.Text = user2 = read("user");
            Entry_database.Text = database2 = read("database");
            Entry_port.Text = port2 = read("port");
            Entry_password.Text = password2 = read("password");
            Entry_Serverip_Port.Text = read("ip_Port");
            Entry_Token.Text = Token = read("Token");
            // Splitting "host:7777" gives ip "host" and port "7777"; text without a colon gives a
            // one-element array, so port becomes "". An empty setting gives [""], so ip is "".
            string[] ipPort = Entry_Serverip_Port.Text.Split(':');
            ip = ipPort[0];
            port = ipPort.Length > 1 ? ipPort[1] : "";
            // Unless the DisappearStats flag is set, the two spinners are started here and are
            // stopped by CountAccounts when its counts arrive or it gives up.
            if (!isTrue("DisappearStats"))
            {
                isRunning1.IsRunning = true;
                isRunning2.IsRunning = true;
                CountAccounts();
            }
        }

        private void displayPopAds()
        {
            ShowNewAds("Premierad");
        }

        private void Character_Tapped(object sender, EventArgs e)
        {
            ShowContent(sender, e);
        }

        /// <summary>
        /// Looks up this device in the backend by Startup.License. It then ends the app for a ban
        /// value of 2, inserts a new account, or adds the daily bonus when the last login was on an
        /// earlier server day.
        /// </summary>
        private async void registerInGalsazoHost()
        {
            // Separate connections are used because rdr and rdr2 stay open while the later
            // commands run, and a MySqlConnector connection cannot execute another command while a
            // reader on it is open.
            MySqlConnection conn = new MySqlConnection(BackendConnectionString);
            MySqlConnection conn2 = new MySqlConnection(BackendConnectionString);
            MySqlConnection conn3 = new MySqlConnection(BackendConnectionString);
            MySqlConnection conn4 = new MySqlConnection(BackendConnectionString);
            try
            {
                conn.Open();
                string License = Startup.License;
                MySqlCommand cmd = new MySqlCommand("SELECT isBan,credits,DeviceID,LastLogin FROM accounts WHERE DeviceID=@theDeviceID", conn);
                cmd.Parameters.Add("@theDeviceID", MySqlDbType.String);
                cmd.Parameters["@theDeviceID"].Value = License;
                MySqlDataReader rdr = await cmd.ExecuteReaderAsync();
                int isBan = 0;
                string DeviceID = "";
                string LastLogin = "";
                // If several rows match, the last one wins. If none match, isBan stays 0 and
                // DeviceID stays "", which leads to the new-device branch below.
                while (await rdr.ReadAsync())
                {
                    isBan = int.Parse(rdr[0].ToString());
                    DeviceID = rdr[2].ToString();
                    LastLogin = rdr[3].ToString();
                }
                // A ban value of 2 shows the alert and then ends the process; any other value,
                // including 0 for an unknown device, continues.
                if (isBan == 2)
                {
                    await DisplayAlert("محظور", "إن جهازك محظور,لاتستطيع إستخدام التطبيق بعد الان,تواصل معنا لفك الحظر", "حسنا");
                    System.Environment.Exit(0);
                }
                else
                {
                    conn3.Open();
                    // Today's date is taken from the database server rather than the phone, so the
                    // once-per-day bonus follows the server's calendar and is not affected by the
                    // device clock.
                    string query2 = "SELECT CURRENT_DATE() AS Today";
                    MySqlCommand cmd2 = new MySqlCommand(query2, conn3);
                    MySqlDataReader rdr2 = await cmd2.ExecuteReaderAsync(); // get today date 
                    await rdr2.ReadAsync();
                    // A non-empty stored DeviceID equal to the license means the account already
                    // exists, so only the credits are loaded at this point.
                    if (DeviceID == License && DeviceID != "" && DeviceID != null && License != null && License != "")
                    {
                        getCredits();
                    }
                    else
                    {
                        // For a new device, the public IP is fetched from a public lookup service
                        // and stored with the new row, together with a daily allowance of 50.
                        WebClient net = new WebClient();
                        string IP = net.DownloadString("https://api.ipify.org");
                        conn2.Open();
                        MySqlCommand cmd3 = new MySqlCommand("INSERT INTO accounts(DeviceID,ip,MaxDailyAllow) VALUES(@theDeviceID,@theIP,@MaxDailyAllow)", conn2);
                        cmd3.Parameters.Add("@theDeviceID", MySqlDbType.String);
                        cmd3.Parameters["@theDeviceID"].Value = License;
                        cmd3.Parameters.Add("@theIP", MySqlDbType.String);
                        cmd3.Parameters["@theIP"].Value = IP;
                        cmd3.Parameters.Add("@MaxDailyAllow", MySqlDbType.Int32);
                        cmd3.Parameters["@MaxDailyAllow"].Value = 50;
                        await cmd3.ExecuteNonQueryAsync();

                        conn4.Open();
                        // Same update as the returning-user grant below: adds 3 credits, sets the
                        // allowance to 50 and stamps LastLogin with the server date, so a second
                        // launch on the same day gets no further bonus.
                        MySqlCommand cmd4 = new MySqlCommand("UPDATE accounts SET credits=credits+@dailyCredits,MaxDailyAllow=@MaxDailyAllow,LastLogin=@todayFromMySQL WHERE DeviceID=@theDeviceID", conn4);
                        cmd4.Parameters.Add("@dailyCredits", MySqlDbType.Int32);
                        cmd4.Parameters["@dailyCredits"].Value = 3;
                        cmd4.Parameters.Add("@MaxDailyAllow", MySqlDbType.Int32);
                        cmd4.Parameters["@MaxDailyAllow"].Value = 50;
                        cmd4.Parameters.Add("@todayFromMySQL", MySqlDbType.DateTime);
                        cmd4.Parameters["@todayFromMySQL"].Value = rdr2[0];
                        cmd4.Parameters.Add("@theDeviceID", MySqlDbType.String);
                        cmd4.Parameters["@theDeviceID"].Value = License;
                        await cmd4.ExecuteNonQueryAsync();
                        await DisplayAlert("المكافئة اليومية", "مرحبا بك, تم منحك 3 نقاط لدخولك اليوم إلى التطبيق", "حسنا");
                        // The second pass finds the new device and loads its credits.
                        registerInGalsazoHost();
                        // Returns because LastLogin is still the empty string read for the unknown
                        // device, and converting it to a date below would throw.
                        return;
                    }
                    // Both values are reduced to their date part before comparing. A LastLogin
                    // from any earlier day differs from today and triggers the +3 grant; the same
                    // day skips it.
                    if (Convert.ToDateTime(LastLogin).ToShortDateString() != Convert.ToDateTime(rdr2[0].ToString()).ToShortDateString())
                    {
                        conn4.Open();
                        MySqlCommand cmd4 = new MySqlCommand("UPDATE accounts SET credits=credits+@dailyCredits,MaxDailyAllow=@MaxDailyAllow,LastLogin=@todayFromMySQL WHERE DeviceID=@theDeviceID", conn4);
                        cmd4.Parameters.Add("@dailyCredits", MySqlDbType.Int32);
                        cmd4.Parameters["@dailyCredits"].Value = 3;
                        cmd4.Parameters.Add("@MaxDailyAllow", MySqlDbType.Int32);
                        cmd4.Parameters["@MaxDailyAllow"].Value = 50;
                        cmd4.Parameters.Add("@todayFromMySQL", MySqlDbType.DateTime);
                        cmd4.Parameters["@todayFromMySQL"].Value = rdr2[0];
                        cmd4.Parameters.Add("@theDeviceID", MySqlDbType.String);
                        cmd4.Parameters["@theDeviceID"].Value = License;
                        await cmd4.ExecuteNonQueryAsync();
                        await DisplayAlert("المكافئة اليومية", "مرحبا بك مجددا! تم منحك 3 نقاط لدخولك اليوم إلى التطبيق", "حسنا");
                        // Loads credits again so the displayed balance includes the 3 points just
                        // added.
                        getCredits();
                    }
                    rdr.Close();
                    rdr2.Close();
                }
            }
            catch{
                // Any failure in this chain, including a database, network or date parse failure,
                // ends up in this single ERROR_553 alert.
                await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_553", "حسنا");
            }
            // The four connections are closed here rather than in a finally block.
            conn.Close();
            conn2.Close();
            conn3.Close();
            conn4.Close();
        }
        /// <summary>
        /// First-run flow: the user must accept the About text, then default settings are stored
        /// and the page is built the same way as on a normal start.
        /// </summary>
        private async void isFirstOpenApp()
        {
            try
            {
                Service service = new Service();
                // dialog
                bool answer = await DisplayAlert("حول", About, "I agree أوافق", "إغلاق التطبيق");
                if (!answer)
                {
                    // Declining the terms ends the process before any setting is written, so the
                    // next launch shows the dialog again.
                    System.Environment.Exit(0);
                    return;
                }
                // default settings
                service.addNewSetting("ip", null);
                service.addNewSetting("user", null);
                service.addNewSetting("database", null);
                service.addNewSetting("port", "3306");
                service.addNewSetting("password", null);
                service.addNewSetting("ip_Port", null);

                service.addNewSetting("Token", null);

                service.addNewSetting("DisappearStats", 0);
                service.addNewSetting("HaveConstID", 0);
                service.addNewSetting("ActiveProMode", 0);
                // Once this flag is stored as 1, later launches take the normal constructor path.
                service.addNewSetting("isFirstOpenAppV1.0.1", 1);
                // LoadInformation is not called on this path, so the connection fields stay unset
                // until a refresh calls it.
                checkUpdates(false);
                InitializeComponent();
                LoadSettings();
                registerInGalsazoHost();
                ShowNewAds("Appstart");
            }
            catch
            {
                await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_554", "حسنا");
            }
        }

        /// <summary>
        /// Fills the account and character count labels from the managed database. Both queries
        /// share one connection, and each has its own error alert.
        /// </summary>
        private async void CountAccounts()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // The values are concatenated unescaped, so a value containing ';' would change
                // the meaning of the connection string.
                string myConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" + port2 + ";password=" + password2;
                MySqlConnection conn = new MySqlConnection(myConnectionString);
                MySqlDataReader rdr = null;
                try
                {
                    string query = "SELECT COUNT(*) FROM accounts";
                    conn.Open();
                    MySqlCommand cmd = new MySqlCommand(query, conn);
                    rdr = await cmd.ExecuteReaderAsync();
                    await rdr.ReadAsync(); lbl_0_0.Text = rdr[0].ToString();
                    isRunning1.IsRunning = false;
                    rdr.Close();
                }
                catch { await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_555", "حسنا"); }
                // Runs even if the first block failed. When Open itself failed, this command also
                // fails and a second alert (ERROR_556) follows the first.
                try
                {
                    string query2 = "SELECT COUNT(*) FROM characters";
                    MySqlCommand cmd2 = new MySqlCommand(query2, conn);
                    rdr = await cmd2.ExecuteReaderAsync();
                    await rdr.ReadAsync(); lbl_1_0.Text = rdr[0].ToString();
                    isRunning2.IsRunning = false;
                    rdr.Close();
                }
                catch { await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_556", "حسنا"); }
                conn.Close();
            }
            else
            {
                await DisplayAlert("تحذير", "ليس لديك اتصال بالانترنت", "حسنا");
            }
            // Both spinners are stopped on every path, including offline and failed queries, so
            // the statistics area never spins indefinitely.
            isRunning1.IsRunning = false; isRunning2.IsRunning = false;

        }
        /// <summary>
        /// Clears the current list and the picker selection. The spinner stays up about 3 seconds
        /// when online and about 1.5 seconds when offline.
        /// </summary>
        private async void myRefreshView1_Refreshing(object sender, EventArgs e)
        {
            myRefreshView1.IsRefreshing = true;
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // If this changes the index, SelectedIndexChanged runs with a null item. That
                // handler still calls checkUpdates, but it lists nothing.
                this.section_Picker.SelectedIndex = -1;
                this.tablesection_1.Clear();
                await Task.Delay(1500);
            }
            else
            {
                await DisplayAlert("تحذير", "ليس لديك اتصال بالانترنت", "حسنا");
            }
            await Task.Delay(1500);
            myRefreshView1.IsRefreshing = false;
        }
        /// <summary>
        /// Reloads settings, credits and counts when canClick allows it; otherwise it only shows
        /// the wait message. canClick is changed outside this method.
        /// </summary>
        private async void myRefreshView_Refreshing(object sender, EventArgs e)
        {
            if (!canClick)
            {
                lbl_OGPMessage.Text = "يجب الإنتظار 15 ثانية";
            }
            else
            {
                btn_LoadInformation.IsEnabled = true;
                getCredits();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    LoadInformation();
                    // Called here even when DisappearStats is set; LoadInformation makes its own
                    // call only when that flag is off.
                    CountAccounts();
                    delayCanClick();
                }
                else
                {
                    await DisplayAlert("تحذير", "ليس لديك اتصال بالانترنت", "حسنا");
                }
                await Task.Delay(1500);
            }
            myRefreshView.IsRefreshing = false;
        }

        private void btn_checkUpdate_Clicked(object sender, EventArgs e)
        {
            checkUpdates(true);
        }

        private void btn_EarnCredits_Clicked(object sender, EventArgs e)
        {
            // Tab indexes depend on the order of the pages declared in XAML; reordering tabs
            // changes where these buttons lead.
            this.CurrentPage = Children[6];
        }

        private void btn_replaceCredits_Clicked(object sender, EventArgs e)
        {
            this.CurrentPage = Children[5];
        }

        private void btn_About_Clicked(object sender, EventArgs e)
        {
            DisplayAlert("حول",About,"إغلاق");
        }
        /// <summary>
        /// Compares the installed version with the number served by the update endpoint. An older
        /// install, no network, or any failure ends the app; isClick only controls whether the
        /// up-to-date message appears.
        /// </summary>
        public async void checkUpdates(bool isClick)
        {
            // An ad is requested every time this runs, and that includes every picker selection.
            displayPopAds();
            Service service = new Service();
            try
            {
                double currentVersion = 0;
                double publicVersion = 0;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    WebClient wc = new WebClient();
                    var result = await wc.DownloadStringTaskAsync("http://updates.example/ZenreLia/version.php");

                    // Takes the first three characters of the version string: "1.0.1" gives "1.0",
                    // which parses to 1.0, and "2.3.4" gives 2.3. The server text must parse as a
                    // double in the same way.
                    string version_app = Xamarin.Essentials.VersionTracking.CurrentVersion[0].ToString() + Xamarin.Essentials.VersionTracking.CurrentVersion[1].ToString() + Xamarin.Essentials.VersionTracking.CurrentVersion[2].ToString();
                    currentVersion = Double.Parse(version_app);
                    publicVersion = Double.Parse(result);
                    if (currentVersion < publicVersion)
                    {
                        // Either answer leads to Environment.Exit, so an outdated install cannot
                        // be used past this alert.
                        while (true)
                        {     // كود تحديث تلقائي
                            {
                                var answer = await DisplayAlert("اصدار جديد!", "يتوفر اصدار جديد من التطبيق\n تستطيع تحديثه الان! \n\n لايمكن إستخدام هذا الإصدار بعد الان \nYour Version: " + currentVersion.ToString() + "\nNew Version: " + publicVersion.ToString(), "نسخ الرابط وفتح بالمتصفح", "اغلاق");
                                if (answer)
                                {
                                    await Clipboard.SetTextAsync("http://updates.example/ZenreLia/");
                                    await Launcher.OpenAsync("http://updates.example/ZenreLia/");
                                }
                                System.Environment.Exit(0);
                                await Task.Delay(15000);
                            }
                        }
                    }
                    else
                    {
                        if (isClick)
                        {
                            await DisplayAlert("رائع", "لديك بالفعل احدث نسخة من التطبيق\n Your Version: " + currentVersion.ToString(), "حسنا");

                        }
                    }
                }
                else
                {
                    // This runs from the constructor on every start, so launching without network
                    // closes the app.
                    await DisplayAlert("تحذير", "ليس لديك اتصال بالانترنت", "حسنا");
                    System.Environment.Exit(0);
                }
            }
            catch
            {
                // Covers download and parse failures alike; both end the process after the alert.
                await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_557 يتعلق بإتصالك بالانترنت او بموقع أكمي", "حسنا");
                System.Environment.Exit(0);
            }

        }
        /// <summary>
        /// Shows the activity indicator and locks the tabs and the refresh view while rows load.
        /// Every path that passes true must later pass false, which is why each catch path calls it
        /// again.
        /// </summary>
        private void waitingToLoadRows(bool isTrue)
        {
            myActivity.IsVisible = isTrue;
            myActivity.IsRunning = isTrue;
            myTabbedPage.IsEnabled = !isTrue;
            myRefreshView.IsEnabled = !isTrue;
        }
        /// <summary>
        /// Rebuilds the shared list section for the chosen item. Each case matches the picker's
        /// item text exactly, so renaming an item in XAML needs the matching case changed.
        /// </summary>
        private async void section_Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            string myConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" + port2 + ";password=" + password2;
            // Not awaited, so the update check (and its ad) runs alongside the query below.
            checkUpdates(false);

            string selected = section_Picker.SelectedItem as String;

            if (selected != null)
            {


                switch (selected)
                {
                    case "الحسابات":
                        this.tablesection_1.Clear();
                        MySqlConnection conn = new MySqlConnection(myConnectionString);
                        int error = 0;
                        try
                        {
                            conn.Open();
                            string query = "SELECT id,username,email,lastlogin FROM accounts";
                            MySqlCommand cmd = new MySqlCommand(query, conn);
                            MySqlDataReader rdr = await cmd.ExecuteReaderAsync();
                            // The loading state starts only after the reader is open, so a failing
                            // Open skips it; the error branch still resets it.
                            waitingToLoadRows(true);
                            while (await rdr.ReadAsync())
                            {
                                TextCell info = new TextCell();
                                info.Tapped += Account_Tapped;
                                // The HaveConstID setting changes only the prefix label in front
                                // of the id.
                                if (isTrue("HaveConstID"))
                                    info.Text = "[ConstID:" + rdr[0]?.ToString() + "] " + rdr[1]?.ToString() + " (" + rdr[2]?.ToString() + ")";
                                else
                                    info.Text = "[" + rdr[0]?.ToString() + "] " + rdr[1]?.ToString() + " (" + rdr[2]?.ToString() + ")";
                                info.Detail = "Last login: " + rdr[3]?.ToString();
                                info.TextColor = allColor;
                                info.DetailColor = Color.White;
                                // The account id is kept on the cell for Account_Tapped.
                                info.BindingContext = rdr[0];
                                this.tablesection_1.Add(info);
                            }
                            waitingToLoadRows(false);
                            rdr.Close();
                        }
                        catch { error = 1; }
                        // The catch only records the failure; this switch then resets the loading
                        // state and shows the alert.
                        switch (error)
                        {
                            case 1:
                                waitingToLoadRows(false);
                                await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_558", "حسنا");
                                break;
                        }
                        conn.Close();
                        break;

                    case "الاكثر تواجدا":
                        // Top lists are gated by CheckLicenseOnLineFunctions; without it, the user
                        // is offered the tab at index 3.
                        if (CheckLicenseOnLineFunctions())
                        {
                            this.tablesection_1.Clear();
                            MySqlConnection conn2 = new MySqlConnection(myConnectionString);
                            error = 0;
                            try
                            {
                                conn2.Open();
                                waitingToLoadRows(true);
                                // Top 10 characters by hoursplayed, highest first, shown as
                                // "[hours Hours] name".
                                string query2 = "SELECT charactername,hoursplayed FROM characters ORDER BY hoursplayed DESC LIMIT 10";
                                MySqlCommand cmd2 = new MySqlCommand(query2, conn2);
                                MySqlDataReader rdr = await cmd2.ExecuteReaderAsync();
                                while (await rdr.ReadAsync())
                                {
                                    TextCell info = new TextCell();
                                    info.Text = "[" + rdr[1]?.ToString() + " Hours] " + rdr[0]?.ToString();
                                    info.Tapped += Character_Tapped;
                                    info.TextColor = allColor;
                                    info.DetailColor = Color.White;
                                    // The character name is the binding context here;
                                    // Character_Tapped passes the tapped cell on to ShowContent.
                                    info.BindingContext = rdr[0];
                                    this.tablesection_1.Add(info);
                                }
                                rdr.Close();
                                waitingToLoadRows(false);
                                conn2.Close();
                            }
                            catch { error = 1; }
                            switch (error)
                            {
                                case 1:
                                    waitingToLoadRows(false);
                                    await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_559", "حسنا");
                                    break;
                            }
                            conn2.Close();
                        }
                        else
                        {
                            if (await DisplayAlert("تنبيه", "يجب تفعيل البرو مود اولا", "تفعيل البرو مود", "إغلاق"))
                            {
                                this.CurrentPage = Children[3];
                            }
                        }
                        break;

                    case "الاغنى(بنك ومال اليد)":
                        if (CheckLicenseOnLineFunctions())
                        {
                            this.tablesection_1.Clear();
                            MySqlConnection conn2 = new MySqlConnection(myConnectionString);
                            error = 0;
                            try
                            {
                                conn2.Open();
                                waitingToLoadRows(true);
                                // Ranks by the sum of bank and cash: bankmoney 500 plus money 20
                                // displays as "[$520] name".
                                string query2 = "SELECT charactername, bankmoney+money FROM characters ORDER BY bankmoney + money DESC LIMIT 10";
                                MySqlCommand cmd2 = new MySqlCommand(query2, conn2);
                                MySqlDataReader rdr = await cmd2.ExecuteReaderAsync();
                                while (await rdr.ReadAsync())
                                {
                                    TextCell info = new TextCell();
                                    info.Text = "[$" + rdr[1]?.ToString() + "] " + rdr[0]?.ToString();
                                    info.Tapped += Character_Tapped;
                                    info.TextColor = allColor;
                                    info.DetailColor = Color.White;
                                    info.BindingContext = rdr[0];
                                    this.tablesection_1.Add(info);
                                }
                                rdr.Close();
                                waitingToLoadRows(false);
                                conn2.Close();
                            }
                            catch { error = 1; }
                            switch (error)
                            {
                                case 1:
                                    waitingToLoadRows(false);
                                    await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_560", "حسنا");
                                    break;
                            }
                            conn2.Close();
                        }
                        else
                        {
                            if (await DisplayAlert("تنبيه", "يجب تفعيل البرو مود اولا", "تفعيل البرو مود", "إغلاق"))
                            {
                                this.CurrentPage = Children[3];
                            }
                        }
                        break;

                    case "المقبرةCK":
                        this.tablesection_1.Clear();
                        MySqlConnection conn4 = new MySqlConnection(myConnectionString);
                        error = 0;
                        try
                        {
                            conn4.Open();
                            waitingToLoadRows(true);
                            // Lists characters whose cked column is 1, with ck_info as the detail
                            // line. These cells get no BindingContext, unlike the other lists.
                            string query2 = "SELECT charactername,ck_info FROM characters WHERE cked=1";
                            MySqlCommand cmd2 = new MySqlCommand(query2, conn4);
                            MySqlDataReader rdr = await cmd2.ExecuteReaderAsync();
                            while (await rdr.ReadAsync())
                            {
                                TextCell info = new TextCell();
                                info.Text = rdr[0].ToString();
                                info.Detail = rdr[1].ToString();
                                info.Tapped += Character_Tapped;
                                info.TextColor = allColor;
                                info.DetailColor = Color.White;
                                this.tablesection_1.Add(info);
                            }
                            rdr.Close();
                            waitingToLoadRows(false);
                        }
                        catch { error = 1; }
                        switch (error)
                        {
                            case 1:
                                waitingToLoadRows(false);
                                await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_561", "حسنا");
                                break;
                        }
                        conn4.Close();
                        break;

                    case "الفاكشنات":
                        this.tablesection_1.Clear();
                        MySqlConnection conn5 = new MySqlConnection(myConnectionString);
                        error = 0;
                        try
                        {
                            conn5.Open();
                            waitingToLoadRows(true);
                            // The faction id is kept on each cell so that Faction_Tapped can query
                            // that faction's members.
                            string query2 = "SELECT id,name,bankbalance FROM factions";
                            MySqlCommand cmd2 = new MySqlCommand(query2, conn5);
                            MySqlDataReader rdr = await cmd2.ExecuteReaderAsync();
                            while (await rdr.ReadAsync())
                            {
                                TextCell info = new TextCell();
                                info.Text = "[" + rdr[1]?.ToString() + "] ";
                                info.Detail = "bank:$" + rdr[2].ToString();
                                info.Tapped += Faction_Tapped;
                                info.TextColor = allColor;
                                info.DetailColor = Color.White;
                                info.BindingContext = rdr[0];
                                this.tablesection_1.Add(info);
                            }
                            rdr.Close();
                            waitingToLoadRows(false);
                        }
                        catch { error = 1; }
                        switch (error)
                        {
                            case 1:
                                waitingToLoadRows(false);
                                await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_562", "حسنا");
                                break;
                        }
                        conn5.Close();
                        break;
                }
            }


        }

        /// <summary>
        /// Replaces the faction list with that faction's members, marking each as Leader or Member.
        /// It requires the same license check as the top lists.
        /// </summary>
        private async void Faction_Tapped(object sender, EventArgs e)
        {
            if (CheckLicenseOnLineFunctions())
            {
                // The id comes from the BindingContext set in the factions case and is sent as a
                // query parameter, not concatenated into the SQL.
                string factionID = ((TextCell)sender).BindingContext.ToString();

                string myConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" + port2 + ";password=" + password2;

                MySqlConnection conn = new MySqlConnection(myConnectionString);

                try
                {
                    this.tablesection_1.Clear();
                    conn.Open();//open connection
                    waitingToLoadRows(true);
                    MySqlCommand cmd = new MySqlCommand("SELECT faction_rank,faction_leader,charactername FROM characters WHERE faction_id=@theFactionID", conn);
                    cmd.Parameters.AddWithValue("@theFactionID", factionID);
                    MySqlDataReader rdr = await cmd.ExecuteReaderAsync();
                    while (await rdr.ReadAsync())
                    {
                        TextCell info = new TextCell();
                        info.Text = rdr[2].ToString();
                        // Only a faction_leader value of 1 counts as leader; a NULL value fails
                        // int.Parse and leads to the ERROR_563 alert.
                        if (int.Parse(rdr[1].ToString()) == 1) info.Detail = "Leader"; else info.Detail = "Member";
                        info.Tapped += Character_Tapped;
                        info.TextColor = allColor;
                        info.DetailColor = Color.White;
                        this.tablesection_1.Add(info);
                    }
                    // Clearing the picker selection means that choosing the factions item again
                    // counts as a change and reloads the faction list.
                    this.section_Picker.SelectedIndex = -1;
                    rdr.Close();
                    waitingToLoadRows(false);
                    conn.Close();
                }
                catch { waitingToLoadRows(false); await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_563", "حسنا"); }
                conn.Close();
            }
            else
            {
                if (await DisplayAlert("تنبيه", "يجب تفعيل البرو مود اولا لعرض لاعبين الفاكشن", "تفعيل البرو مود", "إغلاق"))
                {
                    // Index 3 is the same tab the top-list cases open for activating pro mode.
                    this.CurrentPage = Children[3];
                }
            }
        }
    }

}
