/*
 * Lists one day's shifts and runs the ready-to-drive flow for a chosen shift. A drive button tap
 * asks for confirmation and posts the shift id and the coordinates held in Settings to a drive
 * service. On response code 102 it flips the button text and the shift's drive status. A started
 * drive hands off to ReadyToDrive, which every 30 seconds calls UploadFCM to post a live-location
 * record with an ETA and delay estimate, until the position is within 30 metres of the client. The
 * isDrivingStarted flag is set by the tap handler, read by that loop, and checked by
 * OnDisappearing before it stops location updates.
 */
using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.Models;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using CareWorker.Views.Home.Views_Shifts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Segment;
using Syncfusion.XForms.ProgressBar;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace CareWorker.Views.Home
{
    public partial class Shift_Summaries : ContentPage
    {
        /// <summary>
        /// Its handler is attached in every constructor.
        /// </summary>
        TapGestureRecognizer shiftSelected = new TapGestureRecognizer();

        /// <summary>
        /// Its handler is attached only by the two constructors that take a date; the parameterless
        /// one leaves it unsubscribed.
        /// </summary>
        TapGestureRecognizer shiftCompSelected = new TapGestureRecognizer();

        string saveClockOut_Id = "";
        SfCircularProgressBar circularProgressBar = new SfCircularProgressBar();
        /// <summary>
        /// Shared by OnDriveTappedAsync (which sets it), the ReadyToDrive loop (which exits once it
        /// is false) and OnDisappearing (which keeps location updates alive while it is true).
        /// </summary>
        bool isDrivingStarted;
        CareWorker.LocalDB.DBConnection dbOffline;

        /// <summary>
        /// Expected in a dash-separated year-month-day form, because the constructors read the
        /// third dash-separated part as the day number.
        /// </summary>
        string strSelectedDate = "";
        /// <summary>
        /// Stays at DateTime.MinValue if parsing in the first constructor fails.
        /// </summary>
        private DateTime startDate;


        // Each showing starts the location updates that OnDisappearing stops, and lists the day's
        // shifts: from the server when online, else from the local database.
        protected override async void OnAppearing()
        {
            DependencyService.Get<IMyLocation>().Start_ClockInLocation();
            // Cleared first so that each appearance rebuilds the shift list instead of adding to
            // the entries already shown.
            layout.Children.Clear();
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // This call is not awaited, so OnAppearing returns while it runs; only the offline
                // branch below is awaited.
                GetAppointments();
            }
            else
            {
                await GetShiftList_Webservice();
            }
        }

        protected override  void OnDisappearing()
        {
            
            // While a drive is in progress, location updates keep running after the page is left,
            // so the polling loop in ReadyToDrive keeps reading fresh coordinates.
            if (!isDrivingStarted)
            {
                DependencyService.Get<IMyLocation>().Stop_ClockInLocation();
            }
           
        }


        /// <summary>
        /// Builds the page for a given date string with the bottom tab bar removed from the layout
        /// entirely.
        /// </summary>
        public Shift_Summaries(String strSelectedDate1)
        {

            try
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
                InitializeComponent();
                // Removing tab_layout and clearing the row definitions takes the tab bar out of
                // the grid, not just out of view, so the list can use the whole page.
                root.Children.Remove(tab_layout);
                root.RowDefinitions.Clear();
                tab_layout.IsVisible = false;
                lbl_today.Text = DateTime.Now.ToString("dd");

                // Writes the chosen date into a static field on Calendar_Page, so that page sees
                // the same date after this one is built.
                Views_Home.Calendar_Page.strValueOfDate = strSelectedDate1;
                this.dbOffline = LocalDB.DBConnection.DefaultManager;


                this.strSelectedDate = strSelectedDate1;
                shiftSelected.Tapped += ShiftSelected_Tapped;

                shiftCompSelected.Tapped += ShiftCompSelected_Tapped;

                Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Shift Details Screen", new Segment.Model.Properties { { "type", "Caregiver App" } });

                try
                {
                    // A string in an unexpected format throws here or at the day split below; the
                    // inner catch swallows it and the rest of construction goes on.
                    startDate = DateTime.Parse(strSelectedDate);

                    string strDayofweek = startDate.DayOfWeek.ToString();


                    string strMonth = startDate.ToString("MMM dd, yyyy");

                    int todayDate = int.Parse(strSelectedDate.Split('-')[2]);


                    var directionslabel = new Label { Text = strDayofweek + ", " + strMonth.ToString(), FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.CenterAndExpand };
                    directionslabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                    directionslabel.Text = strDayofweek + ", " + strMonth.ToString();
                    directionslabel.TextColor = Color.Black;
                }
                catch (Exception exx)
                {
                    exx.GetBaseException();
                }


                // The badge goes on the first toolbar item and shows Settings.badgeCount; with no
                // toolbar items, no badge is set.
                if (this.ToolbarItems.Count > 0)
                {

                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems[0], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);

                }
            }
            catch (Exception e)
            {

                // Any failure during construction, including in InitializeComponent, is reported
                // to analytics instead of being thrown to the caller.
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", e.StackTrace }, { "Exception Message", e.Message }, { "Exception Class", "Shift_Summaries" }, { "Function ", "InitializeComponent" },});
            }

        }

        /// <summary>
        /// Same as the one-argument constructor, except that the tab bar stays in the layout with
        /// its visibility set by showToolbar, and startDate is the current time rather than the
        /// parsed date.
        /// </summary>
        public Shift_Summaries(String strSelectedDate1, bool showToolbar)
        {
            try
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
                InitializeComponent();
                lbl_today.Text = DateTime.Now.ToString("dd");
                tab_layout.IsVisible = showToolbar;
                Views_Home.Calendar_Page.strValueOfDate = strSelectedDate1;
                this.dbOffline = LocalDB.DBConnection.DefaultManager;


                this.strSelectedDate = strSelectedDate1;
                shiftSelected.Tapped += ShiftSelected_Tapped;

                shiftCompSelected.Tapped += ShiftCompSelected_Tapped;

                Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Shift Details Screen", new Segment.Model.Properties { { "type", "Caregiver App" } });

                try
                {
                    startDate = DateTime.Now;

                    string strDayofweek = startDate.DayOfWeek.ToString();


                    string strMonth = startDate.ToString("MMM dd, yyyy");

                    // The day is still read from the passed string even though startDate comes
                    // from the clock, so a malformed string is caught by the inner catch.
                    int todayDate = int.Parse(strSelectedDate.Split('-')[2]);


                    var directionslabel = new Label { Text = strDayofweek + ", " + strMonth.ToString(), FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.CenterAndExpand };
                    directionslabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                    directionslabel.Text = strDayofweek + ", " + strMonth.ToString();
                    directionslabel.TextColor = Color.Black;
                }
                catch (Exception exx)
                {
                    exx.GetBaseException();
                }


                if (this.ToolbarItems.Count > 0)
                {

                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems[0], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);

                }
            }
            catch (Exception e)
            {

                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", e.StackTrace }, { "Exception Message", e.Message }, { "Exception Class", "Shift_Summaries" }, { "Function ", "InitializeComponent" }, });
            }

        }


        private void Tap_Home(object sender, EventArgs e)
        {
            // Replacing MainPage drops the whole navigation stack instead of pushing the home page
            // onto it.
            App.Current.MainPage = new NavigationPage(new HomePage()) {  BarBackgroundColor = Color.FromHex("#393f4d"),BarTextColor= Color.White};
        }
        private void Tap_Profile(object sender, EventArgs e)
        {
            App.Current.MainPage = new NavigationPage(new Caregiver_Profile()) {  BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White};
        }


        /// <summary>
        /// Sets no date and wires only shiftSelected, so strSelectedDate stays empty and
        /// completed-shift taps have no handler.
        /// </summary>
        public Shift_Summaries()
        {

            try
            {
                this.dbOffline = LocalDB.DBConnection.DefaultManager;
                NavigationPage.SetBackButtonTitle(this, "Back");
                InitializeComponent();
                shiftSelected.Tapped += ShiftSelected_Tapped;
                
                if (this.ToolbarItems.Count > 0)
                {

                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems[0], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);

                }
            }
            catch (Exception eee)
            {

                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", eee.StackTrace }, { "Exception Message ", eee.Message }, { "Exception Class ", "Shift_Summaries" }, });
            }
        }




        /// <summary>
        /// Handles both starting and stopping a drive; which one depends on the button's current
        /// text, not on the stored drive status.
        /// </summary>
        async void OnDriveTappedAsync(object sender, EventArgs args)
        {
            Button button_drive = (Button)sender;
            // The button's ClassId must equal a shift's appointmentId. If nothing matches,
            // shift1[0] throws.
            var shift1 = shiftDetails_List.Where(arg => arg.appointmentId.Equals(button_drive.ClassId)).ToList();

            int indexOfButton = shiftDetails_List.IndexOf(shift1[0]);

            bool isFacilityShift = false;
            // A non-blank StyleId marks a facility shift and carries its id, which then replaces
            // appointmentId in the request and selects the facility drive endpoint.
            if (!String.IsNullOrWhiteSpace(button_drive.StyleId))
            {
                isFacilityShift = true;
            }

            try
            {
                // A true result is treated as location access being unavailable: the user is
                // alerted, a denial is tracked, and nothing is sent.
                if (DependencyService.Get<ICheck_LocationAccess>().GetLocationStatus())
                {
                    await DisplayAlert(AppResources.alert_alert, AppResources.alert_location, AppResources.alert_ok);
                    Analytics.Client.Track(Utils.Settings.EmployeUUID, "Geolocation is disabled! When Click on Ready-To-Drive Button", new Segment.Model.Properties { { "User Email", Settings.Email }, { "Permission Status ", "Denied" }, });
                    return;
                }

                indicatorLayout.IsVisible = true;

                // The drive start or stop position is the last coordinates stored in Settings,
                // parsed with the device culture.
                var select_Position = new Xamarin.Essentials.Location(double.Parse(Settings.Latitute), double.Parse(Settings.Longitute));

                string alertText = AppResources.alert_optionscreen_startDrive;
                if (button_drive.Text.Contains(AppResources.optionscreen_stopdrive))
                {
                    alertText = AppResources.alert_optionscreen_stopDrive;
                }

                // Declining the prompt only hides the indicator; no request is sent and the drive
                // state is unchanged.
                var answer = await DisplayAlert(AppResources.alert_message, alertText, AppResources.alert_yes, AppResources.alert_no);
                if (answer)
                {
                    using (var httpClient = new HttpClient())
                    {
                        JObject jsonObjectNotification = new JObject();

                        jsonObjectNotification.Add("caregiverUUID", shiftDetails_List[indexOfButton].caregiverUUID);
                        if (isFacilityShift)
                        {
                            jsonObjectNotification.Add("facilityShiftId", button_drive.StyleId);
                        }
                        else
                        {
                            jsonObjectNotification.Add("appointmentId", shiftDetails_List[indexOfButton].appointmentId);
                        }
                       jsonObjectNotification.Add("latitude",select_Position.Latitude);
                        jsonObjectNotification.Add("longitude",select_Position.Longitude);
                        jsonObjectNotification.Add("jwtToken", Settings.SessionId);

                        string driveService = Constants.drive_update_service;
                        if (isFacilityShift)
                        {
                            driveService = Constants.drive_fac_update_service;
                        }

                        // A non-success HTTP status makes EnsureSuccessStatusCode throw inside the
                        // inner try, which hides the indicator and shows no message.
                        var response = await httpClient.PostAsync(Constants.baseUrl + driveService, new StringContent(jsonObjectNotification.ToString(), System.Text.Encoding.UTF8, "application/json"));
                        try
                        {
                            response.EnsureSuccessStatusCode();
                            var status = (await response.Content.ReadAsStringAsync());
                            var jsonResponses = JsonConvert.DeserializeObject<JsonResponse_DriveMileage>(status);
                            indicatorLayout.IsVisible = false;
                            if (button_drive.Text.Contains(AppResources.optionscreen_stopdrive))
                            {
                                // Only ResponseCode "102" changes anything; any other code leaves
                                // the button, status and flag as they were, without an alert.
                                if (jsonResponses.ResponseCode.Equals("102"))
                                {
                                    isDrivingStarted = false;
                                    shiftDetails_List[indexOfButton].readyTodriveStatus = "DriveOut";
                                    button_drive.Text = AppResources.optionscreen_startdrive;
                                    await DisplayAlert(AppResources.alert_message, AppResources.alert_optionscreen_drive_1 + jsonResponses.timeDiff + AppResources.alert_optionscreen_drive_2 + jsonResponses.distance + AppResources.alert_optionscreen_drive_3, AppResources.alert_ok);
                                    // The distance the server returns is added to the shift's
                                    // running total, so repeated drives accumulate; a non-numeric
                                    // distance throws and is caught by the inner catch after the
                                    // alert has already shown.
                                    shiftDetails_List[indexOfButton].readyToDriveDistance += double.Parse(jsonResponses.distance);
                                }

                            }
                            else
                            {

                                if (jsonResponses.ResponseCode.Equals("102"))
                                {
                                    //start location tracking. 
                                    isDrivingStarted = true;
                                    shiftDetails_List[indexOfButton].readyTodriveStatus = "DriveIn";
                                    button_drive.Text = AppResources.optionscreen_stopdrive;

                                    await DisplayAlert(AppResources.alert_message, AppResources.alert_optionscreen_drive, AppResources.alert_ok);


                                }
                            }
                        }
                        catch (Exception)
                        {
                            indicatorLayout.IsVisible = false;
                        }
                    }

                    // ReadyToDrive is async void, so this task completes at the loop's first await
                    // and the polling carries on by itself; after a stop the flag is false and
                    // nothing starts.
                    await Task.Run(() =>
                    {
                        if (isDrivingStarted)
                        {
                            ReadyToDrive(indexOfButton);
                        }
                    }).ConfigureAwait(false);
                }
                else
                {
                    indicatorLayout.IsVisible = false;
                }
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Click on Ready to Drive", new Segment.Model.Properties { { "User Email", Settings.Email }, { "Option", answer }, { "DriveLabel", button_drive.Text }, });
            }
            catch (Exception ex)
            {
                indicatorLayout.IsVisible = false;
                var mes = ex.GetBaseException();
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "HomeCare_Form" }, { "Function", "OnDriveTappedAsync" }, });

            }
        }

        /// <summary>
        /// Distance is computed in miles and converted to metres: times 1.609344 for kilometres,
        /// then times 1000. For example, 0.5 miles becomes 804.672 metres, which keeps the loop
        /// running.
        /// </summary>
        private async void ReadyToDrive(int indexValue)
        {
            try
            {
                // Client coordinates are parsed with the invariant culture, unlike the device
                // coordinates from Settings, which use the current culture.
                double clientLatitude = double.Parse(shiftDetails_List[indexValue].latitude, CultureInfo.InvariantCulture);
                double clientLongitude = double.Parse(shiftDetails_List[indexValue].longitude, CultureInfo.InvariantCulture);

                var currentPosition = new Position(double.Parse(Settings.Latitute), double.Parse(Settings.Longitute));

                double distanceInMeters = Xamarin.Essentials.Location.CalculateDistance(new Xamarin.Essentials.Location(clientLatitude, clientLongitude), new Xamarin.Essentials.Location(currentPosition.Latitude, currentPosition.Longitude), DistanceUnits.Miles);
                distanceInMeters *= 1.609344;
                distanceInMeters *= 1000d;

                // The loop ends when the device is within 30 metres of the client or when a stop
                // tap clears isDrivingStarted; a stop is noticed after the current 30-second wait.
                while (distanceInMeters >= 30d && isDrivingStarted)
                {
                    if (isDrivingStarted)
                    {
                        // UploadFCM is async void and is not awaited, so a slow upload can still
                        // be running when the next pass starts.
                        UploadFCM(currentPosition.Latitude, currentPosition.Longitude, indexValue);
                    }

                    await Task.Delay(30000);

                    // Only Settings is re-read each pass, so the loop tracks whatever coordinates
                    // the location updates last stored there.
                    currentPosition = new Position(double.Parse(Settings.Latitute), double.Parse(Settings.Longitute));

                    distanceInMeters = Xamarin.Essentials.Location.CalculateDistance(new Xamarin.Essentials.Location(clientLatitude, clientLongitude), new Xamarin.Essentials.Location(currentPosition.Latitude, currentPosition.Longitude), DistanceUnits.Miles);
                    distanceInMeters *= 1.609344;
                    distanceInMeters *= 1000d;
                }
            }
            catch (Exception ex)
            {
                ex.GetBaseException();
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "HomeCare_Form" }, });
            }
        }

        /// <summary>
        /// Builds one live-location record for the shift, fetches an auth token and an ETA, then
        /// posts the record; the token and ETA steps each fail on their own without stopping the
        /// upload.
        /// </summary>
        private async void UploadFCM(double latitude, double longitude, int indexValue)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    string sContentType = "application/json";

                    JObject oJsonObject = new JObject();
                    oJsonObject.Add("Title", "CaregiverApp");
                    oJsonObject.Add("latitude", latitude);
                    oJsonObject.Add("longitude", longitude);
                    oJsonObject.Add("caregiverName", shiftDetails_List[indexValue].caregiverName);
                    oJsonObject.Add("clientName", shiftDetails_List[indexValue].careClientName);
                    oJsonObject.Add("caregiverImage", shiftDetails_List[indexValue].caregiverImageUrl);
                    oJsonObject.Add("clientLat", shiftDetails_List[indexValue].latitude);
                    oJsonObject.Add("clientLong", shiftDetails_List[indexValue].longitude);
                    oJsonObject.Add("AppointmentID", shiftDetails_List[indexValue].appointmentId);
                    oJsonObject.Add("ClientLocationID", shiftDetails_List[indexValue].clientLocation);
                    oJsonObject.Add("ShiftStartTime", shiftDetails_List[indexValue].startTime);
                    // The timestamp puts the day before the month, with neither padded to two
                    // digits.
                    oJsonObject.Add("DateTime", DateTime.Now.ToString("yyyy-d-M HH:mm:ss"));
                    oJsonObject.Add("patientDeviceToken", shiftDetails_List[indexValue].patientDeviceToken);
                    oJsonObject.Add("patientDeviceType", shiftDetails_List[indexValue].patientDeviceType);

                    // If the token request fails or returns a blank idToken, authToken stays empty
                    // and the upload is still attempted with an empty auth value.
                    string authToken = "";
                    try
                    {
                        JObject authRequest = new JObject();
                        authRequest.Add("email", "tracking@example.com");
                        authRequest.Add("returnSecureToken", true);
                        authRequest.Add("password", "YOUR_PASSWORD");

                        // Signs in to the identity service's verifyPassword endpoint to get an
                        // idToken for the live-location upload below.
                        var authResponse = await httpClient.PostAsync(Constants.identityHost + "/identitytoolkit/v3/relyingparty/verifyPassword?key=YOUR_GOOGLE_API_KEY", new StringContent(authRequest.ToString(), System.Text.Encoding.UTF8, sContentType));
                        authResponse.EnsureSuccessStatusCode();
                        var tokenResponse = JsonConvert.DeserializeObject<Options_Screen.GetAuthenticatedToken>(await authResponse.Content.ReadAsStringAsync());
                        if (!String.IsNullOrWhiteSpace(tokenResponse.idToken))
                        {
                            authToken = tokenResponse.idToken;
                        }
                    }
                    catch (Exception ex)
                    {
                        Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception in Fetch Token line 1748", new Segment.Model.Properties { { "User Email", Settings.Email }, { "Exception Message", ex.Message }, { "Exception ", ex.StackTrace }, });
                    }

                    try
                    {
                        // Origin is the current position formatted with the invariant culture; the
                        // destination uses the client coordinate strings exactly as stored on the
                        // shift.
                        var etaResponse = await httpClient.GetAsync(Constants.distanceMatrixHost + "/maps/api/distancematrix/json?units=imperial&origins=" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture) + "&destinations=" + shiftDetails_List[indexValue].latitude + "," + shiftDetails_List[indexValue].longitude + "&key=YOUR_GOOGLE_API_KEY");
                        etaResponse.EnsureSuccessStatusCode();
                        var etaResult = JsonConvert.DeserializeObject<Options_Screen.GoogleETA_Custom>(await etaResponse.Content.ReadAsStringAsync());
                        // Any other status, or any failure in this block, leaves ETA and
                        // ShiftDelay out of the record; the empty catch lets the upload go ahead
                        // without them.
                        if (!String.IsNullOrWhiteSpace(etaResult.status) && etaResult.status.Equals("OK"))
                        {
                            foreach (Options_Screen.GoogleDirectionsRows_Custom row in etaResult.rows)
                            {
                                foreach (Options_Screen.GoogleDirectionsElements_Custom element in row.elements)
                                {
                                    int durationSeconds = element.duration.value;
                                    // With one origin and one destination there is a single
                                    // element; a second one would make Add throw on the existing
                                    // key, and the catch would keep only the first values.
                                    oJsonObject.Add("ETA", element.duration.text);

                                    // The shift start is read as a time of day, so a start time
                                    // that is not in hours-minutes form throws and ETA is the only
                                    // field kept from this block.
                                    TimeSpan shiftStart = TimeSpan.Parse(shiftDetails_List[indexValue].startTime);
                                    TimeSpan timeNow = TimeSpan.Parse(DateTime.Now.ToString("HH:mm:ss"));
                                    double secondsToShift = shiftStart.Subtract(timeNow).TotalSeconds;

                                    // The delay is travel time minus the seconds left before the
                                    // shift starts. For example, a 2400-second trip with 600
                                    // seconds left gives 1800, which is not over 1800 but is over
                                    // 900, so "15 minutes". A start time already past makes the
                                    // seconds left negative and adds that time to the delay.
                                    if (durationSeconds > secondsToShift)
                                    {
                                        double delaySeconds = durationSeconds - secondsToShift;
                                        if (delaySeconds > 1800d)
                                        {
                                            oJsonObject.Add("ShiftDelay", "30 minutes");
                                        }
                                        else if (delaySeconds > 900d)
                                        {
                                            oJsonObject.Add("ShiftDelay", "15 minutes");
                                        }
                                        else
                                        {
                                            oJsonObject.Add("ShiftDelay", "No Delay");
                                        }
                                    }
                                    else
                                    {
                                        oJsonObject.Add("ShiftDelay", "No Delay");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // The record is posted under a path built from the caregiver's UUID, with the
                    // token as the auth query value.
                    var uploadResponse = await httpClient.PostAsync(Constants.liveLocationURI + shiftDetails_List[indexValue].caregiverUUID + ".json?auth=" + authToken, new StringContent(oJsonObject.ToString(), System.Text.Encoding.UTF8, sContentType));
                    uploadResponse.EnsureSuccessStatusCode();
                    await uploadResponse.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                ex.GetBaseException();
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "HomeCare_Form" }, });
            }
        }
    }
}
