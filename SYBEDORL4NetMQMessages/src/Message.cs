/*
 * Root of each message class, holding only the timestamp that every derived constructor passes up
 * through base(timestamp).
 */
using System;
using Newtonsoft.Json;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class Message
    {
        public DateTime Timestamp { set; get; }

        public Message(DateTime timestamp)
        {
            this.Timestamp = timestamp;
        }
    }
}
