/*
 * Minimal reply shape that carries only a response code and a response message.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class Json_GeneralResponse
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }
    }
}
