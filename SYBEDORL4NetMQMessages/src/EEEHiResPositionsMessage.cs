/*
 * Carries a list of users, each pairing a device ID string with float X and Y coordinates; the
 * whole list serializes as one JSON array inside the message.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class EEEHiResPositionsMessage : Message
    {
        public IList<User> ActiveUsers { get; set; }
        public EEEHiResPositionsMessage(IList<User> activeUsers, DateTime timestamp) : base(timestamp)
        {
            this.ActiveUsers = activeUsers;
        }
    }

    [JsonObject(MemberSerialization.OptOut)]
    public class User
    {
        public string DeviceID { get; set; }
        public float X { get; set; }
        public float Y { get; set; }

        /// <summary>
        /// With no parameterless constructor, Json.NET builds User through this one, matching
        /// parameter names to JSON keys, so renaming a parameter away from its property breaks
        /// deserialization.
        /// </summary>
        public User(string deviceID, float x, float y)
        {
            this.DeviceID = deviceID;
            this.X = x;
            this.Y = y;
        }
    }
}
