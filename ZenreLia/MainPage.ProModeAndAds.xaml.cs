/*
 * Runs the main page's handlers for license-gated administration of a game server's MySQL
 * database, for settings switches kept through Service, for online license checks, for loading a
 * downloaded command list into table sections, and for ads, credits and server start. The gated
 * actions first call CheckLicenseOnLineFunctions, which needs the stored ActiveProMode value to be
 * 1 and a remote page whose body equals Startup.License; without it they offer the fourth tab.
 * Rewarded-ad clicks pass through the AntiSpam_1, AntiSpam_2 and AntiSpam_3 flags and one-second
 * timers that keep btn_ShowAds disabled, and a reward raises credits in the backend accounts table
 * before getCredits refreshes the shared credits field. Loading information and starting the
 * server share the canClick flag, which delayCanClick holds false for at least 15 seconds.
 */
using MarcTron.Plugin;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ZenreLia
{
    public partial class MainPage : TabbedPage
    {
        #region **********☆Activity☆**********
        /// <summary>
        /// Bans the account named in Entry_NameAccountBan: its id and serial are read from accounts
        /// and written with the reason into bans.
        /// </summary>
        private async void btn_AccountBan_Clicked(object sender, EventArgs e)
        {
            checkUpdates(false);
            if (CheckLicenseOnLineFunctions() == true)
            {
                // Both fields are required; the method returns before any connection is opened.
                if (isEntryEmpty(Entry_NameAccountBan) || isEntryEmpty(Entry_ReasonAccountBan))
                {
                    await DisplayAlert("تنبيه", "يرجى ملئ كافة الحقول", "حسنا");
                    return;
                }
                //Connect
                string MyConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" + port2 + ";password=" + password2 + "";
                MySqlConnection conn = new MySqlConnection(MyConnectionString);
                // A second connection is needed because the reader on conn stays open, and a
                // MySqlConnector connection cannot run another command while its reader is open.
                MySqlConnection conn2 = new MySqlConnection(MyConnectionString);
                try
                {
                    conn.Open();
                    conn2.Open();

                    //Get Owner ID and Owner Serial
                    MySqlCommand cmd = new MySqlCommand("SELECT id,mtaserial FROM accounts WHERE username=@username", conn);
                    cmd.Parameters.AddWithValue("@username", Entry_NameAccountBan.Text);
                    var rdr = await cmd.ExecuteReaderAsync();
                    // When no account has that username, reading rdr[0] throws and the catch shows
                    // the error-or-not-found alert.
                    await rdr.ReadAsync();
                    int OwnerID = int.Parse(rdr[0].ToString());
                    string OwnerSerial = rdr[1].ToString();
                    //Insert Ban Information
                    MySqlCommand cmd2 = new MySqlCommand("INSERT INTO bans(account,serial,reason) VALUES(@account,@serial,@reason)", conn2);
                    cmd2.Parameters.AddWithValue("@account", OwnerID.ToString());
                    cmd2.Parameters.AddWithValue("@serial", OwnerSerial);
                    cmd2.Parameters.AddWithValue("@reason", Entry_ReasonAccountBan.Text);
                    await cmd2.ExecuteNonQueryAsync();
                    await DisplayAlert("تم ذلك", "تم تبنيد الحساب\n" + Entry_NameAccountBan.Text + "\nللسبب الاتي:\n" + Entry_ReasonAccountBan.Text + " \nيرجى الانتباه انه لن يتم طرده من السيرفر,قم بطرده يدويا اذا كنت بالسيرفر او قم بإعادة تشغيل السيرفر ولن يتمكن من الدخول مرة اخرى\n\n galsazo-host.example", "إغلاق");
                }
                catch
                {
                    await DisplayAlert("حدث خطئ", "حدث خطئ او لم يتم العثور على الحساب", "حسنا");
                }
                // These run after both the success and failure paths, so the entries are cleared
                // either way.
                conn.Close();
                conn2.Close();
                Entry_NameAccountBan.Text = "";
                Entry_ReasonAccountBan.Text = "";
            }
            else
            {
                // Without a valid license the user may jump to the fourth tab, the same one
                // btnActiveProMode_Clicked opens.
                if (await DisplayAlert("تنبيه", "يجب تفعيل البرو مود اولا", "تفعيل البرو مود", "إغلاق"))
                {
                    CurrentPage = Children[3];
                }
            }
        }
        /// <summary>
        /// Deletes every row of vehicle_logs after confirmation; unlike the ban, this needs no
        /// license check, and the deleted rows cannot be restored.
        /// </summary>
        private async void btn_ClearvehLogs_Clicked(object sender, EventArgs e)
        {
            checkUpdates(false);
            if (await DisplayAlert("معلومات", "يؤدي هذا الزر إلى:\n\n مسح جميع سجلات السيارات\n تشمل السجلات من اشترى او صنع السيارة ومن باعها\n تشمل من قفل ومن فتح السيارة\n لايمكن إسترداد السجل بعد مسحه, اذا لم ترغب بالإكمال اضغط إغلاق ولن يتم التنفيذ", "تنفيذ", "إغلاق"))
            {
                //Connect
                string MyConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" + port2 + ";password=" + password2 + "";
                MySqlConnection conn = new MySqlConnection(MyConnectionString);
                try
                {
                    conn.Open();
                    MySqlCommand cmd = new MySqlCommand("DELETE FROM vehicle_logs", conn);
                    await cmd.ExecuteNonQueryAsync();
                    conn.Close();
                    await DisplayAlert("تم الأمر", "تم تنظيف سجل السيارات", "حسنا");
                }
                catch
                {
                    await DisplayAlert("حدث خطئ", "حدث خطئ ما\nERROR_571", "حسنا");
                }
                // Covers the failure path; on success conn is already closed, and closing it again
                // does nothing.
                conn.Close();
            }
        }
        /// <summary>
        /// Same flow as btn_ClearvehLogs_Clicked, applied to interior_logs.
        /// </summary>
        private async void btn_ClearIntLogs_Clicked(object sender, EventArgs e)
        {
            checkUpdates(false);
            if (await DisplayAlert("معلومات", "يؤدي هذا الزر إلى:\n\n مسح جميع سجلات البيوت والمحلات والداخليات\n تشمل السجلات من اشترى او صنع الداخلية ومن باعها\n تشمل من قفل ومن فتح الداخلية\n لايمكن إسترداد السجل بعد مسحه, اذا لم ترغب بالإكمال اضغط إغلاق ولن يتم التنفيذ", "تنفيذ", "إغلاق"))
            {
                //Connect
                string MyConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" + port2 + ";password=" + password2 + "";
                MySqlConnection conn = new MySqlConnection(MyConnectionString);
                try
                {
                    conn.Open();
                    MySqlCommand cmd = new MySqlCommand("DELETE FROM interior_logs", conn);
                    await cmd.ExecuteNonQueryAsync();
                    conn.Close();
                    await DisplayAlert("تم الأمر", "تم تنظيف سجل البيوت والداخليات", "حسنا");
                }
                catch
                {
                    await DisplayAlert("حدث خطئ", "حدث خطئ ما\nERROR_572", "حسنا");
                }
                conn.Close();
            }
        }
        /// <summary>
        /// Opens the check page with the same server, user, database, port and password parts used
        /// for the connection strings above, once the license is valid and the user confirms.
        /// </summary>
        private async void btn_CheckHacker_Clicked(object sender, EventArgs e)
        {
            checkUpdates(false);
            if (CheckLicenseOnLineFunctions() == true)
            {
                if (await DisplayAlert("معلومات", "يؤدي هذا الزر إلى:\n\n إظهار الأموال الموضوعة على ارض الماب او الداخليات واظهار كيفية الذهاب إليها ومعرفة من صاحبها\n", "تنفيذ", "إغلاق"))
                {
                    await Navigation.PushAsync(new check(ip2, user2, database2, port2, password2));
                }
            }
            else
            {
                if (await DisplayAlert("تنبيه", "يجب تفعيل البرو مود اولا", "تفعيل البرو مود", "إغلاق"))
                {
                    CurrentPage = Children[3];
                }
            }
        }
        #endregion

        #region **********☆Database Functions☆**********
        //Load Settings
        private void LoadSettings()
        {
            //DisappearStats
            if (isTrue("DisappearStats") == true)
            {
                // Each switch mirrors its stored setting; setting On to a new value raises that
                // switch's OnChanged handler, which stores the value again.
                DisappearStats.On = true;
            }
            else
            {
                DisappearStats.On = false;
            }

            //HaveConstID
            if (isTrue("HaveConstID") == true)
            {
                HaveConstID.On = true;
            }
            else
            {
                HaveConstID.On = false;
            }

            //ActiveProMode
            if (isTrue("ActiveProMode") == true)
            {
                // This raises ActiveProMode_OnChanged, but the stored value is already 1 there, so
                // it neither prompts nor stores anything.
                ActiveProMode.On = true;
                // lbl_FreeVersion changes only here; the else branch leaves its text as it was.
                lbl_FreeVersion.Text = "ProMode";
            }
            else
            {
                ActiveProMode.On = false;
            }

        }

        //Check if has value 1 or 0
        public static Boolean isTrue(string ColName)
        {
            // Returns from the first row read: true only when its settingValue is 1, and false
            // when it is anything else or when there are no rows.
            Service service = new Service();
            foreach (var item in service.ReadRow(ColName))
            {
                if (item.settingValue == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
        #endregion

        #region **********☆Handle Switch Cells☆**********
        //Disappear Stats
        private void DisappearStats_OnChanged(object sender, ToggledEventArgs e)
        {
            // Stores 1 or 0 under the setting's name through Service; LoadSettings reads it back
            // with isTrue.
            Service service = new Service();
            if (((SwitchCell)sender).On)
            {
                service.addNewSetting("DisappearStats", 1);
            }
            else
            {
                service.addNewSetting("DisappearStats", 0);
            }
        }
        //HaveConstID
        private void HaveConstID_OnChanged(object sender, ToggledEventArgs e)
        {
            Service service = new Service();
            if (((SwitchCell)sender).On)
            {
                service.addNewSetting("HaveConstID", 1);
            }
            else
            {
                service.addNewSetting("HaveConstID", 0);
            }
        }
        //ActiveProMode
        private async void ActiveProMode_OnChanged(object sender, ToggledEventArgs e)
        {
            // Reads the stored ActiveProMode value; with several rows the last one read decides,
            // unlike isTrue, which uses the first.
            Service service = new Service();
            var data = service.ReadRow("ActiveProMode");
            Boolean isActivated = false;
            foreach (var item in data)
            {
                if (item.settingValue == 1)
                {
                    isActivated = true;
                }
                else
                {
                    isActivated = false;
                }
            }

            var holder = (SwitchCell)sender;
            if (holder.On)
            {
                // When the stored value is already 1, switching on neither prompts nor stores
                // anything.
                if (isActivated == false)
                {
                    if (await DisplayAlert("معلومات", "يوفر البرو مود المميزات الاتية:\n (1)✅تحديثات مجانية للأقسام المدفوعة\n (2)✅بدون إعلانات\n (3)✅تغيير باسوورد حساب لاعب\n (4)✅إعطاء بان لحساب لاعب\n (5)✅كشف الغشاشين/السارقين\n (6)✅إمكانية دخول الفاكشنات ورؤية لاعبينها\n (7)✅عرض الشخصيات الاكثر تواجدا\n (8)✅عرض شخصيات الحساب\n (9)✅عرض إحصائيات الحساب\n (10)✅عرض الأغنى(بنك ومال يد)", "تفعيل", "إغلاق"))
                    {
                        ActiveTheProMode();
                    }
                    else
                    {
                        // Switching back off raises this handler again with On false, which stores
                        // 0.
                        holder.On = false;
                    }
                }
            }
            else
            {
                // Switching off only stores 0; no online check or support prompt follows.
                service.addNewSetting("ActiveProMode", 0);
            }
        }

        #endregion

        #region **********☆Check☆**********
        /// <summary>
        /// True only when the stored ActiveProMode value, taken from the last row read, is 1 and
        /// the remote page body equals the license text; the download blocks the calling thread
        /// and, with no catch here, a network error propagates to the caller.
        /// </summary>
        private Boolean CheckLicenseOnLineFunctions()
        {
            Service service = new Service();
            var data = service.ReadRow("ActiveProMode");
            int isActivated = 0;
            foreach (var item in data)
            {
                isActivated = item.settingValue;
            }
            if (isActivated == 1)
            {
                String mytext = Startup.License;
                WebClient myclient = new WebClient();
                // The license is escaped into the page name, and the body must match it character
                // for character, so license ABC with a body of ABC plus a trailing newline gives
                // false.
                string myresult = myclient.DownloadString("https://galsazo-host.example/ZenreLia/" + Uri.EscapeDataString(mytext) + ".php");
                if (myresult == mytext)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Same remote comparison as CheckLicenseOnLineFunctions without needing a stored value
        /// first; a match stores ActiveProMode as 1, and any exception shows an alert that is not
        /// awaited and returns false.
        /// </summary>
        private Boolean CheckLicenseOnLine(String License)
        {
            Service service = new Service();
            try
            {
                String mytext = License;
                WebClient myclient = new WebClient();
                string myresult = myclient.DownloadString("https://galsazo-host.example/ZenreLia/" + Uri.EscapeDataString(mytext) + ".php");
                if (myresult == mytext)
                {
                    // Storing 1 is what later lets CheckLicenseOnLineFunctions go on to its online
                    // check.
                    service.addNewSetting("ActiveProMode", 1);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_574", "حسنا");
                return false;
            }


        }

        /// <summary>
        /// The license is stored under the License setting before it is checked, so it stays stored
        /// when the check fails.
        /// </summary>
        private async void ActiveTheProMode()
        {
            String LicenseKey = Startup.License;
            Service service = new Service();
            service.addNewSetting("License", LicenseKey);
            if (CheckLicenseOnLine(LicenseKey) == true)
            {
                await DisplayAlert("تنبيه", "تم التحقق من الرخصة", "حسنا");
            }
            else
            {
                // Turning the switch off raises ActiveProMode_OnChanged, which stores 0.
                ActiveProMode.On = false;
                string text = "Galsazo-HostRP ارغب بتفعيل البرو مود لتطبيق\n\nأتفهم انه ليس مجاني وارغب بالدفع وسأذكر طريقة الدفع المناسبة لي\n\n المعرف الخاص بجهازي الذي أود تفعيل البرو مود عليه\n\n " + LicenseKey + "";
                // The first button opens the messaging link with the text at once; the second
                // copies the text and offers a list of channels.
                if (await DisplayAlert("مراسلة فريق الدعم", text, "راسل وتساب فريق الدعم", "نسخ"))
                {
                    await Launcher.OpenAsync("https://wa.me/+15555550100?text=" + text + "");
                }
                else
                {
                    string[] arrayButton = new string[] { "ديسكورد", "فيسبوك", "فتح موقع فريق الدعم", "وتساب" };
                    // Copied before the channel sheet opens, so the text is on the clipboard even
                    // if the sheet is closed.
                    await Clipboard.SetTextAsync(text);
                    var action = await DisplayActionSheet("تم النسخ, إختر  وسيتم فتحه مباشرة", "إغلاق", null, arrayButton);
                    switch (action)
                    {
                        case "ديسكورد":
                            await Launcher.OpenAsync("https://galsazo-host.example/discord");
                            break;
                        case "فيسبوك":
                            await Launcher.OpenAsync("https://galsazo-host.example/facebook");
                            break;
                        case "فتح موقع فريق الدعم":
                            await Launcher.OpenAsync("https://galsazo-host.example/cart.php?gid=26");
                            break; ;
                        case "وتساب":
                            await Launcher.OpenAsync("https://wa.me/+15555550100?text=" + text + "");
                            break;
                    }

                }
            }
        }
        #endregion

        #region **********☆Download commands List☆**********
        /// <summary>
        /// Downloads the command feed once and turns it into cells: entries are separated by three
        /// underscores and fields by three exclamation marks, in the order title, detail, copy
        /// text, section. For example A!!!B!!!C!!!WEBSITE becomes a cell with Text A, Detail B and
        /// BindingContext C in WEBSITE, tapped through Command_Tapped.
        /// </summary>
        private async void btn_DownloadCommands_Clicked(object sender, EventArgs e)
        {
            checkUpdates(false);
            int with_errors = 0;
            try
            {
                if (isLoadedBefore == false)
                {
                    spaceLable.IsVisible = false;
                    btn_DownloadCommands.IsVisible = false;
                    // Set before the await, together with hiding the button, so a second tap
                    // during the download does not start another load.
                    isLoadedBefore = true;
                    MTASERVERS_section.Clear();
                    PROMODE_section.Clear();
                    WEBSITE.Clear();
                    WebClient downloader = new WebClient();
                    string feed = await downloader.DownloadStringTaskAsync("http://galsazo-host.example/ZenreLia/commands.php");
                    string[] entries = feed.Split(new string[] { "___" }, StringSplitOptions.None);
                    foreach (string entry in entries)
                    {
                        string[] fields = entry.Split(new string[] { "!!!" }, StringSplitOptions.None);
                        // An entry with fewer than four fields throws here or at fields[3], which
                        // ends the loop and lands in the catch.
                        TextCell cell = new TextCell { Text = fields[0], Detail = fields[1], BindingContext = fields[2], TextColor = Color.White, DetailColor = Color.White };
                        // Trim lets the section name match despite surrounding whitespace, such as
                        // a trailing newline on the last entry; names matching no case are
                        // skipped.
                        switch (fields[3].Trim())
                        {
                            case "MTASERVERS_section":
                                cell.Tapped += Command_Tapped;
                                MTASERVERS_section.Add(cell);
                                break;
                            case "PROMODE_section":
                                cell.Tapped += Command_Tapped;
                                PROMODE_section.Add(cell);
                                break;
                            case "WEBSITE":
                                cell.Tapped += Command_Tapped;
                                WEBSITE.Add(cell);
                                break;
                            case "Missions":
                                cell.Tapped += DownloadedMission_Tapped;
                                Missions.Add(cell);
                                break;
                        }
                    }
                }
            }
            catch
            {
                // The alert is raised from this flag after the try/catch; cells added before the
                // failure stay in their sections.
                with_errors = 1;
                // A failed download may be tried again.
                isLoadedBefore = false;
                spaceLable.IsVisible = true;
                btn_DownloadCommands.IsVisible = true;
            }
            if (with_errors == 1)
            {
                await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_575", "حسنا");
            }
        }
        /// <summary>
        /// Feed missions only show their title and detail.
        /// </summary>
        private async void DownloadedMission_Tapped(object sender, EventArgs e)
        {
            TextCell cell = (TextCell)sender;
            await DisplayAlert(cell.Text, cell.Detail, "Ok");
        }
        private async void Command_Tapped(object sender, EventArgs e)
        {
            TextCell cell = (TextCell)sender;
            if (await DisplayAlert(cell.Text, cell.Detail, "انسخ", "إغلاق") == true)
            {
                // Interpolation turns the BindingContext into text, giving an empty string when it
                // is null.
                await Clipboard.SetTextAsync($"{cell.BindingContext}");
            }
        }
        #endregion
        private void btnActiveProMode_Clicked(object sender, EventArgs e)
        {
            CurrentPage = Children[3];
        }
        #region **********☆Monetization☆**********
        /// <summary>
        /// Runs the license check only once, on the first ad load while isNeedToCheck is true;
        /// without a valid license the listed ad views are made visible.
        /// </summary>
        private void Ads_AdsLoaded(object sender, EventArgs e)
        {
            if (isNeedToCheck == true)
            {
                isNeedToCheck = false;
                if (CheckLicenseOnLineFunctions() == false)
                {
                    Ads0.IsVisible = true;
                    Ads1.IsVisible = true;
                    Ads2.IsVisible = true;
                    Ads3.IsVisible = true;
                    Ads4.IsVisible = true;
                    Ads6.IsVisible = true;
                    Ads7.IsVisible = true;
                    Ads8.IsVisible = true;
                    Ads9.IsVisible = true;
                    Ads10.IsVisible = true;
                    Ads11.IsVisible = true;
                    Ads12.IsVisible = true;
                    Ads13.IsVisible = true;
                    Ads14.IsVisible = true;
                    Ads15.IsVisible = true;
                }
            }
        }

        private void Ads_AdsFailedToLoad(object sender, CustomEventArgs.MTEventArgs e)
        {           
        }

        /// <summary>
        /// Requests a rewarded video only when both AntiSpam_1 and the button allow it, then starts
        /// a 15-second cooldown at once, whatever the ad outcome.
        /// </summary>
        private async void btn_ShowAds_Clicked(object sender, EventArgs e)
        {
            if (AntiSpam_1 == true && btn_ShowAds.IsEnabled == true)
            {
                AntiSpam_1 = false;
                btn_ShowAds.IsEnabled = false;
                CrossMTAdmob.Current.LoadRewardedVideo("YOUR_REWARDED_AD_UNIT_ID");
                // Each handler is removed before being added so repeated clicks leave exactly one
                // subscription; removing one that is not attached does nothing.
                CrossMTAdmob.Current.OnRewardedVideoAdLoaded -= Current_OnRewardedVideoAdLoaded;
                CrossMTAdmob.Current.OnRewardedVideoAdFailedToLoad -= Current_OnRewardedVideoAdFailedToLoad;
                CrossMTAdmob.Current.OnRewarded -= Current_OnRewarded;
                CrossMTAdmob.Current.OnRewardedVideoAdLeftApplication -= Current_OnRewardedVideoAdLeftApplication;
                CrossMTAdmob.Current.OnRewardedVideoAdLoaded += Current_OnRewardedVideoAdLoaded;
                CrossMTAdmob.Current.OnRewardedVideoAdFailedToLoad += Current_OnRewardedVideoAdFailedToLoad;
                CrossMTAdmob.Current.OnRewarded += Current_OnRewarded;
                CrossMTAdmob.Current.OnRewardedVideoAdLeftApplication += Current_OnRewardedVideoAdLeftApplication;
                timer_AntiSpam_1(15);
            }
            else
            {
                // Reached when the button is enabled while AntiSpam_1 is still false, as when
                // timer_AntiSpam_2 re-enables it before timer_AntiSpam_1 ends; the 120-second
                // timer then runs beside any earlier one.
                btn_ShowAds.IsEnabled = false;
                AntiSpam_1 = false;
                timer_AntiSpam_1(120);
                await DisplayAlert("Spam", "يرجى عدم تكرار الضغط على اي زر لإن ذلك يؤدي الى حظرك مؤقتا\n تم حظرك 120 ثانية", "حسنا");
                await Task.Delay(5640);
                btn_ShowAds.IsEnabled = false;
                AntiSpam_1 = false;
                await Task.Delay(2320);
                btn_ShowAds.IsEnabled = false;
                AntiSpam_1 = false;
            }
        }
        /// <summary>
        /// Counts down once per second in the captured time variable, showing it in
        /// lbl_ads_information; returning false at zero stops the timer, so for 15 the label shows
        /// 14 down to 0 and the button returns after about 15 seconds.
        /// </summary>
        private void timer_AntiSpam_1(int time)
        {
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                time = time - 1;
                lbl_ads_information.Text = time.ToString();
                // Every running timer disables the button on each tick, so when two run, the one
                // that ends first re-enables it only until the other's next tick.
                btn_ShowAds.IsEnabled = false;
                AntiSpam_1 = false;
                if (time == 0)
                {
                    btn_ShowAds.IsEnabled = true;
                    AntiSpam_1 = true;
                    return false;
                }
                else
                {
                    return true;
                }
            });
        }
        /// <summary>
        /// AntiSpam_2 allows one reward per 8-second window before the credit increase.
        /// </summary>
        private void Current_OnRewarded(object sender, CustomEventArgs.MTEventArgs e)
        {
            if (AntiSpam_2 == true)
            {
                AntiSpam_2 = false;
                btn_ShowAds.IsEnabled = false;
                timer_AntiSpam_2(8);
                increaseCredits();
            }
        }

        /// <summary>
        /// Same countdown as timer_AntiSpam_1, applied to AntiSpam_2 and without updating the
        /// label.
        /// </summary>
        private void timer_AntiSpam_2(int time)
        {
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                time = time - 1;
                btn_ShowAds.IsEnabled = false;
                AntiSpam_2 = false;
                if (time == 0)
                {
                    btn_ShowAds.IsEnabled = true;
                    AntiSpam_2 = true;
                    return false;
                }
                else
                {
                    return true;
                }
            });
        }
        /// <summary>
        /// Only shows the warning; no flag or timer changes here.
        /// </summary>
        private async void Current_OnRewardedVideoAdLeftApplication(object sender, EventArgs e)
        {
            await DisplayAlert("تحذير", "تم ايقافك لمدة دقيقة بسبب خروجك من الاعلان", "حسنا");
        }

        private void Current_OnRewardedVideoAdLoaded(object sender, EventArgs e)
        {
            // A loaded rewarded video is shown straight away.
            CrossMTAdmob.Current.ShowRewardedVideo();
        }

        private void Current_OnRewardedVideoAdFailedToLoad(object sender, CustomEventArgs.MTEventArgs e)
        {
            // The alert is not awaited, so the handler returns at once.
            DisplayAlert("فشل", "فشل عرض الإعلان وفشل جمع النقاط", "حسنا");
        }
        /// <summary>
        /// Adds one credit when the device's MaxDailyAllow in accounts is not 0, taking one from
        /// the allowance in the same UPDATE, and sets AntiSpam_3 true 15 seconds later.
        /// </summary>
        private async void increaseCredits()
        {
            if (AntiSpam_3 == true)
            {
                MySqlConnection conn = new MySqlConnection(BackendConnectionString);
                // conn2 serves the read and conn the update, because the reader on conn2 is still
                // open when the update runs.
                MySqlConnection conn2 = new MySqlConnection(BackendConnectionString);
                try
                {
                    conn2.Open();
                    string theDeviceID = Startup.License;
                    //Select daily allowance
                    var cmd2 = new MySqlCommand("SELECT MaxDailyAllow FROM accounts WHERE DeviceID=@theDeviceID", conn2);
                    cmd2.Parameters.Add("@theDeviceID", MySqlDbType.String);
                    cmd2.Parameters["@theDeviceID"].Value = theDeviceID;
                    var rdr = await cmd2.ExecuteReaderAsync();
                    await rdr.ReadAsync();
                    // The allowance is compared as text: with MaxDailyAllow 3 the update leaves it
                    // at 2 and adds 1 to credits, and at 0 only the limit alert is shown. A
                    // missing row makes rdr[0] throw into the catch.
                    if (rdr[0].ToString() != "0")
                    {
                        conn.Open();
                        //Update credits
                        var cmd3 = new MySqlCommand("UPDATE accounts SET credits=credits+1,MaxDailyAllow=MaxDailyAllow-1 WHERE DeviceID=@theDeviceID", conn);
                        cmd3.Parameters.Add("@theDeviceID", MySqlDbType.String);
                        cmd3.Parameters["@theDeviceID"].Value = theDeviceID;
                        await cmd3.ExecuteNonQueryAsync();
                        // getCredits is not awaited, so the display refresh runs while this method
                        // waits 15 seconds.
                        getCredits();
                        await Task.Delay(15000);
                        AntiSpam_3 = true;
                    }
                    else
                    {
                        await DisplayAlert("تنبيه", "تم بلوغ الحد الاقصى من الإعلانات اليوم,حاول مرة اخرى غدا", "حسنا");
                    }
                }
                catch
                {
                    await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_577 يتعلق بزيادة الكريدت لديك,جرب إستخدام في بي ان", "حسنا");
                }
                conn2.Close();
                conn.Close();
            }
        }

        /// <summary>
        /// Loads an interstitial only without a valid license; the type picks the ad unit, and an
        /// unknown type loads nothing while still wiring the loaded handler.
        /// </summary>
        private void ShowNewAds(string type)
        {
            if (CheckLicenseOnLineFunctions() == false)
            {
                CrossMTAdmob.Current.UserPersonalizedAds = true;
                if (type == "Appstart")
                {
                    CrossMTAdmob.Current.LoadInterstitial("YOUR_APPSTART_AD_UNIT_ID");
                }
                else if (type == "Premierad")
                {
                    CrossMTAdmob.Current.LoadInterstitial("YOUR_INTERSTITIAL_AD_UNIT_ID");
                }
                else if (type == "Middle_side")
                {
                    CrossMTAdmob.Current.LoadInterstitial("YOUR_INTERSTITIAL_AD_UNIT_ID");
                }
                // Removing before adding keeps a single subscription across calls; the ad is shown
                // once it has loaded.
                CrossMTAdmob.Current.OnInterstitialLoaded -= Current_OnInterstitialLoaded;
                CrossMTAdmob.Current.OnInterstitialLoaded += Current_OnInterstitialLoaded;
            }
        }

        private void Current_OnInterstitialLoaded(object sender, EventArgs e)
        {
            CrossMTAdmob.Current.ShowInterstitial();
        }

        /// <summary>
        /// Reads this device's credits into the shared credits field, which Prize_Tapped puts into
        /// its redemption text, then types the page title one letter every 40 ms before updating
        /// lbl_Credits.
        /// </summary>
        private async void getCredits()
        {
            MySqlConnection conn = new MySqlConnection(BackendConnectionString);
            try
            {
                string theDeviceID = Startup.License;
                conn.Open();
                //Select credits
                var cmd2 = new MySqlCommand("SELECT credits FROM accounts WHERE DeviceID=@theDeviceID", conn);
                cmd2.Parameters.Add("@theDeviceID", MySqlDbType.String);
                cmd2.Parameters["@theDeviceID"].Value = theDeviceID;
                var rdr = await cmd2.ExecuteReaderAsync();
                await rdr.ReadAsync();
                // int.Parse throws on a null or non-numeric value, as does rdr[0] when no row was
                // read; both end in the catch alert.
                credits = int.Parse(rdr[0].ToString());
                await Task.Delay(1000);
                string title = "Galsazo-Host.example - Credits: " + credits;
                Title = "";
                // A title of 35 characters takes about 1.4 seconds to appear.
                foreach (char letter in title)
                {
                    Title = Title + letter;
                    await Task.Delay(40);
                }
                lbl_Credits.Text = "Your Credits is: " + credits + "";
            }
            catch
            {
                await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_578", "حسنا");
            }
            conn.Close();
        }
        #endregion
        #region **********☆Load Informartion & Start&Stop & Resources and Backup☆**********
        //delay Can Click
        private async void delayCanClick()
        {
            // Blocks clicks for 15 seconds, then types the signature into lbl_OGPMessage one
            // character every 50 ms, so the block lasts 15 seconds plus the typing, about one more
            // second for 20 characters.
            canClick = false;
            await Task.Delay(15000);
            lbl_OGPMessage.Text = "";
            string signature = "Galsazo-Host.example";
            foreach (char item in signature)
            {
                lbl_OGPMessage.Text = lbl_OGPMessage.Text + item;
                await Task.Delay(50);
            }
            canClick = true;
        }

        private void btn_LoadInformation_Clicked(object sender, EventArgs e)
        {
            // A click during the cooldown only shows the wait message.
            if (canClick == false)
            {
                lbl_OGPMessage.Text = "يجب الإنتظار 15 ثانية";
                return;
            }
            btn_RestoreOldData.IsVisible = false;
            LoadInformation();
            delayCanClick();
        }

        private async void btn_startServer_Clicked(object sender, EventArgs e)
        {
            // Runs before the cooldown check, so even a refused click triggers it.
            displayPopAds();
            
                if (canClick == false)
            {
                lbl_OGPMessage.Text = "يجب الإنتظار 15 ثانية";
            }
            else
            {
                // Cleared at once so another click during the request is refused; delayCanClick
                // below restarts the cooldown once the request or the no-internet alert is done.
                canClick = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    try
                    {
                        WebClient wc = new WebClient();
                        // The panel API call carries the Token, ip and port values; only the
                        // response text decides the outcome.
                        Uri url = new UriBuilder("https://panel.galsazo-host.example/ogp_api.php?gamemanager/start" + "&token=" + Token + "&ip=" + ip + "&port=" + port + "&mod_key=default").Uri;
                        string result = await wc.DownloadStringTaskAsync(url);

                        // Success is detected only by the phrase been started in the response;
                        // then start is disabled and stop enabled.
                        if (result.Contains("been started"))
                        {
                            lbl_OGPMessage.Text = "تم تشغيل السيرفر";

                            btn_startServer.IsEnabled = false;
                            btn_stopServer.IsEnabled = true;
                        }
                        else
                        {
                            // The message is the third colon-separated part with closing braces
                            // turned to spaces, so {"status":"error","message":"bad token"} gives
                            // "bad token" followed by a space; a response with fewer than two
                            // colons throws into the catch.
                            string error = result.Split(':')[2];
                            error = error.Replace('}', ' ');
                            lbl_OGPMessage.Text = error;
                        }
                    }
                    catch
                    {
                        await DisplayAlert("خطئ", "", "حسنا");
                    }
                }
                else
                {
                    await DisplayAlert("تحذير", "ليس لديك اتصال بالانترنت", "حسنا");
                }
                delayCanClick();

            }
        }
        #endregion
    }
}
