using System;
using System.Runtime.InteropServices;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet;

/// <summary>
/// Registers a window for the device-change notifications of the HART modem's device interface.
/// One registration at a time; CleanUp ends it.
/// </summary>
internal static class DeviceNotifications
{
    private const int DbtDevtypDeviceInterface = 5;
    private const uint DeviceNotifyWindowHandle = 0;

    private static IntPtr _notificationHandle;

    [StructLayout(LayoutKind.Sequential)]
    private struct DevBroadcastDeviceInterface
    {
        public int Size;
        public int DeviceType;
        public int Reserved;
        public Guid ClassGuid;
        public short Name;
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DevBroadcastDeviceInterface notificationFilter, uint flags);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool UnregisterDeviceNotification(IntPtr handle);

    /// <summary>
    /// Registers the window; when the registration fails (e.g. no window yet) none is kept.
    /// </summary>
    public static void Subscribe(IntPtr windowHandle)
    {
        var filter = new DevBroadcastDeviceInterface();
        filter.Size = Marshal.SizeOf(filter);
        filter.DeviceType = DbtDevtypDeviceInterface;
        filter.ClassGuid = DeviceInterfaceIds.DeviceInterfaceGuid;
        _notificationHandle = RegisterDeviceNotification(windowHandle, ref filter, DeviceNotifyWindowHandle);
    }

    public static void CleanUp()
    {
        if (_notificationHandle != IntPtr.Zero)
        {
            UnregisterDeviceNotification(_notificationHandle);
            _notificationHandle = IntPtr.Zero;
        }
    }
}
