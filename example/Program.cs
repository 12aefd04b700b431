using System;
using System.Threading;
using SYBEDOR.L4.NetMQ.Client;
using SYBEDOR.L4.NetMQ.Core;
using SYBEDOR.L4.NetMQ.Messages;

namespace SYBEDOR.L4.NetMQ.Example
{
    /// <summary>
    /// Starts a broker on 127.0.0.1, sends three positions from a publisher client to a subscriber
    /// client in one room and prints what the subscriber's handler receives.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var broker = new Intermediary("@tcp://127.0.0.1:5556", "@tcp://127.0.0.1:5557");
            var brokerThread = new Thread(broker.Start);
            brokerThread.Start();

            var subscriber = new NetMQClient(new SubscriberParams("127.0.0.1", 5556, "Hall"));
            var publisher = new NetMQClient(new PublisherParams("127.0.0.1", 5557, "Hall"));
            subscriber.Bind("position", (topic, data) =>
            {
                var position = Utils.Deserialize<HiResPositionMessage>(data);
                Console.WriteLine($"received {topic}: X={position.X} Y={position.Y}");
            });

            // Give the connections and the subscription a moment to reach the broker.
            Thread.Sleep(1000);
            for (int i = 1; i <= 3; i++)
            {
                publisher.SendGeneric("position", new HiResPositionMessage(i, i * 2, DateTime.UtcNow));
            }
            Thread.Sleep(1000);

            subscriber.Dispose();
            publisher.Dispose();
            broker.Stop();
            brokerThread.Join();
        }
    }
}
