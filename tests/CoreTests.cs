/*
 * Drives Intermediary directly with raw XPub and XSub wrappers instead of NetMQClient. The ">"
 * address prefix connects and "@" binds, so the test sockets connect to the ports the broker
 * bound. It checks that only subscribed topic prefixes are forwarded, that resubscribing changes
 * what is forwarded, and that StopPolling ends Listen.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using NetMQ;
using SYBEDOR.L4.NetMQ.Core;
using Xunit;

namespace SYBEDOR.L4.NetMQ.Tests
{
    public class CoreTests
    {
        [Fact]
        public void IntermediaryRelaysSubscribedTopicPrefixesOnly()
        {
            using (var broker = new TestBroker())
            using (var pub = new XPub(">tcp://127.0.0.1:" + broker.SubPort))
            using (var sub = new XSub(">tcp://127.0.0.1:" + broker.PubPort))
            {
                var got = new ConcurrentQueue<string>();
                sub.MessageReceived += (sender, e) =>
                {
                    // Each message has two frames, topic and payload, joined as "topic|payload".
                    NetMQMessage msg = e.Socket.ReceiveMultipartMessage();
                    got.Enqueue(msg[0].ConvertToString() + "|" + msg[1].ConvertToString());
                };
                sub.Subscribe("news");
                // Listen blocks while polling, so it runs on a background thread.
                var listener = new Thread(sub.Listen) { IsBackground = true };
                listener.Start();

                // "news.a" passes because the subscription "news" matches by prefix; "sport" is
                // filtered out.
                Assert.True(TestBroker.WaitUntil(() => got.Contains("news.a|hello"), () =>
                {
                    pub.SendBytes("sport", Encoding.UTF8.GetBytes("ignored"));
                    pub.SendBytes("news.a", Encoding.UTF8.GetBytes("hello"));
                }));
                Assert.DoesNotContain(got, m => m.StartsWith("sport"));

                sub.UnSubscribe("news");
                sub.Subscribe("sport");
                Assert.True(TestBroker.WaitUntil(() => got.Contains("sport|now"), () =>
                {
                    pub.SendBytes("news.a", Encoding.UTF8.GetBytes("late"));
                    pub.SendBytes("sport", Encoding.UTF8.GetBytes("now"));
                }));
                // Once "sport|now" arrives, the "late" message sent before it has already been
                // handled.
                Assert.DoesNotContain("news.a|late", got);

                sub.StopPolling();
                Assert.True(listener.Join(5000), "StopPolling did not end Listen");
            }
        }
    }
}
