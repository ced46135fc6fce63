/*
 * Uploads the shift records saved offline for an appointment to the server, one record type per
 * method. Each method reads rows from the local database object dbOffline and posts JSON or
 * form-encoded bodies to endpoints built from Constants.baseUrl. syncFacilityShifts drives the
 * rest: for each client appointment it calls them in a fixed order and advances the page's
 * circularProgressBar. Most methods send only the first stored row, while medication and feeding
 * records send every row. Failures are caught inside each method and are either reported to
 * Segment analytics under the employee id or dropped.
 */
using CareWorker.Data;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Segment;
using Segment.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CareWorker.Views.Home
{
   public partial class Shift_Summaries : ContentPage
   {
      /// <summary>
      /// Posts every stored medication record for aptId, one request per record. The loop sits
      /// inside the try, so the first failed post or non-success status ends the loop and the
      /// remaining records are not sent in this call; the exception goes to analytics instead.
      /// </summary>
      public async Task syncMedication(String aptId, bool isFacility)
      {
         try
         {
            var list_medication = (await dbOffline.GetMedications(aptId)).ToList();

            foreach (var medication in list_medication)
            {
               // A new HttpClient is created for each record and disposed by the using block when
               // that record's post finishes.
               using (var httpClient = new HttpClient())
               {
                  var applicationJson = "application/json";

                  var jsonObject = new JObject();
                  jsonObject.Add("appointmentId", medication.AppointmentId);
                  jsonObject.Add("medicationId", medication.MedicationId);
                  jsonObject.Add("TypeOfMedication", medication.TypeOfMedication);
                  jsonObject.Add("jwtToken", medication.JwtToken);
                  // The record's Status value is sent under the key medicineGivenTime, so the
                  // server receives it under that name.
                  jsonObject.Add("medicineGivenTime", medication.Status);

                  var request = await httpClient.PostAsync(Constants.baseUrl + Constants.addMedication, new StringContent(jsonObject.ToString(), Encoding.UTF8, applicationJson));
                  // EnsureSuccessStatusCode throws on a non-2xx response, which jumps to the catch
                  // below and skips the progress update.
                  request.EnsureSuccessStatusCode();
                  var json = await request.Content.ReadAsStringAsync();
                  var res1 = JsonConvert.DeserializeObject<Json_GeneralResponse>(json);

                  if (!isFacility)
                  {
                     // The bar is moved only for non-facility shifts. For facility shifts,
                     // syncFacilityShifts sets the bar itself from its per-client steps.
                     circularProgressBar.Progress = 36;
                  }

                  var responseCode = res1.ResponseCode;
               }
            }
         }
         catch (Exception ex)
         {
            // Reports the failure to Segment as an "Exception" event keyed by the employee id,
            // with stack trace, message and a fixed class label. The exception is not rethrown, so
            // the caller carries on.
            Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
               {
                  "Exception ",ex.StackTrace
               },
               {
                  "Exception Message ",ex.Message
               },
               {
                  "Exception Class ","Date_Shifts"
               }
            });
         }
      }

      /// <summary>
      /// Sends the first wellness row for aptId as five posts in sequence: water, meal, coffee, tea
      /// and juice, all over one HttpClient. Any failed post throws to the catch, so the posts
      /// after it are not sent.
      /// </summary>
      public async Task syncWellness(String aptId, bool isFacility)
      {
         try
         {
            var wellnessButton = await dbOffline.GetWellness(aptId);
            List<Wellness_Table> wellnessList = wellnessButton.ToList();

            // Rows after index 0 are not read.
            if (wellnessList.Count > 0)
            {
               using (var httpClient = new HttpClient())
               {

                  var applicationJson = "application/json";

                  var jsonObject = new JObject();
                  jsonObject.Add("appointmentId", wellnessList[0].AppointmentId);
                  jsonObject.Add("jwtToken", wellnessList[0].JwtToken);
                  jsonObject.Add("waterValue", wellnessList[0].WaterValue);

                  var request = await httpClient.PostAsync(Constants.baseUrl + Constants.addClockOutWater, new StringContent(jsonObject.ToString(), Encoding.UTF8, applicationJson));
                  request.EnsureSuccessStatusCode();
                  var json = await request.Content.ReadAsStringAsync();
                  var res1 = JsonConvert.DeserializeObject<Json_GeneralResponse>(json);

                  if (!isFacility)
                  {
                     // Set after the water post succeeds, before the other four posts run.
                     circularProgressBar.Progress = 45;
                  }

                  var responseCode = res1.ResponseCode;

                  var contentType = "application/json";
                  // The meal post builds its own object, so its body carries only appointmentId,
                  // jwtToken and meal.
                  var data = new JObject();
                  data.Add("appointmentId", wellnessList[0].AppointmentId);
                  data.Add("jwtToken", wellnessList[0].JwtToken);
                  data.Add("meal", wellnessList[0].Meal);

                  var request1 = await httpClient.PostAsync(Constants.baseUrl + Constants.addClockOutMeal, new StringContent(data.ToString(), Encoding.UTF8, contentType));
                  request1.EnsureSuccessStatusCode();
                  var json1 = await request1.Content.ReadAsStringAsync();
                  var jsonData = JsonConvert.DeserializeObject<Json_GeneralResponse>(json1);

                  var responseCode1 = res1.ResponseCode;

                  // jsonObject is reused and grows. The coffee body carries waterValue and
                  // coffeeValue, the tea body adds teaValue, and the juice body holds all four
                  // drink values. JObject.Add throws on a key that already exists, so the keys
                  // added across these steps must stay distinct.
                  jsonObject.Add("coffeeValue", wellnessList[0].Coffee);
                  var request2 = await httpClient.PostAsync(Constants.baseUrl + Constants.addClockOutCoffee, new StringContent(jsonObject.ToString(), Encoding.UTF8, contentType));
                  request2.EnsureSuccessStatusCode();
                  var json2 = await request1.Content.ReadAsStringAsync();
                  var jsonData2 = JsonConvert.DeserializeObject<Json_GeneralResponse>(json2);

                  jsonObject.Add("teaValue", wellnessList[0].Tea);
                  var request3 = await httpClient.PostAsync(Constants.baseUrl + Constants.addClockOutTea, new StringContent(jsonObject.ToString(), Encoding.UTF8, contentType));
                  request3.EnsureSuccessStatusCode();
                  var json3 = await request1.Content.ReadAsStringAsync();
                  var jsonData3 = JsonConvert.DeserializeObject<Json_GeneralResponse>(json3);

                  jsonObject.Add("juiceValue", wellnessList[0].Juice);
                  var request4 = await httpClient.PostAsync(Constants.baseUrl + Constants.addClockOutJuice, new StringContent(jsonObject.ToString(), Encoding.UTF8, contentType));
                  request4.EnsureSuccessStatusCode();
                  var json4 = await request1.Content.ReadAsStringAsync();
                  var jsonData4 = JsonConvert.DeserializeObject<Json_GeneralResponse>(json4);
               }
            }
         }
         catch (Exception ex)
         {
            Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
               {
                  "Exception ",ex.StackTrace
               },
               {
                  "Exception Message ",ex.Message
               },
               {
                  "Exception Class ","Date_Shifts"
               }
            });
         }
      }

      /// <summary>
      /// Posts the first stored pain row for aptId as form-encoded pairs: identifiers and token
      /// first, then one field per body area, with left and right sides as separate keys. Rows
      /// after the first are not sent.
      /// </summary>
      public async Task syncPain(String aptId, bool isFacility)
      {
         try
         {
            var list_pain = (await dbOffline.GetPain(aptId)).ToList();

            if (list_pain.Count > 0)
            {
               using (var httpClient = new HttpClient())
               {
                  // FormUrlEncodedContent writes each pair into the body as key=value, joined with
                  // ampersands.
                  var request = new FormUrlEncodedContent(new[]{
                        new KeyValuePair<string, string>("appointmentId", list_pain[0].AppointmentId),
                        new KeyValuePair<string, string>("patientId", list_pain[0].PatientId),
                        new KeyValuePair<string, string>("jwtToken", list_pain[0].JwtToken),
                        new KeyValuePair<string, string>("clientLocationId", list_pain[0].ClientLocationId),

                        new KeyValuePair<string, string>("shoulderL", list_pain[0].ShoulderL),
                        new KeyValuePair<string, string>("shoulderR", list_pain[0].ShoulderR),

                        new KeyValuePair<string, string>("elbowL", list_pain[0].ElbowL),
                        new KeyValuePair<string, string>("elbowR", list_pain[0].ElbowR),

                        new KeyValuePair<string, string>("chest", list_pain[0].Chest),

                        new KeyValuePair<string, string>("handL", list_pain[0].HandL),
                        new KeyValuePair<string, string>("handR", list_pain[0].HandR),

                        new KeyValuePair<string, string>("kneeL", list_pain[0].KneeL),
                        new KeyValuePair<string, string>("kneeR", list_pain[0].KneeR),

                        new KeyValuePair<string, string>("footL", list_pain[0].FootL),
                        new KeyValuePair<string, string>("footR", list_pain[0].FootR),

                        new KeyValuePair<string, string>("back", list_pain[0].Back),

                        new KeyValuePair<string, string>("hipL", list_pain[0].HipL),
                        new KeyValuePair<string, string>("hipR", list_pain[0].HipR)

                  });

                  var response = await httpClient.PostAsync(Constants.baseUrl + Constants.painAdd, request);
                  response.EnsureSuccessStatusCode();
                  var result = await response.Content.ReadAsStringAsync();

                  if (!isFacility)
                  {
                     // Set after the post succeeds but before the response is parsed, so a
                     // response that fails to parse still leaves the bar at 54.
                     circularProgressBar.Progress = 54;
                  }

                  var json = JsonConvert.DeserializeObject<Json_GeneralResponse>(result);
                  var responseCode = json.ResponseCode;
               }
            }
         }
         catch (Exception ex)
         {
            Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
               {
                  "Exception ",ex.StackTrace
               },
               {
                  "Exception Message ",ex.Message
               },
               {
                  "Exception Class ","Date_Shifts"
               }
            });
         }
      }

      private async Task Sync_FeedingData(String aptId, bool isFacility)
      {
         try
         {
            // As with medications, every feeding record for the appointment is posted, one
            // request per record. A failing record stops the loop, so records after it are not
            // sent in this run.
            var feedingRecords = (await dbOffline.Get_Clients_FeedingRecords(aptId)).ToList();
            if (feedingRecords != null && feedingRecords.Count > 0)
            {
               foreach (var fRecord in feedingRecords)
               {
                  using (var httpClient = new HttpClient())
                  {
                     // Each record's stored JsonString is sent as the body exactly as saved. No
                     // fields are added or changed here.
                     var request = await httpClient.PostAsync(Constants.baseUrl + Constants.addClientdFeedingData, new StringContent(fRecord.JsonString, Encoding.UTF8, "application/json"));
                     request.EnsureSuccessStatusCode();
                     var json = await request.Content.ReadAsStringAsync();
                     var repos = JsonConvert.DeserializeObject<Json_GeneralResponse>(json);
                  }
               }
            }
         }
         catch (Exception ex)
         {
            // Same analytics report as the other methods, but labelled "Feeding_Records".
            Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
               {
                  "Exception ",ex.StackTrace
               },
               {
                  "Exception Message ",ex.Message
               },
               {
                  "Exception Class ","Feeding_Records"
               }
            });
         }
      }

      /// <summary>
      /// Posts the first facility note for aptId. Unlike the other record uploads, the login id and
      /// jwt token come from the current Settings, not from the stored row.
      /// </summary>
      public async Task Sync_Fac_Clients_Notes(String aptId, bool isFacility)
      {
         try
         {
            var notes = await dbOffline.Get_Clients_Fac_Notes(aptId);
            if (notes.Count > 0)
            {
               using (var httpClient = new HttpClient())
               {
                  var applicationJson = "application/json";
                  var contentType1 = applicationJson;

                  var jsonObject = new JObject();
                  jsonObject.Add("appointmentID", notes[0].AppointmentID);
                  jsonObject.Add("loginUUID", Settings.EmployeUUID);
                  jsonObject.Add("jwtToken", Settings.SessionId);
                  jsonObject.Add("notes", notes[0].Notes);
                  jsonObject.Add("facilityShiftId", notes[0].FacilityShiftId);

                  // There is no EnsureSuccessStatusCode call here, so an error status does not
                  // throw. The body is read and parsed as Json_Fac_Notes_Response whatever the
                  // status, and only a network or parse error reaches the catch.
                  var request = await httpClient.PostAsync(Constants.baseUrl + Constants.addClientNotes_Fac, new StringContent(jsonObject.ToString(), Encoding.UTF8, contentType1));
                  var json = await request.Content.ReadAsStringAsync();
                  var obj = JsonConvert.DeserializeObject<Json_Fac_Notes_Response>(json);
               }
            }
         }
         catch (Exception ex)
         {
            Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
               {
                  "Exception ",ex.StackTrace
               },
               {
                  "Exception Message ",ex.Message
               },
               {
                  "Exception Class ","Date_Shifts"
               }
            });
         }
      }

      /// <summary>
      /// Posts the daily facility activities for aptId, but only when the device reports internet
      /// access; otherwise it returns without sending. Any exception is swallowed, with no
      /// analytics report.
      /// </summary>
      private async Task Save_Fac_Activities(String aptId, bool isFacility)
      {
         try
         {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
               using (var httpClient = new HttpClient())
               {
                  // The model is serialized with JsonConvert, so its property names become the
                  // JSON keys.
                  var data = new Json_Add_Activities_Model();
                  data.appointmentId = aptId;
                  data.jwtToken = Settings.SessionId;

                  var activityList = await dbOffline.Get_Fac_Shift_DA(aptId);
                  // If no activity rows exist, the request is still sent, carrying only
                  // appointmentId and jwtToken, with the list, notes and caregiver fields left at
                  // their defaults.
                  if (activityList.Count > 0)
                  {
                     var list = new List<Json_Fac_ActivityList>();
                     foreach (var activity in activityList)
                     {
                        // Activities whose answer is empty or whitespace are left out. Example:
                        // three rows answered "yes", "" and "no" give a two-entry list.
                        if (!String.IsNullOrWhiteSpace(activity.Answer))
                        {
                           var da_Activity_Fac = new Json_Fac_ActivityList();
                           da_Activity_Fac.dailyActivitesId = activity.DailyActivityId;
                           da_Activity_Fac.answer = activity.Answer;
                           list.Add(da_Activity_Fac);
                        }
                     }

                     data.dailyActivitiesList = list.ToArray();
                     // Notes and caregiver id are taken from the first row only; those values on
                     // other rows are not read.
                     data.dailyNotes = activityList[0].DailyNotes;
                     data.caregiverUUID = activityList[0].CaregiverUUID;
                  }

                  string jsonString = JsonConvert.SerializeObject(data);
                  var request = await httpClient.PostAsync(Constants.baseUrl + Constants.addClient_FacActivities, new StringContent(jsonString, Encoding.UTF8, "application/json"));

                  request.EnsureSuccessStatusCode();
                  var json = await request.Content.ReadAsStringAsync();
                  var repos = JsonConvert.DeserializeObject<Json_Get_Activities_Response>(json);
               }
            }
         }
         catch (Exception)
         {

         }
      }


      /// <summary>
      /// Posts only the first attendance row for aptId, and only when internet access is reported.
      /// Errors are swallowed without logging.
      /// </summary>
      private async Task Save_Fac_CL_Attendance(String aptId)
      {
         try
         {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
               using (var httpClient = new HttpClient())
               {
                  var attendanceList = await dbOffline.Get_Fac_CL_Attendance(aptId);
                  if (attendanceList.Count > 0)
                  {
                     var jsonObject = new JObject();
                     jsonObject.Add("jwtToken", Settings.SessionId);
                     jsonObject.Add("caregiverUUID", attendanceList[0].CaregiverUUID);
                     jsonObject.Add("appointmentId", attendanceList[0].AppointmentId);
                     jsonObject.Add("facilityShiftId", attendanceList[0].FacilityShiftId);
                     jsonObject.Add("careClientUUID", attendanceList[0].CareClientUUID);
                     // isAttend and reason are sent as stored on the row, with no checks or
                     // conversion.
                     jsonObject.Add("isAttend", attendanceList[0].IsAttend);
                     jsonObject.Add("reason", attendanceList[0].Reason);

                     var request = await httpClient.PostAsync(Constants.baseUrl + Constants.addFac_ClientsPresence, new StringContent(jsonObject.ToString(), Encoding.UTF8, "application/json"));

                     request.EnsureSuccessStatusCode();
                     var json = await request.Content.ReadAsStringAsync();
                     var repos = JsonConvert.DeserializeObject<Json_GeneralResponse>(json);
                  }
               }
            }
         }
         catch (Exception)
         {

         }
      }

      /// <summary>
      /// Posts the first alert row for aptId. Each alert flag is sent as "yes" when its stored
      /// string is non-blank and is left out of the body when blank, so the server receives only
      /// the flags that are set.
      /// </summary>
      public async Task SaveAlerts(String aptId, bool isFacility)
      {
         try
         {
            var alerts = (await dbOffline.GetAlerts(aptId)).ToList();

            if (alerts.Count > 0)
            {
               using (var httpClient = new HttpClient())
               {
                  var applicationJson = "application/json";

                  var jsonObject = new JObject();
                  jsonObject.Add("appointmentId", alerts[0].AppointmentId);
                  jsonObject.Add("caregiverUUID", alerts[0].CaregiverUUID);
                  jsonObject.Add("jwtToken", alerts[0].JwtToken);
                  jsonObject.Add("notes", alerts[0].Notes);

                  if (!String.IsNullOrWhiteSpace(alerts[0].ClientFellNoInjury))
                  {
                     jsonObject.Add("clientFellNoInjury", "yes");
                  }

                  if (!String.IsNullOrWhiteSpace(alerts[0].ClientFellTakenToHospital))
                  {
                     jsonObject.Add("clientFellTakenToHospital", "yes");
                  }

                  if (!String.IsNullOrWhiteSpace(alerts[0].ClientConditionHasChanged))
                  {
                     jsonObject.Add("clientConditionHasChanged", "yes");
                  }

                  if (!String.IsNullOrWhiteSpace(alerts[0].CaregiverInjuredWhileAssesstigClient))
                  {
                     jsonObject.Add("caregiverInjuredWhileAssesstigClient", "yes");
                  }

                  if (!String.IsNullOrWhiteSpace(alerts[0].CaregiverInjuredByCombativeClient))
                  {
                     jsonObject.Add("caregiverInjuredByCombativeClient", "yes");
                  }

                  if (!String.IsNullOrWhiteSpace(alerts[0].WokenUpToProvaideCare))
                  {
                     jsonObject.Add("wokenUpToProvaideCare", "yes");
                  }

                  if (!String.IsNullOrWhiteSpace(alerts[0].ClientRequireScheduleChange))
                  {
                     jsonObject.Add("clientRequireScheduleChange", "yes");
                  }

                  if (!String.IsNullOrWhiteSpace(alerts[0].ClientIsHospitalized))
                  {
                     jsonObject.Add("clientIsHospitalized", "yes");
                  }

                  // The endpoint path is written inline here rather than taken from Constants, so
                  // changing the base path in Constants does not update this route.
                  var request1 = await httpClient.PostAsync(Constants.baseUrl + "/Alerts/addCaregiverAlerts", new StringContent(jsonObject.ToString(), Encoding.UTF8, applicationJson));
                  request1.EnsureSuccessStatusCode();
                  var json1 = await request1.Content.ReadAsStringAsync();
                  var jsonData = JsonConvert.DeserializeObject<Json_GeneralResponse>(json1);
                  var responseCode1 = jsonData.ResponseCode;

                  if (!isFacility)
                  {
                     // Set after the response is parsed, so a parse failure leaves the bar where
                     // it was.
                     circularProgressBar.Progress = 72;
                  }
               }
            }
         }
         catch (Exception ex)
         {
            Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
               {
                  "Exception ",ex.StackTrace
               },
               {
                  "Exception Message ",ex.Message
               },
               {
                  "Exception Class ","Date_Shifts"
               }
            });
         }
      }

      /// <summary>
      /// Posts the first wellness-activity row for aptId (activity, status, sleep quality, mood) as
      /// form-encoded pairs; later rows are not read.
      /// </summary>
      public async Task syncWellnessActivity(String aptId, bool isFacility)
      {
         try
         {
            var wellnessActivityList = (await dbOffline.GetWellnessActivity(aptId)).ToList();

            if (wellnessActivityList.Count > 0)
            {
               using (var httpClient = new HttpClient())
               {
                  var request = new FormUrlEncodedContent(new[]{
                        new KeyValuePair<string, string>("appointmentId", wellnessActivityList[0].AppointmentId),
                        new KeyValuePair<string, string>("caregiverUUID", wellnessActivityList[0].CaregiverUUID),
                        new KeyValuePair<string, string>("jwtToken", wellnessActivityList[0].JwtToken),

                        new KeyValuePair<string, string>("careClientUUID",wellnessActivityList[0].CareClientUUID),
                        new KeyValuePair<string, string>("activity" , wellnessActivityList[0].Activity),
                        new KeyValuePair<string, string>("activityStatus" , wellnessActivityList[0].ActivityStatus),
                        new KeyValuePair<string, string>("sleepQuality" , wellnessActivityList[0].SleepQuality),
                        new KeyValuePair<string, string>("overAllMood" , wellnessActivityList[0].OverAllMood),
                  });

                  var response = await httpClient.PostAsync(Constants.baseUrl + Constants.addWellNessMood, request);
                  response.EnsureSuccessStatusCode();
                  var result = await response.Content.ReadAsStringAsync();
                  var json = JsonConvert.DeserializeObject<Json_GeneralResponse>(result);

                  if (!isFacility)
                  {
                     // Set only after both the post and the parse succeed.
                     circularProgressBar.Progress = 63;
                  }
                  var responseCode = json.ResponseCode;
               }
            }
         }
         catch (Exception ex)
         {
            Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
               {
                  "Exception ",ex.StackTrace
               },
               {
                  "Exception Message ",ex.Message
               },
               {
                  "Exception Class ","Date_Shifts"
               }
            });
         }
      }

      /// <summary>
      /// Runs the whole upload chain for every client appointment listed under aptId, and spreads
      /// 71 points of the progress bar across the clients, starting 9 points up.
      /// </summary>
      public async Task syncFacilityShifts(String aptId, bool isFacility)
      {
         try
         {
            var list = await dbOffline.GetClientsList(aptId);
            var listFacTotalTasks = list.ToList();
            double circularProgress = 71;
            double stepProgrees = 0;

            if (circularProgress > 0)
            {
               // Example with 4 clients: step = 71 / 4 = 17.75, and the first position = 9 + 17.75
               // = 26.75. With zero clients the double division yields infinity without throwing,
               // the loop below does not run, and the bar is not touched.
               stepProgrees = circularProgress / listFacTotalTasks.Count;
               circularProgress = 9 + (circularProgress / listFacTotalTasks.Count);
            }

            for (int i = 0; i < listFacTotalTasks.Count; i++)
            {
               // Each client's own appointment id is passed on to the uploads, not the aptId
               // argument.
               string apptId = listFacTotalTasks[i].AppointmentId;
               // The bar is set before this client's uploads start.
               circularProgressBar.Progress = circularProgress;
               // The calls run one at a time in this order. syncMedication through SaveAlerts each
               // catch their own exceptions, so one failing upload does not skip the later ones
               // for this client.
               await selectedTask(apptId, isFacility);
               await syncVitals(apptId, isFacility);
               await syncMedication(apptId, isFacility);
               await syncWellness(apptId, isFacility);
               await syncPain(apptId, isFacility);
               await Sync_FeedingData(apptId, isFacility);
               await Sync_Fac_Clients_Notes(apptId, isFacility);
               await Save_Fac_Activities(apptId, isFacility);
               await Save_Fac_CL_Attendance(apptId);
               await syncWellnessActivity(apptId, isFacility);
               await SaveAlerts(apptId, isFacility);

               // The next position is read back from the bar, not from circularProgress, so any
               // value an inner method wrote there (when isFacility is false) becomes the base.
               // With isFacility true and 4 clients, the bar goes 26.75, 44.5, 62.25, 80.
               circularProgress = circularProgressBar.Progress + stepProgrees;
            }
         }
         catch (Exception ex)
         {
            // Reached only by errors that escape the inner calls, such as a failed client-list
            // query. The remaining clients are then skipped for this run.
            Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
               {
                  "Exception ",ex.StackTrace
               },
               {
                  "Exception Message ",ex.Message
               },
               {
                  "Exception Class ","Date_Shifts"
               }
            });
         }
      }
   }
}
