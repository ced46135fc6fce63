namespace CareWorker.LocalDB.Tables
{
    /// <summary>
    /// A yes/no care-task question of an appointment, stored for offline work when the shift is
    /// downloaded.
    /// </summary>
    public class YesNoTask
    {
        /// <summary>
        /// The private properties hold the values. Json.NET reads and writes only the public
        /// properties below, under their JsonProperty names.
        /// </summary>
        private string id { get; set; }
        private string appointmentId { get; set; }
        private string queId { get; set; }
        private string subCategory { get; set; }
        private string type { get; set; }
        private string subCatId { get; set; }
        private string questions { get; set; }
        private string prn { get; set; }

        /// <summary>
        /// Each PropertyName must match the key in the server's JSON. A key that is absent or
        /// renamed leaves the property null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "appointmentId")]
        public string AppointmentId
        {
            get { return appointmentId; }
            set { appointmentId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "queId")]
        public string QueId
        {
            get { return queId; }
            set { queId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "subCategory")]
        public string SubCategory
        {
            get { return subCategory; }
            set { subCategory = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "type")]
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "subCatId")]
        public string SubCatId
        {
            get { return subCatId; }
            set { subCatId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "questions")]
        public string Questions
        {
            get { return questions; }
            set { questions = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "prn")]
        public string Prn
        {
            get { return prn; }
            set { prn = value; }
        }

        /// <summary>
        /// The public parameterless constructor lets Json.NET create an instance before it sets the
        /// properties.
        /// </summary>
        public YesNoTask()
        { }
    }

}
