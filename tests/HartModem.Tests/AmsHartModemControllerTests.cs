using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Exceptions;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces;
using Xunit;

namespace HartModem.Tests
{
    /// <summary>
    /// 124's AmsHartModemController over the modem's kernel driver (the kernel32, setupapi and user32
    /// stand-ins) and the simulated HART device behind it.
    /// </summary>
    [Collection("HartModem")]
    public class AmsHartModemControllerTests
    {
        private const int Timeout = 30000;

        /// <summary>
        /// Takes every entry, so the controller builds all its log lines, and drops them.
        /// </summary>
        private sealed class DiscardingLogger : Logging.Interfaces.ILogger
        {
            public bool ShouldLog(Logging.Interfaces.LogEntry entry) => true;

            public void Log(Logging.Interfaces.LogEntry entry) { }

            public void LogFormat(Logging.Interfaces.LogEntry entry, string format, params object[] args) { }
        }

        private static IHartCommunicator NewController()
        {
            return new AmsHartModemController(new DiscardingLogger());
        }

        private static AMSHartConfig PrimaryMaster()
        {
            return new AMSHartConfig { MasterType = 128, BaudRate = 96, RetryCount = 2, PreambleCount = 5 };
        }

        private static HartMessage Request(uint id, byte[] frame)
        {
            var message = new HartMessage { Id = id };
            message.SetData(frame);
            message.Size = (uint)frame.Length;
            return message;
        }

        [Fact]
        public void Command0OnTheModemPortIsAnsweredWithTheDeviceIdentity()
        {
            IHartCommunicator modem = NewController();
            var responses = new BlockingCollection<Tuple<uint, int, uint, byte[]>>();

            // Connecting before the configuration opens the modem and says the configuration is missing.
            Assert.Throws<NullConfigurationException>(() => modem.Connect(HartModemEnvironment.ModemPort));
            Assert.False(modem.IsConnected());
            modem.ConfigureHARTModem(PrimaryMaster());
            Assert.True(modem.IsConnected());

            modem.OnReceiveHARTMessage += message =>
            {
                byte[] data;
                message.GetData(out data);
                responses.Add(Tuple.Create(message.Id, message.Status, message.Type, data));
            };
            modem.SendMessage(Request(7, HartFrames.ShortRequest(HartFrames.PrimaryMaster, 0)));

            Tuple<uint, int, uint, byte[]> response;
            Assert.True(responses.TryTake(out response, Timeout), "no response");
            Assert.Equal(7u, response.Item1);
            Assert.Equal(0, response.Item2);
            Assert.Equal(6u, response.Item3);
            byte[] reply = response.Item4;
            Assert.Equal(new byte[] { 0x06, HartFrames.PrimaryMaster, 0 }, reply.Take(3).ToArray());
            byte[] identity = HartFrames.ReplyData(reply);
            Assert.Equal(254, identity[0]);
            Assert.Equal(new byte[] { 0x1A, 0x5E }, identity.Skip(1).Take(2).ToArray());
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, identity.Skip(9).Take(3).ToArray());
            Assert.Equal(new byte[] { 0x00, 0x1A }, identity.Skip(17).Take(2).ToArray());

            modem.Disconnect();
            Assert.False(modem.IsConnected());
        }

        [Fact]
        public void ConnectToAPortWithoutModemFailsWithTheDriversError()
        {
            IHartCommunicator modem = NewController();
            modem.ConfigureHARTModem(PrimaryMaster());

            var error = Assert.Throws<HartModemInvalidHandleException>(() => modem.Connect(HartModemEnvironment.PlainSerialPort));
            Assert.Equal(new Win32Exception(2).Message, error.Message);
            Assert.False(modem.IsConnected());
        }

        /// <summary>
        /// The controller takes a frame for a response to this master when the delimiter is an ACK and
        /// the frame's master bit is the configured master type; a reply to a request written with the
        /// other master's bit is not raised.
        /// </summary>
        [Fact]
        public void AReplyCarryingTheOtherMastersBitIsNotRaised()
        {
            IHartCommunicator modem = NewController();
            var responses = new BlockingCollection<IHartMessage>();
            modem.ConfigureHARTModem(PrimaryMaster());
            modem.Connect(HartModemEnvironment.ModemPort);
            modem.OnReceiveHARTMessage += responses.Add;

            modem.SendMessage(Request(8, HartFrames.ShortRequest(0x00, 0)));

            Assert.False(responses.TryTake(out _, 2000));
            modem.Disconnect();
        }
    }
}
