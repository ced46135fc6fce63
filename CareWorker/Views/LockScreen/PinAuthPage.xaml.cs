/*
 * Shows a PIN pad that must match the stored passcode before the user can continue. Both
 * constructors set the static isLocked flag and attach PinView_Validator and PinView_Success to
 * pinView. The validator joins the typed characters and compares the result with
 * Settings.LockPassword. On success the flag is cleared and the next page is chosen from type and
 * HomePage.firstTime. The back button is ignored, so a correct PIN is the only way to leave this
 * page.
 */
using FormsPinView.Core;
using CareWorker.Utils;
using CareWorker.Views.Home;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.LockScreen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinAuthPage : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by all instances and readable elsewhere; it is set on
        /// construction and cleared only on a successful PIN.
        /// </summary>
        public static bool isLocked;
        private string type = "";
        public PinAuthPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            isLocked = true;
            pinView.Validator += PinView_Validator;
            pinView.Success += PinView_Success;
        }

        public PinAuthPage(string type)
        {
            this.type = type;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            isLocked = true;
            pinView.Validator += PinView_Validator;
            pinView.Success += PinView_Success;
        }

        private void PinView_Success(object sender, EventArgs e)
        {
            isLocked = false;
            // If MainPage is not a MasterDetailPage, the cast gives null and the resulting
            // exception is swallowed.
            try
            {
                (Application.Current.MainPage as MasterDetailPage).IsGestureEnabled = true;
            }
            catch (Exception)
            {
            }

            // An empty or whitespace type means a normal unlock; any other value leads to profile
            // completion.
            if (String.IsNullOrWhiteSpace(type))
            {
                if (HomePage.firstTime)
                {

                    // Cleared so that later unlocks take the plain pop path.
                    HomePage.firstTime = false;

                    // All three flags must be true to open Shift_Summaries for today's date,
                    // formatted as month-day-year.
                    if (Settings.isAgencyConnected && Settings.isEmailVerified && Settings.hasEnteredAgency)
                        Application.Current.MainPage = new NavigationPage(new Views.Home.Shift_Summaries(DateTime.Now.ToString("MM-dd-yyyy"), true)) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
                    else
                        Navigation.PopAsync();
                }
                else
                {
                    Navigation.PopAsync();
                }
            }
            else
            {
                Application.Current.MainPage = new NavigationPage(new Profile_Complete()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back press.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        private bool PinView_Validator(IList<char> arg)
        {
            var pass = "";
            // For example, the characters '1','2','3','4' become "1234". The comparison is exact
            // and case-sensitive, and it returns false if no password is stored.
            foreach (var i in arg)
            {
                pass = pass + i;
            }

            if (pass.Equals(Settings.LockPassword))
                return true;
            return false;

        }
    }
}
