/*
 * Lets the user choose a passcode and then confirm it right away. The constructor that takes a
 * type keeps that value and reports a screen view to analytics. PasswSave checks the entry, stores
 * it in Settings.LockPassword and then replaces the main page with a PinAuthPage that carries the
 * same type. Errors are sent to analytics as "Exception" events instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using CareWorker.Utils;
using CareWorker.Views.Home;
using Segment;
using Segment.Model;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.LockScreen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App_PinLock : ContentPage
    {
        /// <summary>
        /// Stays empty when the parameterless constructor is used, so PinAuthPage then takes its
        /// branch for an empty type.
        /// </summary>
        private string type = "";
        public App_PinLock()
        {
            InitializeComponent();
        }

        public App_PinLock(string type)
        {
            try
            {
                this.type = type;
                InitializeComponent();
                // Runs after InitializeComponent, so an analytics failure is caught below once the
                // page is already built.
                Analytics.Client.Screen(Settings.EmployeUUID, "Passcode Screen", new Dictionary<string, object>
                {
                    { "devicePlatform", DeviceInfo.Platform },
                    { "deviceType", DeviceInfo.DeviceType}
                });
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Dictionary<string, object>
                {
                    { "Exception ",ex.StackTrace},
                   { "Exception Message ",ex.Message},
                   { "Exception Class ","UserCredentials"}
                });
            }
        }

        void PasswSave(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Null must be checked before Length is read; an empty entry passes this check but
                // fails the next one, because 0 < 4.
                if (Entry_Password.Text == null)
                {
                    DisplayAlert("Alert", "Please enter passcode.", "Ok");
                    return;
                }
                // Only a minimum length is enforced, so entries of five or more characters are
                // accepted.
                if (Entry_Password.Text.Length < 4)
                {
                    DisplayAlert("Alert", "Please enter a 4-digit passcode.", "Ok");
                    return;
                }
                Analytics.Client.Track(Settings.EmployeUUID, "Passcode Saved", new Dictionary<string, object>
                    {
                        { "User Email", Settings.Email }
                    });
                // Stored before navigating so that the next page's validator compares against this
                // new value.
                Settings.LockPassword = Entry_Password.Text;
                // Replacing MainPage rather than pushing a page leaves nothing to navigate back
                // to.
                Application.Current.MainPage = new PinAuthPage(type);
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Dictionary<string, object>
                {
                    { "Exception ",ex.StackTrace},
                   { "Exception Message ",ex.Message},
                   { "Exception Class ","UserCredentials"}
                });
            }
        }
    }
}
