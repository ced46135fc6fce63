/*
 * Carries one physician contact entry for JSON exchange through Json.NET: a name, two address
 * lines, city, state, country, ZIP code, office phone and fax, plus Id and AppointmentID. Each
 * property passes straight through to a private string field. The JsonProperty attribute names the
 * key, so renaming a C# property leaves the JSON unchanged.
 */
namespace CareWorker.LocalDB.Tables
{
    public class Alerts_MedicalContacts
    {
        /// <summary>
        /// All eleven fields are strings that default to null, and a JSON key that is absent leaves
        /// its field null.
        /// </summary>
        private string appointmentID;
        private string physicianAddressLine1;
        private string physicianAddressLine2;
        private string physicianCity;
        private string physicianCountry;
        private string physicianFax;
        private string physicianName;
        private string physicianOfficePhone;
        private string physicianState;
        private string physicianZipCode;
        private string id;


        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Written as "appointmentID" with a capital D, which matches Alerts_EmergencyContacts
        /// rather than the "appointmentId" key used by Alerts_Table and AppointmentInfo.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "appointmentID")]
        public string AppointmentID
        {
            get { return appointmentID; }
            set { appointmentID = value; }
        }
        /// <summary>
        /// The address is split over two fields that nothing joins. A caller building a display
        /// address must combine PhysicianAddressLine1 and PhysicianAddressLine2 itself and handle a
        /// null second line.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "physicianAddressLine1")]
        public string PhysicianAddressLine1
        {
            get { return physicianAddressLine1; }
            set { physicianAddressLine1 = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "physicianAddressLine2")]
        public string PhysicianAddressLine2
        {
            get { return physicianAddressLine2; }
            set { physicianAddressLine2 = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "physicianCity")]
        public string PhysicianCity
        {
            get { return physicianCity; }
            set { physicianCity = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "physicianCountry")]
        public string PhysicianCountry
        {
            get { return physicianCountry; }
            set { physicianCountry = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "physicianFax")]
        public string PhysicianFax
        {
            get { return physicianFax; }
            set { physicianFax = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "physicianName")]
        public string PhysicianName
        {
            get { return physicianName; }
            set { physicianName = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "physicianOfficePhone")]
        public string PhysicianOfficePhone
        {
            get { return physicianOfficePhone; }
            set { physicianOfficePhone = value; }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "physicianState")]
        public string PhysicianState
        {
            get { return physicianState; }
            set { physicianState = value; }
        }
        /// <summary>
        /// The ZIP code is kept as text, so leading zeros survive and no format is enforced.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "physicianZipCode")]
        public string PhysicianZipCode
        {
            get { return physicianZipCode; }
            set { physicianZipCode = value; }
        }



    }
}
