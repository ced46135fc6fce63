/*
 * Describes one scheduled appointment or shift for JSON exchange through Json.NET. It holds client
 * and caregiver details, dates and times, location, facility links, task counts, clock-in state
 * and sync state. Each public property passes through to a private field declared at the bottom of
 * the class with no conversion, so values read back exactly as stored. Nearly every value,
 * including times, coordinates, limits and counts, is a string, which leaves all parsing to the
 * code that uses them. Only IsClockedIn, IsSynced and DitanceInMiles are value types, which
 * changes how missing or null JSON values behave for those three.
 */
namespace CareWorker.LocalDB.Tables
{
    public class AppointmentInfo
    {

        /// <summary>
        /// ClockInOutMinuteLimit is text. A caller comparing it with an elapsed time must parse it
        /// first and decide what to do when it is null or not a number, since this class does
        /// neither.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "clockInOutMinuteLimit")]
        public string ClockInOutMinuteLimit
        {
            get { return clockInOutMinuteLimit; }
            set { clockInOutMinuteLimit = value; }
        }
        /// <summary>
        /// GeoFenceRadius is also a string with no unit or range check here, so any distance
        /// comparison has to parse it first.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "geoFenceRadius")]
        public string GeoFenceRadius
        {
            get { return geoFenceRadius; }
            set { geoFenceRadius = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "notes")]
        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// IsClockedIn is a bool, so a JSON object without "isClockedIn" leaves it false. An
        /// explicit JSON null for it makes Json.NET throw during deserialization, because a bool
        /// cannot hold null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "isClockedIn")]
        public bool IsClockedIn
        {
            get { return isClockedIn; }
            set { isClockedIn = value; }
        }
        /// <summary>
        /// IsSynced follows the same rule: when the key is absent the value is false, so a record
        /// read from a payload that lacks "isSynced" reads as not synced.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "isSynced")]
        public bool IsSynced
        {
            get { return isSynced; }
            set { isSynced = value; }
        }
        /// <summary>
        /// ShiftStatusLocal and Status (key "status") are independent strings, and setting one
        /// never changes the other.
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
        /// <summary>
        /// AppointmentId is written as "appointmentId" with a lower-case d, while the contact
        /// classes use "appointmentID". Id (key "id") is a separate value that nothing here ties to
        /// it.
        /// </summary>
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
        /// <summary>
        /// IsInvoiceCreate, IsFacility and IsVitalReceive look like flags but are strings, so their
        /// meaning depends on how callers compare the text. To a string comparison, "true", "True"
        /// and "1" are three different values.
        /// </summary>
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
        /// <summary>
        /// FromDate, ToDate, StartTime and EndTime hold dates and times as unparsed text. Building
        /// a DateTime from them is up to the caller, and the result depends on the format the text
        /// arrives in.
        /// </summary>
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
        /// <summary>
        /// Uuid, LoginUUID, CaregiverUUID and FacilityUUID are four separate string keys, and no
        /// code here relates one to another.
        /// </summary>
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
        /// <summary>
        /// Latitude and Longitude are strings, so they must be parsed before any distance can be
        /// computed. Parsing them with a culture whose decimal separator is a comma would not read
        /// "12.5" as twelve and a half.
        /// </summary>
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
        /// <summary>
        /// TotalTask and CompleteTask are counts held as strings. A progress figure such as "3" of
        /// "5" needs both parsed, and a TotalTask of null or zero has to be handled before
        /// dividing.
        /// </summary>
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
        /// <summary>
        /// DitanceInMiles is a double written under the key "ditanceInMiles", spelled as it stands.
        /// An absent key leaves it 0.0, which cannot be told apart from a real distance of zero,
        /// and a JSON null makes deserialization throw.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "ditanceInMiles")]
        public double DitanceInMiles
        {
            get { return ditanceInMiles; }
            set { ditanceInMiles = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "isVitalReceive")]
        public string IsVitalReceive
        {
            get { return isVitalReceive; }
            set { isVitalReceive = value; }
        }
        /// <summary>
        /// CheckInTime and CheckOutTime are strings kept apart from StartTime and EndTime, and
        /// nothing here orders or compares the two pairs.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "checkInTime")]
        public string CheckInTime
        {
            get { return checkInTime; }
            set { checkInTime = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "checkOutTime")]
        public string CheckOutTime
        {
            get { return checkOutTime; }
            set { checkOutTime = value; }
        }



        /// <summary>
        /// The backing fields are declared after the properties that use them, which C# allows.
        /// Every string field starts null.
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
        private string latitude;
        private string longitude;
        private string caregiverUUID;
        private string cgAckTime;
        private string caregiverImageUrl;
        private string caregiverName;
        private string isFacility;
        private string facilityUUID;
        private string facilityShiftId;
        private string totalTask;
        private string completeTask;
        /// <summary>
        /// isSynced, isClockedIn and ditanceInMiles are the only non-string fields, so they start
        /// as false, false and 0.0 rather than null.
        /// </summary>
        private bool isSynced;
        private string shiftStatusLocal;
        private bool isClockedIn;
        private string id;
        private string notes;
        private string geoFenceRadius;
        private string clockInOutMinuteLimit;
        private double ditanceInMiles;
        private string isVitalReceive;
        private string checkInTime;
        /// <summary>
        /// checkOutTime, like checkInTime, stays null until it is set or deserialized, so an
        /// appointment whose JSON lacks that key reads back with a null check-out time.
        /// </summary>
        private string checkOutTime;
    }
}
