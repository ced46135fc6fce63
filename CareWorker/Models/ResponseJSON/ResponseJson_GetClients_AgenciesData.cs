/*
 * Wraps a code, a message and an array of entries. Each entry combines client, caregiver and
 * agency details in flat string properties.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class ResponseJson_GetClients_AgenciesData
    {
        public string responseCode { get; set; }
        public string responseMessage { get; set; }
        public ResponseJson_AgencySpecificData[] list { get; set; }
    }

    public class ResponseJson_AgencySpecificData
    {
        public string imageUrl { get; set; }
        public string address { get; set; }     
        public string clientLocation { get; set; }       
        public string clientId { get; set; }        
        public string caregiverIdentifier { get; set; }       
        public string contactNo { get; set; }
        /// <summary>
        /// companyName and CompanyName are two properties that differ only by case, and each keeps
        /// its own value.
        /// </summary>
        public string companyName { get; set; }
        public string baseUrl { get; set; }
        public string firstName { get; set; }
        public string caregiverId { get; set; }
        public string LogoImage { get; set; }
        public string clientIdentifier { get; set; }
        public string ClientLocationId { get; set; }
        /// <summary>
        /// miles is a string, so it has to be converted to a number before any arithmetic or
        /// sorting by distance.
        /// </summary>
        public string miles { get; set; }
        public string CompanyName { get; set; }
        public string clientFirstName { get; set; }
        public string clientLastName { get; set; }
        public string AgencyCOntactNo { get; set; }

        public string caregiverFirstName { get; set; }
        public string caregiverLastName { get; set; }
        public string caregiverImgUrl { get; set; }


    }
}
