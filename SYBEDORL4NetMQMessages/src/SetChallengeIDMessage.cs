/*
 * Holds one challenge ID string and the base timestamp; the same ID field also appears in the
 * activation and session types.
 */
using System;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class SetChallengeIDMessage : Message
    {
        public string ChallengeID { get; set; }

        public SetChallengeIDMessage(string challengeID, DateTime timestamp) : base(timestamp)
        {
            this.ChallengeID = challengeID;
        }
    }
}
