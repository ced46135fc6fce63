/*
 * Page where a caregiver picks a From/To time and any of the seven weekdays, then submits them as
 * a new weekly availability slot. Each day checkbox's change handler refuses a day as soon as it
 * is ticked if the current window overlaps a slot already held for that day in
 * Availability_List.availability_Models, and the label click handlers toggle those checkboxes.
 * Saving rebuilds the day list from the checkboxes and checks, in order, that at least one day is
 * chosen, that From is before To, and that no chosen day overlaps. The overlap rule runs again at
 * save time through IsDayUnavailable, because the times can change after days were ticked. Only
 * then does CallWSSaveData post the payload as JSON and, on a success code, close the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CareWorker.Models.RequestJSON;
using Newtonsoft.Json;
using System.Text;
using System.Net.Http;
using Xamarin.Essentials;
using Segment;
using CareWorker.Resources;
using System.Net;
using CareWorker.Data;


namespace CareWorker.Views.Home.Views_Home.Views_Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Availability : ContentPage
    {
        /// <summary>
        /// Caregiver identifier set once by the constructor and copied into each save payload.
        /// </summary>
        private string caregiverUUID = "";
        private List<Request_AddAvailabilityList> _AddAvailabilityLists = new List<Request_AddAvailabilityList>();

        /// <summary>
        /// The caller supplies the caregiver whose availability is being added; it is stored before
        /// InitializeComponent builds the XAML controls.
        /// </summary>
        public Availability(string caregiverUUID)
        {
            this.caregiverUUID = caregiverUUID;
            InitializeComponent();
        }

        #region save
        /// <summary>
        /// Handles the save button. It builds the request from the pickers and checkboxes, then
        /// runs the checks in order so only the first failing one shows an alert, and calls the web
        /// service only when all of them pass. Any exception here is caught below and only reported
        /// to Segment, with no alert to the user.
        /// </summary>
        public async void save_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Built fresh on each tap, so days unticked since an earlier attempt are not sent.
                List<Request_AddAvailabilityList> lstDaysList = new List<Request_AddAvailabilityList>();
                Json_Add_Availability jsonData = new Json_Add_Availability();

                jsonData.caregiverUUID = caregiverUUID;
                // Sets the display format of both pickers. The payload below is taken from the
                // TimeSpan itself, so it is sent in TimeSpan text form such as "14:30:00" whatever
                // this format is.
                start_Time.Format = "HH:mm tt";
                end_Time.Format = "HH:mm tt";
                // The stored session token travels inside the JSON body, not as a header.
                jsonData.jwtToken = Utils.Settings.SessionId;
                jsonData.startTime = start_Time.Time.ToString();
                jsonData.endTime = end_Time.Time.ToString();
                // Adds one entry per ticked box, in Sunday-to-Saturday order, each carrying the
                // English day name that the overlap check also compares against; ticking Monday
                // and Friday yields two entries.
                if (checkSunday.IsChecked)
                {
                    Request_AddAvailabilityList add = new Request_AddAvailabilityList();
                    add.days = "Sunday";
                    lstDaysList.Add(add);
                }
                if (checkMonday.IsChecked)
                {
                    Request_AddAvailabilityList add = new Request_AddAvailabilityList();
                    add.days = "Monday";
                    lstDaysList.Add(add);
                }
                if (checkTues.IsChecked)
                {
                    Request_AddAvailabilityList add = new Request_AddAvailabilityList();
                    add.days = "Tuesday";
                    lstDaysList.Add(add);
                }
                if (checkWed.IsChecked)
                {
                    Request_AddAvailabilityList add = new Request_AddAvailabilityList();
                    add.days = "Wednesday";
                    lstDaysList.Add(add);
                }
                if (checkThur.IsChecked)
                {
                    Request_AddAvailabilityList add = new Request_AddAvailabilityList();
                    add.days = "Thursday";
                    lstDaysList.Add(add);
                }
                if (checkFri.IsChecked)
                {
                    Request_AddAvailabilityList add = new Request_AddAvailabilityList();
                    add.days = "Friday";
                    lstDaysList.Add(add);
                }
                if (checkSat.IsChecked)
                {
                    Request_AddAvailabilityList add = new Request_AddAvailabilityList();
                    add.days = "Saturday";
                    lstDaysList.Add(add);
                }
                // Assigned before validation; the object is only sent if every check below passes.
                jsonData.weekDays = lstDaysList;

                // First check: with no day ticked, nothing else is evaluated.
                if (lstDaysList.Count <= 0)
                {
                    await DisplayAlert(AppResources.alert_message, AppResources.alert_availability_daySelectWarn, AppResources.alert_ok);
                }
                else if (start_Time.Time >= end_Time.Time)
                {
                    // Second check, reached when From is not strictly before To. Equal times fail
                    // too, and because only the time of day is compared, a window across midnight
                    // such as 22:00 to 02:00 is also refused.
                    await DisplayAlert(AppResources.alert_alert, AppResources.alert_availability_timeWarn, AppResources.alert_ok);
                }
                else if (lstDaysList.Any(d => IsDayUnavailable(d.days)))
                {
                    // Third check: any ticked day whose window overlaps an existing slot blocks
                    // the whole save. It repeats the per-checkbox test because the pickers can be
                    // changed after a day was ticked, and that change does not re-run the test.
                    await DisplayAlert(AppResources.alert_alert, AppResources.alert_availability_dayWarn, AppResources.alert_ok);
                }
                else
                {
                    // Only reached after all three checks pass; CallWSSaveData handles its own
                    // errors and the closing of the page.
                    await CallWSSaveData(jsonData);
                }
            }
            catch (Exception ex)
            {
                // Reports the failure to Segment under Utils.Settings.EmployeUUID; the user sees
                // no message.
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Function ", "Availability/save_Clicked" } });
            }
        }

        /// <summary>
        /// Applies the same overlap rule as Sunday_Changed to the given day and the current From/To window.
        /// </summary>
        private bool IsDayUnavailable(string day)
        {
            // Parsing the picker's TimeSpan text, e.g. "09:30:00", gives a DateTime at that time
            // on today's date, so the comparisons below also weigh the date part of the stored
            // slot times.
            DateTime startTime_Temp = DateTime.Parse(start_Time.Time.ToString());
            DateTime endTime_Temp = DateTime.Parse(end_Time.Time.ToString());
            // A stored slot overlaps when its start falls inside the window, its end falls inside
            // it, or it encloses the window, with all bounds inclusive. Worked example with both
            // on the same date: an existing Sunday slot from 09:00 to 12:00 against a new window
            // from 12:00 to 15:00 matches, because its end 12:00 lies within 12:00..15:00, so
            // touching slots are refused. Day names are compared with case-sensitive string
            // equality.
            return Availability_List.availability_Models.Any(arg => arg.day.Equals(day)
                && ((arg.startTime >= startTime_Temp && arg.startTime <= endTime_Temp)
                    || (arg.endTime >= startTime_Temp && arg.endTime <= endTime_Temp)
                    || (arg.startTime <= startTime_Temp && arg.endTime >= endTime_Temp)));
        }
        #endregion

        #region call WS
        /// <summary>
        /// Posts the payload to Constants.baseUrl plus Constants.addAvailabilityData and reports
        /// the outcome. The busy overlay is shown first and hidden on every path, including
        /// exceptions, which go to Segment without any alert.
        /// </summary>
        public async Task CallWSSaveData(Json_Add_Availability jsonData)
        {
            indicatorLayout.IsVisible = true;
            actIndicator.IsVisible = true;
            try
            {
                // A new client is created for each save and disposed when the using block ends.
                using (HttpClient client = new HttpClient())
                {
                    var content = "application/json";
                    // Newtonsoft serialises the request with its property names as declared,
                    // including the weekDays list of day entries.
                    var stringPayload = JsonConvert.SerializeObject(jsonData);

                    HttpResponseMessage response = await client.PostAsync(Constants.baseUrl + Constants.addAvailabilityData,
                     new StringContent(stringPayload, Encoding.UTF8, content));
                 
                    // Any 2xx status reads the body; other statuses go to the branches below,
                    // which show the same save-error text.
                    if (response.IsSuccessStatusCode)
                    {
                        response.EnsureSuccessStatusCode();
                        string json_Response = await response.Content.ReadAsStringAsync();
                        // If the body is the JSON literal null, resSuccess is null and the next
                        // line throws, landing in the catch below.
                        var resSuccess = JsonConvert.DeserializeObject<Response_AddAvailability>(json_Response);
                        var responseCode = resSuccess.ResponseCode;
                        // Every parsed response is tracked in Segment with its code, message and
                        // endpoint name, whether or not it counts as success.
                        Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Response", new Segment.Model.Properties() { { "Response Code ", resSuccess.ResponseCode }, { "Response Message ", resSuccess.ResponseMessage }, { "Response WS ", Constants.addAvailabilityData } });

                        // Only the code "102" is handled as success: the user dismisses the alert,
                        // then this page is popped off the navigation stack. Any other code keeps
                        // the page open with the error alert, so the user can retry.
                        if (responseCode == "102")
                        {
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_availability_addSuccess, AppResources.alert_ok);
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            await DisplayAlert(AppResources.alert_error, AppResources.alert_facilityactivities_saveError, AppResources.alert_ok);
                        }
                        // Runs after the alert for both outcomes; in the success case the page has
                        // already been popped by this point.
                        indicatorLayout.IsVisible = false;
                        actIndicator.IsVisible = false;
                    }
                    else if (response.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        // For a 500 the overlay is hidden before the alert is awaited, so the page
                        // is usable again while the alert shows.
                        indicatorLayout.IsVisible = false;
                        actIndicator.IsVisible = false;
                        await DisplayAlert(AppResources.alert_alert, AppResources.alert_facilityactivities_saveError, AppResources.alert_ok);
                    }
                    else
                    {
                        // Any other non-success status, such as a 4xx, gets the same treatment and
                        // message as a 500.
                        indicatorLayout.IsVisible = false;
                        actIndicator.IsVisible = false;
                        await DisplayAlert(AppResources.alert_alert, AppResources.alert_facilityactivities_saveError, AppResources.alert_ok);
                    }

                }
            }
            catch (Exception ex)
            {
                // Network failures, JSON errors and a null response all end here. The overlay is
                // hidden so the page stays usable, but nothing is shown to the user.
                indicatorLayout.IsVisible = false;
                actIndicator.IsVisible = false;
                indicatorLayout.IsVisible = false;
                actIndicator.IsVisible = false;
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Function ", "Availability/CallWSSaveData" } });
            }
        }
        #endregion

        #region Week day check box
        /// <summary>
        /// Runs when the Sunday box changes, and only the ticking direction is checked. The current
        /// From/To window is tested against the stored Sunday slots with the same three-way
        /// inclusive overlap rule as IsDayUnavailable, and a clash shows a warning and unticks the
        /// box. Unticking raises this handler again, but with IsChecked now false it does nothing,
        /// so there is no loop.
        /// </summary>
        private void Sunday_Changed(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                if (checkSunday.IsChecked)
                {
                    // Today's date plus the picker time, as in IsDayUnavailable; changing the
                    // pickers later does not re-run this check.
                    DateTime startTime_Temp = DateTime.Parse(start_Time.Time.ToString());
                    DateTime endTime_Temp = DateTime.Parse(end_Time.Time.ToString());

                    bool isUnavail = false;

                    // An empty stored list, or one with no Sunday slot, leaves isUnavail false, so
                    // the tick stands.
                    if (Availability_List.availability_Models.Count > 0)
                    {
                        var lstAvailTime = Availability_List.availability_Models.Where(arg => arg.day.Equals("Sunday")).ToList();
                        if (lstAvailTime.Count > 0)
                        {
                            #region start time 
                            // Case where a stored slot starts inside the window, bounds inclusive,
                            // e.g. a stored 10:00 to 13:00 against a new 09:00 to 11:00.
                            var availStartTime = lstAvailTime.Where(arg => arg.startTime >= startTime_Temp && arg.startTime <= endTime_Temp).ToList();
                            #endregion

                            #region end time
                            // Case where a stored slot ends inside the window, e.g. a stored 08:00
                            // to 09:30 against a new 09:00 to 11:00.
                            var availEndTime = lstAvailTime.Where(arg => arg.endTime >= startTime_Temp && arg.endTime <= endTime_Temp).ToList();
                            #endregion

                            #region is same 
                            // Case where a stored slot encloses the window, e.g. a stored 08:00 to
                            // 18:00 against a new 09:00 to 11:00.
                            var availSameTime = lstAvailTime.Where(arg => arg.startTime <= startTime_Temp && arg.endTime >= endTime_Temp).ToList();
                            #endregion


                            // One non-empty list among the three is enough to refuse the day.
                            if (availStartTime.Count > 0 || availEndTime.Count > 0 || availSameTime.Count > 0)
                            {
                                isUnavail = true;
                            }
                        }
                    }

                    if (isUnavail)
                    {
                        // The alert is not awaited, so the box is unticked straight away while the
                        // alert is still open.
                        DisplayAlert(AppResources.alert_alert, AppResources.alert_availability_dayWarn, AppResources.alert_ok);
                        checkSunday.IsChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same check as Sunday_Changed, applied to checkMonday and to stored slots whose day is
        /// exactly "Monday".
        /// </summary>
        private void Monday_Changed(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                if (checkMonday.IsChecked)
                {
                    DateTime startTime_Temp = DateTime.Parse(start_Time.Time.ToString());
                    DateTime endTime_Temp = DateTime.Parse(end_Time.Time.ToString());

                    bool isUnavail = false;

                    if (Availability_List.availability_Models.Count > 0)
                    {
                        var lstAvailTime = Availability_List.availability_Models.Where(arg => arg.day.Equals("Monday")).ToList();
                        if (lstAvailTime.Count > 0)
                        {
                            #region start time 
                            var availStartTime = lstAvailTime.Where(arg => arg.startTime >= startTime_Temp && arg.startTime <= endTime_Temp).ToList();
                            #endregion

                            #region end time
                            var availEndTime = lstAvailTime.Where(arg => arg.endTime >= startTime_Temp && arg.endTime <= endTime_Temp).ToList();
                            #endregion

                            #region is same 
                            var availSameTime = lstAvailTime.Where(arg => arg.startTime <= startTime_Temp && arg.endTime >= endTime_Temp).ToList();
                            #endregion


                            if (availStartTime.Count > 0 || availEndTime.Count > 0 || availSameTime.Count > 0)
                            {
                                isUnavail = true;
                            }
                        }
                    }

                    if (isUnavail)
                    {
                        DisplayAlert(AppResources.alert_alert, AppResources.alert_availability_dayWarn, AppResources.alert_ok);
                        checkMonday.IsChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same check as Sunday_Changed, applied to checkTues and to stored slots whose day is
        /// exactly "Tuesday".
        /// </summary>
        private void Tuesday_Changed(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                if (checkTues.IsChecked)
                {
                    DateTime startTime_Temp = DateTime.Parse(start_Time.Time.ToString());
                    DateTime endTime_Temp = DateTime.Parse(end_Time.Time.ToString());

                    bool isUnavail = false;

                    if (Availability_List.availability_Models.Count > 0)
                    {
                        var lstAvailTime = Availability_List.availability_Models.Where(arg => arg.day.Equals("Tuesday")).ToList();
                        if (lstAvailTime.Count > 0)
                        {
                            #region start time 
                            var availStartTime = lstAvailTime.Where(arg => arg.startTime >= startTime_Temp && arg.startTime <= endTime_Temp).ToList();
                            #endregion

                            #region end time
                            var availEndTime = lstAvailTime.Where(arg => arg.endTime >= startTime_Temp && arg.endTime <= endTime_Temp).ToList();
                            #endregion

                            #region is same 
                            var availSameTime = lstAvailTime.Where(arg => arg.startTime <= startTime_Temp && arg.endTime >= endTime_Temp).ToList();
                            #endregion


                            if (availStartTime.Count > 0 || availEndTime.Count > 0 || availSameTime.Count > 0)
                            {
                                isUnavail = true;
                            }
                        }
                    }

                    if (isUnavail)
                    {
                        DisplayAlert(AppResources.alert_alert, AppResources.alert_availability_dayWarn, AppResources.alert_ok);
                        checkTues.IsChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same check as Sunday_Changed, applied to checkWed and to stored slots whose day is
        /// exactly "Wednesday".
        /// </summary>
        private void Wednes_Changed(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                if (checkWed.IsChecked)
                {
                    DateTime startTime_Temp = DateTime.Parse(start_Time.Time.ToString());
                    DateTime endTime_Temp = DateTime.Parse(end_Time.Time.ToString());

                    bool isUnavail = false;

                    if (Availability_List.availability_Models.Count > 0)
                    {
                        var lstAvailTime = Availability_List.availability_Models.Where(arg => arg.day.Equals("Wednesday")).ToList();
                        if (lstAvailTime.Count > 0)
                        {
                            #region start time 
                            var availStartTime = lstAvailTime.Where(arg => arg.startTime >= startTime_Temp && arg.startTime <= endTime_Temp).ToList();
                            #endregion

                            #region end time
                            var availEndTime = lstAvailTime.Where(arg => arg.endTime >= startTime_Temp && arg.endTime <= endTime_Temp).ToList();
                            #endregion

                            #region is same 
                            var availSameTime = lstAvailTime.Where(arg => arg.startTime <= startTime_Temp && arg.endTime >= endTime_Temp).ToList();
                            #endregion


                            if (availStartTime.Count > 0 || availEndTime.Count > 0 || availSameTime.Count > 0)
                            {
                                isUnavail = true;
                            }
                        }
                    }

                    if (isUnavail)
                    {
                        DisplayAlert(AppResources.alert_alert, AppResources.alert_availability_dayWarn, AppResources.alert_ok);
                        checkWed.IsChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same check as Sunday_Changed, applied to checkThur and to stored slots whose day is
        /// exactly "Thursday".
        /// </summary>
        private void Thur_Changed(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                if (checkThur.IsChecked)
                {
                    DateTime startTime_Temp = DateTime.Parse(start_Time.Time.ToString());
                    DateTime endTime_Temp = DateTime.Parse(end_Time.Time.ToString());

                    bool isUnavail = false;

                    if (Availability_List.availability_Models.Count > 0)
                    {
                        var lstAvailTime = Availability_List.availability_Models.Where(arg => arg.day.Equals("Thursday")).ToList();
                        if (lstAvailTime.Count > 0)
                        {
                            #region start time 
                            var availStartTime = lstAvailTime.Where(arg => arg.startTime >= startTime_Temp && arg.startTime <= endTime_Temp).ToList();
                            #endregion

                            #region end time
                            var availEndTime = lstAvailTime.Where(arg => arg.endTime >= startTime_Temp && arg.endTime <= endTime_Temp).ToList();
                            #endregion

                            #region is same 
                            var availSameTime = lstAvailTime.Where(arg => arg.startTime <= startTime_Temp && arg.endTime >= endTime_Temp).ToList();
                            #endregion


                            if (availStartTime.Count > 0 || availEndTime.Count > 0 || availSameTime.Count > 0)
                            {
                                isUnavail = true;
                            }
                        }
                    }

                    if (isUnavail)
                    {
                        DisplayAlert(AppResources.alert_alert, AppResources.alert_availability_dayWarn, AppResources.alert_ok);
                        checkThur.IsChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same check as Sunday_Changed, applied to checkFri and to stored slots whose day is
        /// exactly "Friday".
        /// </summary>
        private void Friday_Changed(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                if (checkFri.IsChecked)
                {
                    DateTime startTime_Temp = DateTime.Parse(start_Time.Time.ToString());
                    DateTime endTime_Temp = DateTime.Parse(end_Time.Time.ToString());

                    bool isUnavail = false;

                    if (Availability_List.availability_Models.Count > 0)
                    {
                        var lstAvailTime = Availability_List.availability_Models.Where(arg => arg.day.Equals("Friday")).ToList();
                        if (lstAvailTime.Count > 0)
                        {
                            #region start time 
                            var availStartTime = lstAvailTime.Where(arg => arg.startTime >= startTime_Temp && arg.startTime <= endTime_Temp).ToList();
                            #endregion

                            #region end time
                            var availEndTime = lstAvailTime.Where(arg => arg.endTime >= startTime_Temp && arg.endTime <= endTime_Temp).ToList();
                            #endregion

                            #region is same 
                            var availSameTime = lstAvailTime.Where(arg => arg.startTime <= startTime_Temp && arg.endTime >= endTime_Temp).ToList();
                            #endregion


                            if (availStartTime.Count > 0 || availEndTime.Count > 0 || availSameTime.Count > 0)
                            {
                                isUnavail = true;
                            }
                        }
                    }

                    if (isUnavail)
                    {
                        DisplayAlert(AppResources.alert_alert, AppResources.alert_availability_dayWarn, AppResources.alert_ok);
                        checkFri.IsChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same check as Sunday_Changed, applied to checkSat and to stored slots whose day is
        /// exactly "Saturday".
        /// </summary>
        private void Saturday_Changed(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                if (checkSat.IsChecked)
                {
                    DateTime startTime_Temp = DateTime.Parse(start_Time.Time.ToString());
                    DateTime endTime_Temp = DateTime.Parse(end_Time.Time.ToString());

                    bool isUnavail = false;

                    if (Availability_List.availability_Models.Count > 0)
                    {
                        var lstAvailTime = Availability_List.availability_Models.Where(arg => arg.day.Equals("Saturday")).ToList();
                        if (lstAvailTime.Count > 0)
                        {
                            #region start time 
                            var availStartTime = lstAvailTime.Where(arg => arg.startTime >= startTime_Temp && arg.startTime <= endTime_Temp).ToList();
                            #endregion

                            #region end time
                            var availEndTime = lstAvailTime.Where(arg => arg.endTime >= startTime_Temp && arg.endTime <= endTime_Temp).ToList();
                            #endregion

                            #region is same 
                            var availSameTime = lstAvailTime.Where(arg => arg.startTime <= startTime_Temp && arg.endTime >= endTime_Temp).ToList();
                            #endregion


                            if (availStartTime.Count > 0 || availEndTime.Count > 0 || availSameTime.Count > 0)
                            {
                                isUnavail = true;
                            }
                        }
                    }

                    if (isUnavail)
                    {
                        DisplayAlert(AppResources.alert_alert, AppResources.alert_availability_dayWarn, AppResources.alert_ok);
                        checkSat.IsChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region Week day Click
        /// <summary>
        /// Lets a tap on the Sunday label toggle its box. Setting IsChecked raises the CheckBox's
        /// CheckedChanged event, whose signature Sunday_Changed matches, so when that handler is
        /// attached, ticking this way gets the same overlap check as tapping the box.
        /// </summary>
        public void lblSunday_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (checkSunday.IsChecked)
                {
                    checkSunday.IsChecked = false;
                }
                else
                {
                    checkSunday.IsChecked = true;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Toggles checkMonday the same way lblSunday_Clicked toggles the Sunday box.
        /// </summary>
        public void lblMonday_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (checkMonday.IsChecked)
                {
                    checkMonday.IsChecked = false;
                }
                else
                {
                    checkMonday.IsChecked = true;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Toggles checkTues the same way lblSunday_Clicked toggles the Sunday box.
        /// </summary>
        public void lblTuesday_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (checkTues.IsChecked)
                {
                    checkTues.IsChecked = false;
                }
                else
                {
                    checkTues.IsChecked = true;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Toggles checkWed the same way lblSunday_Clicked toggles the Sunday box.
        /// </summary>
        public void lblWednes_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (checkWed.IsChecked)
                {
                    checkWed.IsChecked = false;
                }
                else
                {
                    checkWed.IsChecked = true;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Toggles checkThur the same way lblSunday_Clicked toggles the Sunday box.
        /// </summary>
        public void lblThur_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (checkThur.IsChecked)
                {
                    checkThur.IsChecked = false;
                }
                else
                {
                    checkThur.IsChecked = true;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Toggles checkFri the same way lblSunday_Clicked toggles the Sunday box.
        /// </summary>
        public void lblFriday_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (checkFri.IsChecked)
                {
                    checkFri.IsChecked = false;
                }
                else
                {
                    checkFri.IsChecked = true;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Toggles checkSat the same way lblSunday_Clicked toggles the Sunday box.
        /// </summary>
        public void lblSaturday_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (checkSat.IsChecked)
                {
                    checkSat.IsChecked = false;
                }
                else
                {
                    checkSat.IsChecked = true;
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region home click
        /// <summary>
        /// Home button: replaces the application's main page with a new NavigationPage rooted at
        /// HomePage. The current navigation stack, this page included, is dropped rather than
        /// popped, and any unsaved selections are lost.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            try
            {
                Application.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }
                    ,{ "Exception Class ", "Availability/OnClick" } , { "Line No", "236" }});
            }
        }
        #endregion


        //dummy class to get ResponseCode and ResponseMessage
        class Response_AddAvailability
        {
            /// <summary>
            /// Filled by Newtonsoft from the service's response body, which matches property names
            /// to JSON keys case-insensitively by default; CallWSSaveData compares this value with
            /// the string "102".
            /// </summary>
            public string ResponseCode { get; set; }

            /// <summary>
            /// Only forwarded to Segment; the alerts shown to the user use resource strings
            /// instead.
            /// </summary>
            public string ResponseMessage { get; set; }

        }
    }
}
