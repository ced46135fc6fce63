/*
 * Physician reply: JsonResponseMedical wraps an array of GetPhysicians. Each entry holds a name,
 * two address lines, city, state, zip code, country, office phone and fax as strings.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponseMedical
    {
        public string responseCode { get; set; }

        public string responseMessage { get; set; }

        public GetPhysicians[] list { get; set; }
    }

    public class GetPhysicians
    {
        public string physicianAddressLine1 { get; set; }

        /// <summary>
        /// The second address line is its own property and stays null when unset.
        /// </summary>
        public string physicianAddressLine2 { get; set; }

        public string physicianCity { get; set; }

        public string physicianCountry { get; set; }

        public string physicianFax { get; set; }

        public string physicianName { get; set; }

        public string physicianOfficePhone { get; set; }

        public string physicianState { get; set; }

        public string physicianZipCode { get; set; }
    }



}
