/*
 * Stores one answered care-task question for an appointment or facility shift. It holds the
 * category and subcategory, the question id and text, the answer, notes, a PRN value, two active
 * flags, a type, a creation time and a response code. All values are strings behind
 * JSON-attributed public properties, and no setter touches any other member.
 */
using System;

namespace CareWorker.LocalDB.Tables
{
    public class Clockin_CareTask
    {
        /// <summary>
        /// facShiftId is a plain field, while the other backing members are private
        /// auto-properties. Both kinds are private and unattributed, so callers and Newtonsoft's
        /// default resolver treat them the same way.
        /// </summary>
        private string facShiftId;
        private string appointmentId { get; set; }
        private string category { get; set; }
        private string subCategory { get; set; }
        /// <summary>
        /// The question id and the question text are stored side by side, and nothing here keeps
        /// them in step.
        /// </summary>
        private string queId { get; set; }
        private string answer { get; set; }
        /// <summary>
        /// createdOn is text, so ordering entries by it is a string comparison unless the value is
        /// parsed first.
        /// </summary>
        private string createdOn { get; set; }
        /// <summary>
        /// isActive and isActiveIn are distinct string members under distinct keys, and neither is
        /// derived from the other.
        /// </summary>
        private string isActive { get; set; }
        private string isActiveIn { get; set; }
        private string type { get; set; }
        private string subCatId { get; set; }
        private string questions { get; set; }
        private string id { get; set; }
        private string responseCode { get; set; }
        private string notes { get; set; }
        private string prn { get; set; }

        /// <summary>
        /// The C# name PRN maps to the lowercase key "prn", and renaming the property leaves that
        /// key as it is.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "prn")]
        public string PRN
        {
            get { return prn; }
            set { prn = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "facShiftId")]
        public string FacShiftId
        {
            get { return facShiftId; }
            set { facShiftId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "notes")]
        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "appointmentId")]
        public string AppointmentId
        {
            get { return appointmentId; }
            set { appointmentId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "category")]
        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "subCategory")]
        public string SubCategory
        {
            get { return subCategory; }
            set { subCategory = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "queId")]
        public string QueId
        {
            get { return queId; }
            set { queId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "answer")]
        public string Answer
        {
            get { return answer; }
            set { answer = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "createdOn")]
        public string CreatedOn
        {
            get { return createdOn; }
            set { createdOn = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "isActive")]
        public string IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "isActiveIn")]
        public string IsActiveIn
        {
            get { return isActiveIn; }
            set { isActiveIn = value; }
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

        /// <summary>
        /// ResponseCode is plain text written under "responseCode", and this class attaches no
        /// meaning to particular values.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "responseCode")]
        public string ResponseCode
        {
            get { return responseCode; }
            set { responseCode = value; }
        }

        public Clockin_CareTask()
        { }
    }

}
