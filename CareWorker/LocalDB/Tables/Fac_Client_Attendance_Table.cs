/*
 * Records whether one care client attended a facility shift, along with a reason. The record is
 * keyed by caregiver, appointment and facility-shift identifiers, and every value is a string
 * behind a JSON-attributed property.
 */
namespace CareWorker.LocalDB.Tables
{
    public class Fac_Client_Attendance_Table
    {
        private string caregiverUUID;
        private string appointmentId;
        private string facilityShiftId;
        private string careClientUUID;
        /// <summary>
        /// isAttend is text, so attendance is read by comparing strings. reason is a separate
        /// member, and nothing here requires it to be set or cleared to match isAttend.
        /// </summary>
        private string isAttend;
        private string reason;
        private string id;

        [Newtonsoft.Json.JsonProperty(PropertyName = "caregiverUUID")]
        public string CaregiverUUID
        {
            get { return caregiverUUID; }
            set { caregiverUUID = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "appointmentId")]
        public string AppointmentId
        {
            get { return appointmentId; }
            set { appointmentId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "facilityShiftId")]
        public string FacilityShiftId
        {
            get { return facilityShiftId; }
            set { facilityShiftId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "careClientUUID")]
        public string CareClientUUID
        {
            get { return careClientUUID; }
            set { careClientUUID = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "isAttend")]
        public string IsAttend
        {
            get { return isAttend; }
            set { isAttend = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "reason")]
        public string Reason
        {
            get { return reason; }
            set { reason = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// The empty constructor lets Newtonsoft create the record, and any key absent from the
        /// JSON leaves its member null.
        /// </summary>
        public Fac_Client_Attendance_Table()
        { }
    }

}
