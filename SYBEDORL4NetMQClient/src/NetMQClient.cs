using SYBEDOR.L4.NetMQ.Core;

using System;
using System.Net;
using System.Net.Sockets;

using SYBEDOR.L4.NetMQ.Messages;
using SYBEDOR.L4.NetMQ.Encryption;

using NetMQ.Sockets;
using NetMQ;

namespace SYBEDOR.L4.NetMQ.Client
{
    /// <summary>
    /// Wraps an optional subscriber and an optional publisher. Whichever constructor is used
    /// decides which side exists, so calls to the missing side throw NullReferenceException.
    /// </summary>
    public class NetMQClient : IDisposable
    {
        /// <summary>
        /// Null when built from PublisherParams only, so Bind and Unbind throw on a publish-only
        /// client.
        /// </summary>
        private readonly ClientSub Subscriber;
        /// <summary>
        /// Null when built from SubscriberParams only, so every send method throws on a
        /// subscribe-only client.
        /// </summary>
        private readonly ClientPub Publisher;

        /// <summary>
        /// Address CheckIfWifi connects to in order to find the local address the system routes from.
        /// </summary>
        public static string CheckIfWifiAddress = "8.8.8.8";

        /// <summary>
        /// Subscriber Constructor.
        /// </summary>
        /// <param name="parameters">Needed parameters for Subscriber.</param>
        public NetMQClient(SubscriberParams parameters)
        {
            Subscriber = new ClientSub(parameters);
        }

        /// <summary>
        /// Publisher Constructor.
        /// </summary>
        /// <param name="parameters">Needed parameters for Publisher.</param>
        public NetMQClient(PublisherParams parameters)
        {
            Publisher = new ClientPub(parameters);
        }

        /// <summary>
        /// Full Duplex Client Constructor.
        /// </summary>
        /// <param name="subParameters">Subscriber Parameters.</param>
        /// <param name="pubParameters">Publisher Parameters.</param>
        public NetMQClient(SubscriberParams subParameters, PublisherParams pubParameters)
        {
            Subscriber = new ClientSub(subParameters);
            Publisher = new ClientPub(pubParameters);
        }

        /// <summary>
        /// Method to add a new Handler to the event that will receive messages in the defined topic.
        /// </summary>
        /// <param name="topic">Topic where we want to bind the event.</param>
        /// <param name="eventAction">Event to be executed once the message is received.</param>
        /// <returns></returns>
        public bool Bind(string topic, Action<string, byte[]> eventAction)
        {
            return Subscriber.Bind(topic, eventAction);
        }

        /// <summary>
        /// Method to add a new Handler to the event that will receive messages in the defined topic for a custom room.
        /// </summary>
        /// <param name="room">Custom Room.</param>
        /// <param name="topic">Topic where we want to bind the event.</param>
        /// <param name="eventAction">Event to be executed once the message is received.</param>
        /// <returns></returns>
        public bool BindToCustomRoom(string room, string topic, Action<string, byte[]> eventAction)
        {
            return Subscriber.BindToCustomRoom(room, topic, eventAction);
        }

        /// <summary>
        /// Method to remove an existing Handler to the event that will receive messages in the defined topic.
        /// </summary>
        /// <param name="topic">Topic where we want to remove the event.</param>
        /// <param name="eventAction">Event to be unbinded.</param>
        /// <returns>Returns true if it successfully unbinded, otherwise false.</returns>
        public bool Unbind(string topic, Action<string, byte[]> eventAction)
        {
            return Subscriber.Unbind(topic, eventAction);
        }

        /// <summary>
        /// Method to remove an existing Handler to the event that will receive messages in the defined topic for a custom room.
        /// </summary>
        /// <param name="room">Custom Room.</param>
        /// <param name="topic">Topic where we want to remove the event.</param>
        /// <param name="eventAction">Event to be unbinded.</param>
        /// <returns>Returns true if it successfully unbinded, otherwise false.</returns>
        public bool UnbindCustomRoom(string room, string topic, Action<string, byte[]> eventAction)
        {
            return Subscriber.UnbindCustomRoom(room, topic, eventAction);
        }

        /// <summary>
        /// Method to send a serializable message to the appropriated topic. The connection matrix is stablished in the constructor.
        /// </summary>
        /// <typeparam name="T">MessageTemplate serializable type.</typeparam>
        /// <param name="topic">Topic we want to send the message to.</param>
        /// <param name="message">MessageTemplate object we want to send.</param>
        public void SendGeneric<T>(string topic, T message) where T : Message
        {
            // The message is serialized before it reaches the publisher, so encryption applies to
            // the serialized bytes.
            Send(topic, Utils.Serialize(message));
        }

        /// <summary>
        /// Send a message of byte[] to the previously stablished parameters.
        /// </summary>
        /// <param name="topic">Topic we want to send the message to.</param>
        /// <param name="message">byte[] message.</param>
        public void Send(string topic, byte[] message)
        {
            Publisher.Send(topic, message);
        }

        /// <summary>
        /// Method to send a serializable message to the appropriated topic in the custom room.
        /// </summary>
        /// <typeparam name="T">MessageTemplate serializable type.</typeparam>
        /// <param name="roomName">Room Name we want to talk to.</param>
        /// <param name="topic">Topic we want to send the message to.</param>
        /// <param name="message">MessageTemplate object we want to send.</param>
        public void SendToCustomRoom<T>(string roomName, string topic, T message) where T : Message
        {
            Publisher.SendToCustomRoom(roomName, topic, Utils.Serialize(message));
        }

        /// <summary>
        /// Send a message of byte[] to the previously stablished parameters in the custom room.
        /// </summary>
        /// <param name="roomName">Room Name we want to talk to.</param>
        /// <param name="topic">Topic we want to send the message to.</param>
        /// <param name="message">byte[] message.</param>
        public void SendToCustomRoom(string roomName, string topic, byte[] message)
        {
            Publisher.SendToCustomRoom(roomName, topic, message);
        }

        /// <summary>
        /// Refresh the connection with a new configuration.
        /// </summary>
        public void RefreshConnection()
        {
            // The null-conditional calls let a one-sided client refresh the side it has without
            // failing on the other.
            Subscriber?.ResetSubscriber();
            Publisher?.ResetPublisher();
        }

        /// <summary>
        /// Check device has access to wifi and whether it is connected to certain subnet.
        /// </summary>
        /// <param name="specificAddress">Check for a specific subnet. Send desired subnet in ipv4ToMatch.</param>
        /// <param name="ipv4ToMatch">Ipv4 address to match when checking for specific ip.</param>
        /// <returns>True if it has access to wifi. If specific address is set to true, it will check for that specific ip 
        /// and will only return true if it matches and device has access to wifi.</returns>
        public bool CheckIfWifi(bool specificAddress = false, string ipv4ToMatch = "")
        {
            try
            {
                // A UDP connect sends no packets. It only makes the OS choose a route and a local
                // address for that destination.
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                {
                    // The destination is only used to pick the outbound interface. When no route
                    // exists, Connect throws and the catch returns false.
                    socket.Connect(CheckIfWifiAddress, 65530);
                    bool result = true;

                    // Check for specific ip setting.
                    if (specificAddress)
                    {
                        var endPoint = socket.LocalEndPoint as IPEndPoint;
                        if (endPoint.Address.ToString() != ipv4ToMatch)
                        {
                            result = false;
                        }
                    }

                    socket.Close();
                    return result;
                }
            }
            catch
            {
                // Every failure, including a null endpoint, reads as "no network" instead of
                // propagating.
                return false;
            }
        }

        /// <summary>
        /// Dispose the Publisher and Subscriber sockets, as well as the context.
        /// </summary>
        public void Dispose()
        {
            // Both sides may be null depending on the constructor used, hence the null checks.
            Subscriber?.Dispose();
            Publisher?.Dispose();
        }
    }
}
