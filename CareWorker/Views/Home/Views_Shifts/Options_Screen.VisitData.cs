using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CareWorker.Data;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using Syncfusion.XForms.ProgressBar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Segment;

namespace CareWorker.Views.Home.Views_Shifts
{
    public partial class Options_Screen : ContentPage
    {
        /// <summary>
        /// Downloads the client's medications for the selected shift and stores each one locally;
        /// progress moves to 64.
        /// </summary>
        public async Task CallServiceMedication()
        {
            try
            {
                using (HttpClient myHttpClient = new HttpClient())
                {
                    string contentType = "application/json";
                    JObject oJsonObject = new JObject();
                    JObject oJsonObject1 = new JObject();
                    oJsonObject.Add("CreatedBy", Shift_Summaries.shiftDetails_List[indexValue].loginUUID);
                    oJsonObject.Add("careClientUUID", Shift_Summaries.shiftDetails_List[indexValue].uuid);
                    oJsonObject.Add("jwtToken", Settings.SessionId);
                    oJsonObject1.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);

                    // The medication list request is sent first; a failure here skips the second
                    // request and jumps to the outer catch.
                    HttpResponseMessage res = await myHttpClient.PostAsync(Constants.baseUrl + Constants.getMedication, new StringContent(oJsonObject.ToString(), Encoding.UTF8, contentType));
                    res.EnsureSuccessStatusCode();
                    string result = await res.Content.ReadAsStringAsync();

                    // The given-medication response is read but not parsed, so a failing status
                    // from this call still aborts the whole method before anything is stored.
                    HttpResponseMessage res1 = await myHttpClient.PostAsync(Constants.baseUrl + Constants.getGivenMedication, new StringContent(oJsonObject1.ToString(), Encoding.UTF8, contentType));
                    res1.EnsureSuccessStatusCode();
                    string result2 = await res1.Content.ReadAsStringAsync();

                    var JsonTest = JsonConvert.DeserializeObject<JsonResponse_Medication>(result);
                    var responce = JsonTest.ResponseCode;
                    circularProgressBar.Progress = 64;

                    // Only response code "102" leads to rows being saved; any other code leaves
                    // the local tables untouched without an error.
                    if (responce.Equals("102"))
                    {
                        // Rows are inserted in timeofDay order, which is a string ordering of
                        // whatever the server sends.
                        JsonTest.list = JsonTest.list.OrderBy(o => o.timeofDay).ToArray();
                        for (int i = 0; i < JsonTest.list.Length; i++)
                        {
                            // Each medication is saved in its own try, so one failed insert does
                            // not stop the rest.
                            try
                            {
                                MedicationTable medicationTable = new MedicationTable
                                {
                                    AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                    CareClientUUID = Shift_Summaries.shiftDetails_List[indexValue].uuid,
                                    TimeofDay = JsonTest.list[i].timeofDay,
                                    TypeOfMedication = JsonTest.list[i].typeOfMedication,
                                    Frequency = JsonTest.list[i].frequency,
                                    Dosage = JsonTest.list[i].dosage,
                                    Instructions = JsonTest.list[i].instructions,
                                    MedicationId = JsonTest.list[i].medicationId,
                                    NumberOfPills = JsonTest.list[i].numberOfPills,
                                    AmountUnit = JsonTest.list[i].amountUnit,
                                    Amount = JsonTest.list[i].amount
                                };
                                await dbOffline.AddMedications(medicationTable);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "HomeCare_Form" } });
            }
        }

        /// <summary>
        /// Stores the plan-of-care answers for the selected shift as yes/no tasks; progress moves
        /// to 48.
        /// </summary>
        async Task CallCareTaskYesNo()
        {
            try
            {
                using (HttpClient myHttpClient = new HttpClient())
                {
                    var formContent = new FormUrlEncodedContent(new[]
                    {
                       new KeyValuePair<string, string>("caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                       new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                       new KeyValuePair<string, string>("patientId", Shift_Summaries.shiftDetails_List[indexValue].uuid),
                       new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId)
                    });
                    // This is the same endpoint and form body as GetCarePlan, parsed into a
                    // different response type.
                    HttpResponseMessage res = await myHttpClient.PostAsync(Constants.baseUrl + Constants.getPlanofCareApt, formContent);
                    res.EnsureSuccessStatusCode();
                    string result = await res.Content.ReadAsStringAsync();

                    JsonResponseGetClockStatus JsonTest = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(result);
                    var dataresponse = JsonTest.ResponseCode;

                    circularProgressBar.Progress = 48;

                    // The response code is checked inside the loop, so a null service list throws
                    // before the code is looked at and ends in the catch.
                    foreach (ClockInTaskModel servicesList in JsonTest.servicesListBOList)
                    {
                        if (dataresponse.Equals("102"))
                        {
                            YesNoTask yesNoTask = new YesNoTask
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                SubCategory = servicesList.subCategory,
                                QueId = servicesList.queId,
                                Type = servicesList.type,
                                SubCatId = servicesList.subCatId,
                                Questions = servicesList.questions,
                                Prn = servicesList.PRN
                            };
                            await dbOffline.AddYesNoTask(yesNoTask);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "HomeCare_Form" } });
            }
        }

        /// <summary>
        /// Stores the plan-of-care tasks for the selected shift as clock-in tasks; progress moves
        /// to 16.
        /// </summary>
        public async Task GetCarePlan()
        {
            try
            {
                using (HttpClient myHttpClient = new HttpClient())
                {
                    var formContent = new FormUrlEncodedContent(new[]
                    {
                       new KeyValuePair<string, string>("caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                       new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                       new KeyValuePair<string, string>("patientId", Shift_Summaries.shiftDetails_List[indexValue].uuid),
                       new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId)
                    });
                    HttpResponseMessage res = await myHttpClient.PostAsync(Constants.baseUrl + Constants.getPlanofCareApt, formContent);
                    res.EnsureSuccessStatusCode();
                    string result = await res.Content.ReadAsStringAsync();
                    JsonResponseGet JsonTest = JsonConvert.DeserializeObject<JsonResponseGet>(result);
                    var jsonResponce = JsonTest.responseCode;

                    circularProgressBar.Progress = 16;

                    if (jsonResponce == "102")
                    {
                        List<string> existingSub = new List<string>();

                        foreach (Json_GetCarePlan servicesList in JsonTest.servicesListBOList)
                        {
                            // positionActivity is computed against a list that is never filled, so
                            // it is always -1.
                            int positionActivity = existingSub.IndexOf(servicesList.subCatId);

                            Clockin_CareTask clockin_CareTask = new Clockin_CareTask
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                Category = servicesList.category,
                                Answer = servicesList.answer,                            
                                SubCategory = servicesList.subCategory,
                                QueId = servicesList.queId,
                                CreatedOn = servicesList.createdOn,
                                IsActive = servicesList.isActive,
                                IsActiveIn = servicesList.isActiveIn,
                                Type = servicesList.type,
                                SubCatId = servicesList.subCatId,
                                Questions = servicesList.questions,
                                ResponseCode = JsonTest.responseCode,
                                Notes = JsonTest.notes,
                                PRN = servicesList.PRN
                            };
                            await dbOffline.AddClockInTask(clockin_CareTask);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "HomeCare_Form" } });
            }
        }

        /// <summary>
        /// Records a local check-in for the selected shift's appointment only; no GPS or time is
        /// set here.
        /// </summary>
        public async Task SaveAptCheckIn()
        {
            try
            {
                CheckedIn checkedInTable = new CheckedIn
                {
                    AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                };
                await dbOffline.AddCheckedIn(checkedInTable);
                // Progress is set only after the insert succeeds.
                circularProgressBar.Progress = 32;
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "HomeCare_Form" } });
            }
        }

        /// <summary>
        /// Saves the client's emergency contacts under the given appointment id; the request sends
        /// only the client id.
        /// </summary>
        public async Task GetEmergencyContacts(string careClientUUID,string aptId)
        {
            try
            {
                using (HttpClient myHttpClient = new HttpClient())
                {
                    string contentType = "application/json";
                    JObject oJsonObject = new JObject();
                    oJsonObject.Add("careClientUUID", careClientUUID);
                    HttpResponseMessage res = await myHttpClient.PostAsync(Constants.baseUrl + Constants.emergencyContacts, new StringContent(oJsonObject.ToString(), Encoding.UTF8, contentType));
                    res.EnsureSuccessStatusCode();
                    string result = await res.Content.ReadAsStringAsync();
                    JsonResponseEmergency emergencyObject = JsonConvert.DeserializeObject<JsonResponseEmergency>(result);
                    var dataresponse = emergencyObject.responseCode;

                    // An empty or null responseCode here throws and is tracked as an exception
                    // rather than treated as a non-102 code.
                    if (emergencyObject.responseCode.Equals("102"))
                    {
                        foreach (GetContacts getContacts in emergencyObject.list)
                        {
                            Alerts_EmergencyContacts emergencyTable = new Alerts_EmergencyContacts
                            {
                                AppointmentID = aptId,
                                LastName = getContacts.lastName,
                                FirstName = getContacts.firstName,
                                Family = getContacts.family,
                                Email = getContacts.email,
                                EmergencyInstruction = getContacts.emergencyInstruction,
                                Address = getContacts.address,
                                City = getContacts.city,
                                Country = getContacts.country,
                                CarePlanId = getContacts.carePlanId,
                                PostalCode = getContacts.postalCode,
                                MobilePhone = getContacts.mobilePhone,
                                OtherPhone = getContacts.otherPhone,
                                Relationship = getContacts.relationship,
                                State = getContacts.state,
                                WorkPhone = getContacts.workPhone
                            };
                            await dbOffline.AddAlertsEmergencyContacts(emergencyTable);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "HomeCare_Form" } });
            }
        }

        /// <summary>
        /// Saves the client's physician contacts under the given appointment id; progress moves to
        /// 80 before the code is checked.
        /// </summary>
        public async Task GetMedicalContacts(string careClientUUID,string aptId)
        {
            try
            {
                using (HttpClient myHttpClient = new HttpClient())
                {
                    string contentType = "application/json";
                    JObject oJsonObject = new JObject();
                    // This endpoint takes the client id under the key "uuid", not
                    // "careClientUUID".
                    oJsonObject.Add("uuid", careClientUUID);
                    HttpResponseMessage res = await myHttpClient.PostAsync(Constants.baseUrl + Constants.medicalContacts, new StringContent(oJsonObject.ToString(), Encoding.UTF8, contentType));
                    res.EnsureSuccessStatusCode();
                    string result = await res.Content.ReadAsStringAsync();
                    JsonResponseMedical medicalObject = JsonConvert.DeserializeObject<JsonResponseMedical>(result);
                    var dataresponse = medicalObject.responseCode;
                    circularProgressBar.Progress = 80;
                    if (medicalObject.responseCode.Equals("102"))
                    {
                        foreach (GetPhysicians getContacts in medicalObject.list)
                        {
                            Alerts_MedicalContacts medicalTable = new Alerts_MedicalContacts
                            {
                                AppointmentID = aptId,
                                PhysicianAddressLine1 = getContacts.physicianAddressLine1,
                                PhysicianAddressLine2 = getContacts.physicianAddressLine2,
                                PhysicianCity = getContacts.physicianCity,
                                PhysicianCountry = getContacts.physicianCountry,
                                PhysicianZipCode = getContacts.physicianZipCode,
                                PhysicianFax = getContacts.physicianFax,
                                PhysicianName = getContacts.physicianName,
                                PhysicianState = getContacts.physicianState,
                                PhysicianOfficePhone = getContacts.physicianOfficePhone
                            };
                            await dbOffline.AddAlertsMedicalContacts(medicalTable);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "HomeCare_Form" } });
            }
        }

#if FOREIGN_PIECE // another app's offline check-out; OnAppearing uses GetCheckedInStatus / Select_FromCalender
        /// <summary>
        /// Closes the appointment's local check-in by writing a check-out row and removing the
        /// matching check-in row.
        /// </summary>
        async Task CallCheckedInOffline()
        {
            // A fresh local database connection is made here, replacing whatever dbOffline held
            // before this call.
            dbOffline = new DBConnection();
            // The check-out start is tracked before any local work, so the event is sent even if
            // the steps below fail.
            Analytics.Client.Track(Settings.EmployeUUID, "Started check out", new Segment.Model.Properties() { { "UUID", Settings.EmployeUUID }, { "Client ID", Settings.CareClientUID }, { "AppointmentID", Settings.CareClientAppointmentID },{ "facilityId", Settings.FacilityID } });
            int value = 0;
            try
            {
                //clocking Out Scheduling appointment

                List<LocalDB.Tables.CheckedIn> checkedInTable = await dbOffline.GetCheckedIn();
                // The last check-in whose appointment id matches wins; when none matches, value
                // stays 0 and the lookup below runs with id 0.
                foreach (LocalDB.Tables.CheckedIn  checkdIn in checkedInTable)
                {
                    if (checkdIn.AppointmentId == Settings.CareClientAppointmentID)
                      value = checkdIn.Id;                   
                }
                LocalDB.Tables.CheckedIn checkedInTable1 = await dbOffline.GetPickedCheckedIn(value);
                string gpsLong = Settings.Longitude_;
                string gpsLat = Settings.Latitude_;
                DateTime date_Time = DateTime.Now;
                // Minute precision in 24-hour form, for example 2:05 pm on a day gives "yyyy-MM-dd
                // 14:05" with the date filled in; seconds are dropped.
                var sysValue = date_Time.ToString("yyyy-MM-dd HH:mm");
                // The stored check-in's GPS latitude decides the check-out coordinates: when it is
                // empty the current device position is used, otherwise the check-in's latitude and
                // longitude are copied so both ends of the visit share one location.
                if (checkedInTable1.GPSLatitude == "")
                {
                    // The in-memory checked-in flag is cleared before the check-out row is
                    // written, so it is already false if the write fails.
                    SendCheckInOffline.IS_checkedIN = false;
                    CheckOutTable checkOutTable = new CheckOutTable
                    {
                        GPSLatitude = gpsLat,
                        GPSLongitude = gpsLong,
                        AppointmentId = Settings.CareClientAppointmentID,
                        COStatus = Constants.CheckOut,
                        ChangedDateTime = sysValue,
                        TravelledJourney = SendCheckInOffline.distanceTravelled,
                        IsClientRefused = false,
                        FacilityId = Settings.FacilityID
                    };
                    await dbOffline.AddCheckOut(checkOutTable);
                }
                else
                {
                    SendCheckInOffline.IS_checkedIN = false;
                    CheckOutTable checkOutTable = new CheckOutTable
                    {
                        GPSLatitude = checkedInTable1.GPSLatitude,
                        GPSLongitude = checkedInTable1.GPSLongitude,
                        AppointmentId = Settings.CareClientAppointmentID,
                        COStatus = Constants.CheckOut,
                        ChangedDateTime = sysValue,
                        TravelledJourney = SendCheckInOffline.distanceTravelled,
                        IsClientRefused = false,
                        FacilityId = Settings.FacilityID
                    };
                    await dbOffline.AddCheckOut(checkOutTable);
                }
                //removing data from database
                await dbOffline.DeleteCheckedIn(checkedInTable1.Id);
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Options_Screen" } });
                // Only this overload shows the exception message to the user; the facility shift
                // overload only tracks it.
                await DisplayAlert("Alert", ex.Message.ToString(), "OK");
            }
        }

        /// <summary>
        /// Facility shift version of the check-out: the check-in is matched by appointment and
        /// shift id, and the device location is always used.
        /// </summary>
        async Task CallCheckedInOffline(string facShiftId)
        {
            dbOffline = new DBConnection();
            int value = 0;
            try
            {
                //clocking Out Scheduling appointment

                List<LocalDB.Tables.CheckedIn> checkedInTable = await dbOffline.GetCheckedIn();
                foreach (LocalDB.Tables.CheckedIn checkdIn in checkedInTable)
                {
                    // Both the appointment id and the facility shift id must match, so several
                    // facility shifts under one appointment each keep their own check-in row.
                    if ((checkdIn.AppointmentId == Settings.CareClientAppointmentID) && (checkdIn.FacShiftId == facShiftId))
                        value = checkdIn.Id;
                }
                LocalDB.Tables.CheckedIn checkedInTable1 = await dbOffline.GetPickedCheckedIn(value);
                string gpsLong = Settings.Longitude_;
                string gpsLat = Settings.Latitude_;
                DateTime date_Time = DateTime.Now;
                var sysValue = date_Time.ToString("yyyy-MM-dd HH:mm");
                // Facility shift check-outs always take the device's current coordinates; the
                // stored check-in's GPS is not consulted.
                SendCheckInOffline.IS_checkedIN = false;
                CheckOutTable checkOutTable = new CheckOutTable
                {
                    GPSLatitude = gpsLat,
                    GPSLongitude = gpsLong,
                    AppointmentId = Settings.CareClientAppointmentID,
                    COStatus = Constants.CheckOut,
                    ChangedDateTime = sysValue,
                    TravelledJourney = SendCheckInOffline.distanceTravelled,
                    IsClientRefused = false,
                    FacilityId = Settings.FacilityID,
                    FacShiftClockOutId = facShiftId
                };
                await dbOffline.AddCheckOut(checkOutTable);
                //removing data from database
                await dbOffline.DeleteCheckedIn(checkedInTable1.Id);
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Options_Screen" } });
            }
        }
#endif

        /// <summary>
        /// Facility variant: fetches plan-of-care tasks from the facility endpoint and writes each
        /// one as both a clock-in task and a yes/no task.
        /// </summary>
        public async Task GetCarePlan(string aptID, string careClientId)
        {
            try
            {
                using (HttpClient myHttpClient = new HttpClient())
                {
                    var formContent = new FormUrlEncodedContent(new[]
                    {
                       new KeyValuePair<string, string>("caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                       new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                       new KeyValuePair<string, string>("patientId", careClientId),
                       new KeyValuePair<string, string>("appointmentId", aptID)
                    });

                    HttpResponseMessage res = await myHttpClient.PostAsync(Constants.baseUrl + Constants.getFacilityPOCare, formContent);
                    res.EnsureSuccessStatusCode();
                    string result = await res.Content.ReadAsStringAsync();
                    JsonResponseGet JsonTest = JsonConvert.DeserializeObject<JsonResponseGet>(result);
                    var jsonResponce = JsonTest.responseCode;

                    if (jsonResponce == "102")
                    {
                        List<string> existingSub = new List<string>();

                        foreach (Json_GetCarePlan servicesList in JsonTest.servicesListBOList)
                        {
                            int positionActivity = existingSub.IndexOf(servicesList.subCatId);

                            Clockin_CareTask clockin_CareTask = new Clockin_CareTask
                            {
                                AppointmentId = aptID,
                                Category = servicesList.category,
                                Answer = servicesList.answer,
                                SubCategory = servicesList.subCategory,
                                QueId = servicesList.queId,
                                CreatedOn = servicesList.createdOn,
                                IsActive = servicesList.isActive,
                                IsActiveIn = servicesList.isActiveIn,
                                Type = servicesList.type,
                                SubCatId = servicesList.subCatId,
                                Questions = servicesList.questions,
                                ResponseCode = JsonTest.responseCode,
                                Notes = JsonTest.notes,
                                FacShiftId = fac_shiftId,
                                PRN = servicesList.PRN
                            };
                            await dbOffline.AddClockInTask(clockin_CareTask);
                            YesNoTask yesNoTask = new YesNoTask
                            {
                                AppointmentId = aptID,
                                SubCategory = servicesList.subCategory,
                                QueId = servicesList.queId,
                                Type = servicesList.type,
                                SubCatId = servicesList.subCatId,
                                Questions = servicesList.questions,
                                Prn = servicesList.PRN
                            };
                            await dbOffline.AddYesNoTask(yesNoTask);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "HomeCare_Form" } });
            }
        }
        /// <summary>
        /// The facShiftId argument is not used; the page's fac_shiftId field is stored instead.
        /// </summary>
        public async Task SaveAptCheckIn(string aptId, string facShiftId)
        {
            try
            {
                CheckedIn checkedInTable = new CheckedIn
                {
                    AppointmentId = aptId,
                    FacShiftId = fac_shiftId
                };
                await dbOffline.AddCheckedIn(checkedInTable);
            }
            catch (Exception ex)
            {                
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Options_Screen" } });
            }
        }

        /// <summary>
        /// Saves a facility shift's daily activities for one appointment and caregiver; every row
        /// carries the response's shared daily notes.
        /// </summary>
        public async Task Get_Client_Fac_Activities(string aptID, string cgUUID)
        {
            try
            {
                using (HttpClient HttpClient = new HttpClient())
                {
                    string contentType = "application/json";
                    JObject oJsonObject = new JObject();             
                    oJsonObject.Add("jwtToken", Settings.SessionId);
                    oJsonObject.Add("caregiverUUID", cgUUID);
                    oJsonObject.Add("appointmentId", aptID);

                    HttpResponseMessage HttpResponseMessage = await HttpClient.PostAsync(Constants.baseUrl + Constants.getClient_FacActivities, new StringContent(oJsonObject.ToString(), Encoding.UTF8, contentType));
                    HttpResponseMessage.EnsureSuccessStatusCode();
                    string response = await HttpResponseMessage.Content.ReadAsStringAsync();

                    // Parsing JSON string
                    Json_Get_Activities_Response parsedObj = JsonConvert.DeserializeObject<Json_Get_Activities_Response>(response);

                    if (parsedObj.responseCode.Equals("102"))
                    {
                        foreach (Json_Fac_ActivityList faclistitem in parsedObj.dataList)
                        {
                            Fac_DailyActivities_Shift_Table _table = new Fac_DailyActivities_Shift_Table
                            {
                                DailyNotes = parsedObj.dailyNotes,
                                DailyActivity = faclistitem.DailyActivity,
                                DailyActivityId = faclistitem.Id,
                                Answer = faclistitem.answer,
                                AppointmentId = aptID,
                                CaregiverUUID = cgUUID
                            };
                            await dbOffline.Add_Fac_Shift_DA(_table);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Same as the shift-based medication download, but with the appointment and client given;
        /// CreatedBy still comes from the selected shift.
        /// </summary>
        public async Task CallServiceMedication(string aptId, string careClientUUUID)
        {
            try
            {
                using (HttpClient myHttpClient = new HttpClient())
                {
                    string contentType = "application/json";
                    JObject oJsonObject = new JObject();
                    JObject oJsonObject1 = new JObject();
                    oJsonObject.Add("CreatedBy", Shift_Summaries.shiftDetails_List[indexValue].loginUUID);
                    oJsonObject.Add("careClientUUID", careClientUUUID);
                    oJsonObject.Add("jwtToken", Settings.SessionId);
                    oJsonObject1.Add("appointmentId", aptId);

                    HttpResponseMessage res = await myHttpClient.PostAsync(Constants.baseUrl + Constants.getMedication, new StringContent(oJsonObject.ToString(), Encoding.UTF8, contentType));
                    res.EnsureSuccessStatusCode();
                    string result = await res.Content.ReadAsStringAsync();

                    HttpResponseMessage res1 = await myHttpClient.PostAsync(Constants.baseUrl + Constants.getGivenMedication, new StringContent(oJsonObject1.ToString(), Encoding.UTF8, contentType));
                    res1.EnsureSuccessStatusCode();
                    string result2 = await res1.Content.ReadAsStringAsync();

                    var JsonTest = JsonConvert.DeserializeObject<JsonResponse_Medication>(result);
                    var responce = JsonTest.ResponseCode;
                    if (responce.Equals("102"))
                    {
                        JsonTest.list = JsonTest.list.OrderBy(o => o.timeofDay).ToArray();
                        for (int i = 0; i < JsonTest.list.Length; i++)
                        {
                            try
                            {
                                MedicationTable medicationTable = new MedicationTable
                                {
                                    AppointmentId = aptId,
                                    CareClientUUID = careClientUUUID,
                                    TimeofDay = JsonTest.list[i].timeofDay,
                                    TypeOfMedication = JsonTest.list[i].typeOfMedication,
                                    Frequency = JsonTest.list[i].frequency,
                                    Dosage = JsonTest.list[i].dosage,
                                    Instructions = JsonTest.list[i].instructions,
                                    MedicationId = JsonTest.list[i].medicationId,
                                    NumberOfPills = JsonTest.list[i].numberOfPills,
                                    AmountUnit = JsonTest.list[i].amountUnit,
                                    Amount = JsonTest.list[i].amount
                                };
                                await dbOffline.AddMedications(medicationTable);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Options_Screen" } });
            }
        }

        /// <summary>
        /// Opens the wellness page for the selected shift; the push is not awaited, so errors from
        /// the navigation itself do not reach this catch.
        /// </summary>
        private void ShiftDetailsE_Tapped(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new ShiftOptions.HomeWellness(indexValue));                
            }
            catch (Exception ex)
            {
                // "Line No" is a fixed label sent with the event, not taken from the stack trace.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Options_Screen" }, {"Line No", "153" } });
            }
        }
    }
}
