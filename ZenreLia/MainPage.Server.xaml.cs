/*
 * Sends stop and restart commands for a game server to a hosting panel's HTTP API, and opens a
 * help page. Both command handlers share the canClick flag with the rest of the page: each refuses
 * to run while it is false, clears it before any network work, and calls delayCanClick once every
 * path past the guard has finished. A matching phrase in the panel's reply updates the status
 * label and swaps which of the start and stop buttons is enabled. Any other reply has a fragment
 * shown as the error, and exceptions end in an alert.
 */
using MySqlConnector;
using System;
using System.IO.Compression;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreLia
{
    public partial class MainPage : TabbedPage
    {
        #region OGP Control
        private async void btn_stopServer_Clicked(object sender, EventArgs e)
        {
            // This early return skips delayCanClick, so only the press that gets through makes
            // that call.
            if (!canClick)
            {
                lbl_OGPMessage.Text = "يجب الإنتظار 15 ثانية";
                return;
            }
            // Presses while the panel answers wait too.
            canClick = false;
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    System.Net.WebClient client = new System.Net.WebClient();
                    // Token, ip and port are joined into the query as they stand; mod_key is
                    // always "default".
                    Uri apiurl = new UriBuilder("https://panel.hosting.example/ogp_api.php?gamemanager/stop&token="+Token+"&ip="+ip+"&port="+port+"&mod_key=default").Uri;
                    string result = await client.DownloadStringTaskAsync(apiurl);
                    // Success is judged only by this substring in the raw reply text.
                    if (result.Contains("been stopped"))
                    {
                        lbl_OGPMessage.Text = "تم إيقاف السيرفر";
                        btn_startServer.IsEnabled = true;
                        btn_stopServer.IsEnabled = false;
                    } else
                    {
                        // The third colon-separated piece is kept, for example
                        // {"status":"x","message":"text"} gives "text" followed by a space where
                        // the brace was.
                        string error = result.Split(':')[2].Replace('}',' ');
                        lbl_OGPMessage.Text = error;
                    }
                }
                catch
                {
                    // This also catches a reply with fewer than two colons, where index 2 does not
                    // exist.
                    await DisplayAlert("خطئ", "", "حسنا");
                }
            }
            else
            {
                await DisplayAlert("تحذير", "ليس لديك اتصال بالانترنت", "حسنا");
            }
            // Reached after success, error text, alerts and the offline warning alike.
            delayCanClick();
        }

        private async void btn_restartServer_Clicked(object sender, EventArgs e)
        {
            if (!canClick)
            {
                lbl_OGPMessage.Text = "يجب الإنتظار 15 ثانية";
                return;
            }
            // Presses while the panel answers wait too.
            canClick = false;
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    System.Net.WebClient client = new System.Net.WebClient();
                    Uri apiurl = new UriBuilder("https://panel.hosting.example/ogp_api.php?gamemanager/restart&token=" + Token + "&ip=" + ip + "&port=" + port + "&mod_key=default").Uri;
                    string result = await client.DownloadStringTaskAsync(apiurl);
                    // Same flow as stop, except success is judged by the restart phrase.
                    if (result.Contains("been restarted"))
                    {
                        lbl_OGPMessage.Text = "تمت إعادة تشغيل السيرفر";
                        // After a restart the server runs: start disabled, stop enabled.
                        btn_startServer.IsEnabled = false;
                        btn_stopServer.IsEnabled = true;
                    }
                    else
                    {
                        // Same third-piece extraction as in the stop handler.
                        string error = result.Split(':')[2].Replace('}', ' ');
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
        #endregion
        #region Other
        /// <summary>
        /// Does not read or change canClick, so it works during the wait.
        /// </summary>
        private async void btn_FAQ_Clicked(object sender, EventArgs e)
        {
            await Launcher.OpenAsync("https://hosting.example/ZenreLia/");
        }
        #endregion
    }
}
