using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Constants;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library
{
    using Logging.Interfaces;

    /// <summary>
    /// Hidden window that receives the device-change messages of the HART device interface and
    /// reports arrival (add) and removal (Removed) of the interface whose link ends in
    /// "_" + COMPortName. Its window is made in the constructor, so it must be built on the thread
    /// that runs the message loop.
    /// </summary>
    internal class PnpNotifier : Form
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        /// <summary>
        /// Offset of dbcc_name in DEV_BROADCAST_DEVICEINTERFACE.
        /// </summary>
        private const int NameOffset = 28;

        private readonly ILogger _logger;
        private IntPtr _notificationHandle;

        public event Action<ComPortState> USBModemStateChange;

        /// <summary>
        /// The port whose modem is watched, e.g. "COM3".
        /// </summary>
        public string COMPortName { get; set; }

        public PnpNotifier(ILogger logger)
        {
            _logger = logger;
            ShowInTaskbar = false;

            User32.DEV_BROADCAST_DEVICEINTERFACE filter = new User32.DEV_BROADCAST_DEVICEINTERFACE();
            filter.dbcc_size = Marshal.SizeOf(filter);
            filter.dbcc_devicetype = User32.DBT_DEVTYP_DEVICEINTERFACE;
            filter.dbcc_classguid = AmsHartModemDriverIOCTL.HartDeviceObjectGuid;
            _notificationHandle = User32.RegisterDeviceNotification(Handle, ref filter, User32.DEVICE_NOTIFY_WINDOW_HANDLE);
            if (_notificationHandle == IntPtr.Zero && _logger != null)
            {
                Log("PnpNotifier Error: " + new Win32Exception(Marshal.GetLastWin32Error()).Message, TraceEventType.Error);
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_DEVICECHANGE && m.LParam != IntPtr.Zero
                && (m.WParam.ToInt32() == DBT_DEVICEARRIVAL || m.WParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE)
                && Marshal.ReadInt32(m.LParam, 4) == User32.DBT_DEVTYP_DEVICEINTERFACE)
            {
                string name = Marshal.PtrToStringUni(new IntPtr(m.LParam.ToInt64() + NameOffset));
                if (COMPortName != null && name.EndsWith("_" + COMPortName, StringComparison.OrdinalIgnoreCase) && USBModemStateChange != null)
                {
                    USBModemStateChange(m.WParam.ToInt32() == DBT_DEVICEARRIVAL ? ComPortState.Connected : ComPortState.Removed);
                }
            }

            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (_notificationHandle != IntPtr.Zero)
            {
                User32.UnregisterDeviceNotification(_notificationHandle);
                _notificationHandle = IntPtr.Zero;
            }

            base.Dispose(disposing);
        }

        private void Log(string message, TraceEventType traceEventType)
        {
            LogEntry entry = new LogEntry(message, traceEventType);
            if (_logger.ShouldLog(entry))
            {
                _logger.Log(entry);
            }
        }
    }
}
