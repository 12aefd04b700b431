/*
 * Forwards traffic through a NetMQ proxy between an XSubscriber socket that faces publishers and
 * an XPublisher socket that faces subscribers. Start blocks its thread while the proxy runs. Stop,
 * called from another thread, ends the proxy and lets Start dispose both sockets.
 */
using NetMQ;
using NetMQ.Sockets;

namespace SYBEDOR.L4.NetMQ.Core
{
    public class Intermediary
    {
        private readonly string _publisherURL;
        private readonly string _subscriberURL;
        private Proxy proxy;

        public Intermediary(string publisherURL, string subscriberURL)
        {
            _publisherURL = publisherURL;
            _subscriberURL = subscriberURL;
        }

        /// <summary>
        /// Starting a proxy for entire communications
        /// </summary>
        public void Start()
        {
            using (XPublisherSocket socketToPublish = new XPublisherSocket(_publisherURL))
            {
                using (XSubscriberSocket socketToSubscribe = new XSubscriberSocket(_subscriberURL))
                {
                    // Messages flow from the first socket to the second, and subscriptions flow
                    // back the other way.
                    proxy = new Proxy(socketToSubscribe, socketToPublish, // Subscriber & Publisher
                        null, null); //  Capture & poller
                    proxy.Start();
                }
            }
        }

        public void Stop()
        {
            proxy?.Stop();
        }
    }
}
