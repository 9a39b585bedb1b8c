/*
 * Drives HartModemSession against the simulated HART device through its Begin/End command pair.
 * Initialize opens the session on a port and then waits for the driver's notification window. Send
 * waits on the async result and returns the ended Status. ResponseCollector records every response
 * callback together with the state object from the specifier. The tests decode a command 13 reply
 * with HartFrames, and cover an open on a port without a modem, a command before Initialize, a
 * command ended by Close, and a reply carrying the other master's bit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Data;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Specifiers;
using Xunit;

namespace HartModem.Tests
{
    /// <summary>
    /// 031's HartModemSession over the modem's kernel driver (the kernel32, setupapi and user32
    /// stand-ins) and the simulated HART device behind it.
    /// </summary>
    [Collection("HartModem")]
    public class HartModemSessionTests
    {
        /// <summary>
        /// Milliseconds, used both for WaitOne on the async results and for SpinUntil on the window
        /// field.
        /// </summary>
        private const int Timeout = 30000;

        /// <summary>
        /// Takes every entry, so the session builds all its log lines, and drops them.
        /// </summary>
        private sealed class DiscardingLogger : ILogger
        {
            public bool ShouldLog(LogEntry entry) => true;

            public void Log(LogEntry entry) { }

            public void LogFormat(LogEntry entry, string format, params object[] args) { }
        }

        /// <summary>
        /// Keeps each callback's response with the state it was given, so a test can check that the
        /// specifier's state object reaches the callback and that exactly one response arrived.
        /// </summary>
        private sealed class ResponseCollector : IHartResponseCallback
        {
            public readonly List<Tuple<HartMessageResponse, object>> Responses = new List<Tuple<HartMessageResponse, object>>();

            public void OnReceivedResponse(HartMessageResponse response, object state) => Responses.Add(Tuple.Create(response, state));
        }

        /// <summary>
        /// Initializes the session and lets the driver's plug-and-play window (built on a thread of its
        /// own the first time) come up: under Mono, libgdiplus can't build two forms at once, so the
        /// tests don't build another modem window meanwhile.
        /// </summary>
        private static void Initialize(HartModemSession session, string port)
        {
            try
            {
                // The session is configured as primary master at 1200 baud. The master type
                // matters, because the session keeps a reply only when the frame's master bit
                // matches it.
                session.Initialize(port, new HartModemConfiguration(MasterType.Primary, BaudRate.BPS1200, 2));
            }
            finally
            {
                // The field is private and is read by reflection, so renaming it makes GetField
                // return null. Because this runs in finally, the wait also follows a failed open.
                // If the field stays zero, the assertion's exception replaces the one Initialize
                // threw.
                FieldInfo window = typeof(PnPEventMonitor).GetField("_eventHandlerThreadDispatcherInstanceId", BindingFlags.NonPublic | BindingFlags.Static);
                Assert.True(SpinWait.SpinUntil(() => (IntPtr)window.GetValue(null) != IntPtr.Zero, Timeout), "no notification window");
            }
        }

        private static Status Send(HartModemSession session, SendCommandSpecifier command)
        {
            // The callback does nothing: completion is observed through the wait handle, and
            // EndSendCommand gives the Status.
            IAsyncResult pending = session.BeginSendCommand(command, result => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "no answer");
            return session.EndSendCommand(pending);
        }

        [Fact]
        public void Command13GivesTheTagDescriptorAndDateTheDeviceHolds()
        {
            var session = new HartModemSession(new DiscardingLogger());
            var responses = new ResponseCollector();
            Initialize(session, HartModemEnvironment.ModemPort);
            Assert.True(session.IsDeviceConnected);

            // The address byte is 0x80 | 0, the primary master bit with polling address 0, so
            // command 13 goes to the simulated device.
            var command = new HartMessageCommand(HartFrames.ShortRequest(HartFrames.PrimaryMaster, 13));
            Status status = Send(session, new SendCommandSpecifier(command, 10000, responses, "state"));

            Assert.True(status.IsSuccessful);
            var response = Assert.Single(responses.Responses);
            Assert.Equal(command.Id, response.Item1.Id);
            Assert.Equal("state", response.Item2);
            byte[] reply = response.Item1.Data;
            Assert.Equal(new byte[] { 0x06, HartFrames.PrimaryMaster, 13 }, reply.Take(3).ToArray());
            byte[] data = HartFrames.ReplyData(reply);
            // Packed ASCII puts four characters in three bytes. The 6 tag bytes are 48 bits,
            // giving 8 six-bit characters, and the next 12 bytes give the 16-character descriptor.
            // Bytes 18 to 20 are the date as the device holds it.
            Assert.Equal("PT-301  ", HartFrames.UnpackAscii(data.Take(6).ToArray()));
            Assert.Equal("SIM PRESSURE    ", HartFrames.UnpackAscii(data.Skip(6).Take(12).ToArray()));
            Assert.Equal(new byte[] { 15, 3, 124 }, data.Skip(18).Take(3).ToArray());

            session.Close();
        }

        [Fact]
        public void InitializeOnAPortWithoutModemFailsAtOpeningThePort()
        {
            var session = new HartModemSession(new DiscardingLogger());

            var error = Assert.Throws<HartModemInvalidHandleException>(() => Initialize(session, HartModemEnvironment.PlainSerialPort));
            Assert.StartsWith("Error in Opening the Hart Modem device object", error.Message);
            Assert.False(session.IsDeviceConnected);
        }

        [Fact]
        public void ACommandBeforeInitializeEndsAsFailed()
        {
            var session = new HartModemSession(new DiscardingLogger());

            Status status = Send(session, new SendCommandSpecifier(new HartMessageCommand(HartFrames.ShortRequest(HartFrames.PrimaryMaster, 0)), 10000, new ResponseCollector(), null));

            Assert.False(status.IsSuccessful);
        }

        [Fact]
        public void ACommandStillWaitingForItsReplyEndsWhenTheSessionCloses()
        {
            var session = new HartModemSession(new DiscardingLogger());
            Initialize(session, HartModemEnvironment.ModemPort);
            // The address byte is 0x85, the primary master bit with polling address 5. The
            // one-second sleep lets the command reach the driver, so Close has a command still
            // waiting to end.
            IAsyncResult pending = session.BeginSendCommand(new SendCommandSpecifier(new HartMessageCommand(HartFrames.ShortRequest(HartFrames.PrimaryMaster | 5, 0)), 10000, new ResponseCollector(), null), result => { }, null);
            Thread.Sleep(1000);

            session.Close();

            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "no answer");
            Assert.False(session.EndSendCommand(pending).IsSuccessful);
        }

        /// <summary>
        /// The session keeps a frame as the command's reply when the delimiter is an ACK and the frame's
        /// master bit is the configured master type's; otherwise the command ends as HART_MODEM_FAILED
        /// and the response callback is not called.
        /// </summary>
        [Fact]
        public void AReplyCarryingTheOtherMastersBitEndsTheCommandAsModemFailed()
        {
            var session = new HartModemSession(new DiscardingLogger());
            var responses = new ResponseCollector();
            Initialize(session, HartModemEnvironment.ModemPort);

            // Address 0x00 carries no master bit, while the session is configured as primary, so
            // the reply's master bit does not match.
            Status status = Send(session, new SendCommandSpecifier(new HartMessageCommand(HartFrames.ShortRequest(0x00, 13)), 10000, responses, null));

            Assert.False(status.IsSuccessful);
            Assert.Equal(HARTMessageReturnCodes.HART_MODEM_FAILED, status.StatusData);
            Assert.Empty(responses.Responses);
            session.Close();
        }
    }
}
