/*
 * Runs the database tools tab of the admin page. Most handlers read entry fields, build a MySQL
 * connection string from the class fields ip2, user2, database2, port2 and password2, run one or
 * more queries and report the result in an alert. The per-character tools share one pattern: look
 * up the account id by username, list that account's character names in an action sheet, then
 * update the character picked by name. Account_Tapped fills a table section with character rows
 * whose taps go to ShowContent. The password tool stores a salted double MD5 hash built from
 * NextSaltDigit and Md5Hash, and each database handler catches its errors and closes its
 * connections after the try block.
 */
using System;
using System.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MySqlConnector;
using Xamarin.Essentials;
using System.Security.Cryptography;

namespace ZenreLia
{
    public partial class MainPage : TabbedPage
    {
        /// <summary>
        /// Handles a tap on an account row. Without CheckLicenseOnLineFunctions passing, the user
        /// only gets a prompt that can switch tabs. With it, an action sheet offers options: one
        /// loads the account's characters into tablesection_1, and another copies the row's text.
        /// </summary>
        private async void Account_Tapped(object sender, EventArgs e)
        {
            if (CheckLicenseOnLineFunctions())
            {
                // The row's BindingContext carries the account id, and its string form becomes the
                // @account query parameter.
                string accountID = ((TextCell)sender).BindingContext.ToString();
                string action = await DisplayActionSheet("حدد الخيار المناسب", "اغلاق", null, new[] { "عرض الشخصيات", "عرض الإحصائيات", "نسخ المحتوى" });
                switch (action)
                {
                    case "عرض الشخصيات":
                        {
                            lbl_0_0.Focus();
                            // Earlier rows are removed first, so characters from two accounts
                            // never appear together in the section.
                            tablesection_1.Clear();
                            string myConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 +
                                             ";port=" + port2 + ";password=" + password2;

                            var conn = new MySqlConnection(myConnectionString);

                            var error = 0;
                            try
                            {
                                conn.Open();
                                var cmd =
                                    new MySqlCommand(
                                        "SELECT charactername,money,bankmoney,hoursplayed,lastarea FROM characters WHERE account=@account",
                                        conn);
                                cmd.Parameters.AddWithValue("@account", accountID);
                                var rdr = await cmd.ExecuteReaderAsync();
                                while (await rdr.ReadAsync())
                                {
                                    var txt = new TextCell();
                                    txt.Tapped += ShowContent;
                                    // Columns are read by position from the SELECT: 0 name, 1
                                    // money, 2 bankmoney, 3 hoursplayed, 4 lastarea. For name Sam,
                                    // 12 hours, area Park this gives "Sam[12H](Park)".
                                    txt.Text = rdr[0] + "[" + rdr[3] + "H](" + rdr[4] + ")";
                                    // The total is computed, not read. For money 100 and bankmoney
                                    // 250 the detail reads "100$ ,bank:$250 Total: 350$". A NULL
                                    // column turns into an empty string, double.Parse throws on
                                    // it, and the catch shows ERROR_564.
                                    txt.Detail = rdr[1] + "$ ,bank:$" + rdr[2] + " Total: " +
                                                 (double.Parse(rdr[1].ToString()) + double.Parse(rdr[2].ToString())) + "$";
                                    txt.TextColor = allColor;
                                    txt.DetailColor = Color.White;
                                    tablesection_1.Add(txt);
                                }

                                section_Picker.SelectedIndex = -1;
                                rdr.Close();
                            }
                            catch
                            {
                                // The catch only records the failure. The alert is shown
                                // afterwards by the switch on this flag.
                                error = 1;
                            }

                            switch (error)
                            {
                                case 0:
                                    break;
                                case 1:
                                    await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_564", "حسنا");
                                    break;
                            }

                            // Reached after both success and failure, so the connection is closed
                            // either way.
                            conn.Close();
                            break;
                        }
                    case "نسخ المحتوى":
                        // Copies the tapped account row itself, with Text and Detail joined by one
                        // space.
                        await Clipboard.SetTextAsync(((TextCell)sender).Text + " " + ((TextCell)sender).Detail);
                        break;
                }
            } else
            {
                if (await DisplayAlert("تنبيه", "يجب تفعيل البرو مود اولا لعرض شخصيات الحساب", "تفعيل البرو مود", "إغلاق"))
                {
                    // Children[3] is the fourth tab of this TabbedPage.
                    CurrentPage = Children[3];
                }
            }
        }

        /// <summary>
        /// Attached to every character row built in Account_Tapped. It offers one copy option, and
        /// dismissing the sheet does nothing.
        /// </summary>
        private async void ShowContent(object sender, EventArgs e)
        {
            var action = await DisplayActionSheet("حدد الخيار المناسب", "اغلاق", null, new[] { "نسخ المحتوى" });

            switch (action)
            {
                case "نسخ المحتوى":
                    await Clipboard.SetTextAsync(((TextCell)sender).Text + " " + ((TextCell)sender).Detail);
                    break;
            }
        }

        private void username_Completed(object sender, EventArgs e)
        {
            // Pre-fills the database name with the username. The user can still edit it before
            // saving.
            Entry_database.Text = Entry_username.Text;
            Entry_password.Focus();
        }

        private void ip_Completed(object sender, EventArgs e)
        {
            Entry_username.Focus();
        }

        private void btn_showstats_Clicked(object sender, EventArgs e)
        {
            // Only the five database fields are required. They are checked before trimming, so a
            // field of spaces passes here and is saved as an empty string.
            if ((Entry_ip.Text != null) && (Entry_username.Text != null) && (Entry_database.Text != null) &&
                (Entry_port.Text != null) && (Entry_password.Text != null)
                && ((Entry_ip.Text != "") && (Entry_username.Text != "") && (Entry_database.Text != "") &&
                    (Entry_port.Text != "") && (Entry_password.Text != "")))
            {
                var settings = new Service();
                settings.addNewSetting("ip", Entry_ip.Text.Trim());
                settings.addNewSetting("user", Entry_username.Text.Trim());
                settings.addNewSetting("database", Entry_database.Text.Trim());
                settings.addNewSetting("port", Entry_port.Text.Trim());
                settings.addNewSetting("password", Entry_password.Text.Trim());
                // The server address and token entries are optional. The null-conditional call
                // passes null on to addNewSetting when they were never filled.
                settings.addNewSetting("ip_Port", Entry_Serverip_Port.Text?.Trim());
                settings.addNewSetting("Token", Entry_Token.Text?.Trim());
                // Called only after all seven settings have been written.
                LoadInformation();
            }
            else
            {
                // This alert is not awaited, so the handler returns while it is still open.
                DisplayAlert("تنبيه", "يرجى ملئ كافة حقول القاعدة على الأقل", "حسنا");
            }
        }

        /// <summary>
        /// Because the method itself is marked Obsolete, the compiler does not warn about the
        /// obsolete Device.OpenUri call inside it.
        /// </summary>
        [Obsolete]
        private void btn_OpenWebsite_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://galsazo-host.com/cart.php?gid=1"));
        }

        /// <summary>
        /// Returns true for null or empty text and also whenever the device lacks internet. So a
        /// filled field still counts as empty offline, and callers show their "fill all fields"
        /// alert instead of trying the database.
        /// </summary>
        private bool isEntryEmpty(Entry myEntry)
        {
            if ((myEntry.Text != null) && (myEntry.Text != "") && (Connectivity.NetworkAccess == NetworkAccess.Internet))
                return false;
            return true;
        }

        private async void btn_GiveAllPlayerMoney_Clicked(object sender, EventArgs e)
        {
            checkUpdates(false);
            // TryParse rejects text that is not a whole number or is too large for a long, and it
            // shows the same alert as an empty field.
            if (isEntryEmpty(Entry_MoneyForAllAmount) || !long.TryParse(Entry_MoneyForAllAmount.Text, out long amount))
            {
                await DisplayAlert("تنبيه", "يرجى ملئ كافة الحقول", "حسنا");
                return;
            }

            //الحماية من العبث
            if (amount > 500000)
            {
                await DisplayAlert("تنبيه!", "galsazo-host.com \nلاتخرب سيرفرك بالفلوس خليه مبلغ اقل من 500 الف", "حسنا");
                return;
            }

            //الحماية من العبث
            if (amount < 0)
            {
                await DisplayAlert("تنبيه!", "galsazo-host.com \nلاتتغابى كويس اني فاضي احط شروط ماتكون الفلوس سالبة\n شوفلك طريقة ثانية تخرب سيرفرك بس لاتكلمني بعدها مالي دخل",
                    "طيب");
                return;
            }

            var answer = await DisplayAlert("تنبيه!",
                "انت تقوم بتوزيع المال على بنك جميع اللاعبين, لايمكن عكس هذا الاجراء بعد الضغط على زر نعم\n $" +
                Entry_MoneyForAllAmount.Text, "نعم", "لا");
            // The update runs only when the user confirms. Declining leaves the entry text in
            // place.
            if (answer)
            {
                string myConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" + port2 +
                                 ";password=" + password2;

                var conn = new MySqlConnection(myConnectionString);

                try
                {
                    conn.Open();
                    // The text is parsed again as int. The 500000 bound guarantees it fits. For
                    // "1500", every characters row gets 1500 added to bankmoney.
                    var cmd = new MySqlCommand("UPDATE characters SET bankmoney=bankmoney+" +
                                               int.Parse(Entry_MoneyForAllAmount.Text), conn);
                    await cmd.ExecuteNonQueryAsync();
                    await DisplayAlert("تم ذلك",
                        "تم توزيع\n" + Entry_MoneyForAllAmount.Text + "$\nعلى جميع اللاعبين\n\n galsazo-host.com", "إغلاق");
                }
                catch
                {
                    await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_565", "حسنا");
                }

                // The entry is cleared only on the confirmed path, after success or failure.
                conn.Close();
                Entry_MoneyForAllAmount.Text = "";
            }
        }

        private async void btn_GiveAllPlayerGC_Clicked(object sender, EventArgs e)
        {
            checkUpdates(false);
            // Unlike the money tool there is no numeric or range check here. Non-numeric text
            // passes this test, is confirmed, and then makes int.Parse throw inside the try, so
            // the user sees ERROR_566.
            if (isEntryEmpty(Entry_GCForAllAmount))
            {
                await DisplayAlert("تنبيه", "يرجى ملئ كافة الحقول", "حسنا");
                return;
            }

            var answer = await DisplayAlert("تنبيه!",
                "انت تقوم بتوزيع الجي سي على جميع اللاعبين, لايمكن عكس هذا الاجراء بعد الضغط على زر نعم\n GC" +
                Entry_GCForAllAmount.Text, "نعم", "لا");
            if (answer)
            {
                string myConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" + port2 +
                                 ";password=" + password2;

                var conn = new MySqlConnection(myConnectionString);

                try
                {
                    conn.Open();
                    // Without a WHERE clause this adds the amount to credits on every accounts
                    // row.
                    var cmd = new MySqlCommand("UPDATE accounts SET credits=credits+" +
                                               int.Parse(Entry_GCForAllAmount.Text), conn);
                    await cmd.ExecuteNonQueryAsync();
                    await DisplayAlert("تم ذلك",
                        "تم توزيع\n" + Entry_GCForAllAmount.Text + " جي سي\nعلى جميع اللاعبين\n galsazo-host.com",
                        "إغلاق");
                }
                catch
                {
                    await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_566", "حسنا");
                }

                conn.Close();
                Entry_GCForAllAmount.Text = "";
            }
        }

        /// <summary>
        /// Adds credits to the one account named in Entry_NameGC, with no confirmation step. The
        /// affected-row count is not read, so the success alert also appears when no account has
        /// that username.
        /// </summary>
        private async void btn_GivePlayerGC_Clicked(object sender, EventArgs e)
        {
            checkUpdates(false);
            if (isEntryEmpty(Entry_AmountGCForName) || isEntryEmpty(Entry_NameGC))
            {
                await DisplayAlert("تنبيه", "يرجى ملئ كافة الحقول", "حسنا");
                return;
            }

            string myConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" + port2 +
                             ";password=" + password2;

            var conn = new MySqlConnection(myConnectionString);

            try
            {
                conn.Open();
                // int.Parse runs inside the try, so non-numeric amount text ends in the ERROR_567
                // alert.
                var cmd = new MySqlCommand("UPDATE accounts SET credits=credits+" +
                                           int.Parse(Entry_AmountGCForName.Text) + " WHERE username=@username", conn);
                cmd.Parameters.AddWithValue("@username", Entry_NameGC.Text);
                await cmd.ExecuteNonQueryAsync();
                await DisplayAlert("تم ذلك", "تم منح الحساب\n" + Entry_NameGC.Text + "\nجي سي بمقدار\n" +
                                            Entry_AmountGCForName.Text + " GC\n galsazo-host.com", "إغلاق");
            }
            catch
            {
                await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_567", "حسنا");
            }

            conn.Close();
            Entry_AmountGCForName.Text = "";
            Entry_NameGC.Text = "";
        }

        /// <summary>
        /// Adds bank money to one character. The username is turned into an account id, that
        /// account's characters are listed for the user to choose from, and the chosen character's
        /// bankmoney is increased.
        /// </summary>
        private async void btn_GivePlayerMoney_Clicked(object sender, EventArgs e)
        {
            checkUpdates(false);
            if (isEntryEmpty(Entry_NameMoney)
                || isEntryEmpty(Entry_AmountMoneyForName))
            {
                await DisplayAlert("تنبيه", "يرجى ملئ كافة الحقول", "حسنا");
                return;
            }

            string myConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" + port2 +
                             ";password=" + password2;

            var conn = new MySqlConnection(myConnectionString);
            // Each of the three queries gets its own connection because rdr and rdr2 stay open. A
            // MySQL connection serves only one open reader at a time.
            var conn2 = new MySqlConnection(myConnectionString);
            var conn3 = new MySqlConnection(myConnectionString);
            try
            {
                conn.Open();
                conn2.Open();
                conn3.Open();
                var cmd = new MySqlCommand(
                    "SELECT id FROM accounts WHERE username=@username", conn);
                cmd.Parameters.AddWithValue("@username", Entry_NameMoney.Text);
                var rdr = await cmd.ExecuteReaderAsync();
                // With no matching username, ReadAsync returns false and reading rdr[0] throws.
                // The catch message covers the account-not-found case.
                await rdr.ReadAsync();
                var accID = int.Parse(rdr[0].ToString());

                var cmd2 = new MySqlCommand(
                    "SELECT charactername FROM characters WHERE account='" + accID + "'", conn2);
                var rdr2 = await cmd2.ExecuteReaderAsync();
                // Holds up to 40 names, and slots after the last row stay null. A 41st character
                // row throws IndexOutOfRange, which the catch turns into the error alert.
                var characters = new string[40];
                var i = 0;
                while (await rdr2.ReadAsync())
                {
                    characters[i] = rdr2[0].ToString();
                    i++;
                }

                var theChooseCharacter = await DisplayActionSheet("إختيار الشخصية", "إغلاق", null, characters);
                // A null result or the cancel text means the sheet was dismissed. No update runs,
                // but the entries are still cleared below.
                if ((theChooseCharacter != null) && (theChooseCharacter != "إغلاق"))
                {
                    var cmd3 = new MySqlCommand(
                        "UPDATE characters SET bankmoney=bankmoney+" + int.Parse(Entry_AmountMoneyForName.Text) +
                        " WHERE charactername=@charactername", conn3);
                    cmd3.Parameters.AddWithValue("@charactername", theChooseCharacter);

                    await cmd3.ExecuteNonQueryAsync();
                    await DisplayAlert("تم ذلك",
                        "تم منح اللاعب\n" + theChooseCharacter + "\nمبلغ بالبنك وقدره\n$" +
                        Entry_AmountMoneyForName.Text + "\n galsazo-host.com", "إغلاق");
                }
            }
            catch
            {
                await DisplayAlert("حدث خطئ", "حدث خطئ او لم يتم العثور على الحساب\nERROR_568", "حسنا");
            }

            // All three connections are closed and both entries cleared after success, failure or
            // dismissal.
            conn.Close();
            conn2.Close();
            conn3.Close();
            Entry_NameMoney.Text = "";
            Entry_AmountMoneyForName.Text = "";
        }

        private async void btn_ChangePlayerPassword_Clicked(object sender, EventArgs e)
        {
            checkUpdates(false);
            // This tool runs only when CheckLicenseOnLineFunctions passes. Otherwise the user gets
            // a prompt that can switch to the fourth tab.
            if (CheckLicenseOnLineFunctions())
            {
                if (isEntryEmpty(Entry_NamePassword)
                    || isEntryEmpty(Entry_NewPassword))
                {
                    await DisplayAlert("تنبيه", "يرجى ملئ كافة الحقول", "حسنا");
                    return;
                }

                string myConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" +
                                 port2 + ";password=" + password2;

                var conn = new MySqlConnection(myConnectionString);

                try
                {
                    conn.Open();
                    var r = RandomNumberGenerator.Create();
                    // Ten calls each give a digit from 0 to 8, and they are joined into a
                    // ten-character string such as "3071845206". It is stored as the salt column.
                    var salt = NextSaltDigit(r).ToString() + NextSaltDigit(r) + NextSaltDigit(r) + NextSaltDigit(r) +
                               NextSaltDigit(r) + NextSaltDigit(r) + NextSaltDigit(r) + NextSaltDigit(r) +
                               NextSaltDigit(r) + NextSaltDigit(r);
                    r.Dispose();

                    // The stored value is lowercase MD5 of (lowercase MD5 hex of the new password
                    // followed by the salt). That means a 32-character hex digest plus 10 digits,
                    // 42 characters in all, hashed again to 32 lowercase hex characters.
                    var newPass = Md5Hash(
                        Md5Hash(Entry_NewPassword.Text).ToLower() +
                        salt)
                        .ToLower();
                    // Password and salt are written in one statement, so the stored hash and its
                    // salt change together.
                    var cmd = new MySqlCommand("UPDATE accounts SET password=@password ,salt=@salt WHERE username=@username", conn);
                    cmd.Parameters.AddWithValue("@password", newPass);
                    cmd.Parameters.AddWithValue("@salt", salt);
                    cmd.Parameters.AddWithValue("@username", Entry_NamePassword.Text);

                    await cmd.ExecuteNonQueryAsync();
                    await DisplayAlert("تم ذلك",
                        "تم تغيير باسوورد الحساب, يستطيع اللاعب الان الدخول عبر الباسوورد الجديد \n www.galsazo-host.com",
                        "فهمت ذلك");
                }
                catch
                {
                    await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_569", "حسنا");
                }

                conn.Close();
                Entry_NamePassword.Text = "";
                Entry_NewPassword.Text = "";
            } else
            {
                if (await DisplayAlert("تنبيه", "يجب تفعيل البرو مود اولا", "تفعيل البرو مود", "إغلاق"))
                {
                    CurrentPage = Children[3];
                }
            }
        }

        /// <summary>
        /// Uses rejection sampling. Bytes 252 to 255 are drawn again, which leaves 252 values, and
        /// 252 = 9 × 28. Each remainder from 0 to 8 therefore comes from exactly 28 byte values and
        /// has the same chance.
        /// </summary>
        private static int NextSaltDigit(RandomNumberGenerator rng)
        {
            var buffer = new byte[1];
            do
            {
                rng.GetBytes(buffer);
            } while (buffer[0] >= 252);
            return buffer[0] % 9;
        }

        /// <summary>
        /// Encodes as ASCII, so any character outside ASCII becomes '?' before hashing. Each of the
        /// 16 hash bytes is written as two uppercase hex digits, giving 32 characters. The password
        /// code lowercases the result.
        /// </summary>
        public static string Md5Hash(string text)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(text);
            byte[] hash = md5.ComputeHash(inputBytes);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Uses the same username-to-character flow as the bank money tool, but needs only a
        /// username. The chosen character gets both license columns set.
        /// </summary>
        private async void btn_GiveGunLicense_Clicked(object sender, EventArgs e)
        {
            checkUpdates(false);
            if (isEntryEmpty(Entry_GiveGunLicense))
            {
                await DisplayAlert("تنبيه", "يرجى ملئ كافة الحقول", "حسنا");
                return;
            }

            string myConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" + port2 +
                             ";password=" + password2;

            var conn = new MySqlConnection(myConnectionString);
            var conn2 = new MySqlConnection(myConnectionString);
            var conn3 = new MySqlConnection(myConnectionString);

            try
            {
                conn.Open();
                conn2.Open();
                conn3.Open();
                var cmd = new MySqlCommand(
                    "SELECT id FROM accounts WHERE username=@username", conn);
                cmd.Parameters.AddWithValue("@username", Entry_GiveGunLicense.Text);
                var rdr = await cmd.ExecuteReaderAsync();
                await rdr.ReadAsync();
                var accID = int.Parse(rdr[0].ToString());

                var cmd2 = new MySqlCommand(
                    "SELECT charactername FROM characters WHERE account='" + accID + "'", conn2);
                var rdr2 = await cmd2.ExecuteReaderAsync();
                var characters = new string[40];
                var i = 0;
                while (await rdr2.ReadAsync())
                {
                    characters[i] = rdr2[0].ToString();
                    i++;
                }

                var theChooseCharacter = await DisplayActionSheet("إختيار الشخصية", "إغلاق", null, characters);
                if ((theChooseCharacter != null) && (theChooseCharacter != "إغلاق"))
                {
                    // The fixed value 3 is written to both gun_license and gun2_license. No entry
                    // supplies it.
                    var cmd3 = new MySqlCommand("UPDATE characters SET gun_license=3,gun2_license=3"
                                                + " WHERE charactername=@charactername", conn3);
                    cmd3.Parameters.AddWithValue("@charactername", theChooseCharacter);

                    await cmd3.ExecuteNonQueryAsync();
                    await DisplayAlert("تم ذلك",
                        "تم منح اللاعب\n" + theChooseCharacter + "\nرخصة سلاح خفيفة وثقيلة\n galsazo-host.com",
                        "إغلاق");
                }
            }
            catch
            {
                // Unlike the other tools, this error alert carries no error code.
                await DisplayAlert("حدث خطئ", "حدث خطئ او لم يتم العثور على الحساب", "حسنا");
            }

            conn.Close();
            conn2.Close();
            conn3.Close();
            Entry_GiveGunLicense.Text = "";
        }

        /// <summary>
        /// Sets maxvehicles for a chosen character through the same username-to-character flow. The
        /// column is overwritten with the entered number, not increased by it.
        /// </summary>
        private async void btn_MaxVeh_Clicked(object sender, EventArgs e)
        {
            checkUpdates(false);
            if (isEntryEmpty(Entry_NameMaxVeh)
                || isEntryEmpty(Entry_MaxVeh))
            {
                await DisplayAlert("تنبيه", "يرجى ملئ كافة الحقول", "حسنا");
                return;
            }

            string myConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" + port2 +
                             ";password=" + password2;

            var conn = new MySqlConnection(myConnectionString);
            var conn2 = new MySqlConnection(myConnectionString);
            var conn3 = new MySqlConnection(myConnectionString);
            try
            {
                conn.Open();
                conn2.Open();
                conn3.Open();
                var cmd = new MySqlCommand(
                    "SELECT id FROM accounts WHERE username=@username", conn);
                cmd.Parameters.AddWithValue("@username", Entry_NameMaxVeh.Text);
                var rdr = await cmd.ExecuteReaderAsync();
                await rdr.ReadAsync();
                var accID = int.Parse(rdr[0].ToString());

                var cmd2 = new MySqlCommand(
                    "SELECT charactername FROM characters WHERE account='" + accID + "'", conn2);
                var rdr2 = await cmd2.ExecuteReaderAsync();
                var characters = new string[40];
                var i = 0;
                while (await rdr2.ReadAsync())
                {
                    characters[i] = rdr2[0].ToString();
                    i++;
                }

                var theChooseCharacter = await DisplayActionSheet("إختيار الشخصية", "إغلاق", null, characters);
                if ((theChooseCharacter != null) && (theChooseCharacter != "إغلاق"))
                {
                    var cmd3 = new MySqlCommand("UPDATE characters SET maxvehicles=" +
                                                int.Parse(Entry_MaxVeh.Text) + " WHERE charactername=@charactername", conn3);
                    cmd3.Parameters.AddWithValue("@charactername", theChooseCharacter);

                    await cmd3.ExecuteNonQueryAsync();
                    await DisplayAlert("تم ذلك", "تم تعديل الشخصية\n" + theChooseCharacter +
                                                "\nوجعل الحد الاعظمي للسيارات\n" + int.Parse(Entry_MaxVeh.Text) +
                                                " سيارة\n galsazo-host.com", "إغلاق");
                }
            }
            catch
            {
                await DisplayAlert("حدث خطئ", "حدث خطئ او لم يتم العثور على الحساب", "حسنا");
            }

            conn.Close();
            conn2.Close();
            conn3.Close();
            Entry_NameMaxVeh.Text = "";
            Entry_MaxVeh.Text = "";
        }

        /// <summary>
        /// Same flow as btn_MaxVeh_Clicked, but it overwrites maxinteriors with the entered number.
        /// Failures, including an unknown username, show ERROR_570.
        /// </summary>
        private async void btn_MaxInt_Clicked(object sender, EventArgs e)
        {
            checkUpdates(false);
            if (isEntryEmpty(Entry_NameMaxInt)
                || isEntryEmpty(Entry_MaxInt))
            {
                await DisplayAlert("تنبيه", "يرجى ملئ كافة الحقول", "حسنا");
                return;
            }

            string myConnectionString = "server=" + ip2 + ";user=" + user2 + ";database=" + database2 + ";port=" + port2 +
                             ";password=" + password2;

            var conn = new MySqlConnection(myConnectionString);
            var conn2 = new MySqlConnection(myConnectionString);
            var conn3 = new MySqlConnection(myConnectionString);

            try
            {
                conn.Open();
                conn2.Open();
                conn3.Open();
                var cmd = new MySqlCommand(
                    "SELECT id FROM accounts WHERE username=@username", conn);
                cmd.Parameters.AddWithValue("@username", Entry_NameMaxInt.Text);
                var rdr = await cmd.ExecuteReaderAsync();
                await rdr.ReadAsync();
                var accID = int.Parse(rdr[0].ToString());

                var cmd2 = new MySqlCommand(
                    "SELECT charactername FROM characters WHERE account='" + accID + "'", conn2);
                var rdr2 = await cmd2.ExecuteReaderAsync();
                var characters = new string[40];
                var i = 0;
                while (await rdr2.ReadAsync())
                {
                    characters[i] = rdr2[0].ToString();
                    i++;
                }

                var theChooseCharacter = await DisplayActionSheet("إختيار الشخصية", "إغلاق", null, characters);
                if ((theChooseCharacter != null) && (theChooseCharacter != "إغلاق"))
                {
                    var cmd3 = new MySqlCommand("UPDATE characters SET maxinteriors=" +
                                                int.Parse(Entry_MaxInt.Text) + " WHERE charactername=@charactername", conn3);
                    cmd3.Parameters.AddWithValue("@charactername", theChooseCharacter);

                    await cmd3.ExecuteNonQueryAsync();
                    await DisplayAlert("تم ذلك", "تم تعديل الشخصية\n" + theChooseCharacter +
                                                "\nوجعل الحد الاعظمي للملكيات\n" + int.Parse(Entry_MaxInt.Text) +
                                                " ملكية\n galsazo-host.com", "إغلاق");
                }
            }
            catch
            {
                await DisplayAlert("حدث خطئ", "حدث خطئ ما,حاول لاحقا\nERROR_570", "حسنا");
            }

            // Connections are closed and both entries cleared on every path, including a dismissed
            // character sheet.
            conn.Close();
            conn2.Close();
            conn3.Close();
            Entry_NameMaxInt.Text = "";
            Entry_MaxInt.Text = "";
        }
    }
}
