/*
 * Message box reply types. JsonResponseOutbox can carry a dataList of sent-message details, each
 * with a nested attachment array, and a messageList of summary rows. PreviousShiftDetail records a
 * past shift, and JsonResponse_ClientModel wraps ShiftDetailsModel entries. Every array property
 * here is null until assigned.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponseOutbox
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        /// <summary>
        /// dataList and messageList are independent properties, so each one needs its own null
        /// check.
        /// </summary>
        public JsonResponseMsgSendDetails[] dataList { get; set; }

        public JsonResponse_Outbox_List[] messageList { get; set; }
    }

    public class JsonResponseMsgSendDetails
    {
        public string patientId { get; set; }

        public string messageFrom { get; set; }

        public string messageTitle { get; set; }

        public string message { get; set; }

        public string photoUrl { get; set; }

        public string messageId { get; set; }

        public string createdOn { get; set; }

        public string isDelivered { get; set; }

        public string createdBy { get; set; }

        public string fromIdentifier { get; set; }

        public string boxType { get; set; }

        public string clientIdentfier { get; set; }

        /// <summary>
        /// Nested array: each message can hold zero or more JsonAttachment entries, and each entry
        /// carries only a url.
        /// </summary>
        public JsonAttachment[] messageAttachment { get; set; }
    }

    public class JsonAttachment
    {
        public string url { get; set; }
    }

    /// <summary>
    /// This type has the same seventeen properties as JsonResponse_InboxMsgList but is a separate
    /// type, so a change to one does not reach the other.
    /// </summary>
    public class JsonResponse_Outbox_List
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

    public class PreviousShiftDetail
    {
        public string careClientName { get; set; }

        public string checkInTime { get; set; }

        public string checkOutTime { get; set; }

        public string rating { get; set; }

        /// <summary>
        /// isCaregiverSign is a string here, as it is in JsonResponseGetClockStatus.
        /// </summary>
        public string isCaregiverSign { get; set; }

    }

    public class JsonResponse_ClientModel
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        public ShiftDetailsModel[] list { get; set; }
    }
}
