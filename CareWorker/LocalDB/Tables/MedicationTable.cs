/*
 * Holds one medication record as a flat set of string values that Json.NET can convert to and from
 * a JSON object. Each value sits in a private auto-property and is exposed by a public wrapper
 * whose JsonProperty attribute fixes the JSON key. Json.NET's default contract reads only public
 * members, so the wrappers alone define the wire shape. No value is parsed or checked: amounts,
 * times and dosages travel as the text the caller set, and an unset value stays null.
 */
using Newtonsoft.Json;

namespace CareWorker.LocalDB.Tables
{
    public class MedicationTable
    {

        /// <summary>
        /// These private stores are storage only. Json.NET skips private members that have no
        /// attribute, so a value added here without a public, attributed wrapper never appears in
        /// serialized output and is never filled from JSON.
        /// </summary>
        private string id { get; set; }
        private string careClientUUID { get; set; }
        private string medicationId { get; set; }
        private string status { get; set; }
        private string dosage { get; set; }
        private string givenFor { get; set; }
        private string frequency { get; set; }
        private string route { get; set; }
        private string timeofDay { get; set; }
        private string amount { get; set; }
        private string createdBy { get; set; }
        private string typeOfMedication { get; set; }
        private string instructions { get; set; }
        private string pharmacyName { get; set; }
        private string precautions { get; set; }
        private string prescribedBy { get; set; }
        private string appointmentId { get; set; }
        /// <summary>
        /// The token is one more string value of the record, so it is written into the JSON next to
        /// the medication data whenever the object is serialized.
        /// </summary>
        private string jwtToken { get; set; }
        
        /// <summary>
        /// amountUnit and numberOfPills are separate strings from amount. A quantity and its unit
        /// are therefore two values, and nothing in this class combines, converts or checks them
        /// against each other.
        /// </summary>
        private string amountUnit { get; set; }
        private string numberOfPills { get; set; }

        /// <summary>
        /// Serialized data carries the PropertyName strings, not the C# property names. Renaming a
        /// property leaves the JSON unchanged, while editing a PropertyName string changes the key
        /// that every reader of this JSON receives.
        /// </summary>
        [JsonProperty(PropertyName = "amountUnit")]
        public string AmountUnit
        {
            get { return amountUnit; }
            set { amountUnit = value; }
        }
        [JsonProperty(PropertyName = "numberOfPills")]
        public string NumberOfPills
        {
            get { return numberOfPills; }
            set { numberOfPills = value; }
        }
        [JsonProperty(PropertyName = "appointmentId")]
        public string AppointmentId
        {
            get { return appointmentId; }
            set { appointmentId = value; }
        }
        [JsonProperty(PropertyName = "jwtToken")]
        public string JwtToken
        {
            get { return jwtToken; }
            set { jwtToken = value; }
        }
        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        [JsonProperty(PropertyName = "careClientUUID")]
        public string CareClientUUID
        {
            get { return careClientUUID; }
            set { careClientUUID = value; }
        }
        [JsonProperty(PropertyName = "medicationId")]
        public string MedicationId
        {
            get { return medicationId; }
            set { medicationId = value; }
        }
        [JsonProperty(PropertyName = "status")]
        public string Status
        {
            get { return status; }
            set { status = value; }
        }
        [JsonProperty(PropertyName = "dosage")]
        public string Dosage
        {
            get { return dosage; }
            set { dosage = value; }
        }
        [JsonProperty(PropertyName = "givenFor")]
        public string GivenFor
        {
            get { return givenFor; }
            set { givenFor = value; }
        }
        [JsonProperty(PropertyName = "frequency")]
        public string Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }
        [JsonProperty(PropertyName = "amount")]
        public string Amount
        {
            get { return amount; }
            set { amount = value; }
        }
        [JsonProperty(PropertyName = "createdBy")]
        public string CreatedBy
        {
            get { return createdBy; }
            set { createdBy = value; }
        }
        /// <summary>
        /// The emitted key is exactly timeofDay, with a lowercase o, following the field's own
        /// casing rather than a camel-cased TimeOfDay. Any code that builds or reads this key by
        /// hand must use the same spelling.
        /// </summary>
        [JsonProperty(PropertyName = "timeofDay")]
        public string TimeofDay
        {
            get { return timeofDay; }
            set { timeofDay = value; }
        }
        [JsonProperty(PropertyName = "typeOfMedication")]
        public string TypeOfMedication
        {
            get { return typeOfMedication; }
            set { typeOfMedication = value; }
        }
        [JsonProperty(PropertyName = "instructions")]
        public string Instructions
        {
            get { return instructions; }
            set { instructions = value; }
        }
        [JsonProperty(PropertyName = "pharmacyName")]
        public string PharmacyName
        {
            get { return pharmacyName; }
            set { pharmacyName = value; }
        }
        [JsonProperty(PropertyName = "precautions")]
        public string Precautions
        {
            get { return precautions; }
            set { precautions = value; }
        }
        [JsonProperty(PropertyName = "prescribedBy")]
        public string PrescribedBy
        {
            get { return prescribedBy; }
            set { prescribedBy = value; }
        }

    }
}
