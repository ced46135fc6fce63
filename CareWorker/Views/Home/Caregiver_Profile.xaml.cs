/*
 * Shows the signed-in caregiver's profile page: contact details and photo from Settings, this
 * week's scheduled and worked hours and care points for each agency, and taps that lead to other
 * screens or sign out. Each time the page appears it asks the server for the week's hours and,
 * separately, for the latest app version. Neither request is awaited, so both run alongside the
 * page. The hours reply fills listCg and the agency picker in the same order, and selecting index
 * 0 lets AgencyPicker_SelectedIndexChanged read the matching row to fill the labels and points
 * bar. Most actions also send an analytics event keyed by Settings.EmployeUUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Essentials;
using Xamarin.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.Utils;
using System.Net.Http;
using System.Text;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Segment;

namespace CareWorker.Views.Home
{
    public partial class Caregiver_Profile : ContentPage
    {
        /// <summary>
        /// Hour rows from the last successful hours reply, in the same order as agencyPicker.Items,
        /// so a picker index addresses its row here. The list is empty until that reply arrives.
        /// </summary>
        List<Json_GetCgHours> listCg = new List<Json_GetCgHours>();

        /// <summary>
        /// Fills the header from stored Settings and records a screen view. The hours section is
        /// filled later, from OnAppearing.
        /// </summary>
        public Caregiver_Profile()
        {
            InitializeComponent();

            cg_name.Text = Settings.Name;

            cg_email.Text = Settings.Email;
            // The stored number is shown with a fixed +1 prefix, so an empty value still yields
            // "+1 ".
            cg_mobile.Text = "+1 " + Settings.MobilePhone;
            // A blank or null image value leaves profile_image unchanged.
            if (!String.IsNullOrWhiteSpace(Settings.ProfileImage))
            {
                profile_image.Source = Settings.ProfileImage;
            }
            Analytics.Client.Screen(Settings.EmployeUUID, "Caregiver Profile",
                new Segment.Model.Properties()
                {
                    { "devicePlatform", DeviceInfo.Platform },
                    { "deviceType", DeviceInfo.DeviceType }
                });

            // Two-digit day of the month; for example, the 7th shows "07".
            lbl_today.Text = DateTime.Now.ToString("dd");
        }

        /// <summary>
        /// Hides the connected section and tab_layout and sends no screen event. The rest of the
        /// header is filled the same way as in the default constructor.
        /// </summary>
        public Caregiver_Profile(Boolean isAgencyConnected)
        {
            InitializeComponent();

            connected.IsVisible = false;
            tab_layout.IsVisible = false;

            cg_name.Text = Settings.Name;

            cg_email.Text = Settings.Email;
            cg_mobile.Text = "+1 " + Settings.MobilePhone;
            if (!String.IsNullOrWhiteSpace(Settings.ProfileImage))
            {
                profile_image.Source = Settings.ProfileImage;
            }

            lbl_today.Text = DateTime.Now.ToString("dd");
        }

        /// <summary>
        /// Runs on every appearance, so returning to the page refetches the hours and re-checks the
        /// version. Both calls start their requests, and OnAppearing continues at once to the badge
        /// without waiting for either.
        /// </summary>
        protected override void OnAppearing()
        {

            CallService_GetCgHours();

            CallUpdateVersion();

            try
            {
                                // The badge goes on the first toolbar item only, and a page with
                                // no toolbar items skips it. Any exception from the platform badge
                                // service is swallowed.
                                if (ToolbarItems.Count > 0)
                {
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(Page: this, item: ToolbarItems[0], value: Settings.badgeCount.ToString() ?? "", backgroundColor: Color.Red, textColor: Color.White);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Asks the server for the published app version for this platform and, when it differs
        /// from the installed one, offers to open the store page. Response code "102" counts as
        /// success. Any HTTP failure, parse error or other exception ends in the catch and is only
        /// tracked.
        /// </summary>
        public async Task CallUpdateVersion()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var mediaType = "application/json";
                    // The request body is an empty JSON object, serialized as "{}".
                    JObject jsonData = new JObject();  
                    string url = Constants.getAndroidAppVersion;
                    if (Device.RuntimePlatform.Equals("iOS"))
                    {
                        url = Constants.getiOSAppVersion;
                    }
                    var response = await client.PostAsync(Constants.baseUrl + url, new StringContent(jsonData.ToString(), Encoding.UTF8, mediaType));
                    // A non-2xx status throws here and jumps straight to the catch, so no alert is
                    // shown.
                    response.EnsureSuccessStatusCode();
                    var contents = await response.Content.ReadAsStringAsync();
                    JsonResponse_AppVersion resp = JsonConvert.DeserializeObject<JsonResponse_AppVersion>(contents);
                    var responseCode = resp.ResponseCode;

                    Analytics.Client.Track(Settings.EmployeUUID, "Response", new Segment.Model.Properties()
                    {
                        { "User Email ", Settings.Email },
                        { "Response WS ", url },
                        { "Response Code ", resp.ResponseCode },
                        { "Response Message ", resp.ResponseMessage }
                    });

                    if (responseCode.Equals("102"))
                    {
                        String appVersion = "";
                        String appUrl = "";
                        // If dataList holds several entries, the version and URL of the last one
                        // win. A null dataList throws and is tracked by the catch.
                        foreach (AppVersionResponseModel s in resp.dataList)
                        {
                            appVersion = s.version;
                            appUrl = s.appUrl;
                        }

                        IAppVersionProvider appVersionProvider = DependencyService.Get<IAppVersionProvider>();
                        var version = appVersionProvider.AppVersion;
                        var buildNumber = appVersionProvider.BuildNumber;

                        // This is plain string equality, so any difference prompts, whether the
                        // installed version is older or newer; for example, "1.2" against "1.2.0"
                        // counts as different.
                        if (!appVersionProvider.AppVersion.Equals(appVersion))
                        {
                            var isAccepted = await DisplayAlert("Alert", "New version is available.", "Update", "Cancel");
                            if (isAccepted)
                            {
                                // This call is not awaited, so the tracking event below is sent as
                                // soon as the browser request starts.
                                Xamarin.Essentials.Browser.OpenAsync(appUrl);

                                Analytics.Client.Track(Settings.EmployeUUID, "Click on Update Version",
                                new Segment.Model.Properties()
                                {
                                    { "User Email", Settings.Email }
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",
                    new Segment.Model.Properties()
                    {
                        { "Exception ", e.StackTrace },
                        { "Exception Message ", e.Message },
                        { "Exception Class ", "Profile_Summary" }
                    });
            }
        }

        /// <summary>
        /// Loads this caregiver's hours for the current Sunday-to-Saturday week, one row per
        /// agency, and refills the picker. The spinner is shown at the start and hidden after the
        /// try/catch, so it clears on success, failure and exception alike.
        /// </summary>
        async Task CallService_GetCgHours()
        {
            loading.IsVisible = true;
            try
            {
                using (var client = new HttpClient())
                {
                    // Gives today's position in a Sunday-first week; on a Wednesday this is 3.
                    int currentDayOfWeek = new List<DayOfWeek>()
                    { DayOfWeek.Sunday,
                        DayOfWeek.Monday,
                        DayOfWeek.Tuesday,
                        DayOfWeek.Wednesday,
                        DayOfWeek.Thursday,
                        DayOfWeek.Friday,
                        DayOfWeek.Saturday}.IndexOf(DateTime.Now.DayOfWeek);
                    // IndexOf returns -1 only for a value missing from the list, and all seven
                    // days are present.
                    if (currentDayOfWeek >= 0)
                    {
                        // In the Wednesday example, sunday is three days back and monday is three
                        // days ahead, the Saturday that closes the week. Both keep the current
                        // time of day, but only their dates are sent.
                        DateTime sunday = DateTime.Now.AddDays(-currentDayOfWeek);
                        DateTime monday = DateTime.Now.AddDays(6 - currentDayOfWeek);
                        var mediaType = "application/json";
                        JObject jsonData = new JObject();
                        jsonData.Add("emailId", Settings.Email);
                        jsonData.Add("jwtToken", Settings.SessionId);
                        // Both bounds are sent month first, then day, then a four-digit year.
                        jsonData.Add("fromDate", sunday.ToString("MM-dd-yyyy"));
                        jsonData.Add("toDate", monday.ToString("MM-dd-yyyy"));

                        var response = await client.PostAsync(Constants.baseUrl + Constants.getCgHours_Agency, new StringContent(jsonData.ToString(), Encoding.UTF8, mediaType));
                        // The event is tracked before the status is checked, so failed calls are
                        // recorded too.
                        Analytics.Client.Track(Settings.EmployeUUID, "Web Service Call",
                        new Segment.Model.Properties()
                        {
                            { "Response WS ", Constants.getCgHours_Agency },
                            { "Status Code ", response.StatusCode },
                            { "Email ", Settings.Email }
                        });

                        if (response.IsSuccessStatusCode)
                        {
                            var json = await response.Content.ReadAsStringAsync();
                            JsonResponse_GetProfileData resp = JsonConvert.DeserializeObject<JsonResponse_GetProfileData>(json);

                            // Any other response code leaves listCg, the picker and the labels as
                            // they were.
                            if (resp.responseCode.Equals("102"))
                            {
                                listCg.Clear();
                                // ToList makes a new list, and the picker is rebuilt from the same
                                // sequence so that picker indexes still match listCg positions.
                                listCg = resp.list.ToList();
                                agencyPicker.Items.Clear();
                                foreach (Json_GetCgHours item in resp.list)
                                {
                                    agencyPicker.Items.Add(item.CompanyName);
                                }
                                // Setting the index to 0 raises SelectedIndexChanged when it
                                // differs from the current index, and that handler fills the
                                // labels and points bar for the first agency.
                                agencyPicker.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            // A non-success status hides the connected section, and the picker
                            // keeps any earlier rows.
                            connected.IsVisible = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",
                new Segment.Model.Properties()
                {
                    { "Exception ", e.StackTrace }, 
                    { "Exception Message ", e.Message },
                    { "Exception Class ", "Caregiver_Profile" },
                    { "Exception Method ", "CallService_GetCgHours" }
                });
            }
            loading.IsVisible = false;
        }

        /// <summary>
        /// Shows the selected agency's scheduled hours, worked hours and care points, and scales
        /// the points bar by tier. The bounds check covers -1 (no selection) and any index past the
        /// end of listCg.
        /// </summary>
        void AgencyPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (agencyPicker.SelectedIndex < 0 || agencyPicker.SelectedIndex >= listCg.Count)
            {
                return;
            }

            // Blank or null hour strings show as 0, and other values are displayed exactly as
            // received.
            if (!String.IsNullOrWhiteSpace(listCg[agencyPicker.SelectedIndex].scheduledHour))
            {
                lbl_sch_hours.Text = AppResources.cgprofile_schHours + " : " + listCg[agencyPicker.SelectedIndex].scheduledHour;
            }
            else
            {
                lbl_sch_hours.Text = AppResources.cgprofile_schHours + " : 0";
            }

            if (!String.IsNullOrWhiteSpace(listCg[agencyPicker.SelectedIndex].workedHour))
            {
                lbl_work_hours.Text = AppResources.cgprofile_workHours + " : " + listCg[agencyPicker.SelectedIndex].workedHour;
            }
            else
            {
                lbl_work_hours.Text = AppResources.cgprofile_workHours + " : 0";
            }

            // Care points are shown as received, with no blank check. A null value leaves the text
            // empty after the colon.
            lbl_cgpoints_total.Text = AppResources.cgprofile_totalpoints + " : " + listCg[agencyPicker.SelectedIndex].carePoints;

            try
            {
                // Parsing throws for null or non-numeric points, and the empty catch then leaves
                // the bar and its end labels as they were. Double.Parse uses the current culture's
                // number format.
                Double points = Double.Parse(listCg[agencyPicker.SelectedIndex].carePoints);
                // Each tier picks the bar's end labels and a divisor equal to the tier's upper
                // bound divided by 100. For example, 300 points falls in 100–500 and sets Progress
                // to 300 / 5 = 60, and 1500 falls in 1000–2000 and sets 1500 / 20 = 75.
                if (points <= 100)
                {
                    cgpoint_progress.Progress = points;
                    cgpoint_start.Text = "0";
                    cgpoint_end.Text = "100";
                }
                else if (points <= 500)
                {
                    Double point = points / 5;
                    cgpoint_progress.Progress = point;
                    cgpoint_start.Text = "100";
                    cgpoint_end.Text = "500";
                }
                else if (points <= 1000)
                {
                    Double point = points / 10;
                    cgpoint_progress.Progress = point;
                    cgpoint_start.Text = "500";
                    cgpoint_end.Text = "1000";
                }
                else if (points <= 2000)
                {
                    Double point = points / 20;
                    cgpoint_progress.Progress = point;
                    cgpoint_start.Text = "1000";
                    cgpoint_end.Text = "2000";

                }
                else if (points <= 4000)
                {
                    Double point = points / 40;
                    cgpoint_progress.Progress = point;
                    cgpoint_start.Text = "2000";
                    cgpoint_end.Text = "4000";
                }
                else if (points <= 8000)
                {
                    // This is the last tier. A total above 8000 matches no branch and leaves the
                    // bar and labels unchanged.
                    Double point = points / 80;
                    cgpoint_progress.Progress = point;
                    cgpoint_start.Text = "4000";
                    cgpoint_end.Text = "8000";
                }
            }
            catch(Exception x) { }
        }

        void ClickNotifications(object sender, EventArgs e)
        {
            try
            {
                // Opens notifications on top of this page. An exception thrown here is tracked
                // instead of reaching the UI.
                Navigation.PushAsync(new CareWorker.Views.Home.Notification_Form());
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",
                new Segment.Model.Properties()
                {
                    { "Exception ", exception.StackTrace },
                    { "Exception Message ", exception.Message },
                    { "Exception Class ", "Caregiver_Profile" }
                });
            }

        }

        void Tap_ShiftsToday(object sender, EventArgs e)
        {
            Analytics.Client.Track(Settings.EmployeUUID, "Click on Today's Shift",
               new Segment.Model.Properties()
               {
                   { "User Email", Settings.Email }
               });

            // Replaces the app's root page instead of pushing, so this page and its back stack are
            // discarded. The summaries page receives today's date in month-day-year form and true.
            Application.Current.MainPage = new NavigationPage(new Shift_Summaries(DateTime.Now.ToString("MM-dd-yyyy"), true))
            {
                BarBackgroundColor = Color.FromHex("#393f4d"), // 393f4d
                BarTextColor = Color.White
            };
        }

        void Tap_Home(object sender, EventArgs e)
        {
            Analytics.Client.Track(Settings.EmployeUUID, "Click on Home",
                new Segment.Model.Properties()
                {
                    { "User Email", Settings.Email }
                });

            // Uses the same root replacement as Tap_ShiftsToday, with the home page as the new
            // root.
            Application.Current.MainPage = new NavigationPage(new HomePage())
            {
                BarBackgroundColor = Color.FromHex("#393f4d"), // 393f4d
                BarTextColor = Color.White
            };
        }

        void Tap_Feedback(object sender, EventArgs e)
        {
            Analytics.Client.Track(Settings.EmployeUUID, "Click on Feedback",
                new Segment.Model.Properties()
                {
                    { "User Email", Settings.Email }
                });

            // Pushes onto the current stack, so Back returns here. The language, tour, training
            // and passcode taps below do the same with their own pages.
            Navigation.PushAsync(new Home.Views_Home.Feedbacks.Feedback());
        }

        void Tap_Language(object sender, EventArgs e)
        {
            Analytics.Client.Track(Settings.EmployeUUID, "Click on App Language",
                new Segment.Model.Properties()
                {
                    { "User Email", Settings.Email }
                });

            Navigation.PushAsync(new CareWorker.Views.Home.Views_Profile.Lang_Setting());
        }

        void Tap_Tour(object sender, EventArgs e)
        {
            Analytics.Client.Track(Settings.EmployeUUID, "Click on App Tour",
                new Segment.Model.Properties()
                {
                    { "User Email", Settings.Email }
                });

            Navigation.PushAsync(new CareWorker.Views.Home.Views_Profile.Take_A_Tour());
        }

        void Tap_Training(object sender, EventArgs e)
        {
            Analytics.Client.Track(Settings.EmployeUUID, "Click on App Training",
                new Segment.Model.Properties()
                {
                    { "User Email", Settings.Email }
                });

            Navigation.PushAsync(new CareWorker.Views.Home.Views_Profile.TrainingVideos());
        }

        void Tap_Passcode(object sender, EventArgs e)
        {
            Analytics.Client.Track(Settings.EmployeUUID, "Click on Change Passcode",
                new Segment.Model.Properties()
                {
                    { "User Email", Settings.Email }
                });

            Navigation.PushAsync(new CareWorker.Views.Home.Views_Profile.ChangePasscode());
        }

        void Tap_Rating(object sender, EventArgs e)
        {
            Analytics.Client.Track(Settings.EmployeUUID, "Click on Give Rating",
                new Segment.Model.Properties()
                {
                    { "User Email", Settings.Email }
                });

            try
            {
                // Resolving the platform rating service and calling it share one try, so a failure
                // in either is tracked instead of thrown.
                var review = DependencyService.Get<IRateYourApp>();

                review.RateMyApp();
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",
                new Segment.Model.Properties()
                {
                    { "Exception ", exception.StackTrace },
                    { "Exception Message ", exception.Message },
                    { "Exception Class ", "GiveRatings" }

                });
            }
        }

        void Tap_Invite(object sender, EventArgs e)
        {
            Analytics.Client.Track(Settings.EmployeUUID, "Click on Invite Friends",
                new Segment.Model.Properties()
                {
                    { "User Email", Settings.Email }
                });

            try
            {
                IShare share = DependencyService.Get<IShare>();

                string title = "Try Care Worker App";
                string message = "Hey! Checkout Care Worker App, I use it for managing my professional profile, viewing and applying to jobs for Home Care Agencies";
                // The iOS store link is the default. Only Android swaps in its own store link, so
                // every other platform shares the iOS one.
                string webLink = "https://itunes.apple.com/in/app/valnora-caregiver/idYOUR_APP_STORE_ID?mt=8";

                if (Device.RuntimePlatform.Equals("Android"))
                {
                    webLink = "https://play.google.com/store/apps/details?id=com.garsania.careworker&hl=en_IN";
                }

                // The platform file store supplies a path that is passed to the share service
                // together with the title, message and link.
                string filePath = DependencyService.Get<IFileStore>().GetFilePath();
                share.Show(title, message, webLink, filePath);
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",
                new Segment.Model.Properties()
                {
                    { "Exception ", exception.StackTrace },
                    { "Exception Message ", exception.Message },
                    { "Exception Class ", "ShareValnora_Form" }
                });

            }

        }

        /// <summary>
        /// Signs the user out: the events are sent first, then local state is wiped, and the login
        /// guide becomes the root page.
        /// </summary>
        void Tap_Signout(object sender, EventArgs e)
        {
            // Both events read Settings.Email and Settings.EmployeUUID, so they must be sent
            // before ClearAllValues erases those values.
            Analytics.Client.Track(Settings.EmployeUUID, "Click on Signout",
                new Segment.Model.Properties()
                {
                    { "User Email", Settings.Email }
                });

            Analytics.Client.Track(Settings.EmployeUUID, "Session End",
                new Segment.Model.Properties()
                {
                    { "User Email", Settings.Email }
                });

            Settings.ClearAllValues();

            // Restores the static flag on HomePage to true so its value does not carry over from
            // this session.
            HomePage.firstTime = true;

            // Locally stored notifications are removed along with the settings.
            LocalDB.DBConnection.DefaultManager.DeleteAllNotifications();
            // Setting the root directly drops the whole navigation stack, so Back cannot return to
            // the profile.
            Application.Current.MainPage = new Login.Login_GuideScreen();
        }
    }
}
