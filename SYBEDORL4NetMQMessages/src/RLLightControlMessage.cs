/*
 * Holds one int podium ID and the base timestamp, serialized as a two-field JSON object.
 */
using System;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class RLLightControlMessage : Message
    {
        public int PodiumID { get; set; }

        public RLLightControlMessage(int podiumID, DateTime timestamp) : base(timestamp)
        {
            this.PodiumID = podiumID;
        }
    }
}
