using SYBEDOR.L4.NetMQ.Client;
using SYBEDOR.L4.NetMQ.Core;

using System;

using SYBEDOR.L4.NetMQ.Encryption;

namespace SYBEDOR.L4.NetMQ.Client
{
    /// <summary>
    /// Holds one XPub socket. Every send is prefixed with a room name and is optionally encrypted
    /// with the configured password.
    /// </summary>
    internal class ClientPub : IDisposable
    {
        private XPub Publisher;

        private string PubRoomName;

        /// <summary>
        /// This stays true once set. InitPublisher only ever sets it to true, so a later reset
        /// keeps encryption on.
        /// </summary>
        private bool CommunicationsEncrypted = false;

        private PublisherParams ConnectionParameters;

        private string EncryptionPassword = "";

        /// <summary>
        /// Publisher Constructor.
        /// </summary>
        /// <param name="parameters"></param>
        public ClientPub(PublisherParams parameters)
        {
            ConnectionParameters = parameters;
            InitPublisher();
        }

        /// <summary>
        /// Assign the Publisher Socket a new NetMQ XPub and bind it to the new URI.
        /// </summary>
        private void InitPublisher()
        {
            // Re-read on every init, so ResetPublisher picks up the room name and connection
            // fields stored at construction.
            PubRoomName = ConnectionParameters.RoomName;

            if (ConnectionParameters.EncryptionEnabled)
            {
                CommunicationsEncrypted = true;
                EncryptionPassword = ConnectionParameters.Password;
            }

            string URI = ">tcp://" + ConnectionParameters.Ip + ":" + ConnectionParameters.Port;

            // Socket with the appropriated parameters.
            Publisher = new XPub(URI);
        }

        /// <summary>
        /// Use the Publisher to publish a message to the URI through the topic.
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="message"></param>
        public void Send(string topic, byte[] message)
        {
            PublisherSend(PubRoomName, topic, message);
        }

        /// <summary>
        /// Send a message to a custom room.
        /// </summary>
        /// <param name="roomName">Room we want to talk to.</param>
        /// <param name="topic">Topic we want to send a message to.</param>
        /// <param name="message">Byte array we want to send.</param>
        public void SendToCustomRoom(string roomName, string topic, byte[] message)
        {
            PublisherSend(roomName, topic, message);
        }

        /// <summary>
        /// Private send method that receives the different information.
        /// </summary>
        /// <param name="roomName">Room we want to talk to.</param>
        /// <param name="topic">Topic we want to send a message to.</param>
        /// <param name="message">Byte array we want to send.</param>
        private void PublisherSend(string roomName, string topic, byte[] message)
        {
            // The room and topic are joined with no separator. For example, room "A" with topic
            // "BC" and room "AB" with topic "C" both give "ABC", so subscribers can't tell them
            // apart.
            string msgTopic = roomName + topic;
            byte[] bytesToSend = CommunicationsEncrypted ? message.Encrypt(EncryptionPassword) : message;

            // Check whether publisher is correctly initialized.
            Publisher?.SendBytes(msgTopic, bytesToSend);
        }

        /// <summary>
        /// Reset the Publisher.
        /// </summary>
        public void ResetPublisher()
        {
            // The old socket is disposed before a new one is created. The new socket uses the same
            // stored parameters.
            Dispose();
            InitPublisher();
        }

        /// <summary>
        /// Dispose the socket.
        /// </summary>
        public void Dispose()
        {
            Publisher?.Dispose();
        }
    }
}
