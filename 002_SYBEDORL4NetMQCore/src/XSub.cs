using System;
using NetMQ;
using NetMQ.Sockets;

namespace SYBEDOR.L4.NetMQ.Core
{
    public class XSub : IDisposable
    {
        private readonly string _subscriberURL;
        private readonly SubscriberSocket _subscriberSocket;
        private INetMQPoller poller;

        public event EventHandler<NetMQSocketEventArgs> MessageReceived;

        public XSub(string subscriberURL, int highWatermark = 1000)
        {
            _subscriberURL = subscriberURL;
            _subscriberSocket = new SubscriberSocket(_subscriberURL);
            _subscriberSocket.Options.ReceiveHighWatermark = highWatermark;
            _subscriberSocket.ReceiveReady += SubSocket_ReceiveReady;
        }

        /// <summary>
        /// An empty topic subscribes to every message.
        /// </summary>
        public void Subscribe(string topic)
        {
            _subscriberSocket.Subscribe(topic);
        }

        public void Listen()
        {
            // Run blocks the calling thread until StopPolling or Dispose stops the poller.
            poller = new NetMQPoller { _subscriberSocket };
            poller.Run();
        }

        public void StopPolling()
        {
            // Throws if Listen has not been called, since poller is still null.
            poller.Stop();
        }
        
        public void UnSubscribe(string topic)
        {
            if (_subscriberSocket != null && !_subscriberSocket.IsDisposed)
            {
                _subscriberSocket.Unsubscribe(topic);
            }
        }

        private void SubSocket_ReceiveReady(object sender, NetMQSocketEventArgs e)
        {
            // MessageReceived handlers must read the message from e.Socket themselves.
            if(e.IsReadyToReceive)
            {
                MessageReceived?.Invoke(sender, e);
            }
        }

        public void Dispose()
        {
            if (_subscriberSocket != null)
            {
                // Stop the poller before disposing the socket it polls.
                if (poller != null && poller.IsRunning)
                    poller.Stop();
                _subscriberSocket.ReceiveReady -= SubSocket_ReceiveReady;
                _subscriberSocket?.Dispose();
            }
        }
    }
}
