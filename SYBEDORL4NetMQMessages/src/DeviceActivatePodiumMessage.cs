/*
 * Carries an int tag ID and a list of scanned specimen strings, with the timestamp held by the
 * base class, as one JSON object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class DeviceActivatePodiumMessage : Message
    {
        public int TagID { get; set; }
        public IList<string> ScannedSpecimens { get; set; }

        public DeviceActivatePodiumMessage(int tagID, IList<string> scannedSpecimens, DateTime timestamp) : base(timestamp)
        {
            this.TagID = tagID;
            // The caller's list reference is stored as is, not copied.
            this.ScannedSpecimens = scannedSpecimens;
        }
    }
}
