/*
 * Hidden Windows Forms window that watches WM_DEVICECHANGE messages for ports being added or
 * removed. For port broadcasts, WndProc reads the port name out of the native broadcast buffer and
 * passes it, with an Arrival or Removal event, to the callback given at construction. The callback
 * runs on the window's message thread. The form starts minimized, stays out of the taskbar and
 * hides itself whenever it is activated, so it only serves as a message target.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet
{
internal class DeviceNotificationWindow : Form
{
    /// <summary>
    /// Receives the port name and event kind for each port arrival or removal; the constructor
    /// requires it to be non-null.
    /// </summary>
    private readonly Action<string, HartModemPnPEvents> mDeviceNotificationChangeHandler;
    private readonly ILogger mLogger;
    private IContainer mComponents;

    public DeviceNotificationWindow(Action<string, HartModemPnPEvents> aDeviceNotificationChangeHandler, ILogger aLogger)
    {
        if (aDeviceNotificationChangeHandler is null)
        {
            throw new ArgumentNullException("deviceNotificationChange");
        }

        if (aLogger is null)
        {
            throw new ArgumentNullException("logger");
        }

        mDeviceNotificationChangeHandler = aDeviceNotificationChangeHandler;
        mLogger = aLogger;
        InitializeComponent();
    }

    /// <summary>
    /// Hiding on activation keeps the window invisible while its handle still receives
    /// device-change broadcasts.
    /// </summary>
    private void MessagePumpActivated(object sender, EventArgs e)
    {
        ((Control)sender).Visible = false;
    }

    /// <summary>
    /// Mirrors the native broadcast header: three 4-byte fields, so NameStart falls at byte offset
    /// 12, which is where the name is read from.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DeviceBroadcastHeader
    {
        public uint Size;
        public uint DeviceType;
        public uint Reserved;
        public char NameStart;
    }

    /// <summary>
    /// Always called from the WndProc thread
    /// </summary>
    protected override void WndProc(ref Message m)
    {
        switch (m.Msg)
        {
            case 0x219: // WM_DEVICECHANGE
                IntPtr wParam = m.WParam;
                var deviceEvent = wParam.ToInt32();
                switch (deviceEvent)
                {
                    case 0x8000: // DBT_DEVICEARRIVAL
                        // Offset 4 is DeviceType in DeviceBroadcastHeader; only port broadcasts
                        // (DEV_BROADCAST_PORT) are read, since their name is the COM port name the
                        // handler matches; other device types, device interfaces (5) included, are
                        // ignored.
                        if (Marshal.ReadInt32(m.LParam, 4) == 3)
                        { // DBT_DEVTYP_PORT;
                            var deviceInterface = (DeviceBroadcastHeader)Marshal.PtrToStructure(m.LParam, typeof(DeviceBroadcastHeader));
                            // dbcp_name starts after the three uint fields (3 x 4 = 12 bytes),
                            // where NameStart sits, and runs to its terminating null.
                            var name = Marshal.PtrToStringAuto(new IntPtr(m.LParam.ToInt64() + 12));
                            mDeviceNotificationChangeHandler(name, HartModemPnPEvents.Arrival);
                        }

                        break;
                    // Same port-only handling as arrival. Other device events, such as
                    // query-remove, fall through without a callback.
                    case 0x8004:// DBT_DEVICEREMOVECOMPLETE
                        if (Marshal.ReadInt32(m.LParam, 4) == 3)
                        { // DBT_DEVTYP_PORT;
                            var deviceInterface = (DeviceBroadcastHeader)Marshal.PtrToStructure(m.LParam, typeof(DeviceBroadcastHeader));
                            var name = Marshal.PtrToStringAuto(new IntPtr(m.LParam.ToInt64() + 12));
                            mDeviceNotificationChangeHandler(name, HartModemPnPEvents.Removal);
                        }

                        break;
                }

                break;
        }

        // Every message, device-change ones included, still reaches the default handler after the
        // callback runs.
        base.WndProc(ref m);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && mComponents != null)
        {
            mComponents.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer-style setup that keeps the form minimized, iconless and out of the taskbar.
    /// </summary>
    private void InitializeComponent()
    {
        SuspendLayout();

        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(284, 262);
        Name = "DeviceNotificationMessagePump";
        ShowIcon = false;
        ShowInTaskbar = false;
        Text = "DeviceNotificationMessagePump";
        WindowState = FormWindowState.Minimized;
        Activated += MessagePumpActivated;

        ResumeLayout(false);
    }
}
}
