/*
 * Uploads the visit data stored offline for one appointment, or one facility shift, to the server.
 * Each public method reads its rows for aptId from dbOffline, turns them into a form-encoded or
 * JSON body, posts it to Constants.baseUrl plus an endpoint, and parses the JSON reply. The
 * boolean flag switches the endpoint and, where it is used, sends the id under facilityId instead
 * of appointmentId. The methods share the page's circularProgressBar, and selectedTask also hides
 * indicatorLayout. Exceptions are caught inside the methods and reported through Segment's
 * Analytics.Client.Track, so callers awaiting them never see a failure.
 */
using CareWorker.Data;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Segment;
using Syncfusion.XForms.ProgressBar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static CareWorker.Models.ResponseJSON.JsonResponseGetClockStatus;

namespace CareWorker.Views.Home
{
    public partial class Shift_Summaries : ContentPage
    {
        /// <summary>
        /// Sends one request per stored signature row. The client signature, voice recording and
        /// caregiver signature are each resolved through IFileStore into a name that is appended to
        /// Constants.blobImgURI. Placeholder strings are sent when the client-side items are
        /// missing.
        /// </summary>
        public async Task Call_SaveSignatures(string aptId, bool flagFacility)
        {
            try
            {
                // The rows are turned into a list so that Count and foreach work on one snapshot
                // of the query result.
                var currentPageData = await dbOffline.GetSignatureData(aptId);
                List<Signature_Table> signatureData = currentPageData.ToList();

                // With no rows for aptId, nothing is posted and the progress bar is left
                // unchanged.
                if (signatureData.Count > 0)
                {
                    foreach (var item in signatureData)
                    {
                        string clientsSign = "";
                        string signatureImageCaregiver = "";


                        // Empty or whitespace-only names count as missing, so the literal "No
                        // Sign" is sent and the key is never left out of the form.
                        if (!string.IsNullOrWhiteSpace(item.ClientSignature))
                        {
                            // The blob URI and the returned value are joined with no separator
                            // added here, so any path separator has to come from one side or the
                            // other.
                            clientsSign = Constants.blobImgURI + await DependencyService.Get<Interfaces.IFileStore>().Get_SavedFileStream(item.ClientSignature);
                        }
                        else
                        {
                            clientsSign = "No Sign";
                        }
                        string voiceUrl = "";
                        if (!string.IsNullOrWhiteSpace(item.VoiceUrl))
                        {
                            // The voice file goes through Get_VoiceFileStream rather than
                            // Get_SavedFileStream, and "No Voice Url" stands in when it is absent.
                            voiceUrl = Constants.blobImgURI + await DependencyService.Get<Interfaces.IFileStore>().Get_VoiceFileStream(item.VoiceUrl);
                        }
                        else
                        {
                            voiceUrl = "No Voice Url";
                        }
                        // Unlike the two client items, the caregiver signature is resolved without
                        // a whitespace check.
                        signatureImageCaregiver = Constants.blobImgURI + await DependencyService.Get<Interfaces.IFileStore>().Get_SavedFileStream(item.CaregiverSignature);

                        // This is set before every row's request, so with several rows the bar
                        // moves between 85 and 90 once per row.
                        circularProgressBar.Progress = 85;
                        // A new HttpClient is created for each row and disposed when the using
                        // block ends.
                        using (var client = new HttpClient())
                        {
                            string content;
                            // The miles value is always sent as an empty string; the key is kept
                            // in the appointment form.
                            var values = new Dictionary<string, string>
                            {
                                { "sessionId", Settings.SessionId },
                                { "appointmentId", item.AppointmentID},
                                { "caregiverUUID", item.CGUUID },
                                { "signatureUrl", signatureImageCaregiver },
                                { "miles",$"" },
                                { "clientSignatureUrl", clientsSign},
                                { "clientAudioSignatureUrl", voiceUrl}
                            };

                            string url = Constants.appointmentMiles;

                            var content_type = new FormUrlEncodedContent(values);
                            // For a facility, the appointment form built above is replaced by one
                            // that keys the id as facilityId and has no miles entry.
                            if (flagFacility)
                            {
                                url = Constants.saveFacilitySignature;

                                var values1 = new Dictionary<string, string>
                            {
                                { "sessionId", Settings.SessionId },
                                { "facilityId", item.AppointmentID},
                                { "caregiverUUID", item.CGUUID },
                                { "signatureUrl", signatureImageCaregiver },
                                { "clientSignatureUrl", clientsSign},
                                { "clientAudioSignatureUrl", voiceUrl}
                            };
                                content_type = new FormUrlEncodedContent(values1);
                            }

                            // The endpoint is the chosen relative path appended to
                            // Constants.baseUrl.
                            var response = await client.PostAsync(Constants.baseUrl + url, content_type);

                            // A non-2xx status throws HttpRequestException, which jumps to the
                            // outer catch and skips every remaining signature row.
                            response.EnsureSuccessStatusCode();
                            content = await response.Content.ReadAsStringAsync();
                            // Only ResponseCode is read from the parsed reply. A null code would
                            // make the Equals call below throw, which also ends in the outer
                            // catch.
                            var responseJson = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(content);
                            var responseCode = responseJson.ResponseCode;
                            // This runs only after a successful reply has been parsed.
                            circularProgressBar.Progress = 90;
                            if (responseCode.Equals("102"))
                            {
                            }
                            else if (responseCode.Equals("104"))
                            {
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // The stack trace and message are tracked under the employee's UUID. The exception
                // is not rethrown, so the returned task still completes normally.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                        {
                            { "Exception ", ex.StackTrace },
                            { "Exception Message ", ex.Message },
                            { "Exception Class ", "Date_Shifts" },
                        });
            }

        }
        /// <summary>
        /// Posts the miles, expenses, comments, work-safe flag and reason for each stored row, but
        /// only while Connectivity reports internet access. Each row has its own try block, so a
        /// failed row does not stop the later ones.
        /// </summary>
        public async Task Call_SaveMilesExpenses(string aptId, bool flagFacility)
        {
            try
            {
                // Rows come from the offline store for aptId and are listed once before the loop.
                var currentPageData = await dbOffline.GetMilesExpenses(aptId);
                List<OtherComments_Table> OtherCommentsList = currentPageData.ToList();

                if (OtherCommentsList.Count > 0)
                {
                    // These four are declared outside the loop and are overwritten for each row.
                    // reason is declared inside the loop instead.
                    string appointmentMiles = "";
                    string comments = "";
                    string expenses = "";
                    string workSafe = "";
                    foreach (var item in OtherCommentsList)
                    {

                        try
                        {

                            // Each property read sits in its own try; if a read throws, the field
                            // becomes "". A property that merely returns null is stored as null
                            // here.
                            try
                            {
                                appointmentMiles = item.Miles;
                            }
                            catch (Exception)
                            {
                                appointmentMiles = "";
                            }
                            try
                            {
                                comments = item.Comments;
                            }
                            catch (Exception)
                            {
                                comments = "";
                            }
                            try
                            {
                                expenses = item.Expenses;
                            }
                            catch (Exception)
                            {
                                expenses = "";
                            }
                            try
                            {
                                workSafe = item.WorkSafe;
                            }
                            catch (Exception)
                            {
                                workSafe = "";
                            }
                            var reason = "";
                            try
                            {
                                reason = item.Reason;
                            }
                            catch (Exception)
                            {
                                reason = "";
                            }
                            // Network access is checked once per row. When offline, the row is
                            // skipped with no request and no retry in this method.
                            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                            {
                                using (var client = new HttpClient())
                                {
                                    string content;
                                    // Interpolating each value turns a null into "". For example,
                                    // a row whose Miles is null posts miles as an empty string.
                                    // The session goes under the key jwtToken here, not sessionId.
                                    var values = new Dictionary<string, string>
                           {
                               { "jwtToken", Settings.SessionId },
                               { "appointmentId", item.AppointmentId},
                               { "expenses", $"{expenses}"},
                               { "comments", $"{comments}" },
                               { "workSafe", $"{workSafe}" },
                               { "miles", $"{appointmentMiles}" },
                               { "reason", $"{reason}" }
                           };

                                    string url = Constants.AddOtherTasks;

                                    var content_type = new FormUrlEncodedContent(values);
                                    // For a facility the endpoint changes to
                                    // addFacilityMilesExpenses and the id is sent as facilityId.
                                    // All other keys are the same.
                                    if (flagFacility)
                                    {
                                        url = Constants.addFacilityMilesExpenses;

                                        var values1 = new Dictionary<string, string>
                                {
                                    { "jwtToken", Settings.SessionId },
                                    { "facilityId", item.AppointmentId},
                                    { "expenses", $"{expenses}"},
                                    { "comments", $"{comments}" },
                                    { "workSafe", $"{workSafe}" },
                                    { "miles", $"{appointmentMiles}" },
                                  { "reason", $"{reason}" }
                                };

                                        content_type = new FormUrlEncodedContent(values1);
                                    }

                                    // The request goes to baseUrl plus the chosen path, with the
                                    // form body picked above.
                                    var response = await client.PostAsync(Constants.baseUrl + url, content_type);

                                    // A non-success status throws into the per-row catch, so the
                                    // loop moves on to the next row without reporting the failure.
                                    response.EnsureSuccessStatusCode();
                                    content = await response.Content.ReadAsStringAsync();
                                    var responseJson = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(content);
                                    var responseCode = responseJson.ResponseCode;

                                    // The bar is set to 80 only after a reply has been read and
                                    // parsed, once per successful row.
                                    circularProgressBar.Progress = 80;
                                }
                            }
                        }
                        catch (Exception)
                        {


                        }


                    }
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the per-row try reach this catch, such as an exception
                // from the database read or ToList.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                        {
                            { "Exception ", ex.StackTrace },
                            { "Exception Message ", ex.Message },
                            { "Exception Class ", "Date_Shifts" },
                        });
            }

        }
        /// <summary>
        /// Posts the clock-in record for the visit. Only the first ClockInTable row is used; any
        /// further rows are ignored. Its sessionId comes from the stored row rather than from
        /// Settings.
        /// </summary>
        public async Task CallServiceClockInDone(string aptId, bool flagFacility)
        {
            try
            {
                // Clock-in rows for aptId are read from the offline store and listed.
                var currentPageData = await dbOffline.GetClockins(aptId);
                List<ClockInTable> clockinDetails = currentPageData.ToList();
                // With no stored clock-in, no request is made.
                if (clockinDetails.Count > 0)
                {
                    using (var client = new HttpClient())
                    {
                        string content;
                        // Every value comes from the first row. careClientUUID is sent only in
                        // this appointment form.
                        var values = new Dictionary<string, string>
                        {
                            { "inLatitude", clockinDetails[0].InLatitude},
                            { "inLongitude", clockinDetails[0].InLongitude },
                            { "sessionId", clockinDetails[0].SessionId },
                            { "patientId", clockinDetails[0].PatientId },
                            { "clientLocationId", clockinDetails[0].ClientLocationId },
                            { "checkInTime", clockinDetails[0].CheckInTime },
                            { "appointmentId", clockinDetails[0].AppointmentId },
                            { "careClientUUID", clockinDetails[0].CareClientUUID },
                            { "checkedBy", clockinDetails[0].CheckedBy },
                            { "agencyUUID", clockinDetails[0].AgencyUUID },
                            { "clockInOverRule", clockinDetails[0].ClockInOverRule }
                        };
                        string url = Constants.checkInCompleted;
                        var content_type = new FormUrlEncodedContent(values);
                        // The facility form swaps appointmentId for facilityId, drops
                        // careClientUUID and posts to checkInFacilityCompleted.
                        if (flagFacility)
                        {
                            var values1 = new Dictionary<string, string>
                            {
                                { "inLatitude", clockinDetails[0].InLatitude},
                                { "inLongitude", clockinDetails[0].InLongitude },
                                { "sessionId", clockinDetails[0].SessionId },
                                { "patientId", clockinDetails[0].PatientId },
                                { "clientLocationId", clockinDetails[0].ClientLocationId },
                                { "checkInTime", clockinDetails[0].CheckInTime },
                                { "facilityId", clockinDetails[0].AppointmentId },
                                { "checkedBy", clockinDetails[0].CheckedBy },
                                { "agencyUUID", clockinDetails[0].AgencyUUID },
                                { "clockInOverRule", clockinDetails[0].ClockInOverRule }
                            };
                            url = Constants.checkInFacilityCompleted;
                            content_type = new FormUrlEncodedContent(values1);
                        }
                        // Errors from the post, the status check or parsing are caught here and
                        // are not sent to analytics, unlike errors from the database read.
                        try
                        {
                            var response = await client.PostAsync(Constants.baseUrl + url, content_type);

                            response.EnsureSuccessStatusCode();
                            content = await response.Content.ReadAsStringAsync();
                            // The bar is set to 9 after the body is read, before it is parsed.
                            circularProgressBar.Progress = 9;
                            var responseJson = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(content);
                            var responseCode = responseJson.ResponseCode;

                        }
                        catch (Exception)
                        {


                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This handler catches failures from reading the offline store and from building
                // the request.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                        {
                            { "Exception ", ex.StackTrace },
                            { "Exception Message ", ex.Message },
                            { "Exception Class ", "Date_Shifts" },
                        });
            }


        }
        /// <summary>
        /// Sends each stored task-selection row as a JSON ReqJson_TaskYesNo to addAllSelectedTask.
        /// Every successful reply is tracked as a "Response" analytics event.
        /// </summary>
        public async Task selectedTask(string aptId, bool isFacility)
        {
            try
            {
                // All yes/no task selections stored for aptId are loaded and listed.
                var currentPageData = await dbOffline.GetYesNoSelectedTasks(aptId);
                List<SelectedTask> listYesNoSelectedTask = currentPageData.ToList();
                if (listYesNoSelectedTask.Count > 0)
                {
                    for (int i = 0; i < listYesNoSelectedTask.Count; i++)
                    {
                        // A fresh request object is built for each row. activityList is the row's
                        // ListTaskYesNo, clientIdentifier is always empty, and the token comes
                        // from Settings.SessionId.
                        ReqJson_TaskYesNo reqjSON_Task = new ReqJson_TaskYesNo();
                        reqjSON_Task.activityList = listYesNoSelectedTask[i].ListTaskYesNo;
                        reqjSON_Task.appointmentId = listYesNoSelectedTask[i].AppointmentId;
                        reqjSON_Task.clientLocationId = listYesNoSelectedTask[i].ClientLocationId;
                        reqjSON_Task.employeeId = listYesNoSelectedTask[i].EmployeeId;
                        reqjSON_Task.clientIdentifier = "";
                        reqjSON_Task.clientId = listYesNoSelectedTask[i].ClientUUID;
                        reqjSON_Task.jwtToken = Settings.SessionId;
                        using (var client = new HttpClient())
                        {
                            // The object is serialized with Newtonsoft and sent as UTF-8 text with
                            // a JSON content type.
                            var contentType = "application/json";
                            var myContent = JsonConvert.SerializeObject(reqjSON_Task);
                            var response = await client.PostAsync(Constants.baseUrl + Constants.addAllSelectedTask, new StringContent(myContent, Encoding.UTF8, contentType));
                            // A non-success status is checked here rather than thrown, so that row
                            // is skipped quietly and the loop goes on. As a result, the
                            // EnsureSuccessStatusCode call below cannot throw.
                            if (response.IsSuccessStatusCode)
                            {
                                response.EnsureSuccessStatusCode();
                                string content = await response.Content.ReadAsStringAsync();
                                // This reply type exposes a lowercase responseCode and
                                // responseMessage, unlike the clock-status type used elsewhere.
                                var responseJson = JsonConvert.DeserializeObject<JsonResponseTask>(content);
                                var responseCode = responseJson.responseCode;
                                // The code, the message and the endpoint path are recorded for
                                // every successful reply.
                                Analytics.Client.Track(Settings.EmployeUUID, "Response", new Segment.Model.Properties()
                                        {
                                            { "Response Code ", $"{responseJson.responseCode}" },
                                            { "Response Message ", $"{responseJson.responseMessage}" },
                                            { "Response WS ", $"{ Constants.addAllSelectedTask}" },
                                        });

                                if (responseCode.Equals("102"))
                                {
                                }
                                // The indicator is hidden after each successful reply. If every
                                // request fails, it keeps its current visibility.
                                indicatorLayout.IsVisible = false;

                            }

                        }


                    }
                }

            }
            catch (Exception ex)
            {
                // Failures from the database read, from serialization or from a thrown network
                // error end the whole loop here.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                        {
                            { "Exception ", ex.StackTrace },
                            { "Exception Message ", ex.Message },
                            { "Exception Class ", "Date_Shifts" },
                        });
            }
        }
        /// <summary>
        /// Uploads up to six vitals: weight, blood pressure, glucose, respirations, pulse and
        /// temperature. For each, only the first stored row is sent, and only when its ActionType
        /// equals the expected string. All six post a JObject to addShiftVitals in that fixed order
        /// inside one try, so an exception in any step skips all later vitals.
        /// </summary>
        public async Task syncVitals(string aptId, bool isFacility)
        {
            try
            {
                // dataType is reused by each vital and holds that vital's ActionType, which is
                // sent back as actionType.
                string dataType = "";
                var currentPageData = await dbOffline.GetVitalsWeight(aptId);
                List<VitalsWeight_Table> weightList = currentPageData.ToList();
                // The later vitals take their appointmentId and token from the first weight row
                // when one exists, otherwise from aptId and Settings.SessionId. For example, with
                // no weight rows, blood pressure is posted with aptId and the current session.
                string vitalsAppointmentId = weightList.Count > 0 ? weightList[0].AppointmentId : aptId;
                string vitalsJwtToken = weightList.Count > 0 ? weightList[0].JwtToken : Settings.SessionId;
                // Count is checked first, so an empty list never reaches the index. A null
                // ActionType would throw and end the method in the catch.
                if (weightList.Count > 0 && weightList != null && weightList[0].ActionType.Equals("weight"))
                {


                    JObject jsonObj1 = new JObject();
                    dataType = weightList[0].ActionType;


                    using (var client = new HttpClient())
                    {
                        var contentType = "application/json";
                        // The weight body uses the weight row's own AppointmentId and JwtToken,
                        // which are the same values captured above.
                        jsonObj1.Add("weight", weightList[0].Weight);
                        jsonObj1.Add("appointmentId", weightList[0].AppointmentId);
                        jsonObj1.Add("jwtToken", weightList[0].JwtToken);
                        jsonObj1.Add("actionType", dataType);

                        var response = await client.PostAsync(Constants.baseUrl + Constants.addShiftVitals, new StringContent(jsonObj1.ToString(), Encoding.UTF8, contentType));

                        // A non-2xx status throws to the outer catch, so blood pressure and every
                        // later vital are not sent.
                        response.EnsureSuccessStatusCode();
                        string content = await response.Content.ReadAsStringAsync();
                        var responseJson = JsonConvert.DeserializeObject<Json_GeneralResponse>(content);
                        // The progress bar moves to 27 only for non-facility visits, and only
                        // after a successful weight upload.
                        if (!isFacility)
                        {
                            circularProgressBar.Progress = 27;
                        }

                        var responseCode = responseJson.ResponseCode;
                        if (responseCode.Equals("102"))
                        {
                        }

                    }
                }
                // Blood pressure is read independently of whether weight was found or sent.
                var currentPageData1 = await dbOffline.GetVitalsBP(aptId);
                List<VitalsBP_Table> vitalsBP = currentPageData1.ToList();
                if (vitalsBP.Count > 0 && vitalsBP != null && vitalsBP[0].ActionType.Equals("bloodpressure"))
                {
                    JObject jsonObj = new JObject();
                    dataType = vitalsBP[0].ActionType;


                    using (var client = new HttpClient())
                    {
                        var contentType = "application/json";

                        // Both readings go as separate properties on a fresh JObject, so the keys
                        // cannot clash with the earlier weight body.
                        jsonObj.Add("lowBloodPressure", vitalsBP[0].LowBloodPressure);
                        jsonObj.Add("highBloodPressure", vitalsBP[0].HighBloodPressure);
                        jsonObj.Add("appointmentId", vitalsAppointmentId);
                        jsonObj.Add("jwtToken", vitalsJwtToken);
                        jsonObj.Add("actionType", dataType);

                        var response = await client.PostAsync(Constants.baseUrl + Constants.addShiftVitals, new StringContent(jsonObj.ToString(), Encoding.UTF8, contentType));

                        response.EnsureSuccessStatusCode();

                        string content = await response.Content.ReadAsStringAsync();


                        var responseJson = JsonConvert.DeserializeObject<Json_GeneralResponse>(content);

                        var responseCode = responseJson.ResponseCode;
                        if (responseCode.Equals("102"))
                        {
                        }

                    }
                }

                // Glucose follows the same pattern and is sent only when the first row's
                // ActionType is "bloodglucose".
                var currentPageData2 = await dbOffline.GetVitalsGlucose(aptId);
                List<BloodGlucose_Table> vitalsGlucose = currentPageData2.ToList();
                if (vitalsGlucose.Count > 0 && vitalsGlucose != null && vitalsGlucose[0].ActionType.Equals("bloodglucose"))
                {
                    JObject jsonObj = new JObject();
                    dataType = vitalsGlucose[0].ActionType;


                    using (var client = new HttpClient())
                    {
                        var contentType = "application/json";

                        // Only the glucose value is taken from the row. The id and token come from
                        // the values captured at the start.
                        jsonObj.Add("bloodGlucose", vitalsGlucose[0].BloodGlucose);
                        jsonObj.Add("appointmentId", vitalsAppointmentId);
                        jsonObj.Add("jwtToken", vitalsJwtToken);
                        jsonObj.Add("actionType", dataType);

                        var response = await client.PostAsync(Constants.baseUrl + Constants.addShiftVitals, new StringContent(jsonObj.ToString(), Encoding.UTF8, contentType));

                        response.EnsureSuccessStatusCode();

                        string content = await response.Content.ReadAsStringAsync();


                        var responseJson = JsonConvert.DeserializeObject<Json_GeneralResponse>(content);

                        var responseCode = responseJson.ResponseCode;

                    }
                }
                // Respirations are sent only when the first stored row is tagged "respirations".
                var currentPageData3 = await dbOffline.GetVitalsRespiration(aptId);
                List<Respiration_Table> vitalsList3 = currentPageData3.ToList();
                if (vitalsList3.Count > 0 && vitalsList3 != null && vitalsList3[0].ActionType.Equals("respirations"))
                {
                    JObject jsonObj = new JObject();
                    dataType = vitalsList3[0].ActionType;


                    using (var client = new HttpClient())
                    {
                        var contentType = "application/json";

                        jsonObj.Add("respirations", vitalsList3[0].Respirations);
                        jsonObj.Add("appointmentId", vitalsAppointmentId);
                        jsonObj.Add("jwtToken", vitalsJwtToken);
                        jsonObj.Add("actionType", dataType);

                        var response = await client.PostAsync(Constants.baseUrl + Constants.addShiftVitals, new StringContent(jsonObj.ToString(), Encoding.UTF8, contentType));

                        response.EnsureSuccessStatusCode();

                        string content = await response.Content.ReadAsStringAsync();


                        var responseJson = JsonConvert.DeserializeObject<Json_GeneralResponse>(content);

                        var responseCode = responseJson.ResponseCode;

                    }
                }
                // Pulse follows the same rule, keyed on "pulse". Its properties are added in a
                // different order, which only affects the JSON text layout.
                var currentPageData4 = await dbOffline.GetVitalsPulse(aptId);
                List<Vitals_Table> vitalsList4 = currentPageData4.ToList();
                if (vitalsList4.Count > 0 && vitalsList4 != null && vitalsList4[0].ActionType.Equals("pulse"))
                {
                    JObject jsonObj = new JObject();
                    dataType = vitalsList4[0].ActionType;


                    using (var client = new HttpClient())
                    {
                        var contentType = "application/json";

                        jsonObj.Add("appointmentId", vitalsAppointmentId);
                        jsonObj.Add("jwtToken", vitalsJwtToken);
                        jsonObj.Add("actionType", dataType);
                        jsonObj.Add("pulse", vitalsList4[0].Pulse);

                        var response = await client.PostAsync(Constants.baseUrl + Constants.addShiftVitals, new StringContent(jsonObj.ToString(), Encoding.UTF8, contentType));

                        response.EnsureSuccessStatusCode();

                        string content = await response.Content.ReadAsStringAsync();


                        var responseJson = JsonConvert.DeserializeObject<Json_GeneralResponse>(content);

                        var responseCode = responseJson.ResponseCode;

                    }
                }
                // Temperature is the last vital. A failure in any earlier one means this block
                // never runs.
                var currentPageData5 = await dbOffline.GetVitalsTemp(aptId);
                List<Temperature_Table> vitalsTemp5 = currentPageData5.ToList();
                if (vitalsTemp5.Count > 0 && vitalsTemp5 != null && vitalsTemp5[0].ActionType.Equals("temperature"))
                {
                    JObject jsonObj = new JObject();
                    dataType = vitalsTemp5[0].ActionType;


                    using (var client = new HttpClient())
                    {
                        var contentType = "application/json";

                        jsonObj.Add("appointmentId", vitalsAppointmentId);
                        jsonObj.Add("jwtToken", vitalsJwtToken);
                        jsonObj.Add("actionType", dataType);
                        jsonObj.Add("temperature", vitalsTemp5[0].Temperature);

                        var response = await client.PostAsync(Constants.baseUrl + Constants.addShiftVitals, new StringContent(jsonObj.ToString(), Encoding.UTF8, contentType));

                        response.EnsureSuccessStatusCode();

                        string content = await response.Content.ReadAsStringAsync();


                        var responseJson = JsonConvert.DeserializeObject<Json_GeneralResponse>(content);

                        var responseCode = responseJson.ResponseCode;
                        if (responseCode.Equals("102"))
                        {
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception in the vitals sequence ends here. Vitals already posted stay sent,
                // and the rest are not retried by this method.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                        {
                            { "Exception ", ex.StackTrace },
                            { "Exception Message ", ex.Message },
                            { "Exception Class ", "Date_Shifts" },
                        });
            }


        }
    }
}
