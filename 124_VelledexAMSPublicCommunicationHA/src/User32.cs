using System;
using System.Runtime.InteropServices;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library
{
    /// <summary>
    /// The user32 functions that let a window receive the device-change messages of a device
    /// interface class.
    /// </summary>
    internal static class User32
    {
        public const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        public const uint DEVICE_NOTIFY_WINDOW_HANDLE = 0;

        /// <summary>
        /// Filter for the notifications of one device interface class.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE NotificationFilter, uint Flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterDeviceNotification(IntPtr Handle);
    }
}
