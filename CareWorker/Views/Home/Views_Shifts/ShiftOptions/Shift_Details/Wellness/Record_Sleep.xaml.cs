/*
 * Lets a caregiver view and record a client's sleep quality for one appointment, picked by its
 * index into the shift list. On creation the page loads any saved quality, from the wellness web
 * service when the device has internet and from the local database otherwise, and highlights the
 * matching icon. Tapping one of five icons sets the chosen value and dims the other four. Save
 * then posts it to the server or, offline, writes a local row that keeps the appointment's other
 * wellness fields. Both paths show a loading overlay while working and report exceptions to
 * Segment analytics instead of letting them escape.
 */
using System;
using System.Net.Http;
using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.LocalDB;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using CareWorker.LocalDB.Tables;
using Segment.Model;
using Segment;
using Color = Xamarin.Forms.Color;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Record_Sleep : ContentPage
    {
        /// <summary>
        /// Shape of the save reply; only ResponseCode is read, and "102" counts as success.
        /// </summary>
        public class JsonResponseSaveFood
        {
            public String ResponseCode { get; set; }
            public String ResponseMessage { get; set; }
        }

        /// <summary>
        /// Shape of the load reply; list holds the saved wellness entries whose sleepQuality values
        /// decide which icon is shown.
        /// </summary>
        class JsonResponsegetMood
        {
            public String ResponseCode { get; set; }
            public String ResponseMessage { get; set; }
            public JsonResponseGetMoodList[] list { get; set; }
        }

        /// <summary>
        /// Position of this shift in Shift_Summaries.shiftDetails_List; every service call and
        /// database query reads the appointment id and client uuid from that entry.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Value sent as sleepQuality on save: Rad, Good, Meh, Bad or Awful, filled either by the
        /// load or by a tap.
        /// </summary>
        string strSleepQuality = "";
        /// <summary>
        /// Set only by the tap handlers, so Save is refused until the user taps an icon, even when
        /// a quality was loaded.
        /// </summary>
        string strSleepStatus = "";

        /// <summary>
        /// Local store used without internet, both to read the saved quality and to write a new
        /// one.
        /// </summary>
        DBConnection dbOffline;

        /// <summary>
        /// Builds only the layout: no index, database handle or data load is set up, so the other
        /// methods rely on the indexed constructor.
        /// </summary>
        public Record_Sleep()
        {
            InitializeComponent();
        }

        public Record_Sleep(int indexValue)
        {
            strSleepQuality = "";
            strSleepStatus = "";
            this.indexValue = indexValue;
            InitializeComponent();
            // The handle must be set before CallServiceGetData runs, because its offline branch
            // reads from it.
            dbOffline = DBConnection.DefaultManager;
            Segment.Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Record Sleep Screen", new Segment.Model.Properties() { { "type", "Caregiver App" }, });
            // The prompt is the resource prefix followed by the client's name and "'s sleep
            // quality ?".
            sleep_label_name.Text = AppResources.lbl_HoWas + Shift_Summaries.shiftDetails_List[indexValue].careClientName + "'s sleep quality ?";
            // Not awaited: the constructor returns while the load runs, and the load's own
            // try/catch handles its failures.
            CallServiceGetData();
            if (ToolbarItems.Count > 0)
            {
                // The badge goes on the second toolbar item and shows Settings.badgeCount in white
                // on red.
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
            }
        }
        public async Task CallServiceGetData()
        {
            try
            {
                // The overlay is hidden again after either branch, or in the outer catch if
                // anything throws.
                indicatorLayout.IsVisible = true;
                lblLoad.IsVisible = true;
                actIndicator2.IsVisible = true;
                actIndicator2.IsRunning = true;

                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    try
                    {
                        using (var cl = new HttpClient())
                        {
                            // Form-encoded body: the appointment id, the fixed tab name "mood" and
                            // the session token, which travels as a jwtToken field rather than a
                            // header.
                            var keyValues = new List<KeyValuePair<string, string>>
                            {
                                    new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                                    new KeyValuePair<string, string>("tabName","mood" ),
                                    new KeyValuePair<string, string>("jwtToken", Utils.Settings.SessionId)
                            };
                            var formContent = new FormUrlEncodedContent(keyValues);
                            var cres = await cl.PostAsync(Constants.baseUrl + Constants.getWellnessByAppointment, formContent);
                            // A non-success HTTP status throws here and lands in the inner catch;
                            // execution then continues below, so the overlay is still hidden.
                            cres.EnsureSuccessStatusCode();
                            var cresvalue = await cres.Content.ReadAsStringAsync();
                            var z = JsonConvert.DeserializeObject<JsonResponsegetMood>(cresvalue);

                            // Any code other than "102" leaves the icons and strSleepQuality
                            // unchanged.
                            if (z.ResponseCode.Equals("102"))
                            {
                                // Each entry overwrites strSleepQuality, so with several entries
                                // the last one wins. Only the matching icon is switched to its
                                // full image; the other four keep their current source. A value
                                // outside the five names is kept for saving but highlights
                                // nothing.
                                foreach (var item in z.list)
                                {
                                    strSleepQuality = item.sleepQuality;
                                    if (item.sleepQuality.Equals("Rad"))
                                    {
                                        icon_smile_mood1.Source = "smile.png";
                                    }
                                    else if (item.sleepQuality.Equals("Good"))
                                    {
                                        icon_good_mood1.Source = "good.png";
                                    }
                                    else if (item.sleepQuality.Equals("Meh"))
                                    {
                                        icon_meh_mood1.Source = "meh.png";
                                    }
                                    else if (item.sleepQuality.Equals("Bad"))
                                    {
                                        icon_bad_mood1.Source = "Bad.png";
                                    }
                                    else if (item.sleepQuality.Equals("Awful"))
                                    {
                                        icon_awful_mood1.Source = "awful.png";
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The failure is only reported; the page stays usable with nothing
                        // selected.
                        Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "Record_SleepActivity" } });
                        e.GetBaseException();
                    }
                }
                else
                {
                    // Offline, only the first stored row for the appointment is used; an empty
                    // result leaves nothing selected.
                    List<Wellness_Activity_Table> activityList = (await dbOffline.GetWellnessActivity(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                    if (activityList.Count > 0)
                    {
                        strSleepQuality = activityList[0].SleepQuality;
                        if (activityList[0].SleepQuality.Equals("Rad"))
                        {
                            icon_smile_mood1.Source = "smile.png";
                        }
                        else if (activityList[0].SleepQuality.Equals("Good"))
                        {
                            icon_good_mood1.Source = "good.png";
                        }
                        else if (activityList[0].SleepQuality.Equals("Meh"))
                        {
                            icon_meh_mood1.Source = "meh.png";
                        }
                        else if (activityList[0].SleepQuality.Equals("Bad"))
                        {
                            icon_bad_mood1.Source = "Bad.png";
                        }
                        else if (activityList[0].SleepQuality.Equals("Awful"))
                        {
                            icon_awful_mood1.Source = "awful.png";
                        }
                    }
                }
                indicatorLayout.IsVisible = false;
                lblLoad.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
            }
            catch (Exception e)
            {
                // The same overlay reset as the normal path, so a throw above, such as a null
                // quality in the offline row, does not leave the spinner running.
                indicatorLayout.IsVisible = false;
                lblLoad.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "Record_SleepActivity" } });
            }
        }
        /// <summary>
        /// Save button handler. CallServiceSaveData is started without awaiting, so its errors are
        /// handled inside it rather than by this catch.
        /// </summary>
        private void ClickedSave(System.Object sender, System.EventArgs e)
        {
            try
            {
                // This checks strSleepStatus, not strSleepQuality, so a quality that was only
                // loaded cannot be saved again without a fresh tap.
                if (string.IsNullOrWhiteSpace(strSleepStatus))
                {
                    DisplayAlert(AppResources.alert_alert, AppResources.alert_recordsleep_saveWarn, AppResources.alert_ok);
                }
                else
                {
                    CallServiceSaveData();
                }
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
            }
        }
        /// <summary>
        /// Online, the page closes only on code "102" and otherwise shows an error and stays open.
        /// Offline, it stores a local row, always reports success and closes.
        /// </summary>
        public async Task CallServiceSaveData()
        {
            try
            {
                // The overlay is shown only for the network branch; the local write happens
                // without it.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    indicatorLayout.IsVisible = true;
                    lblLoad.IsVisible = true;
                    actIndicator2.IsVisible = true;
                    actIndicator2.IsRunning = true;
                    try
                    {
                        using (var cl = new HttpClient())
                        {
                            // Only sleepQuality carries a value; activity, activityStatus and
                            // overAllMood are sent as empty strings.
                            var keyValues = new List<KeyValuePair<string, string>>
                            {
                                new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                                new KeyValuePair<string, string>("caregiverUUID",Utils.Settings.EmployeUUID ),
                                new KeyValuePair<string, string>("jwtToken", Utils.Settings.SessionId),
                                new KeyValuePair<string, string>("careClientUUID",Shift_Summaries.shiftDetails_List[indexValue].uuid ),
                                new KeyValuePair<string, string>("activity", "" ),
                                new KeyValuePair<string, string>("activityStatus","" ),
                                new KeyValuePair<string, string>("sleepQuality", strSleepQuality),
                                new KeyValuePair<string, string>("overAllMood", "")
                            };
                            var formContent = new FormUrlEncodedContent(keyValues);
                            var cres = await cl.PostAsync(Constants.baseUrl + Constants.addWellNessMood, formContent);
                            cres.EnsureSuccessStatusCode();
                            var cresvalue = await cres.Content.ReadAsStringAsync();
                            var z = JsonConvert.DeserializeObject<JsonResponseSaveFood>(cresvalue);
                            // The overlay is cleared before either alert, whatever the response
                            // code.
                            indicatorLayout.IsVisible = false;
                            lblLoad.IsVisible = false;
                            actIndicator2.IsVisible = false;
                            actIndicator2.IsRunning = false;
                            if (z.ResponseCode.Equals("102"))
                            {
                                await DisplayAlert(AppResources.alert_message,
                                AppResources.alert_feedingrecords_saveSuccess, AppResources.alert_ok);
                                // Returns to the previous page only after the user dismisses the
                                // success alert.
                                await Navigation.PopAsync();
                            }
                            else
                            {
                                await DisplayAlert(AppResources.alert_message,
                                AppResources.alert_feedingrecords_saveError, AppResources.alert_ok);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Clears the overlay after network, status or parse failures; the page
                        // stays open, and the kept selection lets the user press Save again.
                        lblLoad.IsVisible = false;
                        indicatorLayout.IsVisible = false;
                        e.GetBaseException();
                        Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "Record_SleepActivity" } });
                    }
                }
                else
                {
                    // Builds the offline row from the chosen quality and the caregiver, client,
                    // appointment and session identifiers, with the other wellness fields empty
                    // for now.
                    Wellness_Activity_Table wellnessActivity = new Wellness_Activity_Table { AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId, Activity = "", ActivityStatus = "", CareClientUUID = Shift_Summaries.shiftDetails_List[indexValue].uuid, JwtToken = Utils.Settings.SessionId, SleepQuality = strSleepQuality, OverAllMood="", CaregiverUUID = Utils.Settings.EmployeUUID };

                    // Copies mood and activity from the first existing row for the appointment, so
                    // a sleep-only save offline does not blank values already stored there. With
                    // no existing row they stay empty.
                    List<Wellness_Activity_Table> activityList = (await dbOffline.GetWellnessActivity(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                    if (activityList.Count > 0)
                    {
                        wellnessActivity.OverAllMood = activityList[0].OverAllMood;
                        wellnessActivity.Activity = activityList[0].Activity;
                        wellnessActivity.ActivityStatus = activityList[0].ActivityStatus;
                    }
                    dbOffline.AddWellnessActivity(wellnessActivity);
                    await DisplayAlert(AppResources.alert_message,
                                AppResources.alert_feedingrecords_saveSuccess, AppResources.alert_ok);
                    await Navigation.PopAsync();
                }
            }
            catch (Exception e)
            {
                // Catches failures of the offline path and of the alert and navigation calls; the
                // offline path shows no overlay, so there is nothing to reset here.
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "Record_SleepActivity" } });
            }
        }
        /// <summary>
        /// All five tap handlers follow one pattern. Each sets strSleepStatus and strSleepQuality,
        /// gives the tapped icon its full image and gives the other four their "_first" image.
        /// Unlike the load and save methods, they rethrow after reporting.
        /// </summary>
        private void MoodAwful1(object sender, EventArgs args)
        {
            try
            {
                strSleepStatus = "Awful";
                strSleepQuality = "Awful";
                icon_awful_mood1.Source = "awful.png";
                icon_smile_mood1.Source = "smile_first.png";
                icon_good_mood1.Source = "good_first.png";
                icon_meh_mood1.Source = "meh_first.png";
                icon_bad_mood1.Source = "Bad_first.png";
            }
            catch (Exception e)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "Record_SleepActivity" } });
                throw e;
            }
        }
        /// <summary>
        /// The smile icon stands for Rad. strSleepStatus gets "Smile", which only needs to be
        /// non-blank for the Save check, while strSleepQuality gets "Rad", the value the load code
        /// matches and the server receives.
        /// </summary>
        private void MoodSmile1(object sender, EventArgs args)
        {
            try
            {
                strSleepStatus = "Smile";
                icon_smile_mood1.Source = "smile.png";
                icon_good_mood1.Source = "good_first.png";
                icon_meh_mood1.Source = "meh_first.png";
                icon_bad_mood1.Source = "Bad_first.png";
                icon_awful_mood1.Source = "awful_first.png";
                strSleepQuality = "Rad";
            }
            catch (Exception e)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "Record_Sleep" } });
                throw e;
            }
        }
        /// <summary>
        /// Good uses the same word for status and quality, so a loaded "Good" and a tapped one
        /// highlight the same icon.
        /// </summary>
        private void MoodGood1(object sender, EventArgs args)
        {
            try
            {
                strSleepStatus = "Good";
                strSleepQuality = "Good";
                icon_good_mood1.Source = "good.png";
                icon_smile_mood1.Source = "smile_first.png";
                icon_meh_mood1.Source = "meh_first.png";
                icon_bad_mood1.Source = "Bad_first.png";
                icon_awful_mood1.Source = "awful_first.png";
            }
            catch (Exception e)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "Record_SleepActivity" } });
                throw e;
            }
        }
        /// <summary>
        /// Meh likewise stores one word in both fields and dims the other four icons.
        /// </summary>
        private void MoodMeh1(object sender, EventArgs args)
        {
            try
            {
                strSleepStatus = "Meh";
                strSleepQuality = "Meh";
                icon_meh_mood1.Source = "meh.png";
                icon_smile_mood1.Source = "smile_first.png";
                icon_good_mood1.Source = "good_first.png";
                icon_bad_mood1.Source = "Bad_first.png";
                icon_awful_mood1.Source = "awful_first.png";
            }
            catch (Exception e)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "Record_SleepActivity" } });
                throw e;
            }
        }
        /// <summary>
        /// Bad uses the capitalised image names "Bad.png" and "Bad_first.png", matching the names
        /// set during the load.
        /// </summary>
        private void MoodBad1(object sender, EventArgs args)
        {
            try
            {
                strSleepStatus = "Bad";
                strSleepQuality = "Bad";
                icon_bad_mood1.Source = "Bad.png";
                icon_smile_mood1.Source = "smile_first.png";
                icon_good_mood1.Source = "good_first.png";
                icon_meh_mood1.Source = "meh_first.png";
                icon_awful_mood1.Source = "awful_first.png";
            }
            catch (Exception e)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "Record_SleepActivity" } });
                throw e;
            }
        }
    }
}
