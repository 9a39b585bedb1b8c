using System;
using System.Collections.Concurrent;
using System.Linq;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Xunit;
using Message = Velledex.CCS.Communication.Hsi.HartModemDriver.HartMessage;

namespace HartModem.Tests
{
    /// <summary>
    /// 030's HartCommunicator over the modem library AmsHartDriverInterface (its stand-in, which posts the
    /// registered message to the communicator's Windows Forms window through Mono) and the simulated HART
    /// device behind it.
    /// </summary>
    [Collection("HartModem")]
    public class HartCommunicatorTests
    {
        private const int Timeout = 30000;

        /// <summary>
        /// Takes every entry, so the communicator builds all its log lines, and drops them.
        /// </summary>
        private sealed class DiscardingLogger : ILogger
        {
            public bool ShouldLog(LogEntry entry) => true;

            public void Log(LogEntry entry) { }

            public void LogFormat(LogEntry entry, string format, params object[] args) { }
        }

        private static Message Request(uint id, byte[] frame)
        {
            var message = new Message { Id = id, Size = (uint)frame.Length };
            message.SetData(frame);
            return message;
        }

        private static BlockingCollection<IHartMessage> Responses(IHartCommunicator modem)
        {
            var responses = new BlockingCollection<IHartMessage>();
            modem.OnReceiveHARTMessage += responses.Add;
            return responses;
        }

        [Fact]
        public void Command0OnTheModemPortIsAnsweredWithTheDeviceIdentity()
        {
            IHartCommunicator modem = new HartCommunicator(new DiscardingLogger());
            modem.ConfigureHARTModem(new AMSHartConfig { MasterType = 128, BaudRate = 96, RetryCount = 2, PreambleCount = 5 });
            modem.Connect(HartModemEnvironment.ModemPort);
            Assert.True(modem.IsConnected());
            BlockingCollection<IHartMessage> responses = Responses(modem);

            modem.SendMessage(Request(7, HartFrames.ShortRequest(HartFrames.PrimaryMaster, 0)));

            IHartMessage response;
            Assert.True(responses.TryTake(out response, Timeout), "no response");
            Assert.Equal(7u, response.Id);
            Assert.Equal(0, response.Status);
            Assert.Equal(6u, response.Type);
            byte[] reply;
            response.GetData(out reply);
            reply = reply.Take((int)response.Size).ToArray();
            Assert.Equal(new byte[] { 0x06, HartFrames.PrimaryMaster, 0 }, reply.Take(3).ToArray());
            Assert.Equal(reply[3] + 5, reply.Length);
            byte[] identity = HartFrames.ReplyData(reply);
            Assert.Equal(254, identity[0]);
            Assert.Equal(new byte[] { 0x1A, 0x5E }, identity.Skip(1).Take(2).ToArray());
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, identity.Skip(9).Take(3).ToArray());
            Assert.Equal(new byte[] { 0x00, 0x1A }, identity.Skip(17).Take(2).ToArray());

            modem.Disconnect();
            Assert.False(modem.IsConnected());
        }

        /// <summary>
        /// The modem library's open fails for a port with no modem; Connect reports it and leaves the
        /// communicator without a port, so a send is refused.
        /// </summary>
        [Fact]
        public void ConnectToAPortWithoutModemFailsAndLeavesNoPort()
        {
            IHartCommunicator modem = new HartCommunicator(new DiscardingLogger());
            modem.ConfigureHARTModem(new AMSHartConfig { MasterType = 128, BaudRate = 96, RetryCount = 2, PreambleCount = 5 });

            var error = Assert.Throws<InvalidOperationException>(() => modem.Connect(HartModemEnvironment.PlainSerialPort));
            Assert.Equal("hart_open failed", error.Message);
            Assert.False(modem.IsConnected());
            error = Assert.Throws<InvalidOperationException>(() => modem.SendMessage(Request(1, HartFrames.ShortRequest(HartFrames.PrimaryMaster, 0))));
            Assert.Equal("Invalid port handle", error.Message);
        }

        /// <summary>
        /// The configuration reaches the library in its fields (master type, baud rate, retries,
        /// preambles under the library's names) and each message comes back through the library's
        /// struct: a secondary master gets the reply to its request; its request carrying the primary
        /// master's bit is answered to the other master, so the library ends it unanswered (status -1,
        /// no frame) under the request's id.
        /// </summary>
        [Fact]
        public void ASecondaryMasterGetsItsRepliesAndARequestAnsweredToTheOtherMasterEndsUnanswered()
        {
            IHartCommunicator modem = new HartCommunicator(new DiscardingLogger());
            modem.ConfigureHARTModem(new AMSHartConfig { MasterType = 0, BaudRate = 12, RetryCount = 1, PreambleCount = 5 });
            modem.Connect(HartModemEnvironment.ModemPort);
            BlockingCollection<IHartMessage> responses = Responses(modem);

            modem.SendMessage(Request(21, HartFrames.ShortRequest(0x00, 0)));
            modem.SendMessage(Request(22, HartFrames.ShortRequest(HartFrames.PrimaryMaster, 0)));

            IHartMessage answered, unanswered;
            Assert.True(responses.TryTake(out answered, Timeout), "no response");
            Assert.True(responses.TryTake(out unanswered, Timeout), "no end of the second request");
            Assert.Equal(Tuple.Create(21u, 0, 6u), Tuple.Create(answered.Id, answered.Status, answered.Type));
            byte[] reply;
            answered.GetData(out reply);
            Assert.Equal(new byte[] { 0x06, 0x00, 0 }, reply.Take(3).ToArray());
            Assert.Equal(Tuple.Create(22u, -1, 0u), Tuple.Create(unanswered.Id, unanswered.Status, unanswered.Size));

            modem.Disconnect();
        }
    }
}
