/*
 * Reply to composing a message: a response code, a response message and an employee identifier,
 * all as strings.
 */
using System.Net.Http;

namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponseComposeMsg
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        public string EmployeeUniqueId { get; set; }
    }
}
