/*
 * Holds one user language string and the base timestamp; the same string field also appears in the
 * activation and session types.
 */
using System;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class SetUserLanguageMessage : Message
    {
        public string UserLanguage { get; set; }

        public SetUserLanguageMessage(string userLanguage, DateTime timestamp) : base(timestamp)
        {
            this.UserLanguage = userLanguage;
        }
    }
}
