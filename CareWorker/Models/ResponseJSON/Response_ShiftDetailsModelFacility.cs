/*
 * Facility notes reply: a code, a message and an array of entries, each holding one notes string.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class Json_Fac_Notes_Response
    {
        public string responseCode { get; set; }

        public string responseMessage { get; set; }

        public Json_Fac_Notes_Model[] dataList { get; set; }
    }

    public class Json_Fac_Notes_Model
    {
        public string notes { get; set; }
    }
}
