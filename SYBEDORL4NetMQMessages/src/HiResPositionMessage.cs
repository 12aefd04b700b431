/*
 * Holds one float X and Y position with the base timestamp; unlike the multi-user positions
 * message, it names no device.
 */
using System;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class HiResPositionMessage : Message
    {
        public float X { get; set; }
        public float Y { get; set; }

        public HiResPositionMessage(float x, float y, DateTime timestamp) : base(timestamp)
        {
            this.X = x;
            this.Y = y;
        }
    }
}
