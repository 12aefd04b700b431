/*
 * Pairs a device ID string with a user RFID string under the base timestamp, giving a JSON object
 * with those three fields.
 */
using System;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class RegisterUserMessage : Message
    {
        public string DeviceID { get; set; }
        public string UserRFID { get; set; }

        public RegisterUserMessage(string deviceID, string userRFID, DateTime timestamp) : base(timestamp)
        {
            this.DeviceID = deviceID;
            this.UserRFID = userRFID;
        }
    }
}
