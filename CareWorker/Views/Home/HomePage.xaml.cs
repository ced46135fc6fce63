/*
 * Home dashboard page that records a screen view, shows today's day of month and, each time it
 * appears, starts two network calls without waiting for them. One posts the user's email and
 * today's date to fetch unread message, open shift and new reminder counts, then shows or hides
 * three badge labels. The other fetches the latest published version for the current platform and
 * offers a browser link when the installed version string differs. Tap handlers each log an
 * analytics event keyed by the employee UUID, then either push a page or replace the application's
 * main page. Email, UUID and badge counts are read from or written to the shared Settings store.
 */
using CareWorker.Data;
using CareWorker.Views.Home.Views_Home;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using CareWorker.Interfaces;
using CareWorker.Models.ResponseJSON;
using CareWorker.Views.Home.Views_Home.Messages;
using CareWorker.Views.Home.Views_Home.Feedbacks;
using CareWorker.Views.Home.Views_Home.OpenShifts;
using System.Net.Http;
using CareWorker.Models.RequestJSON;
using Newtonsoft.Json;
using CareWorker.Utils;
using Newtonsoft.Json.Linq;
using Segment;
using Segment.Model;

namespace CareWorker.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {       
        public HomePage()
        {
            InitializeComponent();

            // The screen event is sent once per page instance, at construction, not on every
            // appearance; it carries the platform and device type for the current device.
            Segment.Analytics.Client.Screen(CareWorker.Utils.Settings.EmployeUUID, "Home Screen", new Dictionary<string, object>
                {
                    { "devicePlatform", Xamarin.Essentials.DeviceInfo.Platform },
                    { "deviceType", Xamarin.Essentials.DeviceInfo.DeviceType }
                });

            // The "dd" format always gives two digits, so the fifth of a month shows as "05".
            lbl_today.Text = DateTime.Now.ToString("dd");
        }

        /// <summary>
        /// Static, so one value is shared by every HomePage instance for the life of the process.
        /// </summary>
        public static bool firstTime = true;
        protected override void OnAppearing()
        {           
            // The XAML labels are passed in so the summary call updates them directly; neither
            // call is awaited, so the toolbar badge below is set before either request has
            // finished.
            CallGetSummary(reminder_counter,message_counter,openshift_counter);
            CallUpdateVersion();
            try
            {
                if (this.ToolbarItems.Count > 0)
                {
                    // Only the first toolbar item gets a badge, drawn red with white text from
                    // Settings.badgeCount; any failure from the platform badge service is
                    // swallowed and the page simply shows no badge.
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems[0], CareWorker.Utils.Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }
            }
            catch (Exception)
            { 

            }

        }

        /// <summary>
        /// Click on Notifications Click Navigate to Notification Page
        /// </summary>
        //Navigate to Notification Page
        void ClickNotifications(object sender, EventArgs e)
        {
            try
            {
               // The push task is not awaited, so this catch only sees exceptions raised while
               // starting the push; failures later in the navigation stay inside the returned task
               // and are not tracked.
               Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                // Sergment Tracking
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dictionary<string, object>
                    {
                        { "Exception ", ex.StackTrace },
                        { "Exception Message ", ex.Message },
                        { "Exception Class ", "HomePage" }
                    });
            }
        }

        /// <summary>
        /// Call Get Home-Page Summary 
        /// Open Shift,Messages,Task Reminders
        /// </summary>
        #region Summary
        private async Task CallGetSummary(Label reminder_counter1, Label message_counter1, Label openshift_counter1)
        {
            try
            {
                // A new HttpClient is created for each summary request and disposed when the using
                // block ends.
                using (var cl = new HttpClient())
                {
                    JObject j = new JObject();
                    j.Add("emailId", Settings.Email);
                    // The date is sent as month, day and four-digit year joined by hyphens, the
                    // same format Tap_ShiftsToday passes to the shift summary page.
                    j.Add("date", DateTime.Now.ToString("MM-dd-yyyy"));                   
                    string contentType = "application/json";
                    // The status code is not checked here, so whatever body the server returns is
                    // deserialized.
                    var response = await cl.PostAsync(Constants.baseUrl + Constants.getSummaryProfile,
                             new StringContent(j.ToString(), Encoding.UTF8, contentType));
                    var completionSummary_Json = await response.Content.ReadAsStringAsync();
                    // If the body cannot be parsed or yields null, the following lines throw and
                    // the empty catch leaves all three labels as they were.
                    var completionSummaryJson = JsonConvert.DeserializeObject<JsonResponse_ProfileSummary>(completionSummary_Json);
                    var responseCode = completionSummaryJson.responseCode;

                    // The full raw response body is logged along with the parsed code and message.
                    Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Response", new Dictionary<string, object>
                    {
                        { "Web-Service", Constants.getSummaryProfile},
                        { "Response", completionSummary_Json},
                        { "Response Code", responseCode },
                        { "Response Message", completionSummaryJson.responseMessage }
                    });

                    // Only response code "102" is treated as success; any other code leaves the
                    // labels untouched.
                    if (responseCode.Equals("102"))
                    {
                        // Each entry overwrites the same three labels, so with several entries the
                        // last one carrying a non-blank count decides what is shown.
                        foreach (var details in completionSummaryJson.dataList)
                        {

                            //number of new Messages                            
                            if (!string.IsNullOrWhiteSpace(details.unreadMessageCount))
                            {
                                // int.Parse throws on non-numeric text such as "3a", which jumps
                                // to the catch and skips the open shift and reminder updates that
                                // follow; the parsed value is also kept in Settings for use
                                // elsewhere.
                                Settings.messageBadge = int.Parse(details.unreadMessageCount);
                                // For example "3" shows a centred badge reading "3", while "0" or
                                // any negative number hides it.
                                if (Settings.messageBadge > 0)
                                {
                                    message_counter1.Text = Settings.messageBadge.ToString() ?? "";
                                    message_counter1.HorizontalTextAlignment = TextAlignment.Center;
                                    message_counter1.HorizontalOptions = LayoutOptions.Center;
                                    message_counter1.VerticalTextAlignment = TextAlignment.Center;
                                    message_counter1.IsVisible = true;
                                    message_counter1.Margin = new Thickness(5, 0, 5, 0);
                                }
                                else
                                {
                                    message_counter1.IsVisible = false;
                                }

                            }


                            //numberOfOpenShifts                          
                            if (!string.IsNullOrWhiteSpace(details.openShiftCount))
                            {
                                // This is a string comparison: only the exact text "0" hides the
                                // badge, so "00" would still show a badge reading "00".
                                if (!(details.openShiftCount.Equals("0")))
                                {
                                    openshift_counter1.Text = details.openShiftCount;
                                    openshift_counter1.HorizontalTextAlignment = TextAlignment.Center;
                                    openshift_counter1.IsVisible = true;
                                    openshift_counter.Margin = new Thickness(5, 0, 5, 0);
                                }
                                else
                                {
                                    openshift_counter1.IsVisible = false;
                                }
                            }

                            //number of new Reminders
                            if (!string.IsNullOrWhiteSpace(details.newRemindersCount))
                            {
                                // Same rule as open shifts: any non-blank value other than "0" is
                                // shown as it came from the server.
                                if (!(details.newRemindersCount.Equals("0")))
                                {
                                    reminder_counter1.Text = details.newRemindersCount;
                                    reminder_counter1.HorizontalTextAlignment = TextAlignment.Center;
                                    reminder_counter1.IsVisible = true;
                                    reminder_counter1.Margin = new Thickness(5, 0, 5, 0);
                                }
                                else
                                {
                                    reminder_counter1.IsVisible = false;
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Call Update version
        /// if new version is available 
        /// Show alert msg to update
        /// </summary>
        //call to update app version
        public async Task CallUpdateVersion()
        {
            try
            {
                using (var cl = new HttpClient())
                {
                    string contentType = "application/json";
                    var j = new JObject();
                    // The Android endpoint is the default; only iOS switches it, so every other
                    // platform also asks for the Android version.
                    string url = Constants.getAndroidAppVersion;
                    if (Device.RuntimePlatform.Equals("iOS")){
                        url = Constants.getiOSAppVersion;
                    }
                    // The request body is an empty JSON object; the server chooses the answer by
                    // endpoint alone.
                    var response = await cl.PostAsync(Constants.baseUrl + url,
                        new StringContent(j.ToString(), Encoding.UTF8, contentType));
                    // A non-success HTTP status throws here, skipping the prompt and landing in
                    // the catch, which tracks the exception.
                    response.EnsureSuccessStatusCode();
                    var completionSummary_Json = await response.Content.ReadAsStringAsync();
                    var completionSummaryJson = JsonConvert.DeserializeObject<JsonResponse_AppVersion>(completionSummary_Json);
                    var responseCode = completionSummaryJson.ResponseCode;

                    Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Response", new Dictionary<string, object>
                    {
                        { "User Email ", Settings.Email},
                        { "Response WS ", url},
                        { "Response Code ", completionSummaryJson.ResponseCode },
                        { "Response Message ", completionSummaryJson.ResponseMessage }
                    });

                    if (responseCode.Equals("102"))
                    {
                        var appVersion ="";
                        var appUrl = "";
                        // Only the last entry's version and link survive the loop.
                        foreach (var dict in completionSummaryJson.dataList)
                        {
                            appVersion = dict.version;
                            appUrl = dict.appUrl;
                        }

                        IAppVersionProvider provider = DependencyService.Get<IAppVersionProvider>();
                        var currentVersion = provider.AppVersion;
                        var currentbuild = provider.BuildNumber;
                        // This is plain string inequality, not an ordered version comparison:
                        // "1.2" against "1.10" prompts, and so does an installed version that is
                        // newer than the server's.
                        if (!provider.AppVersion.Equals(appVersion))
                        {
                            // DisplayAlert returns true when the user picks "Update" and false for
                            // "Cancel".
                            if (await DisplayAlert("Alert", "New version is available.", "Update", "Cancel"))
                            {
                                // The browser launch is not awaited, so the click event is tracked
                                // right after the launch starts, whether or not the browser
                                // opened.
                                Xamarin.Essentials.Browser.OpenAsync(appUrl);
                                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Update Version", new Dictionary<string, object>
                                {
                                    { "User Email", Settings.Email }
                                });
                            }
                        } 
                    }
                 }
            }
            catch (Exception ex)
            {
                // Exceptions from this method are tracked under the class label "Profile_Summary",
                // not "HomePage".
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dictionary<string, object>
                    {
                        { "Exception ", ex.StackTrace },
                        { "Exception Message ", ex.Message },
                        { "Exception Class ", "Profile_Summary" }
                    });
            }
        }

        /// <summary>
        /// Click on Calendar 
        /// Navigate to Calendar Page
        /// </summary>
        //Calendar Click - Navigate to Calendar Page
        void Tap_Calendar(object sender, EventArgs e)
        {
            // Each tap handler logs its click with the user's email before navigating, so an event
            // is recorded even if navigation then fails.
            Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Calendar", new Dictionary<string, object>
                    {
                        { "User Email", Settings.Email }
                    });
            // Pushed onto the current stack, so going back returns to this page; the push task is
            // not awaited.
            Navigation.PushAsync(new Calendar_Page());
        }

        /// <summary>
        /// Click on Open Shift
        /// Navigates to open shift page
        /// </summary>
        void Tap_OpenShift(object sender, EventArgs e)
        {
            Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Open Shift", new Dictionary<string, object>
                    {
                        { "User Email", Settings.Email }
                    });
            // Same push pattern as the calendar: opens the open shifts list, and back returns
            // here.
            Navigation.PushAsync(new OpenShift_Form());
        }

        /// <summary>
        /// Click on Care Circle 
        /// Navigates Care Circle 
        /// </summary>
        //Care_Circle Click - Navigate to Care_Circle Page
        void Tap_CareCircle(object sender, EventArgs e)
        {
            Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Care Circle", new Dictionary<string, object>
                    {
                        { "User Email", Settings.Email }
                    });
            // Pushes the care circle page onto the current stack.
            Navigation.PushAsync(new Care_Circle());
        }

        /// <summary>
        /// Click on Messages
        /// Navigates to Chat Page
        /// </summary>
        //Messages Click - Navigate to Messages Page
        void Tap_Messages(object sender, EventArgs e)
        {
            Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Messages", new Dictionary<string, object>
                    {
                        { "User Email", Settings.Email }
                    });
            // Pushes the messages page; the unread badge is refreshed by OnAppearing when the user
            // comes back.
            Navigation.PushAsync(new Messages_Forms());
        }

        /// <summary>
        /// Go to Feedback page,OnClick of Feedback 
        /// </summary>
        //Go to Feedback page,OnClick of Feedback
        void Tap_Feedback(object sender, EventArgs e)
        {
            Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Feedback", new Dictionary<string, object>
                    {
                        { "User Email", Settings.Email }
                    });
            // The namespace-qualified name picks the Feedback page class from the Feedbacks
            // namespace.
            Navigation.PushAsync(new Views_Home.Feedbacks.Feedback());
        }

        /// <summary>
        /// Tap_CallAgency Click
        /// Navigate to Call Agency Pag
        /// </summary>
        //Call Agency Click - Navigate to Call Agency Page
        void Tap_CallAgency(object sender, EventArgs e)
        {
            Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Call Agency", new Dictionary<string, object>
                    {
                        { "User Email", Settings.Email }
                    });
            // Pushes the call agency page onto the current stack.
            Navigation.PushAsync(new CallAgency());
        }

        /// <summary>
        /// Tap_Certificates OnClick
        /// Navigated to Certificates
        /// </summary>
        //Certificates Click - Navigate to Certificates Page
        void Tap_Certificates(object sender, EventArgs e)
        {
            Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Certificates", new Dictionary<string, object>
                    {
                        { "User Email", Settings.Email }
                    });
            // Pushes the certifications page onto the current stack.
            Navigation.PushAsync(new Certifications());
        }

        /// <summary>
        /// Task_Reminders OnClick
        /// Navigates to Task Reminders
        /// </summary>
        //Task_Reminders Click - Navigate to Task_Reminders Page
        void Tap_Reminders(object sender, EventArgs e)
        {
            Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Reminders", new Dictionary<string, object>
                    {
                        { "User Email", Settings.Email }
                    });
            // Pushes the task reminders page; the reminder badge is refreshed by OnAppearing when
            // the user returns.
            Navigation.PushAsync(new Task_Reminders());
        }

        /// <summary>
        /// Agency_Docs OnClick
        /// Navigates to Agency Documents
        /// </summary>
        //Agency_Docs Click - Navigate to Agency_Docs Page
        void Tap_AgencyDocs(object sender, EventArgs e)
        {
            Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Agency Docs", new Dictionary<string, object>
                    {
                        { "User Email", Settings.Email }
                    });
            // Pushes the agency documents page onto the current stack.
            Navigation.PushAsync(new Agency_Docs());
        }

        /// <summary>
        /// Shift Click - Navigate to Today Shift Summary Page
        /// </summary>
        void Tap_ShiftsToday(object sender, EventArgs e)
        {
            Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Today's Shift", new Dictionary<string, object>
                    {
                        { "User Email", Settings.Email }
                    });
            // Unlike the other taps this replaces the whole main page with a new NavigationPage
            // rooted at the shift summary, so this page is not on its back stack; today's date
            // goes in month-day-year form.
            Application.Current.MainPage = new NavigationPage(new Shift_Summaries(DateTime.Now.ToString("MM-dd-yyyy"), true))
            {
                // Tap_Profile sets the same bar colours, so both replacement navigation roots look
                // alike.
                BarBackgroundColor = Color.FromHex("#393f4d"),
                BarTextColor = Color.White
            };
        }

        /// <summary>
        /// Profile Click - Navigate to Profile Page
        /// </summary>
        void Tap_Profile(object sender, EventArgs e)
        {
            Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Profile", new Dictionary<string, object>
                    {
                        { "User Email", Settings.Email }
                    });
            // Also replaces the main page rather than pushing, so the profile page starts a fresh
            // navigation stack without this page behind it.
            Application.Current.MainPage = new NavigationPage(new Caregiver_Profile()) {
                BarBackgroundColor = Color.FromHex("#393f4d"),
                BarTextColor = Color.White
            };
        }
        #region "add address"
        /// <summary>
        /// Newtonsoft maps JSON properties onto these names as written; every field, including
        /// isConnectedWithAnyAgency, is kept as a string.
        /// </summary>
        public class JsonAddEmailAddress_Res
        {
            public string responseCode { get; set; }
            public string responseMessage { get; set; }
            public string oldMobileNo { get; set; }
            public string isConnectedWithAnyAgency { get; set; }
        }
        #endregion
    }
}
