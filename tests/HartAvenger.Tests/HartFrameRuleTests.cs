/*
 * Checks the HART frame rules with hand-built byte frames, using no device. Request, Reply and
 * WithCheck build long frames whose last byte is the XOR of every byte before it. Evaluate passes
 * each reply, paired with the same fixed command 3 request, to HartResponseValidator. The
 * validator either returns a completion or throws StatusException. The last test goes the other
 * way: it builds a request through AvengerHartMessageBuilder from comm settings and checks the
 * preambles, the delimiter, the first address byte and the check byte.
 */
using System;
using System.IO;
using System.Linq;
using DeviceHost;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.DotNet.Implementation;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Velledex.Communication.CommonImplementationXP;
using Velledex.Communication.HartImplementation.AvengerXP;
using Xunit;

namespace HartAvenger.Tests
{
    /// <summary>
    /// The frame rules the HART jobs rest on (104): how the request frame carries the master bit, and how the
    /// response validator judges a device's reply (check byte, address, frame form, response code, device status).
    /// </summary>
    public class HartFrameRuleTests
    {
        /// <summary>
        /// The five-byte long-frame address of the device. Reply echoes it unless a test passes
        /// another one.
        /// </summary>
        private static readonly byte[] UniqueId = { 0x1A, 0x5E, 0x12, 0x34, 0x56 };

        /// <summary>
        /// XOR of count bytes, starting at index from, beginning with 0. For example, bytes 0x82
        /// and 0x1A give 0x98. An empty range gives 0.
        /// </summary>
        private static byte Check(byte[] frame, int from, int count) => frame.Skip(from).Take(count).Aggregate((byte)0, (c, b) => (byte)(c ^ b));

        /// <summary>
        /// Appends the check byte computed over the whole given frame, so the result always passes
        /// a check over everything but its last byte.
        /// </summary>
        private static byte[] WithCheck(params byte[] frame) => frame.Concat(new[] { Check(frame, 0, frame.Length) }).ToArray();

        /// <summary>Command 3 to the device as a secondary master, long frame, 2 preambles.</summary>
        private static byte[] Request() => new byte[] { 0xFF, 0xFF }.Concat(WithCheck(0x82, 0x1A, 0x5E, 0x12, 0x34, 0x56, 3, 0)).ToArray();

        /// <summary>
        /// Builds a long-frame reply: delimiter 0x86, address, command 3, byte count 11 (the
        /// response code and device status plus 9 data bytes), and nine zero data bytes. With the
        /// check byte that makes 20 bytes.
        /// </summary>
        private static byte[] Reply(byte responseCode, byte deviceStatus, byte[] address = null) =>
            WithCheck(new byte[] { 0x86 }.Concat(address ?? UniqueId).Concat(new byte[] { 3, 11, responseCode, deviceStatus }).Concat(new byte[9]).ToArray());

        private static HsiRequestCompletion Evaluate(byte[] reply)
        {
            // Each call builds a new validator whose logger writes into a fixed folder under the
            // temp path.
            var validator = new HartResponseValidator(new DotNetWrapper(), DeviceStack.CreateLogger(Path.Combine(Path.GetTempPath(), "HartAvenger.Tests-rules")));
            // The reply is judged against the request frame, which carries the expected address
            // and command.
            return validator.EvaluateResponse(new HartHostSpecifier(Request(), 0, "0") { HartMessageFromDevice = reply });
        }

        [Theory]
        [InlineData(0x00, 0x00, HsiRequestCompletion.Completed)]
        [InlineData(0x00, 0x40, HsiRequestCompletion.Completed)]   // configuration changed: still a good reply
        [InlineData(0x05, 0x00, HsiRequestCompletion.Error)]       // too few data bytes
        [InlineData(0x40, 0x00, HsiRequestCompletion.Error)]       // command not implemented
        [InlineData(0x88, 0x00, HsiRequestCompletion.Error)]       // communication error (parity) seen by the device
        public void ResponseCode_DecidesTheCompletionAndDeviceStatusDoesNot(byte responseCode, byte deviceStatus, HsiRequestCompletion expected)
        {
            // Rows 0x00/0x40 and 0x05/0x00 show it: a set device-status bit leaves the reply
            // Completed, while any nonzero response code gives Error.
            Assert.Equal(expected, Evaluate(Reply(responseCode, deviceStatus)));
        }

        [Fact]
        public void Reply_WithABadCheckByteAnotherAddressOrTheShortForm_IsRejected()
        {
            var badCheck = Reply(0, 0);
            // Flipping the lowest bit of the check byte leaves the frame otherwise intact, so the
            // check byte is the only thing wrong.
            badCheck[badCheck.Length - 1] ^= 0x01;
            // Only the last address byte differs (0x57 instead of 0x56), and its check byte is
            // computed correctly.
            var otherDevice = Reply(0, 0, new byte[] { 0x1A, 0x5E, 0x12, 0x34, 0x57 });
            // Delimiter 0x06 with a one-byte address 0x00, command 3, byte count 2, response code
            // 0 and status 0, answering a request sent as a long frame.
            var shortForm = WithCheck(0x06, 0x00, 3, 2, 0, 0);

            foreach (var reply in new[] { badCheck, otherDevice, shortForm })
            {
                // These replies are not given a completion value. The validator throws for all
                // three.
                Assert.Throws<StatusException>(() => Evaluate(reply));
            }
        }

        [Theory]
        [InlineData(false, false, 0x1A)]
        [InlineData(true, false, 0x9A)]
        [InlineData(false, true, 0x03)]
        [InlineData(true, true, 0x83)]
        public void RequestFrame_CarriesTheMasterBitInItsAddressAndAValidCheckByte(bool primaryMaster, bool shortFrame, byte firstAddressByte)
        {
            // Builds a builder from settings alone: HostPath, DeviceId, MinPreambles and
            // UseShortFrame for the system id PT-301.
            var settings = new DevicesCommSettings();
            // The configured id has the burst bit set: the frame must clear it.
            settings.SetCommSetting(new SystemId("PT-301"), new CommSettingsResult
            {
                { "HostPath", "3" }, { "DeviceId", new byte[] { 0x5A, 0x5E, 0x12, 0x34, 0x56 } }, { "MinPreambles", 5u }, { "UseShortFrame", shortFrame }
            });
            var builder = new AvengerHartMessageBuilder(settings, new ConfigurationSettings(), HartStackFixture.Context);
            var spec = new SendRequestSpecifier(new SystemId("PT-301"), new HartRequestData(1, new byte[0], 4), HartStackFixture.Context);
            // The completion callback does nothing. Only the composed frame matters here.
            var request = new HartHsiRequest(spec, new AsyncResult<SendRequestResult>(_ => { }, null)) { IsPrimaryMaster = primaryMaster };

            var frame = ((HartHostSpecifier)((IHartMessageBuilder)builder).ComposeRequest(request)).HartMessageToDevice;

            // Five preambles from MinPreambles, then delimiter 0x02 (short) or 0x82 (long). In the
            // long form 0x5A loses 0x40, giving 0x1A, and a primary master adds 0x80, giving 0x9A.
            // The short form shows 0x03, matching HostPath "3", and a primary master makes it
            // 0x83.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, (byte)(shortFrame ? 0x02 : 0x82), firstAddressByte }, frame.Take(7).ToArray());
            // The check byte covers the delimiter (index 5) up to the byte before itself, so the
            // count is length minus the five preambles and the check byte.
            Assert.Equal(Check(frame, 5, frame.Length - 6), frame[frame.Length - 1]);
        }
    }
}
