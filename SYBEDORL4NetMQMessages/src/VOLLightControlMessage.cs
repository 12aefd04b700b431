/*
 * Holds a specimen ID string and an int interaction type with the base timestamp; the int goes out
 * as a raw number, so sender and receiver must agree on its values.
 */
using System;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class VOLLightControlMessage : Message
    {
        public string SpecimenID { get; set; }
        public int InteractionType { get; set; }

        public VOLLightControlMessage(string specimenID, int interactionType, DateTime timestamp) : base(timestamp)
        {
            this.SpecimenID = specimenID;
            this.InteractionType = interactionType;
        }
    }
}
