/*
 * Wraps a list of device records, each with a device ID, a tag ID string and a current location
 * string; the list serializes as one JSON array.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class RegisteredDevicesMessage : Message
    {
        public List<RegisteredDevice> RegisteredDevices { get; set; }

        public RegisteredDevicesMessage(List<RegisteredDevice> registeredDevices, DateTime timestamp) : base(timestamp)
        {
            this.RegisteredDevices = registeredDevices;
        }
    }

    [JsonObject(MemberSerialization.OptOut)]
    public class RegisteredDevice
    {
        public string DeviceID { get; set; }
        public string QuuppaTagID { get; set; }
        public string CurrentLocation { get; set; }

        /// <summary>
        /// All three fields are strings, so the tag ID is kept as text here, while the activation
        /// messages carry an int TagID.
        /// </summary>
        public RegisteredDevice(string deviceID, string quuppaTagID, string currentLocation)
        {
            this.DeviceID = deviceID;
            this.QuuppaTagID = quuppaTagID;
            this.CurrentLocation = currentLocation;
        }
    }
}
