/*
 * Shows the wrap-up page for one shift: task counts, miles, expenses, comments and the work-safe
 * answer. It also lets the caregiver open the client and caregiver signature pages and clock out.
 * The constructors store an index into Shift_Summaries.shiftDetails_List and, for facility shifts,
 * a facility shift id, then start CallServiceSavedTasks, which reads the summary from the server
 * when online and from the local database otherwise. OnAppearing enables the caregiver-signature
 * step once a client signature or voice record for this appointment is stored, and the clock-out
 * step once a caregiver signature for it is stored. Handle_ClockOut_Tapped checks the device
 * position against the client geofence and calls CallServiceFinalClockOut, which posts the
 * clock-out or queues it offline and, on success, returns to a fresh home page.
 * Options_Screen.isFacilityShift is read throughout to choose facility endpoints and fields.
 */
using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Segment;
using Segment.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions
{
    public partial class TaskDetails_Well : ContentPage
    {
        /// <summary>
        /// Position of this shift in Shift_Summaries.shiftDetails_List; every request, local query
        /// and signature check reads its appointment, caregiver and location ids through it, so it
        /// must stay a valid index into that list.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Both constructors set strCheckInId to empty and nothing here assigns it again, so the
        /// checkIn field of the clock-out form is sent empty; an empty facShiftId is what the
        /// signature tap handlers read as a non-facility shift.
        /// </summary>
        string strCheckInId = "", facShiftId = "";
        /// <summary>
        /// Local store used for summaries and queued clock-outs whenever NetworkAccess is not
        /// Internet; both constructors take the shared DefaultManager.
        /// </summary>
        DBConnection dbOffline;
        /// <summary>
        /// One element of the JSON array that the summary endpoints return; only the first element
        /// is read, and all values are strings, so counts and miles are shown as the server sends
        /// them.
        /// </summary>
        class FinalClockOutListData
        {
            public string responseCode { get; set; }
            public string responseMessage { get; set; }
            public string signatureUrl { get; set; }
            public string miles { get; set; }
            public string expenses { get; set; }
            public string comments { get; set; }
            public string workSafe { get; set; }
            public string totalIncomplete { get; set; }
            public string totalComplete { get; set; }
            public string reason { get; set; }
        }
        /// <summary>
        /// Shape of a clock-status reply holding a code, a message, a check-out time, a check-in id
        /// and a task list.
        /// </summary>
        private class JsonResponseGetClockStatus
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            public string checkOutTime { get; set; }
            public string checkInId { get; set; }
            public ClockInTaskModel[] servicesListBOList { get; set; }
        }
        /// <summary>
        /// Reply of the clock-out endpoints; responseCode chooses the outcome and checkInTime is
        /// shown in the success alert.
        /// </summary>
        public class JsonResponseClockOut
        {
            public string responseCode { get; set; }
            public string responseMessage { get; set; }
            public string checkInTime { get; set; }
        }
        /// <summary>
        /// Only idToken is read from the sign-in reply in DeleteFCM.
        /// </summary>
        public class GetAuthenticatedToken
        {
            public string idToken { get; set; }
        }

        /// <summary>
        /// Builds the XAML only; indexValue stays 0, dbOffline stays null and no summary is loaded.
        /// </summary>
        public TaskDetails_Well()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Constructor for a home-care shift. InitializeComponent has to run before
        /// CallServiceSavedTasks because that method touches the overlay and the labels at once.
        /// CallServiceSavedTasks is not awaited, so the constructor returns while the request is
        /// still running and the labels fill in later.
        /// </summary>
        public TaskDetails_Well(int indexValue)
        {
            strCheckInId = "";
            facShiftId = "";
            try
            {
                dbOffline = DBConnection.DefaultManager;
                this.indexValue = indexValue;
                NavigationPage.SetBackButtonTitle(this, "Back");
                InitializeComponent();
                CallServiceSavedTasks();

                // The screen view is recorded only here; the facility constructor records none.
                Analytics.Client.Screen(Settings.EmployeUUID, "Task Screen", new Properties { { "type", "Caregiver App" } });
                // The badge on the second toolbar item shows Settings.badgeCount in red with white
                // text.
                if (ToolbarItems.Count > 0)
                {
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);

                }
            }
            catch (Exception e)
            {
                // A failure during setup is reported to analytics and swallowed, so the page can
                // still be shown partly built.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "TaskDetails_Well" } });
            }
        }
        /// <summary>
        /// Constructor for a facility shift; facShiftId is stored and later sent as facilityId in
        /// place of appointment fields.
        /// </summary>
        public TaskDetails_Well(string facShiftId, int indexValue)
        {
            strCheckInId = "";
            this.facShiftId = "";
            try
            {
                dbOffline = DBConnection.DefaultManager;
                this.facShiftId = facShiftId;
                this.indexValue = indexValue;
                NavigationPage.SetBackButtonTitle(this, "Back");
                InitializeComponent();
                CallServiceSavedTasks();
                if (ToolbarItems.Count > 0)
                {
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);

                }
            }
            catch (Exception e)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "TaskDetails_Well" } });
            }
        }

        /// <summary>
        /// Replaces the whole navigation stack with a new NavigationPage that wraps a fresh
        /// HomePage, so Back cannot return to this page.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            try
            {
                Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Xamarin.Forms.Color.White
                };
            }
            catch (Exception a)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties { { "Exception ", a.StackTrace }, { "Exception Message ", a.Message }, { "Exception Class ", "TaskDetails_Well" } });
            }
        }
        /// <summary>
        /// Picks the ClientSign_Tab overload from Options_Screen.isFacilityShift, whereas
        /// Handle_ClientSign_Tapped picks it from whether facShiftId is blank.
        /// </summary>
        private async void Handle_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (Options_Screen.isFacilityShift)
                    await Navigation.PushAsync(new ClientSign_Tab(facShiftId, indexValue));
                else
                    await Navigation.PushAsync(new ClientSign_Tab(indexValue));
            }
            catch (Exception a)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties { { "Exception ", a.StackTrace }, { "Exception Message ", a.Message }, { "Exception Class ", "TaskDetails_Well" } });
            }
        }

        /// <summary>
        /// PopAsync is not awaited, so the catch only sees exceptions thrown before its first
        /// await.
        /// </summary>
        private void BackClicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception a)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties { { "Exception ", a.StackTrace }, { "Exception Message ", a.Message }, { "Exception Class ", "TaskDetails_Well" } });
            }
        }
        /// <summary>
        /// Fills the summary labels. When online it posts to the summary endpoint and reads the
        /// first array element. Offline, it counts locally saved task answers for home-care shifts
        /// and reads miles, expenses and comments from local rows. The loading overlay is shown at
        /// the start and hidden on every path.
        /// </summary>
        public async Task CallServiceSavedTasks()
        {
            try
            {
                indicatorLayout.IsVisible = true;
                actIndicator2.IsRunning = true;
                actIndicator2.IsVisible = true;
                // Only full Internet access takes the server path; any other NetworkAccess value
                // falls back to the local database.
                var current1 = Connectivity.NetworkAccess;
                if (current1.Equals(NetworkAccess.Internet))
                {
                    using (HttpClient client = new HttpClient())
                    {
                        // Default form for a home-care shift, keyed by appointmentId and
                        // caregiverUUID.
                        var values = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                            new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                            new KeyValuePair<string, string>("caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                        });
                        string finalList = Constants.getClockOutFinalList;
                        // Facility shifts replace both the endpoint and the whole form: facilityId
                        // is sent in place of appointmentId.
                        if (Options_Screen.isFacilityShift)
                        {
                            finalList = Constants.getFacilityShiftSummary;
                            values = new FormUrlEncodedContent(new[]
                            {
                                new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                                new KeyValuePair<string, string>("facilityId", facShiftId),
                                new KeyValuePair<string, string>("caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                            });
                        }

                        var response = await client.PostAsync(Constants.baseUrl + finalList, values);

                        // A non-success HTTP status throws into the outer catch, which hides the
                        // overlay and reports to analytics, leaving the labels as they were.
                        response.EnsureSuccessStatusCode();

                        string userJson = await response.Content.ReadAsStringAsync();
                        // The reply must be a JSON array; an empty array makes finalData[0] throw,
                        // and that failure is handled by the outer catch.
                        List<FinalClockOutListData> finalData = JsonConvert.DeserializeObject<IEnumerable<FinalClockOutListData>>(userJson).ToList();
                        string responseCode = finalData[0].responseCode;
                        // Only "102" fills the labels; "104" and any other code just hide the
                        // overlay. For example totalComplete "3" becomes "3" followed by
                        // lbl_CompleteTask.
                        if (responseCode.Equals("102"))
                        {
                            indicatorLayout.IsVisible = false;
                            actIndicator2.IsRunning = false;
                            actIndicator2.IsVisible = false;
                            completeTask.Text = finalData[0].totalComplete + AppResources.lbl_CompleteTask;
                            inCompleteTask.Text = finalData[0].totalIncomplete + AppResources.lbl_InCompleteTask;
                            // On facility shifts the count rows are hidden, even though their text
                            // was set above.
                            if (Options_Screen.isFacilityShift)
                            {
                                taskLabel.IsVisible = false;
                                completeTask.IsVisible = false;
                                inCompleteTask.IsVisible = false;
                            }
                            // A null or empty miles or reason hides the row.
                            if (!string.IsNullOrEmpty(finalData[0].miles))
                            {
                                lblMiles.IsVisible = true;
                                lblMiles.Text = finalData[0].miles + " " + AppResources.lbl_Miles;
                            }
                            // Comments, work-safe and expenses are assigned even when null, which
                            // empties those labels.
                            lblComments.Text = finalData[0].comments;
                            lblWork.Text = finalData[0].workSafe;
                            if (!string.IsNullOrEmpty(finalData[0].reason))
                            {
                                lblReason.IsVisible = true;
                                lblReason.Text = "Reason: " + finalData[0].reason;
                            }
                            lblExpenses.Text = finalData[0].expenses;
                        }
                        else if (responseCode.Equals("104"))
                        {
                            indicatorLayout.IsVisible = false;
                            actIndicator2.IsRunning = false;
                            actIndicator2.IsVisible = false;
                        }
                        else
                        {
                            indicatorLayout.IsVisible = false;
                            actIndicator2.IsRunning = false;
                            actIndicator2.IsVisible = false;
                        }
                    }
                }
                else
                {
                    // The overlay was already shown at the top; these lines set the same state
                    // again before the local reads.
                    indicatorLayout.IsVisible = true;
                    actIndicator2.IsRunning = true;
                    actIndicator2.IsVisible = true;

                    // Task counts exist only for home-care shifts; facility shifts skip straight
                    // to the miles and comments rows.
                    if (!Options_Screen.isFacilityShift)
                    {
                        // Local tasks are looked up by the shift's appointmentId.
                        List<SelectedTask> tasks = (await dbOffline.GetSelectedTasks(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();

                        int Yes = 0, No = 0;
                        if (tasks.Count > 0)
                        {
                            // Only the first SelectedTask row is counted. Any status other than
                            // "yes" in any letter case counts as incomplete: statuses Yes, no and
                            // N/A give Yes=1, No=2.
                            foreach (GetActivityTaskList p in tasks[0].ListTaskYesNo)
                            {
                                if (p.activityStatus.ToLower().Equals("yes"))
                                    Yes = Yes + 1;
                                else
                                    No = No + 1;
                            }
                        }

                        // A zero count shows the label on its own with no number in front of it.
                        if (Yes > 0)
                            completeTask.Text = Yes + AppResources.lbl_CompleteTask;
                        else
                            completeTask.Text = AppResources.lbl_CompleteTask;
                        if (No > 0)
                            inCompleteTask.Text = No + AppResources.lbl_InCompleteTask;
                        else
                            inCompleteTask.Text = AppResources.lbl_InCompleteTask;
                    }

                    // Miles, expenses and comments are read for both shift types by appointmentId;
                    // every row overwrites the same labels, so the last row returned is what
                    // shows.
                    List<OtherComments_Table> otherComments = (await dbOffline.GetMilesExpenses(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                    if (otherComments.Count > 0)
                    {
                        foreach (OtherComments_Table p in otherComments)
                        {
                            if (Options_Screen.isFacilityShift)
                            {
                                taskLabel.IsVisible = false;
                                completeTask.IsVisible = false;
                                inCompleteTask.IsVisible = false;
                            }
                            // Here the test is IsNullOrWhiteSpace, and the miles value and
                            // lbl_Miles are joined with no space, so "12" becomes "12" followed
                            // directly by the label.
                            if (!string.IsNullOrWhiteSpace(p.Miles))
                            {
                                lblMiles.IsVisible = true;
                                lblMiles.Text = p.Miles + AppResources.lbl_Miles;
                            }
                            lblComments.Text = p.Comments;
                            lblWork.Text = p.WorkSafe;
                            if (!string.IsNullOrWhiteSpace(p.Reason))
                            {
                                lblReason.IsVisible = true;
                                lblReason.Text = "Reason: " + p.Reason;
                            }
                            lblExpenses.Text = p.Expenses;
                        }
                    }
                }

                // Reached after either path finishes without an exception.
                indicatorLayout.IsVisible = false;
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
            }
            catch (Exception ex)
            {
                // Any failure, including a bad index or a non-array reply, hides the overlay and
                // is reported; the labels keep whatever was set before the failure.
                indicatorLayout.IsVisible = false;
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",
                new Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "TaskDetails_Well" }
                });

            }
        }
        /// <summary>
        /// PushAsync is not awaited; only synchronous failures reach the catch.
        /// </summary>
        private void OnNotificationCLick(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception a)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties { { "Exception ", a.StackTrace }, { "Exception Message ", a.Message }, { "Exception Class ", "TaskDetails_Well" } });
            }
        }
        /// <summary>
        /// Clock-out flow. It checks location access, then requires a caregiver signature, then
        /// compares the distance from the client with the shift geofence radius. The result picks
        /// the override flag and which log status is posted. The loading overlay is hidden at the
        /// end on every path that stays on this page.
        /// </summary>
        private async void Handle_ClockOut_Tapped(object sender, EventArgs e)
        {
            // Recorded before any check, so it also counts taps that later stop at the location or
            // signature check.
            Analytics.Client.Track(Settings.EmployeUUID, "Clockout button clicked", new Segment.Model.Properties
                {
                    { "User Email",Settings.Email }
                });
            // Set right after CallServiceFinalClockOut returns, so the catch below can tell
            // whether a clock-out was already attempted.
            bool clockOutSent = false;
            try
            {
                indicatorLayout.IsVisible = true;
                actIndicator2.IsRunning = true;
                actIndicator2.IsVisible = true;
                // GetLocationStatus returning true is treated as "location is disabled". In that
                // case the page is popped and no clock-out is sent.
                var access = DependencyService.Get<ICheck_LocationAccess>().GetLocationStatus();
                if (access)
                {
                    // The alert is awaited before the page is popped, so the user dismisses it
                    // first.
                    await DisplayAlert(AppResources.alert_alert, AppResources.alert_location, AppResources.alert_ok);
                    Analytics.Client.Track(Settings.EmployeUUID, "Geolocation is disabled! When Click on Clock-out Button", new Segment.Model.Properties
                {
                    { "User Email",Settings.Email },
                    {"Permission Status ","Denied" }
                });
                    await Navigation.PopAsync();
                    return;
                }
                // A caregiver signature must be stored before clock-out; without one, only an
                // alert is shown and nothing is sent.
                if (!Settings.CaregiverSign.Equals(""))
                {
                    double lati = 0, longi = 0;
                    // Client coordinates are parsed with the invariant culture; a missing or
                    // malformed value falls back to 0,0, which usually puts the device far outside
                    // the geofence.
                    try
                    {
                        lati = Double.Parse(Shift_Summaries.shiftDetails_List[indexValue].latitude, CultureInfo.InvariantCulture);
                        longi = Double.Parse(Shift_Summaries.shiftDetails_List[indexValue].longitude, CultureInfo.InvariantCulture);

                    }
                    catch (Exception a1)
                    {
                        lati = 0;
                        longi = 0;
                    }
                    Xamarin.Forms.Maps.Position position = new Xamarin.Forms.Maps.Position(lati, longi);

                    // The device position comes from Settings and is parsed with the current
                    // culture; if parsing fails, the catch sends a clock-out with the override
                    // flag "yes".
                    var post1 = new Xamarin.Forms.Maps.Position(double.Parse(Settings.Latitute), double.Parse(Settings.Longitute));

                    // Straight-line distance in kilometres between the client and the device,
                    // compared below with the radius as a number of kilometres.
                    double distanceKM = Location.CalculateDistance(new Location(lati, longi), new Location(post1.Latitude, post1.Longitude), DistanceUnits.Kilometers);
                    double distance = 0.0;
                    // If the radius cannot be converted it stays 0, and because a distance is
                    // never negative, distanceKM < 0 is false and the override branch runs.
                    try
                    {
                        distance = Convert.ToDouble(Shift_Summaries.shiftDetails_List[indexValue].geoFenceRadiusForClockIn);
                    }
                    catch (Exception a1)
                    {
                    }
                    // Example: radius "0.2" and a measured 0.15 km are inside, so the override
                    // flag is "no"; a measured 0.3 km takes the "yes" branch.
                    if (distanceKM < distance)
                    {
                        Analytics.Client.Track(Settings.EmployeUUID, "PatientCheckIn/logCheckOut WS Called on Caregiver Sign Screen", new Properties
                        {
                            { "User Email",Settings.Email }
                        });
                        // The clock-out is sent before the location log. On success it replaces
                        // MainPage, but this method still goes on to post the log.
                        await CallServiceFinalClockOut("no");
                        clockOutSent = true;

                        // The log is only posted when online; a failure in it reaches the catch,
                        // which sends no second clock-out because clockOutSent is already true.
                        if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                        using (HttpClient client = new HttpClient())
                        {

                            // The log form puts the caregiverUUID into patientId, and the
                            // coordinates are formatted with the current culture's ToString.
                            var values1 = new FormUrlEncodedContent(new[]
                            {
                            new KeyValuePair<string, string>("patientId", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                            new KeyValuePair<string, string>("latitude", post1.Latitude.ToString()),
                            new KeyValuePair<string, string>("longitude", post1.Longitude.ToString()),
                            new KeyValuePair<string, string>("appointmentId",  Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                            new KeyValuePair<string, string>("clockInStatus", "Clock Out Success"),
                        });

                            var response1 = await client.PostAsync(Constants.baseUrl + Constants.logClockOut, values1);

                            response1.EnsureSuccessStatusCode();

                            string userJson1 = await response1.Content.ReadAsStringAsync();
                            // The log reply is read and then ignored.
                            string cin = userJson1;
                        }
                    }
                    else
                    {
                        // Outside the geofence, or when the radius is unusable, the clock-out
                        // still goes through, with the override flag "yes".
                        await CallServiceFinalClockOut("yes");
                        clockOutSent = true;
                        // Records both the measured and the allowed distance for the appointment.
                        Analytics.Client.Track(Settings.EmployeUUID, "Clock-Out is not enabled from your current location", new Properties
                        {
                            { "User Email",Settings.Email },
                            { "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },
                            { "Client Location Id", Shift_Summaries.shiftDetails_List[indexValue].clientLocation },
                            { "DistanceMeasured", distanceKM },
                            { "DistanceAgency", distance}
                        });
                        // Same log request as inside the geofence, but with the status "Clock Out
                        // Failed".
                        if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                        {
                            using (HttpClient client = new HttpClient())
                            {

                                var values1 = new FormUrlEncodedContent(new[]
                                {
                            new KeyValuePair<string, string>("patientId", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                            new KeyValuePair<string, string>("latitude", post1.Latitude.ToString()),
                            new KeyValuePair<string, string>("longitude", post1.Longitude.ToString()),
                            new KeyValuePair<string, string>("appointmentId",  Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                            new KeyValuePair<string, string>("clockInStatus", "Clock Out Failed"),
                        });

                                var response1 = await client.PostAsync(Constants.baseUrl + Constants.logClockOut, values1);

                                response1.EnsureSuccessStatusCode();

                                string userJson1 = await response1.Content.ReadAsStringAsync();
                                string cin = userJson1;
                            }
                        }
                    }
                }
                else
                    await DisplayAlert(AppResources.alert_message, AppResources.alert_taskdetailswell_signError, AppResources.alert_ok);
            }
            catch (Exception ex)
            {
                // An exception before the clock-out was sent still attempts one with the override
                // flag set to "yes". A failure after it, in the log request, sends no second one.
                if (!clockOutSent)
                    await CallServiceFinalClockOut("yes");
                // This event is recorded for every exception in this method, after the clock-out
                // attempt in the catch, if one is made.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception-Clock-In is not enabled", new Properties
                        {
                            { "User Email",Settings.Email },
                            { "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },
                            { "Client Location Id", Shift_Summaries.shiftDetails_List[indexValue].clientLocation },
                            { "Exception", ex},
                            { "ExceptionMessage", ex.Message},
                            { "Function", "Next_Tapped"}
                        });
            }
            // Runs after every path except the location-disabled one, which returns early,
            // including after the missing-signature alert.
            indicatorLayout.IsVisible = false;
            actIndicator2.IsRunning = false;
            actIndicator2.IsVisible = false;
        }
        /// <summary>
        /// Sends or queues the clock-out. overGPS becomes clockOutOverRule: "no" inside the
        /// geofence, "yes" otherwise. Online it posts to the home-care or facility endpoint and
        /// acts on the reply code. Offline it saves a ClockOut_Table row and a CheckedIn row, then
        /// shows the result. Both the online and offline success paths end by replacing MainPage
        /// with the home page.
        /// </summary>
        public async Task CallServiceFinalClockOut(string overGPS)
        {
            try
            {
                DateTime dt = DateTime.Now;
                // The local device time is formatted as year-month-day and 24-hour time with
                // milliseconds; the same string goes to the server or into the offline rows.
                string dateTimeFinal = dt.ToString("yyyy-MM-dd HH:mm:ss.fff");

                var current1 = Connectivity.NetworkAccess;
                // The overlay is turned on again here because this method is also called from the
                // catch of Handle_ClockOut_Tapped.
                if (current1.Equals(NetworkAccess.Internet))
                {
                    indicatorLayout.IsVisible = true;
                    actIndicator2.IsRunning = true;
                    actIndicator2.IsVisible = true;
                    using (HttpClient client = new HttpClient())
                    {
                        try
                        {
                            // checkedBy is always "yes"; the coordinates are the raw Settings
                            // strings, not the parsed values used for the distance.
                            var values = new FormUrlEncodedContent(new[]
                            {
                                    new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                                    new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                                    new KeyValuePair<string, string>("checkInId", strCheckInId),
                                    new KeyValuePair<string, string>("outLatitude", Settings.Latitute),
                                    new KeyValuePair<string, string>("outLongitude", Settings.Longitute),
                                    new KeyValuePair<string, string>("clientLocationId", Shift_Summaries.shiftDetails_List[indexValue].clientLocation),
                                    new KeyValuePair<string, string>("checkOutTime", dateTimeFinal),
                                    new KeyValuePair<string, string>("checkedBy","yes"),
                                    new KeyValuePair<string, string>("agencyUUID", Shift_Summaries.shiftDetails_List[indexValue].loginUUID),
                                    new KeyValuePair<string, string>("caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                                    new KeyValuePair<string, string>("clockOutOverRule",overGPS),
                                    });

                            Analytics.Client.Track(Settings.EmployeUUID, "/PatientCheckIn/checkOut WS Called on Caregiver Sign Screen", new Segment.Model.Properties
                    {
                        { "User Email",Settings.Email }
                    });
                            string finalClockOut = Constants.finalClockOut;
                            // Facility shifts swap the endpoint and the form: facilityId replaces
                            // appointmentId and checkInId, and the other fields stay the same.
                            if (Options_Screen.isFacilityShift)
                            {
                                Analytics.Client.Track(Settings.EmployeUUID, "PatientCheckIn/fecilityCheckOut WS Called on Caregiver Sign Screen", new Segment.Model.Properties
                        {
                            { "User Email",Settings.Email }
                        });
                                finalClockOut = Constants.finalFacilityClockOut;
                                values = new FormUrlEncodedContent(new[]
                            {
                                    new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                                    new KeyValuePair<string, string>("facilityId", facShiftId),
                                    new KeyValuePair<string, string>("outLatitude", Settings.Latitute),
                                    new KeyValuePair<string, string>("outLongitude", Settings.Longitute),
                                    new KeyValuePair<string, string>("clientLocationId", Shift_Summaries.shiftDetails_List[indexValue].clientLocation),
                                    new KeyValuePair<string, string>("checkOutTime", dateTimeFinal),
                                    new KeyValuePair<string, string>("checkedBy","yes"),
                                    new KeyValuePair<string, string>("agencyUUID", Shift_Summaries.shiftDetails_List[indexValue].loginUUID),
                                    new KeyValuePair<string, string>("caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                                    new KeyValuePair<string, string>("clockOutOverRule",overGPS),
                                    });
                            }

                            var response = await client.PostAsync(Constants.baseUrl + finalClockOut, values);

                            // A non-success status throws into the inner catch, which shows the
                            // clock-out error alert; the overlay is then hidden and the user stays
                            // on the page.
                            response.EnsureSuccessStatusCode();

                            string userJson = await response.Content.ReadAsStringAsync();
                            string clockOutResponse = userJson;

                            // Escaped \r and \n sequences in the raw reply are turned into real
                            // line breaks and the text is trimmed before it is parsed into
                            // JsonResponseClockOut.
                            JsonResponseClockOut cavalues = JsonConvert.DeserializeObject<JsonResponseClockOut>(clockOutResponse.Replace("\\r", "\r").Trim().Replace("\\n", "\n").Replace("\\\"", "\\").Trim());
                            string responseCode = cavalues.responseCode;
                            // "102" means success; "104" shows an error alert; any other code is
                            // only tracked, with no alert shown.
                            if (responseCode.Equals("102"))
                            {
                                Shift_Summaries.shiftDetails_List[indexValue].isClockedIn = true;
                                // Clearing flagReadyToDrive also means OnDisappearing will not
                                // call Stop_ClockInLocation.
                                Options_Screen.flagReadyToDrive = false;
                                // Removes the caregiver's live-location record; its failures are
                                // caught inside DeleteFCM, so they do not block the success alert.
                                await DeleteFCM();
                                Analytics.Client.Track(Settings.EmployeUUID, "ClockOut Successfully", new Segment.Model.Properties
                        {
                            { "User Email",Settings.Email },
                            { "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },
                            { "Response Message", cavalues.responseMessage },
                            { "Response Code", cavalues.responseCode},
                            { "Client Location Id", Shift_Summaries.shiftDetails_List[indexValue].clientLocation }
                        });
                                // The alert shows the check-in time sent by the server and the
                                // device's current time.
                                await DisplayAlert(AppResources.alert_congratulations, AppResources.alert_taskdetailswell_clockOutSuccess_1+" "+cavalues.checkInTime+ AppResources.alert_taskdetailswell_clockOutSuccess_2+" "+DateTime.Now.ToString("MMM dd yyyy hh:mm tt"), "Ok");
                                // The stored signatures and their appointment ids are cleared, so
                                // OnAppearing does not enable the signature and clock-out steps
                                // for the next shift.
                                Settings.ClientSign = "";
                                Settings.CaregiverSign = "";
                                Settings.Cg_Sign_Id = "";
                                Settings.Cl_Sign_Id = "";
                                Settings.VoiceRecordURL = "";
                                Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new HomePage())
                                {
                                    BarBackgroundColor = Color.FromHex("#393f4d"),
                                    BarTextColor = Xamarin.Forms.Color.White
                                };
                            }
                            else if (responseCode.Equals("104"))
                            {
                                // The user stays on this page and can tap clock-out again.
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_taskdetailswell_clockOutError, AppResources.alert_ok);
                                Analytics.Client.Track(Settings.EmployeUUID, "Clock out failed", new Segment.Model.Properties
                        {
                            { "User Email",Settings.Email },
                            { "Response Message", cavalues.responseMessage },
                            { "Response Code", cavalues.responseCode},
                            { "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },
                            { "Client Location Id", Shift_Summaries.shiftDetails_List[indexValue].clientLocation }
                        });
                            }
                            else
                                Analytics.Client.Track(Settings.EmployeUUID, "Clock out failed", new Segment.Model.Properties
                        {
                            { "User Email",Settings.Email },
                            { "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },
                            { "Response Message", cavalues.responseMessage },
                            { "Response Code", cavalues.responseCode},
                            { "Client Location Id", Shift_Summaries.shiftDetails_List[indexValue].clientLocation }
                        });
                        }
                        catch (Exception)
                        {
                            // Any failure in the request, the status check or the parsing leads to
                            // this same alert.
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_taskdetailswell_clockOutError, AppResources.alert_ok);
                        }
                        indicatorLayout.IsVisible = false;
                        actIndicator2.IsRunning = false;
                        actIndicator2.IsVisible = false;
                    }
                }
                else
                {
                    try
                    {
                        // The queued row keeps every field of the online home-care form except
                        // checkInId, and it is keyed by AppointmentId for facility shifts too.
                        await dbOffline.AddClockOutData(new ClockOut_Table
                        {
                            SessionId = Settings.SessionId,
                            AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                            OutLatitude = Settings.Latitute,
                            OutLongitude = Settings.Longitute,
                            ClientLocationId = Shift_Summaries.shiftDetails_List[indexValue].clientLocation,
                            CheckOutTime = dateTimeFinal,
                            CheckedBy = "yes",
                            AgencyUUID = Shift_Summaries.shiftDetails_List[indexValue].loginUUID,
                            CaregiverUUID = Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID,
                            ClockOutOverRule = overGPS
                        });
                        if (Options_Screen.isFacilityShift)
                        {
                            // A CheckedIn row with the check-out time is saved; facility rows also
                            // carry FacShiftId.
                            CheckedIn checkedIn = new CheckedIn();
                            checkedIn.AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                            checkedIn.CheckOutTime = dateTimeFinal;
                            checkedIn.FacShiftId = facShiftId;

                            // If several check-in rows exist, the last one returned wins. If none
                            // exist (the check-in was made online), CheckInTime stays unset and the
                            // alert shows no clock-in time.
                            foreach (CheckedIn checkedIn1 in (await dbOffline.GetFacilityCheckedInData(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList())
                                checkedIn.CheckInTime = checkedIn1.CheckInTime;

                            await dbOffline.AddFacilityCheckedIn(checkedIn);
                            // The stored times are parsed with DateTime.Parse in the current
                            // culture and shown as month-day-year with a 12-hour clock.
                            string clockIn = checkedIn.CheckInTime == null ? "" : DateTime.Parse(checkedIn.CheckInTime).ToString("MM-dd-yyyy hh:mm tt");
                            string clockOut = DateTime.Parse(checkedIn.CheckOutTime).ToString("MM-dd-yyyy hh:mm tt");
                            await DisplayAlert(AppResources.alert_congratulations, AppResources.alert_taskdetailswell_clockOutSuccess_1 + " " + clockIn + AppResources.alert_taskdetailswell_clockOutSuccess_2 + " " + clockOut, AppResources.alert_ok);
                            Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new HomePage())
                            {
                                BarBackgroundColor = Color.FromHex("#393f4d"),
                                BarTextColor = Xamarin.Forms.Color.White
                            };
                        }
                        else
                        {
                            CheckedIn checkedIn = new CheckedIn();
                            checkedIn.AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                            checkedIn.CheckOutTime = dateTimeFinal;

                            // The last local check-in row returned supplies CheckInTime; if there
                            // is none, it stays null and the alert shows an empty clock-in time.
                            foreach (CheckedIn checkedIn1 in (await dbOffline.GetCheckedIn(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList())
                                checkedIn.CheckInTime = checkedIn1.CheckInTime;
                            await dbOffline.AddCheckedIn(checkedIn);
                            Analytics.Client.Track(Settings.EmployeUUID, "Successfully Clockedout from offline mode", new Segment.Model.Properties
                        { { "User Email",Settings.Email } });
                            string clockIn = checkedIn.CheckInTime == null ? "" : DateTime.Parse(checkedIn.CheckInTime).ToString("MM-dd-yyyy hh:mm tt");
                            string clockOut = DateTime.Parse(checkedIn.CheckOutTime).ToString("MM-dd-yyyy hh:mm tt");
                            await DisplayAlert(AppResources.alert_congratulations, AppResources.alert_taskdetailswell_clockOutSuccess_1 + " " + clockIn + AppResources.alert_taskdetailswell_clockOutSuccess_2 + " " + clockOut, AppResources.alert_ok);
                            Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new HomePage())
                            {
                                BarBackgroundColor = Color.FromHex("#393f4d"),
                                BarTextColor = Xamarin.Forms.Color.White
                            };
                        }
                    }
                    catch (Exception)
                    {

                    }
                    indicatorLayout.IsVisible = false;
                    actIndicator2.IsRunning = false;
                    actIndicator2.IsVisible = false;
                }
            }
            catch (Exception e)
            {
                // Covers failures outside the inner handlers, such as a bad index while building
                // the offline row values.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "CaregiverSign" } });
            }
        }
        /// <summary>
        /// Signs in to the identity toolkit's verifyPassword endpoint with fixed account details to
        /// get an id token. It then sends a DELETE to liveLocationURI + caregiverUUID + ".json"
        /// with that token as the auth query value. The reply is read and then ignored.
        /// </summary>
        private async Task DeleteFCM()
        {
            try
            {
                string contentType = "application/json";
                using (HttpClient client = new HttpClient())
                {
                    string authToken = "";
                    try
                    {
                        JObject jsonValues = new JObject();
                        jsonValues.Add("email", "service.account@company.example");
                        jsonValues.Add("returnSecureToken", true);
                        jsonValues.Add("password", "YOUR_SERVICE_PASSWORD");

                        // authToken is always empty at this point, so the sign-in request is
                        // always sent.
                        if (string.IsNullOrWhiteSpace(authToken))
                        {
                            var response = await client.PostAsync(Constants.identityHost + "/identitytoolkit/v3/relyingparty/verifyPassword?key=YOUR_FIREBASE_API_KEY", new StringContent(jsonValues.ToString(), Encoding.UTF8, contentType));
                            response.EnsureSuccessStatusCode();

                            string userJson = await response.Content.ReadAsStringAsync();
                            var newTokenDetails = JsonConvert.DeserializeObject<GetAuthenticatedToken>(userJson);

                            // A blank idToken leaves authToken empty, and the delete below is
                            // still sent.
                            if (!string.IsNullOrWhiteSpace(newTokenDetails.idToken))
                            {
                                authToken = newTokenDetails.idToken;
                            }
                        }
                    }
                    catch (Exception) { }

                    // If the sign-in fails, its catch lets this delete still run with an empty
                    // auth value; a failed delete is reported by the outer catch.
                    var response2 = await client.DeleteAsync(Constants.liveLocationURI + Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID + ".json?auth=" + authToken);

                    response2.EnsureSuccessStatusCode();

                    string userJson2 = await response2.Content.ReadAsStringAsync();
                    string getFCM = userJson2;
                }
            }
            catch (Exception e)
            {
                e.GetBaseException();
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties { { "User Email", Settings.Email }, { "Exception", e.StackTrace }, { "Exception Message", e.Message }, { "Exception Class ", "ClockInTask_Form" } });
            }
        }
        /// <summary>
        /// Starts clock-in location updates every time the page appears, including on return from
        /// the signature pages.
        /// </summary>
        protected override void OnAppearing()
        {
            DependencyService.Get<IMyLocation>().Start_ClockInLocation();
            // The caregiver-signature step is enabled by either a client signature image with its
            // id or a voice record with its voice id.
            if ((!string.IsNullOrWhiteSpace(Settings.ClientSign) && !string.IsNullOrWhiteSpace(Settings.Cl_Sign_Id)) || (!string.IsNullOrWhiteSpace(Settings.VoiceRecordURL) && !string.IsNullOrWhiteSpace(Settings.Cl_Voice_Id)))
            {
                // Either stored id must equal this shift's appointmentId, so a signature saved for
                // another shift does not enable the step.
                if (Settings.Cl_Sign_Id.Equals(Shift_Summaries.shiftDetails_List[indexValue].appointmentId) || Settings.Cl_Voice_Id.Equals(Shift_Summaries.shiftDetails_List[indexValue].appointmentId))
                {
                    cl_sign.IsVisible = true;
                    cg_frame.BackgroundColor = Color.White;
                    cg_frame.BorderColor = Color.FromHex("#393f4d");
                    lbl_cgSign.TextColor = Color.FromHex("#393f4d");
                    cg_stack.IsEnabled = true;
                }
            }

            // The clock-out step needs a stored caregiver signature whose Cg_Sign_Id matches this
            // appointment.
            if (!string.IsNullOrWhiteSpace(Settings.CaregiverSign) && !string.IsNullOrWhiteSpace(Settings.Cg_Sign_Id))
            {
                if (Settings.Cg_Sign_Id.Equals(Shift_Summaries.shiftDetails_List[indexValue].appointmentId))
                {
                    cg_sign.IsVisible = true;
                    clockOut_frame.BackgroundColor = Color.White;
                    clockOut_frame.BorderColor = Color.FromHex("#393f4d");
                    lbl_clockOut.TextColor = Color.FromHex("#393f4d");
                    clockOut_stack.IsEnabled = true;
                }
            }

        }
        protected override void OnDisappearing()
        {
            // Location updates are stopped only while flagReadyToDrive is true; after a successful
            // online clock-out it is false, so they keep running.
            if (Options_Screen.flagReadyToDrive.Equals(true))
            {
                DependencyService.Get<IMyLocation>().Stop_ClockInLocation();
            }
        }
        /// <summary>
        /// Chooses the ClientSign_Tab overload from whether facShiftId is blank; PushAsync is not
        /// awaited and no exception is caught.
        /// </summary>
        private void Handle_ClientSign_Tapped(object sender, EventArgs e)
        {
            Analytics.Client.Track(Settings.EmployeUUID, "Click On Client Signature", new Properties
            {
                { "User Email",Settings.Email }
            });
            if (string.IsNullOrWhiteSpace(facShiftId))
                Navigation.PushAsync(new ClientSign_Tab(indexValue));
            else
            Navigation.PushAsync(new ClientSign_Tab(facShiftId, indexValue));
        }

        /// <summary>
        /// Same choice for CaregiverSign: a blank facShiftId opens the home-care overload,
        /// otherwise the facility one.
        /// </summary>
        private void Handle_CgSign_Tapped(object sender, EventArgs e)
        {
            Analytics.Client.Track(Settings.EmployeUUID, "Click On Caregiver Signature", new Properties
            {
                { "User Email",Settings.Email }
            });
            if (string.IsNullOrWhiteSpace(facShiftId))
                Navigation.PushAsync(new CaregiverSign(indexValue));
            else
                Navigation.PushAsync(new CaregiverSign(facShiftId, indexValue));
        }
    }
}
