/*
 * Open shift list reply: a code, a message and an array of OpenShiftResponse entries. Each entry
 * is an appointment with client, dates, times, caregiver, rating, message, title, bonus and shift
 * type.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponseOpenShift
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        public OpenShiftResponse[] list { get; set; }
    }

    public class OpenShiftResponse
    {
        public string address { get; set; }

        public string appointmentId { get; set; }

        public string careClientName { get; set; }

        public string endTime { get; set; }

        public string fromDate { get; set; }

        public string startTime { get; set; }

        public string toDate { get; set; }

        public string caregiverUUID { get; set; }

        public string isActive { get; set; }

        public string clientName { get; set; }

        /// <summary>
        /// rating, bonus and isActive are strings; parse rating before sorting, because ordinal
        /// order puts "10" before "9".
        /// </summary>
        public string rating { get; set; }

        public string clientIdentifier { get; set; }

        public string message { get; set; }

        public string title { get; set; }

        public string bonus { get; set; }

        public string shiftType { get; set; }
    }
}
