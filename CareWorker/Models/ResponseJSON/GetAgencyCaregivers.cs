/*
 * Data holders for an agency list reply. JsonResponseAgencyData wraps an array of Agencylist
 * entries. Each entry nests its own array of AgencyContactList records, so there are two levels of
 * arrays to walk.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponseAgencyData
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        public Agencylist[] list { get; set; }

    }

    public class Agencylist
    {

        public string firstName { get; set; }

        public string caregiverId { get; set; }

        public string clientIdentifier { get; set; }

        public string clientLocation { get; set; }


        public string clientId { get; set; }


        public string caregiverIdentifier { get; set; }


        public string userType { get; set; }


        public string contactNo { get; set; }


        public string companyName { get; set; }

        public string imageUrl { get; set; }

        /// <summary>
        /// This array is null until assigned, like the outer list, so both levels need a null check
        /// before looping.
        /// </summary>
        public AgencyContactList[] contactList { get; set; }

    }

    public class AgencyContactList
    {
        public string contactNo { get; set; }

        public string extraString { get; set; }

        public string companyName { get; set; }

        public string caregiverId { get; set; }

    }


}
