/*
 * Connects the process to the HART kernel driver through one lazily created instance whose state
 * is kept in static fields. The constructor uses SetupAPI to find the first present device
 * interface of a fixed class GUID, opens it with CreateFile, and always creates a PnPEventMonitor,
 * which Driver then exposes. RegisterSymbolicLink looks up the port's device name in the registry
 * and sends it, along with the port name, to the opened device through DeviceIoControl.
 * OnProcessExit disposes the monitor and the handle and clears the statics. The constructor copies
 * the static logger, so SetLogger must run before the first Instance access if construction is to
 * log anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Models;
using Microsoft.Win32.SafeHandles;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet
{
    /// <summary>
    /// When code calls DeviceIOControl, the IO Request Manager allocates a single IRP for you and sends it to the I/O control code dispatch routine specified
    /// by your driver. IRPs are represents by the IRP structure.
    /// </summary>
    internal partial class HartKernelDriver : BackgroundWorkerLauncher
    {
        #region Private fields

        /// <summary>
        /// Null until the constructor finds an interface path. It holds an invalid handle if
        /// CreateFile failed, and both cases make RegisterSymbolicLink return early.
        /// </summary>
        private static SafeFileHandle mHartDevice;
        /// <summary>
        /// Set on the first Instance read and cleared in OnProcessExit, so a later read builds a
        /// new driver.
        /// </summary>
        private static HartKernelDriver mHartKernelDriverFdo;
        /// <summary>
        /// logger
        /// </summary>
        private static ILogger logger;
        /// <summary>
        /// Prefix that GetHartPortPath places before the port name. Its GUID matches
        /// DeviceInterfaceIds.DeviceInterfaceGuid.
        /// </summary>
        private const string DeviceIdText = "{76F2EE18-E6E6-437e-A495-DDAD2DA743EA}_";
        /// <summary>
        /// Holds the PnPEventMonitor once the constructor reaches that step. It stays null if an
        /// exception came first, and is cleared on process exit or Cleanup.
        /// </summary>
        private static IHartDriver mHartDriverKernelFdo;
        /// <summary>
        /// SetupAPI flags that restrict the list to present devices and enumerate by interface
        /// class rather than setup class.
        /// </summary>
        private const uint DigcfPresent = 0x00000002;
        private const uint DigcfDeviceInterface = 0x00000010;
        /// <summary>
        /// Control code sent to the opened device by RegisterSymbolicLink.
        /// </summary>
        private const uint IoctlRegisterSymbolicLink = 0x9C400E6C;
        #endregion

        /// <summary>
        /// Gets the instance of IHartDriver
        /// </summary>
        public IHartDriver Driver
        {
            get
            {
                // Reads the static field, so every reference sees the same monitor, or null after
                // shutdown.
                return mHartDriverKernelFdo;
            }
        }

        /// <summary>
        /// Gets the single instance of the driver, creating it on first use.
        /// </summary>
        internal static HartKernelDriver Instance
        {
            get
            {
                // Later reads return the same object until OnProcessExit sets this field back to
                // null.
                if (mHartKernelDriverFdo == null)
                {
                    mHartKernelDriverFdo = new HartKernelDriver(logger);
                }

                return mHartKernelDriverFdo;
            }
        }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="HartKernelDriver"/> class.
        /// </summary>
        /// <param name="aLogger">The logger.</param>
        private HartKernelDriver(ILogger aLogger)
        {
            // When called from Instance, the argument is the static logger itself, so this only
            // re-stores the value that SetLogger set.
            logger = aLogger;
            try
            {
                // Subscribing before any device work means that process-exit cleanup still runs
                // when later steps fail.
                AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
                // Make the connection out to the HART kernel driver.
                var guid = new Guid(0xDD2540C5U, 0x808A, 0x4461, 0x89, 0xFE, 0x9C, 0xCE, 0x76, 0x6B, 0x8E, 0x77);
                 // An empty result means no interface was found. No handle is opened then, and
                 // mHartDevice keeps its previous value.
                 var portLinkName = GetDeviceInterfacePath(guid);
                if (portLinkName.Length > 0)
                {
                    mHartDevice = NativeMethods.CreateFile(portLinkName, NativeMethods.FileAccess.GENERIC_READ | NativeMethods.FileAccess.GENERIC_WRITE, NativeMethods.FileShare.FILE_SHARE_READ | NativeMethods.FileShare.FILE_SHARE_WRITE, IntPtr.Zero, NativeMethods.FileMode.OpenExisting, 0, IntPtr.Zero);
                    // A failed open is only logged. The invalid handle stays stored, and
                    // RegisterSymbolicLink checks it before any I/O.
                    if (mHartDevice.IsInvalid)
                    {
                        var err = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                        var logEntry = new LogEntry(string.Format("HartKernelDriverFdo Error: {0}", err), new List<string> { "HartModem" }, null, System.Diagnostics.TraceEventType.Error);
                        logger.Log(logEntry);
                    }
                }

                // Created whether or not the device opened. An exception from
                // GetDeviceInterfacePath skips this step and leaves Driver null.
                mHartDriverKernelFdo = new PnPEventMonitor(logger);
            }
            catch (Exception ex)
            {
                // Not a major issue, since the driver will only be up if we're dealing with hardware.
                var logEntry = new LogEntry("An exception occurred while initializing the HART Modem driver FDO.", new List<string> { "HartModem" }, null, System.Diagnostics.TraceEventType.Critical);
                logEntry.ExtendedProperties.Add("Exception", ex);
                // The null-conditional keeps a missing logger from turning this catch into a
                // second exception.
                logger?.Log(logEntry);
            }
        }

        #endregion

        /// <summary>
        /// Sets the logger used by the driver.
        /// </summary>
        /// <param name="aLogger">The logger.</param>
        internal static void SetLogger(ILogger aLogger)
        {
            logger = aLogger;
        }

        /// <summary>
        /// Builds the HART device path for the given com port name.
        /// </summary>
        /// <param name="aPortName">The port name.</param>
        public string GetHartPortPath(string aPortName)
        {
            // For "COM3", the string becomes "{GUID}_COM3". Since hex GUID text contains no "COM",
            // LastIndexOf lands in the port name, giving prefix "{GUID}_" and suffix "3". The
            // result is "\\.\{GUID}_HART3". A name without "COM" yields index -1, and Substring
            // throws ArgumentOutOfRangeException.
            string devicePath = string.Format("{0}{1}", DeviceIdText, aPortName);
            int index = devicePath.LastIndexOf("COM", StringComparison.Ordinal);
            string prefix = devicePath.Substring(0, index);
            string suffix = devicePath.Substring(index + "COM".Length);
            prefix = prefix + "HART" + suffix;
            // The "\\.\" prefix addresses the name in the Win32 device namespace rather than as a
            // file path.
            return "\\\\.\\" + prefix;
        }

        /// <summary>
        /// Asks the kernel driver to link the given com port name to its device.
        /// </summary>
        /// <param name="aPortName">The port name.</param>
        public void RegisterSymbolicLink(string aPortName)
        {
            // The registry lookup runs before the handle check, so its exceptions propagate even
            // when no device is open.
            var deviceName = GetComPortNameFromRegistry(aPortName);
            var request = default(DeviceLinkRequest);
            var bytesReturned = 0;
            // Names are sent null-terminated, and each length counts two bytes per character plus
            // two for the terminator. For example, "COM3" gives 4 * 2 + 2 = 10.
            request.PortName = aPortName + "\0";
            request.PortNameLength = (uint)(aPortName.Length * 2 + 2);
            request.DeviceName = deviceName + "\0";
            request.DeviceNameLength = (uint)(deviceName.Length * 2 + 2);

            if (mHartDevice == null || mHartDevice.IsInvalid)
            {
                return;
            }

            // The same struct serves as both input and output buffer. Failure is logged as a
            // warning and not thrown.
            if (NativeMethods.DeviceIoControl(mHartDevice, IoctlRegisterSymbolicLink, ref request, Marshal.SizeOf(request), ref request, Marshal.SizeOf(request), ref bytesReturned, IntPtr.Zero) == false)
            {
                var logEntry = new LogEntry(new Win32Exception(Marshal.GetLastWin32Error()).Message, new List<string> { "HartModem" }, null, System.Diagnostics.TraceEventType.Warning);
                logger.Log(logEntry);
            }
        }

        #region Private methods
        /// <summary>
        /// Called when the process is exited.
        /// Releases the driver and the device handle.
        /// </summary>
        private void OnProcessExit(object sender, EventArgs e)
        {
            // unsubscribe events
            AppDomain.CurrentDomain.ProcessExit -= OnProcessExit;

            if (logger != null)
            {
                var logEntry = new LogEntry("HartKernelDriverFdo destructor...", new List<string> { "HartModem" }, null, System.Diagnostics.TraceEventType.Error);
                logger.Log(logEntry);
            }

            // Only a disposable driver is disposed and cleared; otherwise the field keeps its
            // value.
            if (mHartDriverKernelFdo is IDisposable)
            {
                ((IDisposable)mHartDriverKernelFdo).Dispose();
                mHartDriverKernelFdo = null;
            }

            // Disposing the handle is guarded so that a failure here is logged instead of escaping
            // the exit handler.
            try
            {
                if (mHartDevice != null)
                {
                    if (mHartDevice.IsClosed == false)
                    {
                        mHartDevice.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                var logEntry = new LogEntry("An exception occurred while disposing the HART Modem driver FDO.", new List<string> { "HartModem" }, null, System.Diagnostics.TraceEventType.Critical);
                logEntry.ExtendedProperties.Add("Exception", ex);
                if (logger != null)
                {
                    logger.Log(logEntry);
                }
            }

            // Clearing the logger and singleton means any later Instance access constructs a fresh
            // driver, and it will have no logger unless SetLogger runs again.
            logger = null;
            HartKernelDriver.mHartKernelDriverFdo = null;
        }
        #endregion

        /// <summary>
        /// Get the device interface path for the given interface class
        /// </summary>
        private string GetDeviceInterfacePath(Guid aGuid)
        {
            // Builds a device-information list of present devices that expose the interface class
            // aGuid.
            var hardwareDeviceInfo = SetupApi.SetupDiGetClassDevs(ref aGuid, null, IntPtr.Zero, DigcfPresent | DigcfDeviceInterface);
            var deviceInterfaceData = default(SetupApi.DeviceInterfaceData);
            deviceInterfaceData.cbSize = System.Convert.ToUInt32(Marshal.SizeOf(deviceInterfaceData));
            // Only the first matching interface (index 0) is used. With none, the list is freed
            // and an empty string is returned.
            if (SetupApi.SetupDiEnumDeviceInterfaces(hardwareDeviceInfo, IntPtr.Zero, ref aGuid, 0, ref deviceInterfaceData) == false)
            {
                SetupApi.SetupDiDestroyDeviceInfoList(hardwareDeviceInfo);
                var message = string.Format("There is no SP_INTERFACE_DEVICE_DATA available for this GUID instance {0}", aGuid);
                var logEntry = new LogEntry(message, new List<string> { "HartModem" }, null, System.Diagnostics.TraceEventType.Error);
                logger.Log(logEntry);
                return string.Empty;
            }

            var deviceInterfaceDetailData = default(SetupApi.DeviceInterfaceDetailData);
            // The detail struct's cbSize must be the native header size rather than the managed
            // struct size. That is 8 in a 64-bit process, and 4 plus the character size (6 for
            // Unicode) in a 32-bit one.
            if (IntPtr.Size == 8)
            {
                deviceInterfaceDetailData.cbSize = 8;
            }
            else
            {
                deviceInterfaceDetailData.cbSize = System.Convert.ToUInt32(4 + Marshal.SystemDefaultCharSize);
            }

            uint requiredSize;
            var deviceInfoData = default(SetupApi.DeviceInfoData);
            deviceInfoData.cbSize = System.Convert.ToUInt32(Marshal.SizeOf(deviceInfoData));
            // A 1000-byte detail buffer size is passed. On failure the list is freed, and the
            // exception thrown here is caught by the constructor's handler.
            if (SetupApi.SetupDiGetDeviceInterfaceDetail(hardwareDeviceInfo, ref deviceInterfaceData, ref deviceInterfaceDetailData, 1000, out requiredSize, ref deviceInfoData) == false)
            {
                SetupApi.SetupDiDestroyDeviceInfoList(hardwareDeviceInfo);
                var err = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                var logEntry = new LogEntry(err, new List<string> { "HartModem" }, null, System.Diagnostics.TraceEventType.Error);
                logger.Log(logEntry);
                throw new AmsHartModemDriverException(err, null);
            }

            // The path is copied out before the list is destroyed, so it is not lost with the
            // list.
            string ret = deviceInterfaceDetailData.DevicePath;
            SetupApi.SetupDiDestroyDeviceInfoList(hardwareDeviceInfo);
            return ret;
        }
    }
}
