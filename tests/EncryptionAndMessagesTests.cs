/*
 * Checks the payload encryption extensions and the JSON serialization of every message type
 * without any network traffic. Decrypt with the same password must give back a payload spanning
 * several blocks. For each message type, deserializing and reserializing must keep the content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYBEDOR.L4.NetMQ.Encryption;
using SYBEDOR.L4.NetMQ.Messages;
using Xunit;

namespace SYBEDOR.L4.NetMQ.Tests
{
    public class EncryptionAndMessagesTests
    {
        [Fact]
        public void DecryptGivesBackAPayloadOfSeveralBlocks()
        {
            // 1000 bytes with varied values, so the payload spans several blocks.
            byte[] payload = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();

            byte[] encrypted = payload.Encrypt("pw");

            // The encrypted bytes after the first 20 must differ from the plaintext at the same
            // positions.
            Assert.NotEqual(payload, encrypted.Skip(20).Take(1000));
            Assert.Equal(payload, encrypted.Decrypt("pw"));
        }

        [Fact]
        public void EveryMessageTypeSurvivesSerializeAndDeserialize()
        {
            // A fixed UTC time makes the Timestamp comparison exact after the round trip.
            var time = new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc);
            var session = new UserSessionMessage(new UserSession("Hall", "en", "Ann", "C1", 0.5f, new List<string> { "S1", "S2" }), time);
            var response = new ActionResponseMessage("root", "ok", "d", "src", time);
            // A nested child checks that Children is serialized recursively.
            response.Children.Add(new ActionResponseMessage("child", "failed", "d2", "src2", time));

            var gotSession = Utils.Deserialize<UserSessionMessage>(Utils.Serialize(session));
            var gotResponse = Utils.Deserialize<ActionResponseMessage>(Utils.Serialize(response));

            Assert.Equal(time, gotSession.Timestamp);
            Assert.Equal("Ann", gotSession.UserSession.UserName);
            Assert.Equal(new[] { "S1", "S2" }, gotSession.UserSession.ScannedSpecimens);
            Assert.Equal("child", Assert.Single(gotResponse.Children).Name);
            Assert.Equal("failed", gotResponse.Children[0].Status);

            // Every other type: serializing what came back gives the same JSON, so no field is lost.
            RoundTrip(new DeviceActivatePodiumMessage(3, new List<string> { "S1" }, time));
            RoundTrip(new DramaticEventMessage(2, 1.5f, time));
            RoundTrip(new EEEHiResPositionsMessage(new List<User> { new User("D1", 1f, 2f) }, time));
            RoundTrip(new GetUserSessionMessage("D1", time));
            RoundTrip(new HHMissionPriorityMessage(4, "N", true, time));
            RoundTrip(new HiResPositionMessage(1.5f, 2.5f, time));
            RoundTrip(new PodiumActivationResultMessage(true, 0.75f, time));
            RoundTrip(new RLActivatePodiumMessage("Ann", "ar", 5, "C2", 0.25f, new List<string> { "S3" }, time));
            RoundTrip(new RLLightControlMessage(6, time));
            RoundTrip(new RegisterUserMessage("D2", "R1", time));
            RoundTrip(new RegisteredDevicesMessage(new List<RegisteredDevice> { new RegisteredDevice("D3", "T1", "Hall") }, time));
            RoundTrip(new SetChallengeIDMessage("C3", time));
            RoundTrip(new SetUserLanguageMessage("fr", time));
            RoundTrip(new SpecimenCollectedMessage(new List<string> { "S4", "S5" }, time));
            RoundTrip(new SpecimenScannedMessage("S6", time));
            RoundTrip(new VOLLightControlMessage("S7", 1, time));
        }

        /// <summary>
        /// The JSON of the original must equal the JSON of its deserialized copy, so any field that
        /// does not survive deserialization changes the second string. Comparing decoded text also
        /// makes a failure show the differing JSON.
        /// </summary>
        private static void RoundTrip<T>(T message) where T : Message
        {
            byte[] json = Utils.Serialize(message);
            Assert.Equal(System.Text.Encoding.UTF8.GetString(json), System.Text.Encoding.UTF8.GetString(Utils.Serialize(Utils.Deserialize<T>(json))));
        }
    }
}
