/*
 * Records one check-in for an appointment or facility shift, holding the check-in and check-out
 * times, an id, a check-in id and a response code, all as strings.
 */
namespace CareWorker.LocalDB.Tables
{
    public class CheckedIn
    {
        private string id;
        private string checkOutTime;
        private string checkInTime;
        private string checkInId;
        private string responseCode;
        private string appointmentId;
        private string facShiftId;

        [Newtonsoft.Json.JsonProperty(PropertyName = "facShiftId")]
        public string FacShiftId
        {
            get { return facShiftId; }
            set { facShiftId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "checkOutTime")]
        public string CheckOutTime
        {
            get { return checkOutTime; }
            set { checkOutTime = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "checkInTime")]
        public string CheckInTime
        {
            get { return checkInTime; }
            set { checkInTime = value; }
        }

        /// <summary>
        /// The C# name CheckinId differs in case from its key. The attribute governs output, so
        /// serialized JSON uses "checkInId".
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "checkInId")]
        public string CheckinId
        {
            get { return checkInId; }
            set { checkInId = value; }
        }

        /// <summary>
        /// IsResponseCode holds text, not a flag. It reads and writes the responseCode field under
        /// the "responseCode" key, and the Is prefix does not make it a boolean.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "responseCode")]
        public string IsResponseCode
        {
            get { return responseCode; }
            set { responseCode = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "appointmentId")]
        public string AppointmentId
        {
            get { return appointmentId; }
            set { appointmentId = value; }
        }

        public CheckedIn()
        { }
    }

}
