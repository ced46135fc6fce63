/*
 * Works out which shift actions the options page offers by asking the server, or the local
 * database, whether the caregiver is already checked in for the selected shift. Every method reads
 * the shift chosen by the static indexValue from Shift_Summaries.shiftDetails_List. The two
 * network methods post form fields and parse the reply as JsonResponseGetClockStatus. On response
 * code "102" with no check-out time, they grey out clock-in, enable clock-out and details, and
 * save a CheckedIn row through dbOffline. GetCheckedInStatus replays those saved rows to rebuild
 * the same button state without the network, and exceptions are sent to Segment analytics rather
 * than shown to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using Xamarin.Forms.Xaml;
using Plugin.Settings;
using CareWorker.Data;
using System.Net.Http;
using CareWorker.LocalDB.Tables;
using Xamarin.Essentials;
using Segment;
using Segment.Model;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using CareWorker.Resources;
using System.Net.Http.Headers;

namespace CareWorker.Views.Home.Views_Shifts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Options_Screen : ContentPage
    {
        /// <summary>
        /// Holds only an idToken string read from a JSON reply.
        /// </summary>
        public class GetAuthenticatedToken       { public string idToken { get; set; } }
        /// <summary>
        /// These four nested types mirror a JSON reply nested as rows, then elements, then a
        /// duration with a text form and an integer value. The top level and each element also
        /// carry their own status string.
        /// </summary>
        public class GoogleETA_Custom            { public GoogleDirectionsRows_Custom[] rows { get; set; } public string status { get; set; } }
        public class GoogleDirectionsRows_Custom { public GoogleDirectionsElements_Custom[] elements { get; set; } }
        public class GoogleDirectionsElements_Custom { public GoogleDirectionsDurations_Custom duration { get; set; } public string status { get; set; } }
        public class GoogleDirectionsDurations_Custom { public string text { get; set; }public int value { get; set; } }

        /// <summary>
        /// Shape of a reply with a response code and message, an array of Json_GetCarePlan entries
        /// and a notes string. If the array is missing from the JSON, it deserializes as null.
        /// </summary>
        public class JsonResponseGet
        {
            public string responseCode { get; set; }
            public string responseMessage { get; set; }
            public Json_GetCarePlan[] servicesListBOList { get; set; }
            public string notes { get; set; }
        }

        /// <summary>
        /// These static fields are shared by every Options_Screen instance and outlive the page, so
        /// a value set for one shift stays until something overwrites it.
        /// </summary>
        public static int valueOfBgTask = 0;
        public static bool flagOfflineSync = false;
        /// <summary>
        /// Selects the entry in Shift_Summaries.shiftDetails_List that every method here reads. An
        /// index outside the list throws, and the method's catch block handles it.
        /// </summary>
        public static int indexValue = 0;
        public static bool flagReadyToDrive = false;
        /// <summary>
        /// Sent as the facilityId form field by facillity_CheckInAndCheckOut, so it must be set
        /// before that call; otherwise the empty default is posted as is.
        /// </summary>
        public static string fac_shiftId = "";
        /// <summary>
        /// GetCheckedInStatus overwrites this with the id of each local row that has a check-in
        /// time, so the last such row wins.
        /// </summary>
        public static string strCheckedInId = "";

        public static bool isFacilityShift = false;

        /// <summary>
        /// Asks the server for the check-in state of the selected appointment and sets the
        /// clock-in, clock-out and shift-details controls to match. On an open check-in it also
        /// stores the result locally.
        /// </summary>
        private async Task txtCheck_ClockIn_And_ClockOut()
        {
            try
            {
                // The overlay covers the page during the request and is hidden again on both the
                // success path and in the catch block.
                overlay.IsVisible = true;

                using (var client = new HttpClient()) {

                    var httpContent = new FormUrlEncodedContent(new[] {
                    new KeyValuePair<string, string>("employeeId", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                    new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                    new KeyValuePair<string, string>("clientLocationId", Shift_Summaries.shiftDetails_List[indexValue].clientLocation),
                    new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                 });

                    // EnsureSuccessStatusCode throws on any non-2xx status, so a failed call goes
                    // straight to the catch and leaves every control as it was.
                    var responseMsg = await client.PostAsync(Constants.baseUrl+Constants.checkCheckedIn, httpContent);
                    responseMsg.EnsureSuccessStatusCode();
                    var getCheck = await responseMsg.Content.ReadAsStringAsync();

                    // If the body is empty or has an unexpected shape, CheckInTime or its
                    // ResponseCode can be null. The Equals call then throws, which also ends in
                    // the catch.
                    JsonResponseGetClockStatus CheckInTime = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(getCheck);

                    // Only response code "102" leads to the checked-in branches; any other code
                    // falls to the else, which disables clock-out and details.
                    if (CheckInTime.ResponseCode.Equals("102"))
                    {
                        // With no checkOutTime in the reply, clock-out and details become usable
                        // and clock-in is taken away.
                        if (CheckInTime.checkOutTime == null)
                        {
                            shiftBtn.Source = "shiftdetails_enabled.png";
                            details_Label.TextColor = Color.FromHex("#393f4d");
                            details_Frame.BorderColor = Color.FromHex("#393f4d");

                            clockOut_Btn.Source = "clockout_enabled.png";
                            clockOut_Frame.BorderColor = Color.FromHex("#393f4d");
                            clockOut_Label.TextColor = Color.FromHex("#393f4d");
                            clockOut_Frame.IsEnabled = true;
                            details_Frame.IsEnabled = true;

                            // Removing the tap recognizer, not just greying the frame, is what
                            // stops clock-in from reacting to taps. Removing it when it is already
                            // gone does nothing.
                            clockin_frame.GestureRecognizers.Remove(clockin_Tap);
                            clockin_frame.BorderColor = Color.LightGray;
                            clockin_Img.Source = "clockin_disabled.png";
                            clockin_Lbl.TextColor = Color.LightGray;

                            // The row is keyed by the appointment id from the shift list, not from
                            // the reply, so GetCheckedInStatus can later find it by that id
                            // without the network.
                            CheckedIn objChekIn = new CheckedIn
                            {
                                CheckOutTime = CheckInTime.checkOutTime,
                                CheckInTime = CheckInTime.checkInTime,
                                CheckinId = CheckInTime.checkInId,
                                IsResponseCode = CheckInTime.ResponseCode,
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId
                            };
                            // Insert into the local Service DB
                            await dbOffline.AddCheckedIn(objChekIn);
                        }
                        else
                        {
                            // When the reply carries a check-out time, only the shift-details
                            // image and colours are greyed here. Clock-in, clock-out and the
                            // IsEnabled flags are left as they were.
                            shiftBtn.Source = "shiftdetailsdisabled.png";
                            details_Label.TextColor = Color.LightGray;
                            details_Frame.BorderColor = Color.LightGray;
                        }
                    }
                    else
                    {
                        // Both the look and IsEnabled of clock-out and details are switched off
                        // here. Clock-in is not touched, so its tap recognizer stays in place.
                        clockOut_Btn.Source = "clockout_disabled.png";
                        clockOut_Frame.BorderColor = Color.LightGray;
                        clockOut_Label.TextColor = Color.LightGray;
                        clockOut_Frame.IsEnabled = false;

                        shiftBtn.Source = "shiftdetailsdisabled.png";
                        details_Label.TextColor = Color.LightGray;
                        details_Frame.BorderColor = Color.LightGray;
                        details_Frame.IsEnabled = false;
                    }
                }
                overlay.IsVisible = false;
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                // Failures are sent to analytics under the employee UUID. The controls themselves
                // are not updated.
                Dictionary<string, object> trcak_Exception = new Dictionary<string, object>();
                // The keys end with a space, so analytics queries must match them exactly,
                // including that space.
                trcak_Exception.Add("Exception ", ex.StackTrace);
                trcak_Exception.Add("Exception Message ", ex.Message);
                trcak_Exception.Add("Exception Class ", "Options_Screen");
                Client client = Analytics.Client;
                client.Track(Settings.EmployeUUID, "Exception", trcak_Exception);
            }
        }

        /// <summary>
        /// Same flow as the appointment check above, but it posts fac_shiftId as facilityId to
        /// Constants.checkFacilityCheckedIn instead of sending an appointment id.
        /// </summary>
        private async Task facillity_CheckInAndCheckOut()
        {
            try
            {
                overlay.IsVisible = true;

                using (var client = new HttpClient())
                {
                    var httpContent = new FormUrlEncodedContent(new[] {
                    new KeyValuePair<string, string>("employeeId", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                    new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                    new KeyValuePair<string, string>("clientLocationId", Shift_Summaries.shiftDetails_List[indexValue].clientLocation),
                    new KeyValuePair<string, string>("facilityId", fac_shiftId),
                 });

                    var responseMsg = await client.PostAsync(Constants.baseUrl + Constants.checkFacilityCheckedIn, httpContent);
                    responseMsg.EnsureSuccessStatusCode();
                    var getCheck = await responseMsg.Content.ReadAsStringAsync();

                    JsonResponseGetClockStatus CheckInTime = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(getCheck);

                    // Unlike the appointment version, a "102" reply that already has a
                    // checkOutTime changes nothing on the page.
                    if (CheckInTime.ResponseCode.Equals("102"))
                    {
                        if (CheckInTime.checkOutTime == null)
                        {
                            // For a facility shift, the details button shows the client-list image
                            // and is relabelled with the localized facility-details text.
                            shiftBtn.Source = "clientlists_enabled.png";
                            details_Label.Text = AppResources.optionscreen_facilitydetails;
                            details_Label.TextColor = Color.FromHex("#393f4d");

                            clockin_frame.GestureRecognizers.Remove(clockin_Tap);
                            clockin_frame.BorderColor = Color.LightGray;
                            clockin_Img.Source = "clockin_disabled.png";
                            clockin_Lbl.TextColor = Color.LightGray;

                            clockOut_Btn.Source = "clockout_enabled.png";
                            clockOut_Frame.BorderColor = Color.FromHex("#393f4d");
                            clockOut_Label.TextColor = Color.FromHex("#393f4d");
                            clockOut_Frame.IsEnabled = true;
                            details_Frame.IsEnabled = true;

                            // The saved row still takes its AppointmentId from the selected shift
                            // entry, so facility check-ins are filed under that appointment id as
                            // well.
                            CheckedIn objChekIn = new CheckedIn
                            {
                                CheckOutTime = CheckInTime.checkOutTime,
                                CheckInTime = CheckInTime.checkInTime,
                                CheckinId = CheckInTime.checkInId,
                                IsResponseCode = CheckInTime.ResponseCode,
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId
                            };
                            // Insert into the local Service DB
                            await dbOffline.AddCheckedIn(objChekIn);
                        }
                    }
                    else
                    {
                        // A code other than "102" disables clock-out and details in both look and
                        // IsEnabled, while clock-in keeps its tap recognizer.
                        clockOut_Btn.Source = "clockout_disabled.png";
                        clockOut_Frame.BorderColor = Color.LightGray;
                        clockOut_Label.TextColor = Color.LightGray;
                        clockOut_Frame.IsEnabled = false;

                        shiftBtn.Source = "shiftdetailsdisabled.png";
                        details_Label.TextColor = Color.LightGray;
                        details_Frame.BorderColor = Color.LightGray;
                        details_Frame.IsEnabled = false;
                    }
                }
                overlay.IsVisible = false;
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                Dictionary<string, object> trcak_Exception = new Dictionary<string, object>();
                trcak_Exception.Add("Exception ", ex.StackTrace);
                trcak_Exception.Add("Exception Message ", ex.Message);
                trcak_Exception.Add("Exception Class ", "Options_Screen");
                Client client = Analytics.Client;
                client.Track(Settings.EmployeUUID, "Exception", trcak_Exception);
            }
        }


        /// <summary>
        /// Rebuilds the button state from CheckedIn rows that the two network methods saved,
        /// without calling the server. Rows are fetched by the selected shift's appointment id and
        /// applied in the order returned. Each row overwrites the previous row's effect on the
        /// controls, so the last row decides the final state; with no rows, nothing changes.
        /// </summary>
        private async Task GetCheckedInStatus()
        {
            try
            {
                var result = await dbOffline.GetCheckedIn(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                var AlldbCheck = result.ToList();
                int count = AlldbCheck.Count;
                string getRes = "102";
                // Errors raised while updating the controls are swallowed by the inner catch and
                // not reported. Only failures in the database read or the shift lookup reach
                // analytics.
                try
                {
                    if (getRes.Equals("102"))
                    {
                        foreach (CheckedIn objChekIn in AlldbCheck)
                        {
                            // A row with a non-blank CheckInTime counts as checked in. A null,
                            // empty or whitespace value sends the row to the else branch, which
                            // disables clock-out and details.
                            if (!string.IsNullOrWhiteSpace(objChekIn.CheckInTime))
                            {
                                clockin_frame.GestureRecognizers.Remove(clockin_Tap);
                                clockin_frame.BorderColor = Color.LightGray;
                                clockin_Img.Source = "clockin_disabled.png";
                                clockin_Lbl.TextColor = Color.LightGray;

                                clockOut_Btn.Source = "clockout_enabled.png";
                                clockOut_Frame.BorderColor = Color.FromHex("#393f4d");
                                clockOut_Label.TextColor = Color.FromHex("#393f4d");
                                clockOut_Frame.IsEnabled = true;
                                details_Frame.IsEnabled = true;

                                strCheckedInId = objChekIn.CheckinId;

                                // When the saved row has no check-out time, shift details are lit
                                // and the ClickReadyDrive recognizer is removed, so the drive
                                // frame stops responding to taps.
                                if (objChekIn.CheckOutTime == null)
                                {
                                    shiftBtn.Source = "shiftdetails_enabled.png";
                                    details_Label.TextColor = Color.FromHex("#393f4d");

                                    drive_frame.GestureRecognizers.Remove(ClickReadyDrive);
                                    drive_frame.BorderColor = Color.LightGray;
                                    drive_Label.TextColor = Color.LightGray;

                                }
                            }
                            else
                            {
                                // Reached for a row without a check-in time; clock-in is left
                                // untouched here, so it stays tappable unless an earlier row
                                // removed its recognizer.
                                clockOut_Btn.Source = "clockout_disabled.png";
                                clockOut_Frame.BorderColor = Color.LightGray;
                                clockOut_Label.TextColor = Color.LightGray;
                                clockOut_Frame.IsEnabled = false;

                                shiftBtn.Source = "shiftdetailsdisabled.png";
                                details_Label.TextColor = Color.LightGray;
                                details_Frame.BorderColor = Color.LightGray;
                                details_Frame.IsEnabled = false;
                            }
                        }
                    }
                }
                catch (Exception ex) { }
            }
            catch (Exception ex)
            {
                Dictionary<string, object> trcak_Exception = new Dictionary<string, object>();
                trcak_Exception.Add("Exception ", ex.StackTrace);
                trcak_Exception.Add("Exception Message ", ex.Message);
                // This report is tagged with the class label "HomeCare_Form", unlike the other two
                // methods in this file, which use "Options_Screen".
                trcak_Exception.Add("Exception Class ", "HomeCare_Form");
                Client client = Analytics.Client;
                client.Track(Settings.EmployeUUID, "Exception", trcak_Exception);
            }
        }
    }
}
