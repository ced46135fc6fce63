/*
 * Reply shapes for the profile area. Most wrappers pair response strings with a dataList, list or
 * appointmentList array of one entry type, covering agency documents, users, observation
 * questions, connections, hours, requests, task totals, inbox, medication and summary counts.
 * JsonResponse_DriveMileage has no array. Four wrappers have no response code, only
 * responseMessage. Most values are strings; RequestId is an int, isEmailVisible and
 * isMobileVisible are bools, and the task totals are doubles.
 */
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponse_DriveMileage
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        /// <summary>
        /// distance and timeDiff are strings; convert them before any math, and note that an unset
        /// value is null rather than zero.
        /// </summary>
        public string distance { get; set; }

        public string timeDiff { get; set; }
    }

    public class JsonResponse_GetAgencyDocs
    {
        public string responseCode { get; set; }

        public string responseMessage { get; set; }

        public Json_AgencyDocs[] dataList { get; set; }
    }

    public class Json_AgencyDocs
    {
        public string Id { get; set; }

        public string documentsName { get; set; }

        public string esignature { get; set; }

        public string imageUrl { get; set; }

        /// <summary>
        /// validTill and validForm are strings, so comparing dates needs both parsed; comparing the
        /// raw text orders them by characters, not by date.
        /// </summary>
        public string validTill { get; set; }

        public string validForm { get; set; }
    }

    /// <summary>
    /// There is no response code property, so status can only come from responseMessage and the
    /// array.
    /// </summary>
    public class JsonResponse_GetGardaLorUsers
    {
        public string responseMessage { get; set; }

        public GardaLorUsers[] dataList { get; set; }
    }

    public class GardaLorUsers
    {
        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string ImageUrl { get; set; }

        /// <summary>
        /// UUID is the only identifier on a user entry.
        /// </summary>
        public string UUID { get; set; }
    }

    public class JsonResponse_GetCLOQuestions
    {
        public string responseCode { get; set; }

        public string responseMessage { get; set; }

        public Json_CLO_QModel[] dataList { get; set; }
    }

    public class Json_CLO_QModel
    {
        public string careClientObservationQuestionId { get; set; }

        public string careClientObservationQuestion { get; set; }

        /// <summary>
        /// Each entry keeps the question id, question text and answer together, so an answer stays
        /// paired with its question.
        /// </summary>
        public string careClientObservationAnswer { get; set; }
    }

    public class JsonResponse_GetConnections
    {
        public string responseMessage { get; set; }

        public GetConnections[] dataList { get; set; }
    }

    public class GetConnections
    {
        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string MobileNo { get; set; }

        public string EmailId { get; set; }

        public string clientImageUrl { get; set; }

        /// <summary>
        /// CareClientConnectUUID is the only identifier on a connection entry.
        /// </summary>
        public string CareClientConnectUUID { get; set; }
    }

    public class JsonResponse_GetProfileData
    {
        public string responseCode { get; set; }

        public string responseMessage { get; set; }

        public Json_GetCgHours[] list { get; set; }
    }

    public class Json_GetCgHours
    {
        public string CompanyName { get; set; }

        /// <summary>
        /// scheduledHour, workedHour and carePoints are strings per company entry; a sum across
        /// entries needs each one parsed first.
        /// </summary>
        public string scheduledHour { get; set; }

        public string workedHour { get; set; }

        public string carePoints { get; set; }
    }

    public class JsonResponse_GetReceivedRequests
    {
        public RecievedRequests[] dataList { get; set; }

        public string responseMessage { get; set; }
    }

    public class RecievedRequests
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string RequestStatus { get; set; }

        public string RequestReceiveDate { get; set; }

        /// <summary>
        /// RequestId is an int, unlike the string ids elsewhere, and defaults to 0 when unset.
        /// </summary>
        public int RequestId { get; set; }

    }

    public class JsonResponse_GetSentRequests
    {
        public SentRequests[] dataList { get; set; }

        public string responseMessage { get; set; }
    }

    public class SentRequests
    {
        /// <summary>
        /// Name, email, mobile, status and date are strings; only RequestId and the two visibility
        /// flags are not strings.
        /// </summary>
        public string RequestPersonFirstName { get; set; }

        public string RequestPersonLastName { get; set; }

        public string RequestPersonEmailId { get; set; }

        public string RequestStatus { get; set; }

        public string RequestPersonMobileNo { get; set; }

        public int RequestId { get; set; }

        public string RequestDate { get; set; }

        /// <summary>
        /// isEmailVisible and isMobileVisible are bools that default to false, so an entry that
        /// sets neither reports both as false.
        /// </summary>
        public bool isEmailVisible { get; set; }

        public bool isMobileVisible { get; set; }
    }

    public class JsonResponse_GetTotalTasks
    {
        public string responseCode { get; set; }

        public string responseMessage { get; set; }

        public JsonR_AppointmentTasks[] appointmentList { get; set; }
    }

    public class JsonR_AppointmentTasks
    {
        /// <summary>
        /// Both totals are doubles, so completedTask / totalTask gives 3 / 4 = 0.75 with no integer
        /// truncation; a zero totalTask yields NaN or infinity, not an exception.
        /// </summary>
        public double totalTask { get; set; }

        public double completedTask { get; set; }
    }

    public class JsonResponse_InboxMsg
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        public JsonResponse_InboxMsgList[] messageList { get; set; }
    }

    /// <summary>
    /// This type has the same seventeen properties as JsonResponse_Outbox_List but is kept as a
    /// separate type.
    /// </summary>
    public class JsonResponse_InboxMsgList
    {
        public string patientId { get; set; }

        public string clientLocationId { get; set; }

        public string fromIdentifier { get; set; }

        public string messageTitle { get; set; }

        public string message { get; set; }

        public string messageId { get; set; }

        public string createdOn { get; set; }

        public string senderName { get; set; }

        public string contactNo { get; set; }

        public string messageFrom { get; set; }

        public string time { get; set; }

        public string logoImage { get; set; }

        public string isView { get; set; }

        public string companyName { get; set; }

        public string bgColor { get; set; }

        public string patientIdentifier { get; set; }

        public string userType { get; set; }
    }

    public class JsonResponse_Medication
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        public MedicationList_Model[] list { get; set; }
    }

    /// <summary>
    /// Every medication field is a string, including amount, numberOfPills and amountUnit. A
    /// quantity must be parsed before use, and amount and amountUnit are separate values that are
    /// read together.
    /// </summary>
    public class MedicationList_Model
    {
        public string careClientUUID { get; set; }

        public string medicationId { get; set; }

        public string status { get; set; }

        public string dosage { get; set; }

        public string givenFor { get; set; }

        public string frequency { get; set; }

        public string route { get; set; }

        public string timeofDay { get; set; }

        public string amount { get; set; }

        public string createdBy { get; set; }

        public string typeOfMedication { get; set; }

        public string instructions { get; set; }

        public string pharmacyName { get; set; }

        public string precautions { get; set; }

        public string prescribedBy { get; set; }

        public string numberOfPills { get; set; }

        public string amountUnit { get; set; }
    }

    public class JsonResponse_ProfileSummary
    {
        public string responseCode { get; set; }

        public string responseMessage { get; set; }

        public Summarry_Details[] dataList { get; set; }
    }

    /// <summary>
    /// Counts and hours are strings: parsing "2" and "10" gives numbers, while ordinal comparison
    /// ranks "10" below "2".
    /// </summary>
    public class Summarry_Details
    {
        public string openShiftCount { get; set; }

        public string upcomingShiftCount { get; set; }

        public string unreadMessageCount { get; set; }

        public string newRemindersCount { get; set; }

        /// <summary>
        /// scheduleHour "8" and actualHour "6.5" give a difference of 1.5 only after both are
        /// parsed.
        /// </summary>
        public string scheduleHour { get; set; }

        public string actualHour { get; set; }
    }
}
