/*
 * Holds one device ID string and the base timestamp; its JSON body is just these two fields.
 */
using System;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class GetUserSessionMessage : Message
    {
        public string DeviceID { get; set; }

        public GetUserSessionMessage(string deviceID, DateTime timestamp) : base(timestamp)
        {
            this.DeviceID = deviceID;
        }
    }
}
