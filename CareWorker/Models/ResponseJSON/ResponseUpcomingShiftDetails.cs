/*
 * Open shift details reply: a code, a message and an array of shift entries that hold the client,
 * dates, times, address, allergies, bonus, pets and coordinates.
 */
using System.Net.Http;

namespace CareWorker.Models.ResponseJSON
{
    public class OpenShiftDetailsResponse
    {
        public string responseCode { get; set; }

        public string responseMessage { get; set; }

        public OpenShiftDetails[] list { get; set; }

    }

    public class OpenShiftDetails
    {
        public string clientName { get; set; }

        public string fromDate { get; set; }

        public string toDate { get; set; }

        public string startTime { get; set; }

        public string endTime { get; set; }

        public string address { get; set; }

        public string cityAddress { get; set; }

        public string allergies { get; set; }

        /// <summary>
        /// bonus is text and defaults to null, so any amount must be null-checked and parsed before
        /// arithmetic.
        /// </summary>
        public string bonus { get; set; }

        public string pets { get; set; }

        public string latitude { get; set; }

        public string longitude { get; set; }
    }
}
