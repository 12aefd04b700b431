using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SYBEDOR.L4.NetMQ.Core;
using Xunit;

namespace SYBEDOR.L4.NetMQ.Tests
{
    /// <summary>
    /// An Intermediary on two free 127.0.0.1 ports, run on its own thread until Dispose.
    /// </summary>
    internal sealed class TestBroker : IDisposable
    {
        /// <summary>
        /// Port of the broker's XPublisher side, where subscribers connect.
        /// </summary>
        public readonly int PubPort;

        /// <summary>
        /// Port of the broker's XSubscriber side, where publishers connect.
        /// </summary>
        public readonly int SubPort;

        private readonly Intermediary intermediary;
        private readonly Thread thread;

        public TestBroker()
        {
            var first = new TcpListener(IPAddress.Loopback, 0);
            var second = new TcpListener(IPAddress.Loopback, 0);
            first.Start();
            second.Start();
            PubPort = ((IPEndPoint)first.LocalEndpoint).Port;
            SubPort = ((IPEndPoint)second.LocalEndpoint).Port;
            first.Stop();
            second.Stop();

            intermediary = new Intermediary("@tcp://127.0.0.1:" + PubPort, "@tcp://127.0.0.1:" + SubPort);
            thread = new Thread(intermediary.Start) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Calls send every 100 ms until done holds, for 10 s at most.
        /// </summary>
        public static bool WaitUntil(Func<bool> done, Action send)
        {
            for (int i = 0; i < 100; i++)
            {
                send();
                Thread.Sleep(100);
                if (done())
                {
                    return true;
                }
            }
            return false;
        }

        public void Dispose()
        {
            intermediary.Stop();
            Assert.True(thread.Join(5000), "Stop did not end Start");
        }
    }

    /// <summary>
    /// Collects what a client handler is called with.
    /// </summary>
    internal sealed class Inbox
    {
        public readonly ConcurrentQueue<(string Topic, byte[] Data)> Items = new ConcurrentQueue<(string, byte[])>();

        public void Handler(string topic, byte[] data)
        {
            Items.Enqueue((topic, data));
        }

        public int Count(string payload)
        {
            return Items.Count(item => Encoding.UTF8.GetString(item.Data) == payload);
        }
    }
}
