using Newtonsoft.Json;
using System.Text;

namespace SYBEDOR.L4.NetMQ.Messages
{
    public static class Utils
    {
        /// <summary>
        /// Throws on malformed JSON; returns null for the JSON literal null.
        /// </summary>
        public static T Deserialize<T>(byte[] data) where T : Message
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
        }

        public static byte[] Serialize<T>(T message) where T : Message
        {
            // SerializeObject writes the runtime type, so derived fields are included even when T
            // is a base type.
            var data = JsonConvert.SerializeObject(message);
            return Encoding.UTF8.GetBytes(data);
        }
    }
}
