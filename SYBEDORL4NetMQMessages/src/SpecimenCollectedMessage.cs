/*
 * Holds a list of scanned specimen strings with the base timestamp; the list reference passed in
 * is stored as is, and a null list serializes as JSON null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class SpecimenCollectedMessage : Message
    {
        public IList<string> ScannedSpecimens { get; set; }

        public SpecimenCollectedMessage(IList<string> scannedSpecimens, DateTime timestamp) : base(timestamp)
        {
            this.ScannedSpecimens = scannedSpecimens;
        }
    }
}
