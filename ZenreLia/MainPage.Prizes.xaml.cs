/*
 * Handles taps on prize entries: the tapped cell's bound value serves as a details link, and an
 * action sheet lets the user request a points exchange, view the prize text or open that link. The
 * exchange path builds a request from the cell text, the license value and the credits count, puts
 * it on the clipboard, then opens the chosen contact channel. Choices are matched by exact button
 * text, so renaming a button means changing its comparison too.
 */
using MarcTron.Plugin;
using MarcTron.Plugin.Controls;
using MySqlConnector;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreLia
{
    public partial class MainPage : TabbedPage
    {
        public static string Notification = string.Empty;

        private async void Prize_Tapped(object sender, EventArgs e)
        {

            // The binding context is read before any prompt, so a cell bound to null throws here
            // whatever option is later chosen.
            var url = ((TextCell)sender).BindingContext.ToString();

            string action = await DisplayActionSheet("حدد الخيار المناسب", "اغلاق", "إستبدال النقاط", "عرض تفاصيل الجائزة", "عرض موقع التفاصيل");

            if (action == "إستبدال النقاط")
            {
                string deviceID = Startup.License;
                string[] channels = new string[]
                    { "ديسكورد", "فيسبوك", "فتح موقع نوفا", "وتساب"};

                // Dismissing this sheet matches no branch below, so nothing opens, though the
                // request text is still copied.
                string channel = await DisplayActionSheet("تم النسخ, إختر  وسيتم فتحه مباشرة", "إغلاق", null, channels);

                string copytext = (((TextCell)sender).Text + "\n\nMy Device ID: " + deviceID + "\n\nMy Credits = " + credits + "\n\n أتفهم انه لايجب التواصل إلا اذا كنت املك مايكفي وقد يؤدي المخالفة إلى حظري من إستخدام التطبيق");

                await Clipboard.SetTextAsync(copytext);

                {
                    if (channel == "ديسكورد")
                    { 
                        await Xamarin.Essentials.Launcher.OpenAsync("https://nova-rp.example/discord");
                    }
                    else if (channel == "فيسبوك")
                    {
                        await Xamarin.Essentials.Launcher.OpenAsync("https://nova-rp.example/facebook");
                    }
                    else if (channel == "فتح موقع نوفا")
                    {
                        await Xamarin.Essentials.Launcher.OpenAsync("https://nova-rp.example");
                    }
                    else if (channel == "وتساب")
                    {
                        // WhatsApp receives the same request text, escaped for the link.
                        await Xamarin.Essentials.Launcher.OpenAsync("https://wa.me/+15550100000?text=" + Uri.EscapeDataString(copytext));
                    }
                }
            }
            else if (action == "عرض تفاصيل الجائزة")
            {
                  
                // Title, detail and bound link are joined with blank lines between them.
                string content = (((TextCell)sender).Text + "\n\n" + ((TextCell)sender).Detail + "\n\n" + ((TextCell)sender).BindingContext);

                var answer = await DisplayAlert("المحتوى", content, "نسخ", "إغلاق");
                // DisplayAlert returns true only for the accept button, here the copy button.
                if (answer == true)
                {
                    await Clipboard.SetTextAsync(content);

                }
            }
            else if (action == "عرض موقع التفاصيل")
            {
                // Opens the same bound value read at the top.
                await Xamarin.Essentials.Launcher.OpenAsync(url);
            }
            
        }

    }
}
