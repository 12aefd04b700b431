/*
 * Wraps one UserSession object, which serializes as a nested JSON object holding location,
 * language, name, challenge ID, success rate and the scanned specimen list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class UserSessionMessage : Message
    {
        public UserSession UserSession { get; set; }

        public UserSessionMessage(UserSession userSession, DateTime timestamp) : base(timestamp)
        {
            this.UserSession = userSession;
        }
    }

    [JsonObject(MemberSerialization.OptOut)]
    public class UserSession
    {
        public string CurrentLocation { get; set; }
        public string UserLanguage { get; set; }
        public string UserName { get; set; }
        public string ChallengeID { get; set; }
        public float SuccessRate { get; set; }
        public IList<string> ScannedSpecimens { get; set; }

        /// <summary>
        /// Json.NET builds a session through this constructor, matching each parameter to its JSON
        /// key by name, so parameter order doesn't matter but names do.
        /// </summary>
        public UserSession(string currentLocation, string userLanguage, string userName, string challengeID, float successRate, IList<string> scannedSpecimens)
        {
            this.CurrentLocation = currentLocation;
            this.UserLanguage = userLanguage;
            this.UserName = userName;
            this.ChallengeID = challengeID;
            this.SuccessRate = successRate;
            // Keeps the caller's list reference, so later changes to that list show up in the
            // session.
            this.ScannedSpecimens = scannedSpecimens;
        }
    }
}
