/*
 * Holds one appointment or facility-shift record for a care client as a flat set of values. Each
 * value sits behind a public property that reads and writes a private field. Each property carries
 * a Newtonsoft JsonProperty attribute that fixes its JSON key. No setter validates, converts or
 * updates another member, so callers must keep related values consistent themselves, such as
 * FacilityShiftId with FacShiftId, or TotalTask with CompleteTask. Every value is a string except
 * IsSynced and IsClockedIn.
 */
namespace CareWorker.LocalDB.Tables
{
    /// <summary>
    /// The JSON keys are the camel-case field names, and the attribute decides the key, not the C#
    /// property name. A property can therefore be renamed without changing the wire format. Editing
    /// a PropertyName string, however, changes which key fills that property, and data already
    /// written under the old key would no longer load into it.
    /// </summary>
    public class AppointmentInfo_Fac_Clients
    {
        /// <summary>
        /// Backing fields start null, and isSynced and isClockedIn start false. A record built by
        /// the empty constructor, or deserialized from JSON that omits a key, keeps that member at
        /// this default.
        /// </summary>
        private string clientLocation;
        private string clientRate;
        private string recurrence;
        private string status;
        private string cancelBy;
        private string careClientName;
        private string appointmentId;
        private string clientIdentifier;
        private string imgUrl;
        private string careClientHomePhone;
        private string careClientMobilePhone;
        private string notifyStatus;
        private string isInvoiceCreate;
        private string bookId;
        /// <summary>
        /// FromDate, ToDate, StartTime and EndTime are plain strings with no format enforced here.
        /// Ordering them or computing a duration first needs a parse using whatever format the
        /// producer wrote.
        /// </summary>
        private string fromDate;
        private string toDate;
        private string startTime;
        private string endTime;
        private string uuid;
        private string shiftId;
        private string address;
        private string clientName;
        private string agencyContactNo;
        private string loginUUID;
        /// <summary>
        /// Latitude and Longitude are text, so getting coordinates needs a parse. A
        /// culture-sensitive parse can misread a value such as "12.5" under a culture whose decimal
        /// separator is a comma.
        /// </summary>
        private string latitude;
        private string longitude;
        private string caregiverUUID;
        private string cgAckTime;
        private string caregiverImageUrl;
        private string caregiverName;
        /// <summary>
        /// isFacility, isAttend, isInvoiceCreate and isVitalRecieve are strings rather than bools.
        /// Each flag is kept exactly as received, and any test of it is a string comparison, not a
        /// boolean check.
        /// </summary>
        private string isFacility;
        private string facilityUUID;
        private string facilityShiftId;
        /// <summary>
        /// The task counts are text, so both must be parsed before any arithmetic; for example, "6"
        /// of "8" gives 75 percent. Comparing the raw strings ordinally would put "10" before "9".
        /// </summary>
        private string totalTask;
        private string completeTask;
        /// <summary>
        /// isSynced and isClockedIn are the only non-string members, so they can never be null and
        /// read false until something sets them.
        /// </summary>
        private bool isSynced;
        private string shiftStatusLocal;
        private bool isClockedIn;
        private string id;
        /// <summary>
        /// facShiftId and facilityShiftId are separate fields under separate JSON keys, and setting
        /// one leaves the other untouched.
        /// </summary>
        private string facShiftId;
        private string isAttend;
        private string absentReasons;
        private string isVitalRecieve;

        /// <summary>
        /// The key keeps the spelling "isVitalRecieve"; JSON that spells it any other way leaves
        /// this property null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "isVitalRecieve")]
        public string IsVitalRecieve
        {
            get { return isVitalRecieve; }
            set { isVitalRecieve = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "isAttend")]
        public string IsAttend
        {
            get { return isAttend; }
            set { isAttend = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "absentReasons")]
        public string AbsentReasons
        {
            get { return absentReasons; }
            set { absentReasons = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "isClockedIn")]
        public bool IsClockedIn
        {
            get { return isClockedIn; }
            set { isClockedIn = value; }
        }

        /// <summary>
        /// IsSynced is just a stored bool; nothing in this class sets it when other members change.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "isSynced")]
        public bool IsSynced
        {
            get { return isSynced; }
            set { isSynced = value; }
        }

        /// <summary>
        /// ShiftStatusLocal and Status are independent values under different keys, and nothing
        /// here copies one into the other.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "shiftStatusLocal")]
        public string ShiftStatusLocal
        {
            get { return shiftStatusLocal; }
            set { shiftStatusLocal = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "clientLocation")]
        public string ClientLocation
        {
            get { return clientLocation; }
            set { clientLocation = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "clientRate")]
        public string ClientRate
        {
            get { return clientRate; }
            set { clientRate = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "recurrence")]
        public string Recurrence
        {
            get { return recurrence; }
            set { recurrence = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "status")]
        public string Status
        {
            get { return status; }
            set { status = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "cancelBy")]
        public string CancelBy
        {
            get { return cancelBy; }
            set { cancelBy = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "careClientName")]
        public string CareClientName
        {
            get { return careClientName; }
            set { careClientName = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "appointmentId")]
        public string AppointmentId
        {
            get { return appointmentId; }
            set { appointmentId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "clientIdentifier")]
        public string ClientIdentifier
        {
            get { return clientIdentifier; }
            set { clientIdentifier = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "imgUrl")]
        public string ImgUrl
        {
            get { return imgUrl; }
            set { imgUrl = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "careClientHomePhone")]
        public string CareClientHomePhone
        {
            get { return careClientHomePhone; }
            set { careClientHomePhone = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "careClientMobilePhone")]
        public string CareClientMobilePhone
        {
            get { return careClientMobilePhone; }
            set { careClientMobilePhone = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "notifyStatus")]
        public string NotifyStatus
        {
            get { return notifyStatus; }
            set { notifyStatus = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "isInvoiceCreate")]
        public string IsInvoiceCreate
        {
            get { return isInvoiceCreate; }
            set { isInvoiceCreate = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "bookId")]
        public string BookId
        {
            get { return bookId; }
            set { bookId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "fromDate")]
        public string FromDate
        {
            get { return fromDate; }
            set { fromDate = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "toDate")]
        public string ToDate
        {
            get { return toDate; }
            set { toDate = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "startTime")]
        public string StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "endTime")]
        public string EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "uuid")]
        public string Uuid
        {
            get { return uuid; }
            set { uuid = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "shiftId")]
        public string ShiftId
        {
            get { return shiftId; }
            set { shiftId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "address")]
        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "clientName")]
        public string ClientName
        {
            get { return clientName; }
            set { clientName = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "agencyContactNo")]
        public string AgencyContactNo
        {
            get { return agencyContactNo; }
            set { agencyContactNo = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "loginUUID")]
        public string LoginUUID
        {
            get { return loginUUID; }
            set { loginUUID = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "latitude")]
        public string Latitude
        {
            get { return latitude; }
            set { latitude = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "longitude")]
        public string Longitude
        {
            get { return longitude; }
            set { longitude = value; }
        }

        /// <summary>
        /// CaregiverUUID, LoginUUID and FacilityUUID are stored separately, and nothing in this
        /// class requires any of them to match another.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "caregiverUUID")]
        public string CaregiverUUID
        {
            get { return caregiverUUID; }
            set { caregiverUUID = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "cgAckTime")]
        public string CgAckTime
        {
            get { return cgAckTime; }
            set { cgAckTime = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "caregiverImageUrl")]
        public string CaregiverImageUrl
        {
            get { return caregiverImageUrl; }
            set { caregiverImageUrl = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "caregiverName")]
        public string CaregiverName
        {
            get { return caregiverName; }
            set { caregiverName = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "isFacility")]
        public string IsFacility
        {
            get { return isFacility; }
            set { isFacility = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "facilityUUID")]
        public string FacilityUUID
        {
            get { return facilityUUID; }
            set { facilityUUID = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "facilityShiftId")]
        public string FacilityShiftId
        {
            get { return facilityShiftId; }
            set { facilityShiftId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "totalTask")]
        public string TotalTask
        {
            get { return totalTask; }
            set { totalTask = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "completeTask")]
        public string CompleteTask
        {
            get { return completeTask; }
            set { completeTask = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "facShiftId")]
        public string FacShiftId
        {
            get { return facShiftId; }
            set { facShiftId = value; }
        }

        /// <summary>
        /// The public parameterless constructor lets Newtonsoft create an instance before assigning
        /// properties from JSON. It sets nothing, so every member keeps its default.
        /// </summary>
        public AppointmentInfo_Fac_Clients()
        { }
    }

}
