/*
 * Lets a caregiver view and record a client's overall mood for one shift appointment, working
 * online against a web service or offline against the local database. The constructor picks the
 * shift by its index in Shift_Summaries.shiftDetails_List and starts CallServiceGetData. That
 * method highlights the icon of any mood already stored. The five mood handlers change the icons
 * and set the shared fields strAllMood and strMoodStatus. ClickedSave then checks strMoodStatus
 * before CallServiceSaveData posts or stores strAllMood and returns to the previous page on
 * success.
 */
using CareWorker.Data;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Interfaces;
using CareWorker.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness.Normal_Activity;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using CareWorker.Resources;
using System.Net.Http;
using Segment;
using Segment.Model;
using System.Diagnostics;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness
{
    public partial class Record_Mood : ContentPage
    {
        /// <summary>
        /// Position of the current shift in Shift_Summaries.shiftDetails_List. Every load and save
        /// reads appointmentId, uuid or careClientName from that entry, so it must be a valid index
        /// into the list when the data methods run.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Local database manager used only when the device has no internet access, both to read an
        /// existing wellness row and to write the new one.
        /// </summary>
        DBConnection dbOffline;
        /// <summary>
        /// strAllMood holds the mood word ("Rad", "Good", "Meh", "Bad" or "Awful") that is sent or
        /// stored as overAllMood. It stays empty until a stored mood is loaded or the user taps an
        /// icon.
        /// </summary>
        string strActivityStatus1 = "0", strActivityStatus2 = "0", strActivityStatus3 = "0", strActivityStatus4 = "0"
             , strActivityStatus5 = "0", strActivityStatus6 = "0", strActivityStatus7 = "0", strActivityStatus8 = "0", strActivityStatus9 = "0", strAllMood = "";
        /// <summary>
        /// Marks whether the user has tapped a mood on this page. ClickedSave only tests it for
        /// emptiness, so any non-empty value, "smile" or "good", lets the save go ahead.
        /// </summary>
        string strMoodStatus = "";
        /// <summary>
        /// Parameterless constructor builds only the UI. It leaves indexValue at 0 and dbOffline
        /// unset, and it loads nothing.
        /// </summary>
        public Record_Mood()
        {
            InitializeComponent();
        }
        public Record_Mood(int indexValue)
        {
            // Resets the page state so each new page starts with no mood chosen, even before the
            // field initializers are relied on.
            strMoodStatus = "";
            strActivityStatus1 = "0";
            strActivityStatus2 = "0";
            strActivityStatus3 = "0";
            strActivityStatus4 = "0";
            strActivityStatus5 = "0";
            strActivityStatus6 = "0";
            strActivityStatus7 = "0";
            strActivityStatus8 = "0";
            strActivityStatus9 = "0";


            strAllMood = "";
            this.indexValue = indexValue;
            InitializeComponent();

            // Set before CallServiceGetData runs, because the offline branch of that call reads
            // through this connection.
            dbOffline = DBConnection.DefaultManager;
            Analytics.Client.Screen(Settings.EmployeUUID, "Mood Activity Screen", new Properties()
                    .Add("type", "Caregiver App"));

            // The question label is built from a resource prefix plus the client's name, e.g. a
            // client named Ann gives the prefix followed by "Ann's mood ?".
            mood_label_name.Text = AppResources.lbl_HoWas + Shift_Summaries.shiftDetails_List[indexValue].careClientName + "'s mood ?";

             // Not awaited, so the constructor returns while the request or database read is still
             // in progress. The loading indicator is shown synchronously, and the mood icon
             // updates later, when the call completes.
             CallServiceGetData();

             // Only touches the badge when the page has toolbar items. The badge is drawn on the
             // second item, ToolbarItems[1], using the stored badge count.
             if (ToolbarItems.Count > 0)
            {
                // Update badge text
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
            }

        }
        /// <summary>
        /// Save button handler. Saving is refused with a warning until a mood icon has been tapped
        /// on this page. A mood loaded by CallServiceGetData does not set strMoodStatus, so it
        /// alone does not enable saving.
        /// </summary>
        void ClickedSave(object sender, EventArgs e)
        {
            try
            {
               

                if (strMoodStatus.Equals(""))
                {
                    DisplayAlert(AppResources.alert_message, AppResources.alert_recordmood_saveWarn, AppResources.alert_ok);
                }
                else
                {
                    // Started without awaiting. CallServiceSaveData handles its own errors and
                    // navigation, so this try block only sees exceptions raised before its first
                    // await.
                    CallServiceSaveData();
                }
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                    .Add("Exception ", exception.StackTrace)
                    .Add("Exception Message ", exception.Message)
                    .Add("Exception Class ", "Mood_Form"));
            }

        }

        /// <summary>
        /// Fetches the mood already recorded for this appointment and highlights its icon. It uses
        /// the web service when internet is available and the local wellness table otherwise. The
        /// busy indicator is shown first and hidden on both the normal and the error path.
        /// </summary>
        public async Task CallServiceGetData()
        {
            try
            {
                indicatorLayout.IsVisible = true;
                lblLoad.IsVisible = true;
                actIndicator2.IsVisible = true;
                actIndicator2.IsRunning = true;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            // Form fields identify the appointment, select the "mood" tab of the
                            // wellness data, and pass the session token.
                            var content = new FormUrlEncodedContent(new[]
                            {
                            new KeyValuePair<string, string>("appointmentId",Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                            new KeyValuePair<string, string>("tabName","mood"),
                            new KeyValuePair<string, string>("jwtToken", Settings.SessionId)
                        });

                            var result = await client.PostAsync(Constants.baseUrl + Constants.getWellnessByAppointment, content);
                            // A non-success HTTP status throws here. The inner catch logs it, and
                            // control then falls through to hide the indicator.
                            result.EnsureSuccessStatusCode();
                            string response = await result.Content.ReadAsStringAsync();
                            JsonResponsegetMood res = JsonConvert.DeserializeObject<JsonResponsegetMood>(response);

                            // Only a ResponseCode of "102" is acted on. Any other code leaves the
                            // icons as they are and strAllMood empty.
                            if (res.ResponseCode.Equals("102"))
                            {
                                // Throws if the response has no list. The inner catch logs that
                                // case as well.
                                List<JsonResponseGetMoodList> responseMoodList = res.list.ToList();

                                // Each entry highlights its matching icon, and strAllMood ends up
                                // as the last entry's mood. With several entries, more than one
                                // icon can be highlighted. A mood word outside the five known ones
                                // changes no icon but is still kept in strAllMood.
                                foreach (var item in responseMoodList)
                                {
                                    strAllMood = item.overAllMood;
                                    if (item.overAllMood.Equals("Rad"))
                                    {
                                        icon_smile_mood2.Source = "smile.png";
                                    }
                                    else if (item.overAllMood.Equals("Good"))
                                    {
                                        icon_good_mood2.Source = "good.png";
                                    }
                                    else if (item.overAllMood.Equals("Meh"))
                                    {
                                        icon_meh_mood2.Source = "meh.png";
                                    }
                                    else if (item.overAllMood.Equals("Bad"))
                                    {
                                        icon_bad_mood2.Source = "Bad.png";
                                    }
                                    else if (item.overAllMood.Equals("Awful"))
                                    {
                                        icon_awful_mood2.Source = "awful.png";
                                    }


                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Logs the failure and swallows it, so a network or parse error leaves the
                        // page usable with no mood preselected.
                        Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                            .Add("Exception ", exception.StackTrace)
                            .Add("Exception Message ", exception.Message)
                            .Add("Exception Class ", "Record_Mood"));
                        exception.GetBaseException();
                    }
                }
                else
                {
                    //Offline
                    var temp = await dbOffline.GetWellnessActivity(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    // Only the first stored row for the appointment is used. With no rows, nothing
                    // is highlighted and strAllMood stays empty.
                    List<Wellness_Activity_Table> wellnessActivityList = temp.ToList();
                    if (wellnessActivityList.Count > 0)
                    {
                        strAllMood = wellnessActivityList[0].OverAllMood;
                        // Same mapping as the online branch: the stored word selects which icon
                        // gets its highlighted image.
                        if (wellnessActivityList[0].OverAllMood.Equals("Rad"))
                        {
                            icon_smile_mood2.Source = "smile.png";
                        }
                        else if (wellnessActivityList[0].OverAllMood.Equals("Good"))
                        {
                            icon_good_mood2.Source = "good.png";
                        }
                        else if (wellnessActivityList[0].OverAllMood.Equals("Meh"))
                        {
                            icon_meh_mood2.Source = "meh.png";
                        }
                        else if (wellnessActivityList[0].OverAllMood.Equals("Bad"))
                        {
                            icon_bad_mood2.Source = "Bad.png";
                        }
                        else if (wellnessActivityList[0].OverAllMood.Equals("Awful"))
                        {
                            icon_awful_mood2.Source = "awful.png";
                        }
                    }
                }
                // Reached after both branches, including after the inner catch has swallowed a
                // network error.
                indicatorLayout.IsVisible = false;
                lblLoad.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
            }
            catch (Exception exception)
            {
                // Hides the indicator again here, because an exception from the offline database
                // read skips the lines above.
                indicatorLayout.IsVisible = false;
                lblLoad.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                    .Add("Exception ", exception.StackTrace)
                    .Add("Exception Message ", exception.Message)
                    .Add("Exception Class ", "Mood_Form"));
            }
        }
        /// <summary>
        /// Tap handler for "Rad". It highlights its own icon and switches the other four to their
        /// "_first" images, so exactly one icon shows as chosen. Unlike the other four handlers, it
        /// logs an exception without rethrowing it.
        /// </summary>
        private void MoodRad2(object sender, EventArgs args)
        {
            try
            {
                // Any non-empty value unlocks saving in ClickedSave. The mood itself is carried by
                // strAllMood.
                strMoodStatus = "smile";
                icon_smile_mood2.Source = "smile.png";
                icon_good_mood2.Source = "good_first.png";
                icon_meh_mood2.Source = "meh_first.png";
                icon_bad_mood2.Source = "Bad_first.png";
                icon_awful_mood2.Source = "awful_first.png";
                strAllMood = "Rad";
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                    .Add("Exception ", exception.StackTrace)
                    .Add("Exception Message ", exception.Message)
                    .Add("Exception Class ", "Mood_Form"));
                exception.GetBaseException();
            }
        }

        /// <summary>
        /// Tap handler for "Good", following the same pattern as the Rad handler. Exceptions are
        /// logged and then rethrown to the caller.
        /// </summary>
        private void MoodGood2(object sender, EventArgs args)
        {
            try
            {
                strAllMood = "Good";
                strMoodStatus = "good";
                icon_good_mood2.Source = "good.png";
                icon_smile_mood2.Source = "smile_first.png";
                icon_meh_mood2.Source = "meh_first.png";
                icon_bad_mood2.Source = "Bad_first.png";
                icon_awful_mood2.Source = "awful_first.png";
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                    .Add("Exception ", exception.StackTrace)
                    .Add("Exception Message ", exception.Message)
                    .Add("Exception Class ", "Mood_Form"));
                throw exception;
            }
        }

        /// <summary>
        /// Tap handler for "Meh". It sets strMoodStatus to "good" like the handlers for the
        /// remaining moods, which is enough because only its emptiness is checked.
        /// </summary>
        private void MoodMeh2(object sender, EventArgs args)
        {
            try
            {
                strMoodStatus = "good";
                strAllMood = "Meh";
                icon_meh_mood2.Source = "meh.png";
                icon_smile_mood2.Source = "smile_first.png";
                icon_good_mood2.Source = "good_first.png";
                icon_bad_mood2.Source = "Bad_first.png";
                icon_awful_mood2.Source = "awful_first.png";
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                    .Add("Exception ", exception.StackTrace)
                    .Add("Exception Message ", exception.Message)
                    .Add("Exception Class ", "Mood_Form"));
                throw exception;
            }
        }

        /// <summary>
        /// Tap handler for "Bad". It highlights "Bad.png" and switches the other four icons to
        /// their "_first" images.
        /// </summary>
        private void MoodBad2(object sender, EventArgs args)
        {
            try
            {
                strMoodStatus = "good";
                strAllMood = "Bad";
                icon_bad_mood2.Source = "Bad.png";
                icon_smile_mood2.Source = "smile_first.png";
                icon_good_mood2.Source = "good_first.png";
                icon_meh_mood2.Source = "meh_first.png";
                icon_awful_mood2.Source = "awful_first.png";
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                    .Add("Exception ", exception.StackTrace)
                    .Add("Exception Message ", exception.Message)
                    .Add("Exception Class ", "Mood_Form"));
                throw exception;
            }
        }

        /// <summary>
        /// Tap handler for "Awful", the last of the five mutually exclusive mood selections.
        /// </summary>
        private void MoodAwful2(object sender, EventArgs args)
        {
            try
            {
                strMoodStatus = "good";
                strAllMood = "Awful";
                icon_awful_mood2.Source = "awful.png";
                icon_smile_mood2.Source = "smile_first.png";
                icon_good_mood2.Source = "good_first.png";
                icon_meh_mood2.Source = "meh_first.png";
                icon_bad_mood2.Source = "Bad_first.png";
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                    .Add("Exception ", exception.StackTrace)
                    .Add("Exception Message ", exception.Message)
                    .Add("Exception Class ", "Mood_Form"));
                throw exception;
            }
        }



        /// <summary>
        /// Saves strAllMood for this appointment and, on success, shows a confirmation and pops
        /// back to the previous page. Online it posts a form to the wellness mood endpoint. Offline
        /// it writes a Wellness_Activity_Table row through dbOffline. All exceptions end in the
        /// outer or inner catch, where they are logged.
        /// </summary>
        public async Task CallServiceSaveData()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    indicatorLayout.IsVisible = true;
                    lblLoad.IsVisible = true;
                    actIndicator2.IsVisible = true;
                    actIndicator2.IsRunning = true;
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            // Only overAllMood carries a value. Activity, activityStatus and
                            // sleepQuality are posted as empty strings on this path.
                            var content = new FormUrlEncodedContent(new[]
                            {
                                new KeyValuePair<string, string>("appointmentId",Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                                new KeyValuePair<string, string>("caregiverUUID", Settings.EmployeUUID),
                                new KeyValuePair<string, string>("jwtToken", Settings.SessionId),
                                new KeyValuePair<string, string>("careClientUUID", Shift_Summaries.shiftDetails_List[indexValue].uuid),
                                new KeyValuePair<string, string>("activity", ""),
                                new KeyValuePair<string, string>("activityStatus", ""),
                                new KeyValuePair<string, string>("sleepQuality", ""),
                                new KeyValuePair<string, string>("overAllMood", strAllMood),
                            });

                            var result = await client.PostAsync(Constants.baseUrl + Constants.addWellNessMood, content);
                            result.EnsureSuccessStatusCode();
                            string response = await result.Content.ReadAsStringAsync();
                            JsonResponseSaveFood res = JsonConvert.DeserializeObject<JsonResponseSaveFood>(response);
                            // The indicator is hidden before the result is inspected, so it is
                            // already gone when either alert appears.
                            indicatorLayout.IsVisible = false;
                            lblLoad.IsVisible = false;
                            actIndicator2.IsVisible = false;
                            actIndicator2.IsRunning = false;

                            // As in the load, "102" is the only code treated as success. Any other
                            // code shows the error alert and keeps the page open so the user can
                            // retry.
                            if (res.ResponseCode.Equals("102"))
                            {
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_feedingrecords_saveSuccess, AppResources.alert_ok);
                                await Navigation.PopAsync();
                            }
                            else
                            {
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_feedingrecords_saveError, AppResources.alert_ok);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // An HTTP failure or bad response is logged here, and the page stays open
                        // with no alert.
                        lblLoad.IsVisible = false;
                        indicatorLayout.IsVisible = false;
                        exception.GetBaseException();
                        Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                            .Add("Exception ", exception.StackTrace)
                            .Add("Exception Message ", exception.Message)
                            .Add("Exception Class ", "Mood_Form"));
                    }
                }
                else
                {
                    //Offline
                    Wellness_Activity_Table activity_Table = new Wellness_Activity_Table
                    {
                        AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                        Activity = "",
                        ActivityStatus = "",
                        CareClientUUID = Shift_Summaries.shiftDetails_List[indexValue].uuid,
                        JwtToken = Settings.SessionId,
                        SleepQuality = "",
                        OverAllMood = strAllMood,
                        CaregiverUUID = Settings.EmployeUUID,
                    };

                    // Looks for an existing row for this appointment so the new row can carry its
                    // other wellness values forward.
                    var temp = await dbOffline.GetWellnessActivity(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    List<Wellness_Activity_Table> wellnessActivityList = temp.ToList();
                    if (wellnessActivityList.Count > 0)
                    {
                        // Copies sleep quality and activity data from the first existing row.
                        // Without this, saving a mood offline would write empty strings over those
                        // fields in the new record.
                        activity_Table.SleepQuality = wellnessActivityList[0].SleepQuality;
                        activity_Table.Activity = wellnessActivityList[0].Activity;
                        activity_Table.ActivityStatus = wellnessActivityList[0].ActivityStatus;
                    }

                    // The completed row goes through AddWellnessActivity. Success is reported
                    // without checking a result, so only an exception stops the alert and
                    // navigation.
                    await dbOffline.AddWellnessActivity(activity_Table);

                    await DisplayAlert(AppResources.alert_message, AppResources.alert_feedingrecords_saveSuccess, AppResources.alert_ok);
                    await Navigation.PopAsync();
                }
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                    .Add("Exception ", exception.StackTrace)
                    .Add("Exception Message ", exception.Message)
                    .Add("Exception Class ", "Mood_Form"));
            }

        }
        /// <summary>
        /// Shape of the load response for Newtonsoft.Json. ResponseCode is compared with "102", and
        /// list holds the stored mood entries whose overAllMood is read. ResponseMessage is not
        /// read on this page.
        /// </summary>
        class JsonResponsegetMood
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            public JsonResponseGetMoodList[] list { get; set; }
        }

    }


}
