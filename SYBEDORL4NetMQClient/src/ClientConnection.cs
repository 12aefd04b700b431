/*
 * Hold the settings a publisher or subscriber is built from: Ip and Port form its tcp address, and
 * RoomName is prefixed to its topics when sending or subscribing.
 */
using System.Collections.Generic;

namespace SYBEDOR.L4.NetMQ.Client
{
    public struct PublisherParams
    {
        public string Ip;
        public int Port;
        public string RoomName;
        public bool EncryptionEnabled;
        public string Password;

        public PublisherParams(
            string ip, 
            int port, 
            string roomName = "", 
            bool encryptionEnabled = false,
            string password = "-1"
        )
        {
            Ip = ip;
            Port = port;
            RoomName = roomName;
            EncryptionEnabled = encryptionEnabled;
            // When encryption is off, the given password is discarded and "-1" is stored, so
            // Password matters only while EncryptionEnabled is true.
            Password = EncryptionEnabled ? password : "-1";
        }
    }

    public struct SubscriberParams
    {
        public string Ip;
        public int Port;
        public string RoomName;
        /// <summary>
        /// May stay null; the subscriber then subscribes to nothing at start and waits for later
        /// binds.
        /// </summary>
        public List<string> Topics;
        public int HighWatermark;
        public bool EncryptionEnabled;
        public string Password;

        public SubscriberParams(
            string ip, 
            int port, 
            string roomName = "", 
            List<string> topics = null, 
            int highWatermark = 1000,
            bool encryptionEnabled = false,
            string password = "-1"
        )
        {
            Ip = ip;
            Port = port;
            RoomName = roomName;
            Topics = topics;
            HighWatermark = highWatermark;
            EncryptionEnabled = encryptionEnabled;
            // Same rule as the publisher: without encryption, any password passed in is replaced
            // by "-1".
            Password = EncryptionEnabled ? password : "-1";
        }
    }
}
