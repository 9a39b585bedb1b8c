using System;
using System.Text;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// A request aimed at one device. The stack takes the device id as 32 ASCII characters plus a
    /// terminating zero; a null device id (the handheld itself) stays null.
    /// </summary>
    public class DeviceSpecifierBase
    {
        public const int DeviceIdBytes = 33;

        public DeviceSpecifierBase(string deviceId)
        {
            DeviceId = deviceId;
            ByteArrayDeviceId = ToByteArray(deviceId, DeviceIdBytes);
        }

        public string DeviceId { get; }

        public byte[] ByteArrayDeviceId { get; }

        public static byte[] ToByteArray(string text, int size)
        {
            if (text == null)
                return null;
            var bytes = new byte[size];
            Encoding.ASCII.GetBytes(text, 0, Math.Min(text.Length, size - 1), bytes, 0);
            return bytes;
        }

        public static string FromByteArray(byte[] bytes)
        {
            if (bytes == null)
                return null;
            var end = Array.IndexOf(bytes, (byte) 0);
            return Encoding.ASCII.GetString(bytes, 0, end < 0 ? bytes.Length : end);
        }
    }
}
