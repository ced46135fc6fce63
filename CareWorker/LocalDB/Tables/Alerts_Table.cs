/*
 * Models one alert report for an appointment, exchanged as JSON through Json.NET. It has eight
 * incident categories, each with a string flag and a matching Notes string, plus a general Notes,
 * the record Id, AppointmentId, CaregiverUUID and JwtToken. Each public property with a
 * JsonProperty attribute forwards to a private auto-property of the same name in lower camel case.
 * Only the public members are serialized, because the private ones are neither public nor
 * attributed. Every value is a string, so the flags are never turned into booleans here.
 */
namespace CareWorker.LocalDB.Tables
{
    public class Alerts_Table
    {


       
        /// <summary>
        /// The Notes properties come first and the flag properties follow them, but each XNotes
        /// pairs with its X by name only. Nothing keeps the two consistent, so a note can be set
        /// while its flag is still null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "caregiverInjuredByCombativeClientNotes")]
        public string CaregiverInjuredByCombativeClientNotes
        {
            get { return caregiverInjuredByCombativeClientNotes; }
            set { caregiverInjuredByCombativeClientNotes = value; }
        }
        /// <summary>
        /// The attribute string is spelled exactly as the payload key,
        /// "caregiverInjuredWhileAssesstigClientNotes". Changing the spelling would change the key
        /// that is written and read.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "caregiverInjuredWhileAssesstigClientNotes")]
        public string CaregiverInjuredWhileAssesstigClientNotes
        {
            get { return caregiverInjuredWhileAssesstigClientNotes; }
            set { caregiverInjuredWhileAssesstigClientNotes = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "clientConditionHasChangedNotes")]
        public string ClientConditionHasChangedNotes
        {
            get { return clientConditionHasChangedNotes; }
            set { clientConditionHasChangedNotes = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "clientFellNoInjuryNotes")]
        public string ClientFellNoInjuryNotes
        {
            get { return clientFellNoInjuryNotes; }
            set { clientFellNoInjuryNotes = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "clientFellTakenToHospitalNotes")]
        public string ClientFellTakenToHospitalNotes
        {
            get { return clientFellTakenToHospitalNotes; }
            set { clientFellTakenToHospitalNotes = value; }
        }
        /// <summary>
        /// As with the other keys, "wokenUpToProvaideCareNotes" must stay spelled as it is for this
        /// value to land in the same JSON key.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "wokenUpToProvaideCareNotes")]
        public string WokenUpToProvaideCareNotes
        {
            get { return wokenUpToProvaideCareNotes; }
            set { wokenUpToProvaideCareNotes = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "clientRequireScheduleChangeNotes")]
        public string ClientRequireScheduleChangeNotes
        {
            get { return clientRequireScheduleChangeNotes; }
            set { clientRequireScheduleChangeNotes = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "clientIsHospitalizedNotes")]
        public string ClientIsHospitalizedNotes
        {
            get { return clientIsHospitalizedNotes; }
            set { clientIsHospitalizedNotes = value; }
        }
        /// <summary>
        /// ClientIsHospitalized is the flag that pairs with ClientIsHospitalizedNotes. From here
        /// on, the properties use expression-bodied accessors, which behave the same as the
        /// block-bodied ones above.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "clientIsHospitalized")]
        public string ClientIsHospitalized { get => clientIsHospitalized; set => clientIsHospitalized = value; }
        /// <summary>
        /// JwtToken is an ordinary serialized string property. It is written out with the report
        /// fields whenever the object is serialized with default settings.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "jwtToken")]
        public string JwtToken { get => jwtToken; set => jwtToken = value; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "caregiverUUID")]
        public string CaregiverUUID { get => caregiverUUID; set => caregiverUUID = value; }
        /// <summary>
        /// The key here is "appointmentId" with a lower-case d, unlike the "appointmentID" key in
        /// the two contact classes.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "appointmentId")]
        public string AppointmentId { get => appointmentId; set => appointmentId = value; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string Id { get => id; set => id = value; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "clientFellNoInjury")]
        public string ClientFellNoInjury { get => clientFellNoInjury; set => clientFellNoInjury = value; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "clientFellTakenToHospital")]
        public string ClientFellTakenToHospital { get => clientFellTakenToHospital; set => clientFellTakenToHospital = value; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "clientConditionHasChanged")]
        public string ClientConditionHasChanged { get => clientConditionHasChanged; set => clientConditionHasChanged = value; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "caregiverInjuredWhileAssesstigClient")]
        public string CaregiverInjuredWhileAssesstigClient { get => caregiverInjuredWhileAssesstigClient; set => caregiverInjuredWhileAssesstigClient = value; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "caregiverInjuredByCombativeClient")]
        public string CaregiverInjuredByCombativeClient { get => caregiverInjuredByCombativeClient; set => caregiverInjuredByCombativeClient = value; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "wokenUpToProvaideCare")]
        public string WokenUpToProvaideCare { get => wokenUpToProvaideCare; set => wokenUpToProvaideCare = value; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "clientRequireScheduleChange")]
        public string ClientRequireScheduleChange { get => clientRequireScheduleChange; set => clientRequireScheduleChange = value; }
        /// <summary>
        /// This general Notes value is separate from the eight per-category Notes properties, and
        /// setting one never fills the others.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "notes")]
        public string Notes { get => notes; set => notes = value; }



        /// <summary>
        /// Private auto-properties, not fields, back the public properties. Because they are not
        /// public and carry no JsonProperty attribute, Json.NET skips them, so each value is
        /// serialized only once, under its attribute key.
        /// </summary>
        private string clientFellNoInjury { get; set; }
        private string clientFellTakenToHospital { get; set; }
        private string clientConditionHasChanged { get; set; }
        private string caregiverInjuredWhileAssesstigClient { get; set; }
        private string caregiverInjuredByCombativeClient { get; set; }
        private string wokenUpToProvaideCare { get; set; }
        private string clientRequireScheduleChange { get; set; }
        private string notes { get; set; }
        private string id { get; set; }
        private string appointmentId { get; set; }
        private string caregiverUUID { get; set; }
        private string jwtToken { get; set; }
        private string clientIsHospitalized { get; set; }
        private string caregiverInjuredByCombativeClientNotes { get; set; }
        private string caregiverInjuredWhileAssesstigClientNotes { get; set; }
        private string clientConditionHasChangedNotes { get; set; }
        private string clientFellNoInjuryNotes { get; set; }
        private string clientFellTakenToHospitalNotes { get; set; }
        private string wokenUpToProvaideCareNotes { get; set; }
        private string clientRequireScheduleChangeNotes { get; set; }
        /// <summary>
        /// Like all the backing properties above, this one starts null, and a missing JSON key
        /// leaves it null.
        /// </summary>
        private string clientIsHospitalizedNotes { get; set; }


    }
}
