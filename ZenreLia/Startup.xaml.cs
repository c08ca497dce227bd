/*
 * Splash page that types a greeting into a label one character at a time, starts a spinner, then
 * pushes the main page and removes itself from the navigation stack.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace ZenreLia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Startup : ContentPage
    {
        public static string License { get; set; }

        public Startup(string theLicense)
        {
            InitializeComponent();
            // Runs only until its first await, so License is set while the greeting is still being
            // typed.
            StartTheApp();
            License = theLicense;
        }

        private async void StartTheApp()
        {
            string welcome = "Galsazo-Host.com ";
            for(int i = 0; i < welcome.Length; i++)
            {
                // A 20 ms pause per character.
                await Task.Delay(20);
                lbl_galsazoHost.Text += welcome[i];
            }
            activity.IsRunning = true;
            await Task.Delay(20);
            await Navigation.PushAsync(new MainPage());
            // Removed only after the push, so the stack is never left empty.
            Navigation.RemovePage(this);
        }
    }
}
