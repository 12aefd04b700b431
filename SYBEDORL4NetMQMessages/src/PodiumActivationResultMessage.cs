/*
 * Holds whether the podium was available and a float success rate, with the base timestamp,
 * serialized to JSON by property name.
 */
using System;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class PodiumActivationResultMessage : Message
    {
        public bool PodiumAvailable { get; set; }
        public float SuccessRate { get; set; }

        public PodiumActivationResultMessage(bool podiumAvailable, float successRate, DateTime timestamp) : base(timestamp)
        {
            this.PodiumAvailable = podiumAvailable;
            this.SuccessRate = successRate;
        }
    }
}
