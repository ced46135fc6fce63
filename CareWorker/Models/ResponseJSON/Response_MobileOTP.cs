/*
 * Holds a code and message plus the user's identity and session values: uuid, jwtToken, names,
 * email and image URL. Status flags such as isMailVerified arrive as strings, not bools.
 */
namespace CareWorker.Models.ResponseJSON
{
   public class Response_MobileOTP
    {

        public string responseCode { get; set; }
        public string responseMessage { get; set; }
        public string imgURL { get; set; }
        public string emailStatus { get; set; }
        public string email { get; set; }
        public string uuid { get; set; }
        public string jwtToken { get; set; }
        public string firstName { get; set; }
   
        public string lastName { get; set; }
        public string isMailVerified { get; set; }
        public string isConnectedWithAnyAgency { get; set; }
       }
}
