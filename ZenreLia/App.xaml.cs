/*
 * Loads the application's XAML, then shows a Startup page built from the license string as the
 * root of a navigation stack.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreLia
{
    public partial class App : Application
    {
        public App(string License)
        {
            this.InitializeComponent();

            // Wrapping Startup in a NavigationPage lets it push further pages.
            MainPage = new NavigationPage(new Startup(License));
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
