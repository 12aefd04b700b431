/*
 * Holds a user's name and language, an int tag ID, a challenge ID, a float success rate and the
 * scanned specimen list, with the base timestamp.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class RLActivatePodiumMessage : Message
    {
        public string UserName { get; set; }
        public string UserLanguage { get; set; }
        public int TagID { get; set; }
        public string ChallengeID { get; set; }
        public float SuccessRate { get; set; }
        public IList<string> ScannedSpecimens { get; set; }

        /// <summary>
        /// Json.NET fills this constructor from JSON keys by parameter name, so each parameter must
        /// keep its property's name, including timestamp for the base field.
        /// </summary>
        public RLActivatePodiumMessage(string userName, string userLanguage, int tagID, string challengeID, float successRate, IList<string> scannedSpecimens, DateTime timestamp) : base(timestamp)
        {
            this.UserName = userName;
            this.UserLanguage = userLanguage;
            this.TagID = tagID;
            this.ChallengeID = challengeID;
            this.SuccessRate = successRate;
            // Stores the caller's list reference without copying it.
            this.ScannedSpecimens = scannedSpecimens;
        }
    }
}
