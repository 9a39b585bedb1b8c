/*
 * Builds the text lines logged for FF object dictionary reads, writes and GetOD requests, for
 * their successful answers, and for FMS errors. Every line starts with a tag padded to 18
 * characters, so the Device column lines up in the log. All byte data goes through the Hex helper.
 * The methods keep no state.
 */
using System;
using Velledex.CCS.Communication.Hsi.Interfaces;

namespace Velledex.Communication.CommonImplementationXP
{
    /// <summary>
    /// Lines of the Fieldbus communication log (FieldDeviceDiagnosticLogging) for the FF host comm's
    /// object dictionary requests and their answers.
    /// </summary>
    public static class FfLoggingFormatter
    {
        public static string FormatReadRequest(string deviceId, uint index, uint subIndex)
        {
            return $"FF Read request   Device: {deviceId} Index: {index} SubIndex: {subIndex}";
        }

        public static string FormatSuccessfulReadResponse(string deviceId, byte[] data)
        {
            return $"FF Read response  Device: {deviceId} Data: {Hex(data)}";
        }

        public static string FormatWriteRequest(string deviceId, uint index, uint subIndex, byte[] data)
        {
            return $"FF Write request  Device: {deviceId} Index: {index} SubIndex: {subIndex} Data: {Hex(data)}";
        }

        public static string FormatSuccessfulWriteResponse(string deviceId)
        {
            return $"FF Write response Device: {deviceId} OK";
        }

        public static string FormatGetOdRequest(string deviceId, ushort index)
        {
            return $"FF GetOD request  Device: {deviceId} Index: {index}";
        }

        public static string FormatSuccessfulGetOdResponse(string deviceId, byte[] data)
        {
            return $"FF GetOD response Device: {deviceId} Data: {Hex(data)}";
        }

        /// <summary>
        /// The FMS error a device answered with, as the host specifier holds it.
        /// </summary>
        public static string FormatFmsError(string deviceId, FfHostSpecifierBase specifier)
        {
            // The three error fields are read straight off the specifier and printed with their
            // default ToString.
            return $"FF FMS error      Device: {deviceId} Class: {specifier.ErrorClass} Code: {specifier.ErrorCode} AdditionalCode: {specifier.AddCode}";
        }

        /// <summary>
        /// Writes bytes as upper-case hex pairs separated by spaces. For example, {0x0A, 0xFF}
        /// becomes "0A-FF" from BitConverter.ToString, and the dashes then become spaces to give
        /// "0A FF". Null data gives an empty string, so a response without data is still logged,
        /// and an empty array also gives an empty string.
        /// </summary>
        private static string Hex(byte[] data)
        {
            return data == null ? string.Empty : BitConverter.ToString(data).Replace('-', ' ');
        }
    }
}
