/*
 * Carries an int event type and a float time remaining, with the base timestamp, serialized to
 * JSON by property name.
 */
using System;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class DramaticEventMessage : Message
    {
        public int Type { get; set; }
        public float TimeRemaining { get; set; }

        public DramaticEventMessage(int type, float timeRemaining, DateTime timestamp) : base(timestamp)
        {
            this.Type = type;
            this.TimeRemaining = timeRemaining;
        }
    }
}
