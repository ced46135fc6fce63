using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using CareWorker.Views.Home.Views_Shifts.ShiftOptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Segment;
using Segment.Model;
using Syncfusion.XForms.ProgressBar;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CareWorker.Views.Home.Views_Shifts
{
    public partial class Options_Screen : ContentPage
    {
        DBConnection dbOffline;
        IMyLocation loc;
#if REPEATED_FIELDS // built once, in Options_Screen.CheckInStatus
        public static int valueOfBgTask;
        public static bool flagOfflineSync,flagReadyToDrive;
#endif
        Xamarin.Forms.Maps.Geocoder geo;
#if REPEATED_FIELDS // built once, in Options_Screen.CheckInStatus
        public static int indexValue;
#endif

        TapGestureRecognizer shiftDetailsE = new TapGestureRecognizer();
        TapGestureRecognizer syncDetailsShift = new TapGestureRecognizer();
#if REPEATED_FIELDS // built once, in Options_Screen.CheckInStatus
        public static string fac_shiftId;
#endif
        private SfCircularProgressBar circularProgressBar;
#if REPEATED_FIELDS // built once, in Options_Screen.CheckInStatus
        public static bool isFacilityShift;
#endif
        ActivityIndicator activityIndicator = new ActivityIndicator
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        public Options_Screen()
        {
            InitializeComponent();
        }
        public Options_Screen(int index)
        {
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "Back");
            InitializeComponent();
            try
            {
                // Every screen view is tagged "Regular" here, and the facility constructor tags
                // "Facility", so analytics can tell the two shift kinds apart.
                Analytics.Client.Screen(CareWorker.Utils.Settings.EmployeUUID, "Options Screen", new Dictionary<string, object> { { "type", "Caregiver App" }, { "ShiftType", "Regular" } });
                syncDetailsShift.Tapped += OnCallSyncOffline;
                dbOffline = DBConnection.DefaultManager;
                geo = new Xamarin.Forms.Maps.Geocoder();
                // These fields are static and shared by every instance of this page, so each
                // constructor resets them. OnAppearing picks the regular or facility path from
                // fac_shiftId, and a value left over from an earlier facility screen would send a
                // regular shift down the facility path.
                isFacilityShift = false;
                fac_shiftId = "";
                // The index points into Shift_Summaries.shiftDetails_List, and every later lookup
                // on this page reads that list at this index. An index outside the list throws
                // here, and the catch below only logs it.
                valueOfBgTask = index;
                indexValue = index;
                shiftDetailsE.Tapped += ShiftDetailsE_Tapped;
                details_Frame.GestureRecognizers.Add(shiftDetailsE);
                // A shift whose ready-to-drive status contains "DriveIn" is already driving, so
                // the drive action is shown as "stop drive" instead.
                if (!string.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].readyTodriveStatus) && Shift_Summaries.shiftDetails_List[indexValue].readyTodriveStatus.Contains("DriveIn"))
                {
                    drive_Label.Text = AppResources.optionscreen_stopdrive;
                }
                circularProgressBar = new SfCircularProgressBar();

                // The badge goes on the first toolbar item only, and only when the page declares
                // at least one.
                if (ToolbarItems.Count > 0)
                {
                    
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[0], CareWorker.Utils.Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);

                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dictionary<string, object> { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Options_Screen" }, { "Line No", "136" }, });
            }
        }
        public Options_Screen(string fac_shiftId,int index)
        {
            
            // InitializeComponent runs inside the try in this constructor. If the analytics call
            // throws first, the named controls are never created and the page is left half built.
            try
            {
                Analytics.Client.Screen(CareWorker.Utils.Settings.EmployeUUID, "Options Screen", new Dictionary<string, object> { { "type", "Caregiver App" }, { "ShiftType", "Facility" } });
                circularProgressBar = new SfCircularProgressBar();
                // details_Frame and the other named controls exist only after this call, so the
                // steps below that touch them must stay after it.
                InitializeComponent();
                valueOfBgTask = index;
                indexValue = index;
                syncDetailsShift.Tapped += OnCallSyncOffline;
                isFacilityShift = true;
                Options_Screen.fac_shiftId=fac_shiftId;
                // On facility shifts, tapping the details frame opens the facility client list
                // instead of the shift details.
                shiftDetailsE.Tapped += Clients_DetailsShift;
                details_Frame.GestureRecognizers.Add(shiftDetailsE);
                Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "Back");
                dbOffline = DBConnection.DefaultManager;
                if (!string.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].readyTodriveStatus) && Shift_Summaries.shiftDetails_List[indexValue].readyTodriveStatus.Contains("DriveIn"))
                {
                    drive_Label.Text = AppResources.optionscreen_stopdrive;
                }
                

                if (ToolbarItems.Count > 0)
                {

                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[0], CareWorker.Utils.Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dictionary<string, object> { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Options_Screen" }, { "Line No", "239" }, });
            }

        }

        /// <summary>
        /// Connectivity is checked again each time the page appears, so the enabled or greyed-out
        /// state follows the network at that moment.
        /// </summary>
        protected override void OnAppearing()
        {
            // Location tracking starts every time the page appears. OnDisappearing stops it only
            // when flagReadyToDrive is true.
            DependencyService.Get<IMyLocation>().Start_ClockInLocation();
            // The sync tap is attached once, only while online: an earlier appearance's handler
            // goes first, and offline sync_frame stays without one and is greyed out.
            sync_frame.GestureRecognizers.Remove(syncDetailsShift);
            if (string.IsNullOrWhiteSpace(fac_shiftId))
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    txtCheck_ClockIn_And_ClockOut();
                    sync_frame.GestureRecognizers.Add(syncDetailsShift);
                }
                else
                {
                    GetCheckedInStatus();
                    sync_frame.BorderColor = Color.LightGray;
                    sync_Label.TextColor = Color.LightGray;
                    sync_Image.Source = "sync_disabled.png";
                    // Directions and ready-to-drive need the network, so offline both frames lose
                    // their tap handlers, are disabled and are shown in grey with the disabled
                    // icons.
                    direction_frame.GestureRecognizers.Remove(tap_direction);
                    direction_frame.IsEnabled = false;
                    drive_frame.GestureRecognizers.Remove(ClickReadyDrive);
                    drive_frame.IsEnabled = false;
                    direction_frame.BorderColor = Color.LightGray;
                    lbl_direction.TextColor = Color.LightGray;
                    imgReadyDrive.Source = "drive_disabled.png";
                    drive_frame.BorderColor = Color.LightGray;
                    drive_Label.TextColor = Color.LightGray;
                    img_direction.Source = "direction_disable.png";
                }
            }
            else
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    facillity_CheckInAndCheckOut();
                    sync_frame.GestureRecognizers.Add(syncDetailsShift);
                }
                else
                {
                    Select_FromCalender();
                    sync_frame.BorderColor = Color.LightGray;
                    sync_Label.TextColor = Color.LightGray;
                    sync_Image.Source = "sync_disabled.png";
                    direction_frame.GestureRecognizers.Remove(tap_direction);
                    direction_frame.IsEnabled = false;
                    drive_frame.GestureRecognizers.Remove(ClickReadyDrive);
                    drive_frame.IsEnabled = false;
                    direction_frame.BorderColor = Color.LightGray;
                    lbl_direction.TextColor = Color.LightGray;
                    imgReadyDrive.Source = "drive_disabled.png";
                    drive_frame.BorderColor = Color.LightGray;
                    drive_Label.TextColor = Color.LightGray;
                    img_direction.Source = "direction_disable.png";
                }

            }

          
        }
        protected override void OnDisappearing()
        {
            // When flagReadyToDrive is false, location tracking keeps running after the page is
            // left.
            if (flagReadyToDrive.Equals(true))
            {
                DependencyService.Get<IMyLocation>().Stop_ClockInLocation();
            }
        }
        void Clients_DetailsShift(object sender, EventArgs e)
        {
            try
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Client List Drive", new Dictionary<string, object> { { "User Email", CareWorker.Utils.Settings.Email } });
                // The facility shift id and the list index are handed on so the client list reads
                // the same shift.
                Navigation.PushAsync(new Facility_Clients(fac_shiftId, indexValue));
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dictionary<string, object> { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "HomeCare_Form" }, { "Function", "Clients_DetailsShift" }, });
            }
        }

        /// <summary>
        /// Saves the selected shift and its care data on the device for offline use. For a regular
        /// shift it saves the care plan, check-in, tasks, medication, activities and contacts. For
        /// a facility shift it saves every client of the shift together with each client's data.
        /// </summary>
        public async void OnCallSyncOffline(object sender, EventArgs args)
        {
            try
            {
                // The overlay covers the page while the sync runs. If a step throws, the catch
                // hides it and tells the worker the sync did not finish.
                overlay.IsVisible = true;
                flagOfflineSync = true;
                ShowProgessBar();
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on offline sync Button on Options Screen", new Dictionary<string, object> { { "User Email", CareWorker.Utils.Settings.Email } });
                // The appointment row is built from the cached shift summary, not from a server
                // call, so this step also works without a fresh download.
                AppointmentInfo offlineAppointmentForm = new AppointmentInfo()
                {
                    LoginUUID = Shift_Summaries.shiftDetails_List[indexValue].loginUUID,
                    Uuid = Shift_Summaries.shiftDetails_List[indexValue].uuid,
                    ClientLocation = Shift_Summaries.shiftDetails_List[indexValue].clientLocation,
                    Address = Shift_Summaries.shiftDetails_List[indexValue].address,
                    AgencyContactNo = Shift_Summaries.shiftDetails_List[indexValue].agencyContactNo,
                    ClientName = Shift_Summaries.shiftDetails_List[indexValue].clientName,
                    Latitude = Shift_Summaries.shiftDetails_List[indexValue].latitude,
                    Longitude = Shift_Summaries.shiftDetails_List[indexValue].longitude,
                    CaregiverUUID = Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID,
                    CaregiverName = Shift_Summaries.shiftDetails_List[indexValue].caregiverName,
                    CaregiverImageUrl = Shift_Summaries.shiftDetails_List[indexValue].caregiverImageUrl,
                    CareClientName = Shift_Summaries.shiftDetails_List[indexValue].careClientName,
                    StartTime = Shift_Summaries.shiftDetails_List[indexValue].startTime,
                    FromDate = Shift_Summaries.shiftDetails_List[indexValue].fromDate,
                    ToDate = Shift_Summaries.shiftDetails_List[indexValue].toDate,
                    AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                    Status = Shift_Summaries.shiftDetails_List[indexValue].status,
                    IsFacility = Shift_Summaries.shiftDetails_List[indexValue].isFacility,
                    EndTime = Shift_Summaries.shiftDetails_List[indexValue].endTime,
                    CancelBy = Shift_Summaries.shiftDetails_List[indexValue].cancelBy,
                    FacilityShiftId = fac_shiftId,
                    ClockInOutMinuteLimit = (Shift_Summaries.shiftDetails_List[indexValue].strCheckInOutMinutes).ToString() ?? "",
                    DitanceInMiles = Shift_Summaries.shiftDetails_List[indexValue].readyToDriveDistance,
                    Notes = Shift_Summaries.shiftDetails_List[indexValue].notes,
                    GeoFenceRadius = Shift_Summaries.shiftDetails_List[indexValue].geoFenceRadiusForClockIn,
                    IsVitalReceive = Shift_Summaries.shiftDetails_List[indexValue].isVitalReceive ?? "",
                };
                // The appointment row is stored first, so the detail rows saved after it have a
                // parent appointment on the device.
                await dbOffline.AddNewAppointment(offlineAppointmentForm);
                if (isFacilityShift == false)
                {
                    // The progress bar moves only at fixed points: 1 when a regular sync starts,
                    // 10 when a facility client fetch starts, and 100 when everything is done.
                    circularProgressBar.Progress = 1;
                    await GetCarePlan();
                    await SaveAptCheckIn();
                    await CallCareTaskYesNo();
                    await CallServiceMedication();
                    await Get_Client_Fac_Activities();
                    // Contacts are keyed by the client uuid and the appointment id, in that order
                    // of arguments.
                    await GetMedicalContacts(Shift_Summaries.shiftDetails_List[indexValue].uuid, Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    await GetEmergencyContacts(Shift_Summaries.shiftDetails_List[indexValue].uuid, Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                }
                else
                {

                    await GetClientsList();
                }
                circularProgressBar.Progress = 100;
                await DisplayAlert(AppResources.alert_message, AppResources.alert_optionscreen_syncSuccess, AppResources.alert_ok);
                overlay.IsVisible = false;
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dictionary<string, object> { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Options_Screen" }, { "Function", "OnCallSyncOffline" } });
                overlay.IsVisible = false;
                await DisplayAlert(AppResources.alert_message, AppResources.alert_webServiceDown, AppResources.alert_ok);
            }



        }
        /// <summary>
        /// Downloads the clients of the facility shift and, for each one, stores the client row
        /// followed by that client's care data. All calls are awaited one after another, so a shift
        /// with n clients makes about 6n + 1 requests. A failure is logged and passed on, so the
        /// caller does not report success.
        /// </summary>
        public async Task GetClientsList()
        {
            try
            {
                circularProgressBar.Progress = 10;
                using (HttpClient CL = new HttpClient())
                {
                    JsonResponse_ClientModel LocalAppointments = new JsonResponse_ClientModel();
                    JObject driveIn_Json = new JObject();
                    // This request sends only the facility shift id. Unlike the activities
                    // request, it carries no jwtToken.
                    driveIn_Json.Add("facilityShiftId", fac_shiftId);
                    string formContent = driveIn_Json.ToString();
                    var content = new StringContent(formContent, Encoding.UTF8, "application/json");
                    HttpResponseMessage message = await CL.PostAsync(Constants.baseUrl + Constants.getAllFacilityClients, content);
                    // A non-success HTTP status throws here and is handled by the catch below. In
                    // that case nothing from this response is stored.
                    message.EnsureSuccessStatusCode();
                    string result = await message.Content.ReadAsStringAsync(); // await to get the response
                    LocalAppointments = JsonConvert.DeserializeObject<JsonResponse_ClientModel>(result);
                    // Rows are saved only when the response code is "102". Any other code,
                    // including one for an empty result, leaves the device data unchanged without
                    // raising an error.
                    if (LocalAppointments.ResponseCode.Equals("102"))
                    {
                        foreach (ShiftDetailsModel items in LocalAppointments.list)
                        {
                            AppointmentInfo_Fac_Clients addFacAppointmentInOffline = new AppointmentInfo_Fac_Clients();
                            // Every stored facility client starts as not clocked in, whatever the
                            // server reports.
                            addFacAppointmentInOffline.IsClockedIn = false;
                            addFacAppointmentInOffline.LoginUUID = items.loginUUID;
                            addFacAppointmentInOffline.Uuid = items.uuid;
                            addFacAppointmentInOffline.ClientLocation = items.clientLocation;
                            addFacAppointmentInOffline.Address = items.address;
                            addFacAppointmentInOffline.AgencyContactNo = items.agencyContactNo;
                            addFacAppointmentInOffline.AppointmentId = items.appointmentId;
                            addFacAppointmentInOffline.Latitude = items.latitude;
                            addFacAppointmentInOffline.Longitude = items.longitude;
                            addFacAppointmentInOffline.CaregiverUUID = items.caregiverUUID;
                            addFacAppointmentInOffline.CaregiverName = items.caregiverName;
                            addFacAppointmentInOffline.CaregiverImageUrl = items.caregiverImageUrl;
                            addFacAppointmentInOffline.CareClientName = items.careClientName;
                            addFacAppointmentInOffline.StartTime = items.startTime;
                            addFacAppointmentInOffline.FromDate = items.fromDate;
                            addFacAppointmentInOffline.ToDate = items.toDate;
                            addFacAppointmentInOffline.ImgUrl = items.imgUrl;
                            addFacAppointmentInOffline.EndTime = items.endTime;
                            // Each client row is tied to this screen's facility shift id, not to
                            // the id in the response item.
                            addFacAppointmentInOffline.FacilityShiftId = fac_shiftId;
                            addFacAppointmentInOffline.TotalTask = items.totalTask;
                            addFacAppointmentInOffline.CompleteTask = items.completeTask;
                            addFacAppointmentInOffline.IsAttend = items.isAttend;
                            addFacAppointmentInOffline.AbsentReasons = items.isAttendReason;
                            addFacAppointmentInOffline.IsVitalRecieve = items.isVitalReceive;
                            await dbOffline.AddFacilityClients(addFacAppointmentInOffline);
                            await GetCarePlan(items.appointmentId, items.uuid);
                            await Get_Client_Fac_Activities(items.appointmentId, items.caregiverUUID);
                            // The check-in is saved with the facility shift id from the response
                            // item, not with this screen's fac_shiftId.
                            await SaveAptCheckIn(items.appointmentId, items.facilityShiftId);
                            await CallServiceMedication(items.appointmentId, items.uuid);
                            await GetMedicalContacts(items.uuid, items.appointmentId);
                            await GetEmergencyContacts(items.uuid, items.appointmentId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dictionary<string, object> { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "HomeCare_Form" }, });
                throw;
            }
        }







        /// <summary>
        /// Stores the daily activities of the current regular shift. Any failure, including a
        /// non-success status, is swallowed without logging, and the sync carries on.
        /// </summary>
        public async Task Get_Client_Fac_Activities()
        {
            try
            {
                
                using (HttpClient CL = new HttpClient())
                {
                    JObject getFacActivities = new JObject();
                    getFacActivities.Add("jwtToken", CareWorker.Utils.Settings.SessionId);
                    getFacActivities.Add("caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID);
                    getFacActivities.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    var content = new StringContent(getFacActivities.ToString(), Encoding.UTF8, "application/json");
                    HttpResponseMessage message = await CL.PostAsync(Constants.baseUrl + Constants.getClient_FacActivities, content);
                    message.EnsureSuccessStatusCode();
                    string result = await message.Content.ReadAsStringAsync();
                    Json_Get_Activities_Response parsedObj = JsonConvert.DeserializeObject<Json_Get_Activities_Response>(result);
                    // Only a "102" response writes rows. Any other code stores nothing.
                    if (parsedObj.responseCode.Equals("102"))
                    {
                        foreach (Json_Fac_ActivityList items in parsedObj.dataList)
                        {
                            // The shift-wide dailyNotes value is copied onto every activity row.
                            // For example, 5 activities produce 5 rows that all hold the same
                            // notes.
                            Fac_DailyActivities_Shift_Table offlineAddFACA = new Fac_DailyActivities_Shift_Table()
                            {
                                DailyNotes = parsedObj.dailyNotes,
                                DailyActivity = items.DailyActivity,
                                DailyActivityId = items.Id,
                                Answer = items.answer,
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                CaregiverUUID = Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID
                            };
                            await dbOffline.Add_Fac_Shift_DA(offlineAddFACA);
                        }
                    }
                }

            }
            catch (Exception)
            {
            }

        }



    }


}
