/*
 * Sends the clock-out records stored in the offline database to the server for one appointment or
 * facility, and reports the result on this page. The method loads the stored records and awaits
 * Call_CheckInID with the first one. It then posts each record in turn while the device has
 * internet access, reading the member saveClockOut_Id as the check-in identifier. A "102" reply
 * ends the sync and moves the page off screen. Any exception, including a non-success HTTP status,
 * stops the whole run and is tracked in Segment analytics instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CareWorker.Data;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using FormsPinView;
using Segment;
using Newtonsoft.Json;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace CareWorker.Views.Home
{
    public partial class Shift_Summaries : ContentPage
	{
        /// <summary>
        /// When flagFacility is true, aptId is treated as a facility identifier: the facility
        /// endpoint is called and aptId is sent as facilityId.
        /// </summary>
        public async Task Call_ClockOut_CheckIn(string aptId, bool flagFacility)
        {
            try
            {
                var checkInData = await dbOffline.GetClockOutData(aptId);
                var checkIn = checkInData.ToList();
                // With no stored records, nothing is posted and no alert is shown, so the caller
                // gets no sign that nothing happened.
                if (checkIn.Count > 0)
                {
                    // Only the first record is passed here, and the call is awaited before any
                    // post, so saveClockOut_Id is read after it finishes.
                    await Call_CheckInID(checkIn[0], flagFacility);

                    foreach (var item in checkIn)
                    {
                        // Without internet, each record is skipped silently; with no connection at
                        // all, the loop ends with no post and no alert.
                        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        {
                            using (var client = new HttpClient())
                            {
                                // checkedBy is always sent as "yes", while clockOutOverRule is
                                // taken from the stored record.
                                var content = new FormUrlEncodedContent(new[]
                                {
                                    new KeyValuePair<string, string>("sessionId",Settings.SessionId),
                                    new KeyValuePair<string, string>("appointmentId", item.AppointmentId),
                                    new KeyValuePair<string, string>("checkInId", saveClockOut_Id),
                                    new KeyValuePair<string, string>("outLatitude", item.OutLatitude),
                                    new KeyValuePair<string, string>("outLongitude", item.OutLongitude),
                                    new KeyValuePair<string, string>("clientLocationId", item.ClientLocationId),
                                    new KeyValuePair<string, string>("checkOutTime", item.CheckOutTime),
                                    new KeyValuePair<string, string>("checkedBy", "yes"),
                                    new KeyValuePair<string, string>("agencyUUID", item.AgencyUUID),
                                    new KeyValuePair<string, string>("caregiverUUID", item.CaregiverUUID),
                                    new KeyValuePair<string, string>("clockOutOverRule", item.ClockOutOverRule),

                                });
                                var url = Constants.finalClockOut;
                                // The facility case replaces both the URL and the whole body: it
                                // drops appointmentId and checkInId and always sends
                                // clockOutOverRule as "yes".
                                if (flagFacility)
                                {
                                    url = Constants.finalFacilityClockOut;
                                    content = new FormUrlEncodedContent(new[]
                                    {
                                    new KeyValuePair<string, string>("sessionId",Settings.SessionId),
                                    new KeyValuePair<string, string>("facilityId", item.AppointmentId),
                                    new KeyValuePair<string, string>("outLatitude", item.OutLatitude),
                                    new KeyValuePair<string, string>("outLongitude", item.OutLongitude),
                                    new KeyValuePair<string, string>("clientLocationId", item.ClientLocationId),
                                    new KeyValuePair<string, string>("checkOutTime", item.CheckOutTime),
                                    new KeyValuePair<string, string>("checkedBy", "yes"),
                                    new KeyValuePair<string, string>("agencyUUID", item.AgencyUUID),
                                    new KeyValuePair<string, string>("caregiverUUID", item.CaregiverUUID),
                                    new KeyValuePair<string, string>("clockOutOverRule", "yes"),

                                });
                                }

                                var response = await client.PostAsync(Constants.baseUrl + url, content);

                                // A non-2xx status throws HttpRequestException, which jumps to the
                                // catch block, so any remaining records are not posted.
                                response.EnsureSuccessStatusCode();
                                var stringContent = await response.Content.ReadAsStringAsync();
                                // If the body deserializes to null or has no ResponseCode, the
                                // Equals call below throws NullReferenceException, which the catch
                                // block handles.
                                var jsonData = JsonConvert.DeserializeObject<Json_GeneralResponse>(stringContent);

                                var responseCode = jsonData.ResponseCode;

                                if (responseCode.Equals("102"))
                                {
                                    // The bar is set to full before the alert so the user sees it
                                    // complete while the alert is open.
                                    circularProgressBar.Progress = 100;
                                    await DisplayAlert(AppResources.alert_message, AppResources.alert_shiftsummaries_syncSuccess, AppResources.alert_ok);

                                    // When tabs are shown, the root page is rebuilt with today's
                                    // date in MM-dd-yyyy format. Otherwise this page is popped.
                                    // Either way, the page leaves the screen after the first
                                    // successful record, and the loop stops there.
                                    if (tab_layout.IsVisible)
                                    {
                                        Application.Current.MainPage = new NavigationPage(new Shift_Summaries(DateTime.Now.ToString("MM-dd-yyyy"), true)) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
                                    }
                                    else
                                    {
                                        await Navigation.PopAsync();
                                    }

                                    Analytics.Client.Track(Settings.EmployeUUID, "Data successfully synced", new Segment.Model.Properties { { "User Email", Settings.Email } });
                                    // The loop stops at the first "102" reply, so later records
                                    // from this call are not posted.
                                    break;
                                }
                                else if (responseCode.Equals("104"))
                                {
                                    // A "104" reply shows a failure alert and the loop moves to
                                    // the next record; any other code continues with no message.
                                    await DisplayAlert(AppResources.alert_message, "Clock out failed, please try again later.", AppResources.alert_ok);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is tracked but not rethrown, so the returned task completes
                // normally even when the sync fails.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Shift_Summarries" }, { "Exception Method ", "Call_SaveClockOutData" } });

            }

        }
    }
}
