using System;
using Velledex.CCS.Common.DotNet.Interfaces;

namespace Velledex.Communication.CommonImplementationXP
{
    /// <summary>
    /// Lines of the HART communication log (FieldDeviceDiagnosticLogging) for the frames the HART host
    /// comm sends to a device and the frames it gets back.
    /// </summary>
    public static class HartLoggingFormatter
    {
        private const byte Preamble = 0xFF;

        /// <summary>
        /// A master's request frame: its preamble count, command and the frame from the delimiter on.
        /// </summary>
        public static string FormatRequest(byte[] hartMessageToDevice, IDotNetWrapper dotNetWrapper)
        {
            return Format("HART Request ", hartMessageToDevice, dotNetWrapper);
        }

        /// <summary>
        /// A device's reply frame as FormatRequest shows a request; a missing reply (null) is logged as such.
        /// </summary>
        public static string FormatResponse(byte[] hartMessageFromDevice, IDotNetWrapper dotNetWrapper)
        {
            return hartMessageFromDevice == null ? "HART Response No response" : Format("HART Response", hartMessageFromDevice, dotNetWrapper);
        }

        private static string Format(string kind, byte[] frame, IDotNetWrapper dotNetWrapper)
        {
            int start = dotNetWrapper.ArrayFindIndex(frame, b => b != Preamble);
            if (start < 0)
            {
                return $"{kind} Preambles: {frame.Length} (no frame)";
            }
            // The command follows the one-byte short address or the five-byte long address.
            int commandIndex = start + ((frame[start] & 0x80) != 0 ? 6 : 2);
            string command = commandIndex < frame.Length ? frame[commandIndex].ToString() : "-";
            string hex = BitConverter.ToString(frame, start).Replace('-', ' ');
            return $"{kind} Preambles: {start} Command: {command} Frame: {hex}";
        }
    }
}
