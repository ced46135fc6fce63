/*
 * Lets the user choose the app's display language from a picker, then rebuilds the home page so
 * its text reloads in that language. The picker's items and shortCode are parallel lists, so the
 * selected index maps straight to a culture code. The constructor fills both lists, preselects the
 * current culture, and only then attaches the change handler. Each handler catches its own
 * exceptions and sends them to Segment analytics instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using CareWorker.Resources;
using CareWorker.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Globalization;

namespace CareWorker.Views.Home.Views_Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Lang_Setting : ContentPage
    {
        /// <summary>
        /// Culture codes in the same order as the picker items, so adding a language means adding
        /// to both lists at the same position.
        /// </summary>
        private List<string> shortCode = new List<string>();

        public Lang_Setting()
        {
            try
            {
                Title = "Language";
                InitializeComponent();

                Segment.Analytics.Client.Screen(Settings.EmployeUUID, "Change Language Screen Called",
                    new Segment.Model.Properties()
                    {
                        {"devicePlatform", Xamarin.Essentials.DeviceInfo.Platform},
                        {"deviceType", Xamarin.Essentials.DeviceInfo.DeviceType},
                    });

                List<string> langs = new List<string>();
                langs.Add(AppResources.english);
                langs.Add(AppResources.korean);
                langs.Add(AppResources.spanish);
                langs.Add(AppResources.swahili);
                pickersLang.ItemsSource = langs;

                // setting back picker
                shortCode.Add("en");
                shortCode.Add("ko");
                shortCode.Add("es");
                shortCode.Add("sw");

                // If the current culture's code is not in the list (for example "fr"), IndexOf
                // returns -1 and the picker shows no selection.
                string currentLanguage = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                int index = shortCode.IndexOf(currentLanguage);
                pickersLang.SelectedIndex = index;

                // Subscribed after SelectedIndex is set, so the preselection does not fire the
                // handler and reset the main page during construction.
                pickersLang.SelectedIndexChanged += PickersLang_SelectedIndexChanged;
            }
            catch (Exception e)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception ", e.StackTrace },
                    {"Exception Message ", e.Message },
                    {"Exception Class ", "Lang_Setting" }
                });
            }
        }

        private void OnClick(object sender, EventArgs e)
        {
            try
            {
                // Replacing MainPage discards the whole navigation stack rather than popping back
                // to an existing home page.
                Application.Current.MainPage = new NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White
                };
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message },
                    {"Exception Class ", "Lang_Setting" }
                });
            }
        }

        private void ClickNotifications(object sender, EventArgs e)
        {
            try
            {
                // Pushes onto this page's navigation stack, so going back returns to the language
                // screen.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message },
                    {"Exception Class ", "Lang_Setting" }
                });
            }
        }

        private void PickersLang_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                //Displaying the selected Lang
                CultureInfo.CurrentCulture = new CultureInfo(shortCode[pickersLang.SelectedIndex]);
                // Resource lookups use AppResources.Culture, so it is set to match; choosing index
                // 1 sets both to "ko".
                AppResources.Culture = CultureInfo.CurrentCulture;

                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Language Changed",
                    new Segment.Model.Properties()
                    {
                        {"User Email", Settings.Email},
                        {"Language Index", shortCode[pickersLang.SelectedIndex]},
                    });

                // A new HomePage is built so its strings are read again under the new culture;
                // pages already created keep their old text.
                Application.Current.MainPage = new NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White
                };
            }
            catch (Exception ex)
            {
                // A SelectedIndex of -1 makes shortCode[-1] throw, which is caught and tracked
                // here rather than crashing the app.
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message },
                    {"Exception Class ", "Lang_Setting" }
                });
            }
        }
    }
}
