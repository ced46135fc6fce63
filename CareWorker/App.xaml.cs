/*
 * Sets up the application by compiling its XAML, making the Android window resize when the soft
 * keyboard opens, and starting a navigation stack on the splash page. The lifecycle overrides do
 * nothing. Static fields hold app-wide values that any page can read or change.
 */
using CareWorker.Views.LockScreen;
using CareWorker.Views.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public static string DefaultImageId = "default_image";
        public static string ImageIdToSave = null;
        public static int bagdgeNo = 0;
        public App()
        {
            InitializeComponent();
            // With Resize, the page shrinks to the space above the soft keyboard on Android, so
            // input fields stay visible.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.SetWindowSoftInputModeAdjust(this, Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

            // Wrapping the splash page in a NavigationPage gives it a navigation bar, which
            // SplashPage then hides.
            MainPage = new NavigationPage(new SplashPage());

        }


        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
