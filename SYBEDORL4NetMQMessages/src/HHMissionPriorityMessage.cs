/*
 * Holds an int biome, a name string and a flag telling whether that name is Arabic, plus the base
 * timestamp.
 */
using System;
using Newtonsoft.Json;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Messages
{
    [JsonObject(MemberSerialization.OptOut)]
    public class HHMissionPriorityMessage : Message
    {
        public int Biome { get; set; }
        public string Name { get; set; }
        public bool NameIsArabic { get; set; }

        public HHMissionPriorityMessage(int biome, string name, bool nameIsArabic, DateTime timestamp) : base(timestamp)
        {
            this.Biome = biome;
            this.Name = name;
            // All three are plain values set once here and serialized by property name.
            this.NameIsArabic = nameIsArabic;
        }
    }
}
