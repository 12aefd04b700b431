/*
 * Carries one named result with its status, details and source ID, plus child results of the same
 * type, so a single message can hold a whole tree of results as nested JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class ActionResponseMessage : Message
    {
        public string Name { get; set; }
        public string Status { get; set; }
        public string Details { get; set; }
        public string SourceId { get; set; }

        public IList<ActionResponseMessage> Children { get; set; }

        public ActionResponseMessage(string name, string status, string details, string sourceId, DateTime timestamp) : base(timestamp)
        {
            this.Name = name;
            this.Status = status;
            this.Details = details;
            this.SourceId = sourceId;

            // Each node starts with an empty list, so a leaf serializes as an empty JSON array
            // rather than null.
            this.Children = new List<ActionResponseMessage>();
        }
    }
}
