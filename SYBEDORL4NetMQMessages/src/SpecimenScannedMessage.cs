/*
 * Holds one specimen ID string and the base timestamp, serialized as a two-field JSON object by
 * property name.
 */
using System;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class SpecimenScannedMessage : Message
    {
        public string SpecimenID { get; set; }

        public SpecimenScannedMessage(string specimenID, DateTime timestamp) : base(timestamp)
        {
            this.SpecimenID = specimenID;
        }
    }
}
