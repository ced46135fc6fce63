/*
 * Bundles a jwtToken with responseCode and responseMessage strings, all of them null until set.
 */
namespace CareWorker.Models.RequestJSON
{
   public class JsonAddPastSignature
    {

        public string jwtToken { get; set; }
        public string responseCode { get; set; }
        public string responseMessage { get; set; }

    }
}
