using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

using SYBEDOR.L4.NetMQ.Core;

using NetMQ;

using SYBEDOR.L4.NetMQ.Encryption;

namespace SYBEDOR.L4.NetMQ.Client
{
    /// <summary>
    /// Holds one XSub socket and maps each room+topic string to a key in an EventHandlerList. A
    /// room+topic string is subscribed only while it has at least one handler.
    /// </summary>
    internal class ClientSub : IDisposable
    {
        private XSub Subscriber;

        /// <summary>
        /// Maps the joined room+topic string to the key object used in Events. Entries are never
        /// removed, even after their last handler is unbound. Concurrent, as Bind and Unbind run on
        /// the caller's thread while OnEvent reads it on the poller's.
        /// </summary>
        private IDictionary<string, object> EventKeyStorage;
        private EventHandlerList Events;

        private string SubRoomName;

        private bool CommunicationsEncrypted = false;

        private SubscriberParams ConnectionParameters;

        private string EncryptionPassword = "";

        /// <summary>
        /// Subscriber Constructor.
        /// </summary>
        /// <param name="parameters"></param>
        public ClientSub(SubscriberParams parameters)
        {
            ConnectionParameters = parameters;
            EventKeyStorage = new ConcurrentDictionary<string, object>();
            Events = new EventHandlerList();

            InitSubscriber();
        }

        /// <summary>
        /// Assign the Subscriber Socket a new NetMQ XSub and bind it to the new URI - While subscribing to the topics we were keeping.
        /// </summary>
        private void InitSubscriber()
        {
            SubRoomName = ConnectionParameters.RoomName;

            string URI = ">tcp://" + ConnectionParameters.Ip + ":" + ConnectionParameters.Port;

            // As on the publisher side, this flag only turns on and never turns off across resets.
            if (ConnectionParameters.EncryptionEnabled) 
            {
                CommunicationsEncrypted = true;
                EncryptionPassword = ConnectionParameters.Password;
            }

            // Create the new XSubscriber Socket and bind it to the given URI.
            Subscriber = new XSub(URI, ConnectionParameters.HighWatermark);

            // Subscribe to all the topics we were already subscribed to whenever the method had been called before.
            if (ConnectionParameters.Topics != null)
            {
                foreach (string topic in ConnectionParameters.Topics)
                {
                    // These initial topics are subscribed on the socket but get no handler, so
                    // their messages reach OnEvent only if a Bind for the same string happens
                    // later.
                    Subscriber.Subscribe(SubRoomName + topic);
                }
            }

            // Starts listening to the new Subscriber Socket - This is for allowing NetMQ Events to be received.
            Task.Run(() => Subscriber.Listen());

            // Assign the received event to the different Handlers of each different AddHandler through MessageReceived event.
            Subscriber.MessageReceived += SubscriberReceive;
        }

        /// <summary>
        /// Add the event handler to the custom event pool - Subscribe the subscriber port if it is the first listener of the topic.
        /// </summary>
        /// <param name="topic">Topic we want to subscribe.</param>
        /// <param name="eventAction">Function to be added to the event pool.</param>
        /// <returns></returns>
        public bool Bind(string topic, Action<string, byte[]> eventAction)
        {
            return SubscriberBind(SubRoomName, topic, eventAction);
        }
        
        /// <summary>
        /// Add the event handler to the custom event pool - Subscribe the subscriber port if it is the first listener of the topic.
        /// We can define the custom room we want to do the Bind to.
        /// </summary>
        /// <param name="room">Custom Room.</param>
        /// <param name="topic">Topic we want to subscribe in the custom room.</param>
        /// <param name="eventAction">Function to be added to the event pool.</param>
        /// <returns></returns>
        public bool BindToCustomRoom(string room, string topic, Action<string, byte[]> eventAction)
        {
            return SubscriberBind(room, topic, eventAction);
        }

        /// <summary>
        /// Method that is responsible of binding to any rooms and topics.
        /// </summary>
        /// <param name="room">Room we want to subcribe to.</param>
        /// <param name="topic">Topic we want to subscribe to in the given room.</param>
        /// <param name="eventAction">Function to bind.</param>
        /// <returns>True whether it has correctly subscribed to the room, false otherwise.</returns>
        private bool SubscriberBind(string room, string topic, Action<string, byte[]> eventAction)
        {
            // If the event is null it means that the object has been disposed or is not correctly initialized.
            if (Events == null)
            {
                return false;
            }

            // Check if we already have the key to that specific topic.
            if (!EventKeyStorage.TryGetValue(room + topic, out object key))
            {
                key = new object();

                // If the key does not exist, just add it to the dictionary.
                EventKeyStorage.Add(room + topic, key);
            }

            // Verify that we are the first listener in the topic, and if we are, try to Subscribe.
            if (Events[key] == null)
            {
                Subscriber?.Subscribe(room + topic);
            }

            Events.AddHandler(key, eventAction);

            return true;
        }

        /// <summary>
        /// Refresh the event bindings for the subscriber.
        /// </summary>
        /// <returns>True if bindings were correctly refreshed, false otherwise.</returns>
        private bool SubscriberRefreshBindings()
        {
            if (Events == null)
            {
                return false;
            }

            if (Subscriber == null)
            {
                return false;
            }

            // This resubscribes every room+topic ever bound, including ones whose handlers were
            // all removed, because EventKeyStorage is never pruned.
            foreach (var key in EventKeyStorage)
            {
                Subscriber.Subscribe(key.Key);
            }

            return true;
        }

        /// <summary>
        /// Remove the event handler to the custom event pool - Unsubscribe the subscriber port if it is the last listener of the topic.
        /// </summary>
        /// <param name="topic">Topic we want to unsubscribe.</param>
        /// <param name="eventAction">Function to be removed to the event pool.</param>
        /// <returns></returns>
        public bool Unbind(string topic, Action<string, byte[]> eventAction)
        {
            return SubscriberUnbind(SubRoomName, topic, eventAction);
        }
        
        /// <summary>
        /// Remove the event handler to the custom event pool - Unsubscribe the subscriber port if it is the last listener of the topic.
        /// We can define the custom room we want to do the Bind to.
        /// </summary>
        /// <param name="room">Custom Room.</param>
        /// <param name="topic">Topic we want to subscribe in the custom room.</param>
        /// <param name="eventAction">Function to be removed to the event pool.</param>
        /// <returns></returns>
        public bool UnbindCustomRoom(string room, string topic, Action<string, byte[]> eventAction)
        {
            return SubscriberUnbind(room, topic, eventAction);
        }
        
        /// <summary>
        /// Method that is responsible of unbinding from any rooms and topics.
        /// </summary>
        /// <param name="room">Room we want to unsubscribe from.</param>
        /// <param name="topic">Topic we want to unsubscribe from in the given room.</param>
        /// <param name="eventAction">Function to unbind.</param>
        /// <returns>False if the object has been disposed, true otherwise.</returns>
        private bool SubscriberUnbind(string room, string topic, Action<string, byte[]> eventAction)
        {
            if (Events == null)
            {
                return false;
            }

            // If the event doesn't exist with this key, just skip it.
            if (EventKeyStorage.TryGetValue(room + topic, out object key))
            {
                // Remove it to the event if exists.
                Events.RemoveHandler(key, eventAction);

                // If there are no more Handlers to that topic, 
                if (Events[key] == null)
                {
                    // Unsubscribe from it.
                    Subscriber?.UnSubscribe(room + topic);
                }
            }

            // This returns true even when the topic was never bound or the handler was not
            // registered.
            return true;
        }

        /// <summary>
        /// Add the received event positively to the "EventHandlerList Events" NetMQ event pool.
        /// </summary>
        /// <param name="roomTopic">Received room+topic, the key the handlers were bound under.</param>
        /// <param name="topic">Event topic.</param>
        /// <param name="data">Event message.</param>
        private void OnEvent(string roomTopic, string topic, byte[] data)
        {
            // Verify that the topic is not empty and the data is not null.
            if (topic == "" || data == null) { return; }

            // Handlers are keyed by room+topic, own room and custom rooms alike.
            if (EventKeyStorage.TryGetValue(roomTopic, out object key))
            {
                // DynamicInvoke calls every handler in the combined delegate. An exception in one
                // handler stops the rest.
                Events[key]?.DynamicInvoke(new object[] { topic, data });
            }
        }

        /// <summary>
        /// Process the received message from the Subscriber.
        /// </summary>
        /// <param name="sender">NetMQSocket Type, can be ignored.</param>
        /// <param name="e">NetMQArgs, we will use e.Socket to receive the socket type from the publisher.</param>
        private void SubscriberReceive(object sender, NetMQSocketEventArgs e)
        {
            // Receive the Multipart NetMQMessage from the received NetMQSocket.
            var netMqMsg = e.Socket.ReceiveMultipartMessage(4);

            if (netMqMsg == null || netMqMsg.FrameCount < 2)
            {
                return;
            }
            if (netMqMsg[0] == null)
            {
                return;
            }
            if (netMqMsg[1] == null)
            {
                return;
            }

            // Convert the first message to string.
            string msgTopic = netMqMsg[0].ConvertToString();

            // A topic shorter than the room name cannot carry a topic for this room.
            if (msgTopic == null || SubRoomName == null || msgTopic.Length < SubRoomName.Length)
            {
                return;
            }

            // Cut the message as we just need the topic we have received, without the room name.
            string msgTopicCut = msgTopic.Substring(SubRoomName.Length, msgTopic.Length - SubRoomName.Length);

            // Convert the second message to a byte array.
            byte[] msgData = netMqMsg[1].ToByteArray(false);
            // Decryption uses this subscriber's password. Decrypt throws on bytes it cannot read,
            // such as a sender's without encryption; such a message is dropped, so that the
            // exception does not end the poller and with it all listening.
            byte[] data;
            try
            {
                data = CommunicationsEncrypted ? msgData.Decrypt(EncryptionPassword) : msgData;
            }
            catch (Exception)
            {
                return;
            }

            OnEvent(msgTopic, msgTopicCut, data);
        }

        /// <summary>
        /// Reset the Subscriber Socket and rebind the previous topics.
        /// </summary>
        public void ResetSubscriber()
        {
            // Dispose the Subscriber Socket if one is already initialized.
            if (Subscriber != null)
            {
                // Remove the callback to not get memory leak.
                Subscriber.MessageReceived -= SubscriberReceive;
                Subscriber.Dispose();
                Subscriber = null;
            }

            // InitSubscriber resubscribes ConnectionParameters.Topics. The next call then adds
            // every previously bound room+topic. Handlers stay in Events, so bindings survive the
            // reset.
            InitSubscriber();
            SubscriberRefreshBindings();
        }

        /// <summary>
        /// Disposes the event handlers and the socket.
        /// </summary>
        public void Dispose()
        {
            if (Events != null)
            {
                // Events is disposed but not set to null, so the null checks in Bind and Unbind
                // still pass after Dispose.
                Events.Dispose();
            }

            if (Subscriber != null)
            {
                Subscriber.MessageReceived -= SubscriberReceive;
            }

            Subscriber?.Dispose();
        }
    }
}
