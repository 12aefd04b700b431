/*
 * Publishes byte payloads as two-frame messages, a topic frame followed by the data, over a NetMQ
 * publisher socket. The constructor creates the socket, and Dispose closes it.
 */
using System;
using NetMQ;
using NetMQ.Sockets;

namespace SYBEDOR.L4.NetMQ.Core
{
    public class XPub : IDisposable
    {
        private readonly string _publisherSocketURL;
        private readonly PublisherSocket _pubSocket;

        public XPub(string publisherSocketURL)
        {
            _publisherSocketURL = publisherSocketURL;
            _pubSocket = new PublisherSocket(_publisherSocketURL);
        }

        public void SendBytes(string topic, byte[] data)
        {
            if (_pubSocket != null)
            {
                _pubSocket.Options.SendHighWatermark = 1000;
                NetMQMessage msg = new NetMQMessage(4);
                // The topic goes first because subscribers match their subscriptions against the
                // leading frame's bytes.
                msg.Append(topic);
                msg.Append(data);
                _pubSocket.SendMultipartMessage(msg);
            }
        }

        public void Dispose()
        {
            _pubSocket?.Close();
        }
    }
}
