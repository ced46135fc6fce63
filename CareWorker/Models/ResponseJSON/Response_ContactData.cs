/*
 * Contacts reply: JsonResponseEmergency wraps an array of GetContacts. Each entry is a person with
 * a relationship, postal address, phones, email, instructions and a care plan id.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponseEmergency
    {
        public string responseCode { get; set; }

        public string responseMessage { get; set; }

        public GetContacts[] list { get; set; }
    }

    public class GetContacts
    {
        public string lastName { get; set; }

        public string firstName { get; set; }

        public string relationship { get; set; }

        public string address { get; set; }

        public string family { get; set; }

        public string country { get; set; }

        public string city { get; set; }

        public string state { get; set; }

        public string postalCode { get; set; }

        /// <summary>
        /// otherPhone, mobilePhone and workPhone are three independent properties, and none is
        /// filled from another, so a caller choosing a number must check each one for null.
        /// </summary>
        public string otherPhone { get; set; }

        public string email { get; set; }

        public string mobilePhone { get; set; }

        public string emergencyInstruction { get; set; }

        public string workPhone { get; set; }

        public string carePlanId { get; set; }
    }
}
