using System;
using System.Threading.Tasks;
using NetMQ;
using NetMQ.Sockets;

namespace SYBEDOR.L4.NetMQ.Core
{
    public class XSub : IDisposable
    {
        private readonly string _subscriberURL;
        private readonly SubscriberSocket _subscriberSocket;
        private NetMQPoller poller;
        private readonly object _pollerLock = new object();
        private bool _polling;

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
            OnSocketThread(() => _subscriberSocket.Subscribe(topic));
        }

        public void Listen()
        {
            // Run blocks the calling thread until StopPolling or Dispose stops the poller. The
            // poller of an earlier Listen has stopped, and is disposed here.
            lock (_pollerLock)
            {
                poller?.Dispose();
                poller = new NetMQPoller { _subscriberSocket };
                _polling = true;
            }
            poller.Run();
        }

        public void StopPolling()
        {
            // Throws if Listen has not been called, since poller is still null.
            poller.Stop();
            lock (_pollerLock)
            {
                _polling = false;
            }
        }
        
        public void UnSubscribe(string topic)
        {
            if (_subscriberSocket != null && !_subscriberSocket.IsDisposed)
            {
                OnSocketThread(() => _subscriberSocket.Unsubscribe(topic));
            }
        }

        /// <summary>
        /// The socket is not thread-safe: while Listen polls it, the action is queued to the
        /// poller's thread, which runs it once polling starts; else it runs on the caller's thread.
        /// </summary>
        private void OnSocketThread(Action action)
        {
            lock (_pollerLock)
            {
                if (_polling)
                {
                    new Task(action).Start(poller);
                }
                else
                {
                    action();
                }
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
                // Stop and dispose the poller before disposing the socket it polls. A poller
                // cannot be disposed on its own thread, where a handler may call this.
                if (poller != null && poller.IsRunning)
                    poller.Stop();
                if (poller != null && !poller.CanExecuteTaskInline)
                    poller.Dispose();
                _subscriberSocket.ReceiveReady -= SubSocket_ReceiveReady;
                _subscriberSocket.Dispose();
            }
        }
    }
}
