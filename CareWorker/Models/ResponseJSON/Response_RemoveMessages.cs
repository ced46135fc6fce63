/*
 * Delete shape: a type string plus an array that pairs each messageId with its fromIdentifier.
 */
using System.Runtime.CompilerServices;

namespace CareWorker.Models.ResponseJSON
{
    public class Json_Delete_Model
    {
        public Delete_Msg_Model[] messageIdList { get; set; }

        public string type { get; set; }
    }

    public class Delete_Msg_Model
    {
        public string messageId { get; set; }

        public string fromIdentifier { get; set; }
    }
}
