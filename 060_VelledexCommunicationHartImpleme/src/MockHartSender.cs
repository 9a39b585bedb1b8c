using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.CCS.Common.DotNet.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.Communication.HartInterfaces.AvengerXP;

namespace Velledex.Communication.CommonImplementation.XP
{
    /// <summary>
    /// The HART comm's simulated sender (UseMockSender): answers requests from recorded exchanges instead
    /// of the HART driver. The stream (MockMsgStream) is text, one exchange a line: the request frame and
    /// the device's reply frame in hex, separated by blanks (bytes written together or separated by '-',
    /// as BitConverter writes them); lines starting with # are comments. A request is answered with the
    /// reply of the first line whose request equals it, preambles not counted; otherwise it gets no reply.
    /// </summary>
    public class MockHartSender
    {
        private readonly ILogger _logger;
        private readonly IDotNetWrapper _dotNetWrapper;
        private readonly List<KeyValuePair<byte[], byte[]>> _exchanges = new List<KeyValuePair<byte[], byte[]>>();

        public MockHartSender(Stream mockMsgStream, ILogger logger, IDotNetWrapper dotNetWrapper)
        {
            if (mockMsgStream == null)
            {
                throw new ArgumentNullException("mockMsgStream");
            }

            _logger = logger;
            _dotNetWrapper = dotNetWrapper;

            using (var reader = new StreamReader(mockMsgStream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length < 2 || fields[0].StartsWith("#"))
                    {
                        continue;
                    }
                    _exchanges.Add(new KeyValuePair<byte[], byte[]>(WithoutPreambles(ParseHex(fields[0])), ParseHex(fields[1])));
                }
            }
        }

        /// <summary>
        /// Sets the host specifier's reply from the recorded exchanges (null when none matches).
        /// </summary>
        public void SendHartMessage(AvengerHartHostSpecifier hostspec)
        {
            if (hostspec == null)
            {
                throw new ArgumentNullException("hostspec");
            }

            var request = WithoutPreambles(hostspec.HartMessageToDevice);
            var exchange = _exchanges.FirstOrDefault(e => e.Key.SequenceEqual(request));
            hostspec.HartMessageFromDevice = exchange.Value == null ? null : (byte[])exchange.Value.Clone();

            if (hostspec.HartMessageFromDevice == null)
            {
                _logger.Log(new LogEntry("Mock HART sender has no reply recorded for the request.", new List<string> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Warning));
            }
        }

        private byte[] WithoutPreambles(byte[] frame)
        {
            int start = _dotNetWrapper.ArrayFindIndex(frame, b => b != HartConstData.Preamble);
            return start < 0 ? new byte[0] : frame.Skip(start).ToArray();
        }

        private static byte[] ParseHex(string text)
        {
            var digits = text.Replace("-", string.Empty);
            var bytes = new byte[digits.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(digits.Substring(i * 2, 2), 16);
            }
            return bytes;
        }
    }
}
