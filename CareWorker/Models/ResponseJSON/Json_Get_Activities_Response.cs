/*
 * Activities reply: an array whose element type is named relative to the enclosing namespaces
 * through RequestJSON, plus one daily-notes string.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class Json_Get_Activities_Response
    {
        public string responseCode { get; set; }

        public string responseMessage { get; set; }

        public RequestJSON.Json_Fac_ActivityList[] dataList { get; set; }

        public string dailyNotes { get; set; }
    }
}
