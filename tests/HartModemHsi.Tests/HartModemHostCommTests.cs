/*
 * Drives HartModemHostComm directly on the modem port, without the HSI stack: each test builds a
 * configuration, wraps either AmsHartModemController or HartCommunicator, initializes, sends
 * HartHostSpecifier requests and reads the outcome back from the same specifier, in
 * HartMessageFromDevice and HartCompletionState. Every test calls Shutdown in a finally block, so
 * the host communication is ended even when an assertion fails.
 */
using System;
using System.Diagnostics;
using System.Linq;
using HartModem.Tests;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.HartModem.Bootstrapper;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Xunit;

namespace HartModemHsi.Tests
{
    /// <summary>
    /// 028's HartModemHostComm, the transport HartModemHsiProvider's channel sends through, over 124's
    /// AmsHartModemController, on the simulated HART field device.
    /// </summary>
    [Collection("HartModem")]
    public class HartModemHostCommTests
    {
        /// <summary>
        /// Implements both logger interfaces so one class can be handed to AmsHartModemController
        /// and to HartCommunicator, which take different ILogger types; ShouldLog answers true for
        /// every entry, so all log lines are still built before being dropped.
        /// </summary>
        private sealed class DiscardingLogger : Logging.Interfaces.ILogger, Velledex.CCS.Common.Logging.Interfaces.ILogger
        {
            public bool ShouldLog(Logging.Interfaces.LogEntry entry) => true;

            public void Log(Logging.Interfaces.LogEntry entry) { }

            public void LogFormat(Logging.Interfaces.LogEntry entry, string format, params object[] args) { }

            public bool ShouldLog(Velledex.CCS.Common.Logging.Interfaces.LogEntry entry) => true;

            public void Log(Velledex.CCS.Common.Logging.Interfaces.LogEntry entry) { }

            public void LogFormat(Velledex.CCS.Common.Logging.Interfaces.LogEntry entry, string format, params object[] args) { }
        }

        /// <summary>The host communication opened on the modem at COM3 as the channel's Initialize opens it.</summary>
        private static HartModemHostComm Open(uint timeoutMs)
        {
            // The host communication only wraps the controller; nothing reaches the modem until
            // Initialize is called with a configuration.
            var hostComm = new HartModemHostComm(new AmsHartModemController(new DiscardingLogger()));
            hostComm.Initialize(Configuration(timeoutMs));
            return hostComm;
        }

        /// <summary>
        /// MasterType 128 is the primary master bit, the same 0x80 as HartFrames.PrimaryMaster, so
        /// replies to frames addressed with that bit belong to this master; Timeout is in
        /// milliseconds and is how long Send waits for a reply.
        /// </summary>
        private static IHsiConfiguration Configuration(uint timeoutMs) =>
            new HsiConfigurationImpl(new HsiInstanceSpecifier(typeof(HartModemHsiProvider), new HsiSid("HART-MODEM")), new HsiConfigurationData
            {
                { "CommPortAddress", HartModemEnvironment.ModemPort },
                { "MasterType", (ushort)128 },
                { "Timeout", timeoutMs }
            });

        [Fact]
        public void Send_GivesTheRequestTheDevicesReply()
        {
            var hostComm = Open(30000);
            try
            {
                // A command 3 request to polling address 0, the address of the simulated field
                // device.
                var request = new HartHostSpecifier(HartFrames.ShortRequest(HartFrames.PrimaryMaster, 3), 0, "0");
                hostComm.Send(request);

                byte[] reply = request.HartMessageFromDevice;
                Assert.NotNull(reply);
                Assert.Equal(new byte[] { 0x06, HartFrames.PrimaryMaster, 3 }, reply.Take(3).ToArray());
                // ReplyData skips the two status bytes, so index 4 is the byte after the four-byte
                // loop current.
                Assert.Equal(12, HartFrames.ReplyData(reply)[4]); // kPa
            }
            finally
            {
                hostComm.Shutdown();
            }
        }

        /// <summary>
        /// A port change in the configuration shuts the channel down and initializes it again, here over 030's
        /// HartCommunicator as HartModemDriverHsiProvider's channel has it.
        /// </summary>
        [Fact]
        public void Send_AfterShutdownAndInitializeAgain_GivesTheRequestTheDevicesReply()
        {
            var hostComm = new HartModemHostComm(new HartCommunicator(new DiscardingLogger()));
            hostComm.Initialize(Configuration(30000));
            try
            {
                // Shutdown and a second Initialize on the same instance, as a port change in the
                // configuration does.
                hostComm.Shutdown();
                hostComm.Initialize(Configuration(30000));
                var request = new HartHostSpecifier(HartFrames.ShortRequest(HartFrames.PrimaryMaster, 3), 0, "0");
                hostComm.Send(request);

                Assert.NotNull(request.HartMessageFromDevice);
            }
            finally
            {
                hostComm.Shutdown();
            }
        }

        [Fact]
        public void Send_ToAnAddressWithoutDevice_EndsAfterTheTimeoutAsInternalErrorWithoutReply()
        {
            var hostComm = Open(2000);
            try
            {
                // PrimaryMaster | 5 gives 0x85: the primary master bit with polling address 5,
                // where no device answers.
                var request = new HartHostSpecifier(HartFrames.ShortRequest(HartFrames.PrimaryMaster | 5, 0), 0, "5");
                var watch = Stopwatch.StartNew();
                hostComm.Send(request);

                // With the 2000 ms timeout from Open, the 1950 ms lower bound leaves 50 ms for a
                // timer that fires a tick early.
                Assert.True(watch.ElapsedMilliseconds >= 1950, $"ended after {watch.Elapsed}"); // the wait may end a timer tick early
                Assert.Equal(HartCompletion.InternalError, request.HartCompletionState);
                Assert.Null(request.HartMessageFromDevice);
            }
            finally
            {
                hostComm.Shutdown();
            }
        }

        /// <summary>The request processor sends the same specifier again when a reply asks for a retry.</summary>
        [Fact]
        public void Send_ThatGetsNoReply_KeepsNoReplyFromAnEarlierSend()
        {
            var hostComm = Open(2000);
            try
            {
                var answered = new HartHostSpecifier(HartFrames.ShortRequest(HartFrames.PrimaryMaster, 3), 0, "0");
                hostComm.Send(answered);
                // Pre-filling the reply with an earlier answer shows that a send that gets no
                // reply leaves HartMessageFromDevice null rather than keeping the old value.
                var request = new HartHostSpecifier(HartFrames.ShortRequest(HartFrames.PrimaryMaster | 5, 3), 0, "5") { HartMessageFromDevice = answered.HartMessageFromDevice };
                hostComm.Send(request);

                Assert.NotNull(answered.HartMessageFromDevice);
                Assert.Null(request.HartMessageFromDevice);
            }
            finally
            {
                hostComm.Shutdown();
            }
        }
    }
}
