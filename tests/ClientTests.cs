/*
 * Runs NetMQClient end to end through a TestBroker. Subscriber clients connect to the broker's
 * PubPort, publisher clients to its SubPort, and Inbox handlers record each (topic, data) call.
 * Every first delivery goes through TestBroker.WaitUntil, which resends until a handler sees the
 * payload, because messages sent before a subscription reaches the broker can be lost. After that,
 * a marker on a second topic ("end") is sent behind the messages under test. The tests treat its
 * arrival as proof that the earlier sends from the same publisher have already been handled.
 */
using System;
using System.Linq;
using System.Text;
using SYBEDOR.L4.NetMQ.Client;
using SYBEDOR.L4.NetMQ.Messages;
using Xunit;

namespace SYBEDOR.L4.NetMQ.Tests
{
    public class ClientTests
    {
        /// <summary>
        /// Payloads are UTF-8 text so that Inbox.Count can match them by their decoded string.
        /// </summary>
        private static byte[] Bytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        [Fact]
        public void OwnRoomBindReceivesSendAndSendGenericUntilUnbind()
        {
            using (var broker = new TestBroker())
            using (var sub = new NetMQClient(new SubscriberParams("127.0.0.1", broker.PubPort, "RoomA")))
            using (var pub = new NetMQClient(new PublisherParams("127.0.0.1", broker.SubPort, "RoomA")))
            {
                var pos = new Inbox();
                var end = new Inbox();
                sub.Bind("pos", pos.Handler);
                sub.Bind("end", end.Handler);
                var message = new HiResPositionMessage(1.5f, 2.5f, DateTime.UtcNow);

                // Once "raw" arrives, the "pos" subscription is in place, so the sends below need
                // no retry.
                Assert.True(TestBroker.WaitUntil(() => pos.Count("raw") > 0, () => pub.Send("pos", Bytes("raw"))));
                pub.SendToCustomRoom("RoomB", "pos", Bytes("other room"));
                // "position" starts with "pos", so this checks that the client delivers only an
                // exact topic match, even though the broker forwards by prefix.
                pub.Send("position", Bytes("other topic"));
                pub.SendGeneric("pos", message);
                // The "end" marker follows the three sends above, so when it arrives they have
                // been processed.
                Assert.True(TestBroker.WaitUntil(() => end.Items.Count > 0, () => pub.Send("end", Bytes("."))));

                // The handler gets the bare bound topic, with no room in it.
                Assert.All(pos.Items, item => Assert.Equal("pos", item.Topic));
                // All "raw" resends finished before SendGeneric, so the last "pos" item is the
                // serialized message.
                var got = Utils.Deserialize<HiResPositionMessage>(pos.Items.Last().Data);
                Assert.Equal(2.5f, got.Y);
                Assert.Equal(0, pos.Count("other room") + pos.Count("other topic"));

                sub.Unbind("pos", pos.Handler);
                int before = end.Items.Count;
                // Comparing against the count captured in before means only a newly arrived marker
                // ends the wait, so the "after" send has already been handled when the check below
                // runs.
                Assert.True(TestBroker.WaitUntil(() => end.Items.Count > before, () =>
                {
                    pub.Send("pos", Bytes("after"));
                    pub.Send("end", Bytes("."));
                }));
                Assert.Equal(0, pos.Count("after"));
            }
        }

        [Fact]
        public void CustomRoomBindReceivesBothSendToCustomRoomFormsUntilUnbind()
        {
            using (var broker = new TestBroker())
            using (var sub = new NetMQClient(new SubscriberParams("127.0.0.1", broker.PubPort, "RoomA")))
            using (var pub = new NetMQClient(new PublisherParams("127.0.0.1", broker.SubPort, "RoomA")))
            {
                var pos = new Inbox();
                var end = new Inbox();
                // The client's own room is RoomA, so these bindings listen only in RoomB.
                sub.BindToCustomRoom("RoomB", "pos", pos.Handler);
                sub.BindToCustomRoom("RoomB", "end", end.Handler);

                Assert.True(TestBroker.WaitUntil(() => pos.Count("raw") > 0, () => pub.SendToCustomRoom("RoomB", "pos", Bytes("raw"))));
                // A plain Send goes to the publisher's own room, RoomA, and must not reach the
                // RoomB binding.
                pub.Send("pos", Bytes("own room"));
                // This is the message-object form of SendToCustomRoom; the handler still receives
                // serialized bytes.
                pub.SendToCustomRoom("RoomB", "pos", new SetChallengeIDMessage("C1", DateTime.UtcNow));
                Assert.True(TestBroker.WaitUntil(() => end.Items.Count > 0, () => pub.SendToCustomRoom("RoomB", "end", Bytes("."))));

                Assert.Equal("C1", Utils.Deserialize<SetChallengeIDMessage>(pos.Items.Last().Data).ChallengeID);
                Assert.Equal(0, pos.Count("own room"));

                sub.UnbindCustomRoom("RoomB", "pos", pos.Handler);
                int before = end.Items.Count;
                Assert.True(TestBroker.WaitUntil(() => end.Items.Count > before, () =>
                {
                    pub.SendToCustomRoom("RoomB", "pos", Bytes("after"));
                    pub.SendToCustomRoom("RoomB", "end", Bytes("."));
                }));
                Assert.Equal(0, pos.Count("after"));
            }
        }

        [Fact]
        public void EncryptedTrafficReachesTheHandlerAsThePlainPayload()
        {
            using (var broker = new TestBroker())
            using (var sub = new NetMQClient(new SubscriberParams("127.0.0.1", broker.PubPort, "RoomA", encryptionEnabled: true, password: "pw")))
            using (var pub = new NetMQClient(new PublisherParams("127.0.0.1", broker.SubPort, "RoomA", true, "pw")))
            {
                var inbox = new Inbox();
                sub.Bind("pos", inbox.Handler);
                var message = new HiResPositionMessage(1.5f, 2.5f, DateTime.UtcNow);

                Assert.True(TestBroker.WaitUntil(() => inbox.Items.Count > 0, () => pub.SendGeneric("pos", message)));

                byte[] data = inbox.Items.First().Data;
                // The handler receives exactly the serialized bytes, not the encrypted form.
                Assert.Equal(Utils.Serialize(message), data);
                Assert.Equal(1.5f, Utils.Deserialize<HiResPositionMessage>(data).X);

                // A payload that does not decrypt is dropped, and the subscriber goes on listening.
                using (var plain = new NetMQClient(
                    new SubscriberParams("127.0.0.1", broker.PubPort, "RoomA"),
                    new PublisherParams("127.0.0.1", broker.SubPort, "RoomA")))
                {
                    var seen = new Inbox();
                    plain.Bind("pos", seen.Handler);
                    // Waiting until the plain client sees its own "plain" message proves the
                    // broker has relayed it, so the encrypted subscriber has received it too.
                    Assert.True(TestBroker.WaitUntil(() => seen.Count("plain") > 0, () => plain.Send("pos", Bytes("plain"))));
                    int before = inbox.Items.Count;
                    Assert.True(TestBroker.WaitUntil(() => inbox.Items.Count > before, () => pub.SendGeneric("pos", message)));
                }
            }
        }

        [Fact]
        public void FullDuplexClientKeepsItsBindingsAcrossRefreshConnection()
        {
            using (var broker = new TestBroker())
            using (var client = new NetMQClient(
                new SubscriberParams("127.0.0.1", broker.PubPort, "RoomA"),
                new PublisherParams("127.0.0.1", broker.SubPort, "RoomA")))
            {
                var inbox = new Inbox();
                client.Bind("pos", inbox.Handler);
                Assert.True(TestBroker.WaitUntil(() => inbox.Count("first") > 0, () => client.Send("pos", Bytes("first"))));

                // The binding made before RefreshConnection must still deliver "second"
                // afterwards.
                client.RefreshConnection();

                Assert.True(TestBroker.WaitUntil(() => inbox.Count("second") > 0, () => client.Send("pos", Bytes("second"))));
            }
        }

        [Fact]
        public void DisposeClosesBothSides()
        {
            using (var broker = new TestBroker())
            using (var witness = new NetMQClient(new SubscriberParams("127.0.0.1", broker.PubPort, "RoomA")))
            using (var pub = new NetMQClient(new PublisherParams("127.0.0.1", broker.SubPort, "RoomA")))
            {
                // This client is not in a using block because the test disposes it partway
                // through.
                var client = new NetMQClient(
                    new SubscriberParams("127.0.0.1", broker.PubPort, "RoomA"),
                    new PublisherParams("127.0.0.1", broker.SubPort, "RoomA"));
                var disposed = new Inbox();
                var seen = new Inbox();
                client.Bind("pos", disposed.Handler);
                // The witness shows that "after" really was published, so its absence in disposed
                // comes from Dispose and not from lost traffic.
                witness.Bind("pos", seen.Handler);
                Assert.True(TestBroker.WaitUntil(() => disposed.Count("before") > 0 && seen.Count("before") > 0, () => pub.Send("pos", Bytes("before"))));

                client.Dispose();

                Assert.ThrowsAny<Exception>(() => client.Send("pos", Bytes("closed")));
                Assert.True(TestBroker.WaitUntil(() => seen.Count("after") > 0, () => pub.Send("pos", Bytes("after"))));
                Assert.Equal(0, disposed.Count("after"));
            }
        }

        [Fact]
        public void CheckIfWifiRoutesToTheSetAddress()
        {
            // CheckIfWifiAddress is static and shared by the whole process, so it is restored in
            // finally.
            string address = NetMQClient.CheckIfWifiAddress;
            NetMQClient.CheckIfWifiAddress = "127.0.0.1";
            try
            {
                // No broker is started and nothing is sent; the client only needs to exist for
                // CheckIfWifi.
                using (var client = new NetMQClient(new PublisherParams("127.0.0.1", 1)))
                {
                    // With no arguments, the test expects the result to follow CheckIfWifiAddress,
                    // set to loopback above.
                    Assert.True(client.CheckIfWifi());
                    Assert.True(client.CheckIfWifi(true, "127.0.0.1"));
                    Assert.False(client.CheckIfWifi(true, "192.0.2.1"));
                }
            }
            finally
            {
                NetMQClient.CheckIfWifiAddress = address;
            }
        }
    }
}
