/*
 * Holds only a response code and message, both as strings.
 */
namespace CareWorker.Models.RequestJSON
{
  public  class JsonResponseTask
    {
        public string responseMessage { get; set; }
        public string responseCode { get; set; }
    }
}
