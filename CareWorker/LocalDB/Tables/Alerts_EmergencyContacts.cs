/*
 * Holds one emergency contact record as plain string data that Json.NET maps to and from JSON
 * objects. Each public property reads and writes its own private field and carries a JsonProperty
 * attribute that fixes the JSON key, so renaming a C# property leaves the wire format unchanged,
 * while editing an attribute string changes it. No property validates, trims or derives anything,
 * so values round-trip exactly as they were set.
 */
namespace CareWorker.LocalDB.Tables
{
    public class Alerts_EmergencyContacts
    {
        
        /// <summary>
        /// Every field is a string and starts as null, so a JSON object that omits a key leaves the
        /// matching field null rather than empty. Readers must handle null for any of them.
        /// </summary>
        private string appointmentID;
        private string lastName;
        private string firstName;
        private string relationship;
        private string address;
        private string family;
        private string country;
        private string city;
        private string state;
        private string postalCode;
        private string otherPhone;
        private string email;
        private string mobilePhone;
        private string emergencyInstruction;
        private string workPhone;
        private string carePlanId;
        private string id;



       

      

        /// <summary>
        /// Json.NET uses this attribute string, not the property name, as the key it writes, so the
        /// output key is "id" in lower case.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// When this class is serialized it writes the key as "appointmentID" with a capital D.
        /// Alerts_Table and AppointmentInfo write "appointmentId" instead, so the same value
        /// appears under two spellings across these classes.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "appointmentID")]
        public string AppointmentID
        {
            get { return appointmentID; }
            set { appointmentID = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "lastName")]
        public string LastName
        {
            get { return lastName; }
            set { lastName = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "firstName")]
        public string FirstName
        {
            get { return firstName; }
            set { firstName = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "relationship")]
        public string Relationship
        {
            get { return relationship; }
            set { relationship = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "address")]
        public string Address
        {
            get { return address; }
            set { address = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "family")]
        public string Family
        {
            get { return family; }
            set { family = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "country")]
        public string Country
        {
            get { return country; }
            set { country = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "city")]
        public string City
        {
            get { return city; }
            set { city = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "state")]
        public string State
        {
            get { return state; }
            set { state = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "postalCode")]
        public string PostalCode
        {
            get { return postalCode; }
            set { postalCode = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "otherPhone")]
        public string OtherPhone
        {
            get { return otherPhone; }
            set { otherPhone = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "email")]
        public string Email
        {
            get { return email; }
            set { email = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "mobilePhone")]
        public string MobilePhone
        {
            get { return mobilePhone; }
            set { mobilePhone = value; }
        }
        /// <summary>
        /// EmergencyInstruction is free text that is stored exactly as given, and nothing here
        /// limits its length or content.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "emergencyInstruction")]
        public string EmergencyInstruction
        {
            get { return emergencyInstruction; }
            set { emergencyInstruction = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "workPhone")]
        public string WorkPhone
        {
            get { return workPhone; }
            set { workPhone = value; }
        }
        /// <summary>
        /// CarePlanId is a plain string like the other identifiers, and nothing in the class
        /// relates it to AppointmentID or Id.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "carePlanId")]
        public string CarePlanId
        {
            get { return carePlanId; }
            set { carePlanId = value; }
        }

    }
}
