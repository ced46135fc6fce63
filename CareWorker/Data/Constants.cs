/*
 * Holds, as static strings, the absolute addresses the app calls and the relative routes appended
 * to baseUrl. The addresses are worked out once, when the class is first used, from the
 * environment variable read in the first field. The routes are fixed text. Every field is public
 * and writable, and changing baseUrl later does not recompute the addresses built from it.
 */
using System;

namespace CareWorker.Data
{
    // The backend routes the pages post to, each appended to baseUrl. The backend root comes from the
    // setting CAREWORKER_BASE_URL; the blob store, the live-location store with its sign-in and the
    // distance matrix live under it.
    public static class Constants
    {
        public static string baseUrl = (Environment.GetEnvironmentVariable("CAREWORKER_BASE_URL") ?? "https://stagingapi.example").TrimEnd('/');
        /// <summary>
        /// Static initializers run in textual order, so these lines must stay below baseUrl. The
        /// trailing slash here lets BlobContainer add a generated name directly, as in ".../blobs/"
        /// plus "&lt;guid&gt;.jpg".
        /// </summary>
        public static string blobImgURI = baseUrl + "/blobs/";
        public static string liveLocationURI = baseUrl + "/cglocation/";
        /// <summary>
        /// Both hosts are the root itself with no path added, unlike the two stores above.
        /// </summary>
        public static string distanceMatrixHost = baseUrl;
        public static string identityHost = baseUrl;
        /// <summary>
        /// A colour written as a "#RRGGBB" hex string, not a route.
        /// </summary>
        public static string colorPrimary = "#393f4d";

        /// <summary>
        /// Each route below is a path that starts with "/" and has no query string. Letter case is
        /// part of the path, so copy a route exactly as it stands. Field names and paths often
        /// differ in wording, so search by the path when looking for a given backend call.
        /// </summary>
        public static string add_InviteAgency = "/Caregiver/inviteAgency";
        public static string addAllSelectedTask = "/CareTask/addAllSelectedTask";
        public static string addAvailabilityData = "/Availability/addAvailability";
        public static string addcgAllCertificates = "/CaregiverSkills/addCgCertification";
        public static string addCgEmailAddress = "/Caregiver/addCgEmailAddress";
        public static string addClient_FacActivities = "/Facility/addDailyActivities";
        public static string addClientdFeedingData = "/Feeding/addClientFeedingData";
        public static string addClientNotes_Fac = "/Facility/addClientNotes";
        public static string addClientsShiftAlerts = "/Alerts/addClientsShiftAlerts";
        public static string addCLO_Questions = "/ClientObservation/addCLO_Questions";
        /// <summary>
        /// The five clock-out drink routes share the Wellness controller and differ only in their
        /// last segment; getClockOutWater is the only read route among them.
        /// </summary>
        public static string addClockOutCoffee = "/Wellness/addClockOutCoffee";
        public static string addClockOutJuice = "/Wellness/addClockOutJuice";
        public static string addClockOutMeal = "/Wellness/addClockOutMeal";
        public static string addClockOutTea = "/Wellness/addClockOutTea";
        public static string addClockOutWater = "/Wellness/addClockOutWater";
        public static string addFac_ClientsPresence = "/Facility/addClientsPresence";
        /// <summary>
        /// Several actions come as a separate home and facility route rather than one route with a
        /// parameter, for example addServiceExpenses next to addFacilityServiceExpenses, and
        /// checkIn next to facilityCheckIn.
        /// </summary>
        public static string addFacilityMilesExpenses = "/Appointment/addFacilityServiceExpenses";
        public static string addFeedback = "/Feedback/addFeedback";
        public static string addMedication = "/Medication/addMedication";
        public static string AddOtherTasks = "/Appointment/addServiceExpenses";
        public static string addPastSign = "/Shift/addPastSignature";
        public static string addRemindersTask = "/Reminders/addRemindersTask";
        public static string addShiftVitals = "/VitalsWS/addShiftVitals";
        public static string addWellNessMood = "/Wellness/addWellnessMood";
        public static string appointmentMiles = "/Appointment/addSignatureAndMiles";
        /// <summary>
        /// The PatientCheckIn controller serves these query routes as well as the check-in,
        /// check-out, log and summary routes further down.
        /// </summary>
        public static string checkCheckedIn = "/PatientCheckIn/isCheckedIn";
        public static string checkEmailVerify = "/Caregiver/checkEmailVerify";
        public static string checkFacilityCheckedIn = "/PatientCheckIn/isFacilityCheckedIn";
        public static string checkInCompleted = "/PatientCheckIn/checkIn";
        public static string checkInFacilityCompleted = "/PatientCheckIn/facilityCheckIn";
        public static string composeMessagesWithAttachments = "/Messages/composeMessagesWithAttachments";
        public static string deleteAvailabilityData = "/Availability/deleteAvailability";
        public static string deleteCgSentRequests = "/CareCircle/deleteCgSentRequest";
        public static string deleteMedication = "/Medication/deleteMedication";
        public static string deleteMessages = "/Messages/deleteMessages";
        public static string deleteUnAvailabilityData = "/Unavailability/deleteUnavailability";
        public static string drive_fac_update_service = "/Drive/updateFacilityDriveStatus";
        public static string drive_update_service = "/Drive/updateDriveStatus";
        public static string emergencyContacts = "/CareClient/getEmergencyContacts";
        /// <summary>
        /// The field names say clock-out while the paths say check-out; only the path text is sent.
        /// </summary>
        public static string finalClockOut = "/PatientCheckIn/checkOut";
        public static string finalFacilityClockOut = "/PatientCheckIn/fecilityCheckOut";
        public static string getAgencySpecificDocs = "/Agency/getAgencySpecificDocs";
        public static string getAllAppointments = "/Shift/getAllCaregiverShiftForApp";
        public static string getAllCLO_Questions = "/ClientObservation/getAllCLO_Questions";
        public static string getAllFacilityClients = "/Shift/getAllFacilityClients";
        /// <summary>
        /// The app-version route is split by platform, one for Android and one for iOS, with no
        /// shared route.
        /// </summary>
        public static string getAndroidAppVersion = "/AppVersion/getAndroidAppVersion";
        public static string getAvailabilityData = "/Availability/getAvailability";
        public static string getCallAgencyList = "/Agency/getCallAgencyList";
        public static string getcgAllCertificates = "/CaregiverSkills/getCgCertification";
        public static string getCgConnections = "/CareCircle/getCgConnections";
        public static string getCgHours_Agency = "/Caregiver/getCgHoursByAgency";
        public static string getCgSentRequests = "/CareCircle/getCgSentRequests";
        public static string getClient_FacActivities = "/Facility/getDailyActivities";
        public static string getClientdFeedingData = "/Feeding/getClientFeedingData";
        public static string getClientNotes_Fac = "/Facility/getClientNotes";
        public static string getClientsShiftAlerts = "/Alerts/getClientsShiftAlerts";
        public static string getClockOutFinalList = "/PatientCheckIn/getClockOutFinalList";
        public static string getClockOutWater = "/Wellness/getClockOutWater";
        public static string getConnectedAgencyList = "/Agency/getConnectedAgencyList";
        public static string getFacilityPOCare = "/CarePlan/getFacilityPOCare";
        public static string getFacilityShiftSummary = "/PatientCheckIn/getFacilityShiftSummary";
        public static string getGardaLorUsers = "/CareCircle/getGardaLorUsers";
        public static string getGivenMedication = "/Medication/getGivenMedication";
        public static string getiOSAppVersion = "/AppVersion/getiOSAppVersion";
        public static string getMedication = "/Medication/getMedication";
        public static string getOpenShiftByEmail = "/OpenShift/getOpenShiftByEmail";
        public static string getOpenShiftDataByAptId = "/OpenShift/getOpenShiftDataByAptId";
        public static string getPainWS = "/Pain/getPain";
        public static string getPastFeedback = "/Feedback/getPastFeedback";
        public static string getPlanofCareApt = "/CarePlan/getPlanofCareApt";
        public static string getPreviousShiftDetail = "/Shift/getPreviousShiftDetail";
        public static string getRemindersTask = "/Reminders/getRemindersTask";
        public static string getSelectedCareTask = "/CareTask/getSelectedCareTask";
        public static string getShiftInformations = "/Shift/getShiftInformations";
        public static string getShiftVitals = "/VitalsWS/getShiftVitals";
        public static string getSummaryProfile = "/Caregiver/getSummaryProfile";
        public static string getTotalTasks = "/CareTask/getTotalTasks";
        public static string getUnAvailabilityData = "/Unavailability/getUnavailabilityByApp";
        public static string getWellnessByAppointment = "/Wellness/getWellnessByAppointment";
        /// <summary>
        /// logCheckIn and logCheckOut are separate paths from the checkIn and checkOut routes
        /// above, under the same controller.
        /// </summary>
        public static string logClockIn = "/PatientCheckIn/logCheckIn";
        public static string logClockOut = "/PatientCheckIn/logCheckOut";
        public static string medicalContacts = "/CareClient/getPhysicians";
        public static string messageStatus = "/Messages/messageStatus";
        public static string painAdd = "/Pain/addPain";
        /// <summary>
        /// The two one-time-password steps are separate Login routes; updateDeviceId is the third
        /// route under Login.
        /// </summary>
        public static string requestOtpToLogin = "/Login/requestOtpToLogin";
        public static string saveFacilitySignature = "/Appointment/addFacilitySignature";
        public static string sendCgRequest = "/CareCircle/sendCgRequest";
        public static string sendUnAvailabilityData = "/Unavailability/addUnavailabilityByApp";
        /// <summary>
        /// The open-shift routes use the OpenShift controller, apart from the Shift controller used
        /// by the appointment routes.
        /// </summary>
        public static string shiftBroadcast = "/OpenShift/shiftBroadcast";
        public static string showInboxOutboxMsgs = "/Messages/showInboxOutboxMsgs";
        public static string showMessageDetails = "/Messages/showMessageDetails";
        public static string signatureTask = "/Shift/signatureTask";
        public static string updateDeviceId = "/Login/updateDeviceId";
        public static string verifyOtpToLogin = "/Login/verifyOtpToLogin";
        /// <summary>
        /// Listed last, away from the other CareCircle routes above; it completes the request set
        /// with getCgSentRequests, sendCgRequest and deleteCgSentRequest.
        /// </summary>
        public static string getCgReceivedRequests = "/CareCircle/getCgReceivedRequests";
    }
}
