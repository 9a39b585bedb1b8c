/*
 * Finds the first present device that exposes a fixed device interface class, opens a read/write
 * handle to it, and shares that one handle through a lazily created static instance. The
 * constructor enumerates the interface through SetupApi and reads its device path into
 * gFunctionDriverSymbolicLinkName. It frees the enumeration list before opening the path with
 * Kernel32.CreateFile. Dispose closes the handle and clears the static instance, so the next
 * Instance access repeats the whole enumeration.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Win32.SafeHandles;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library
{
    using Logging.Interfaces;

    internal class AMSHartModemDriver: IDisposable
    {
        #region Singleton Design Pattern

        //Singleton object of the class AMSHartModemDriver
        private static AMSHartModemDriver _instance;

        public ILogger Logger;
        /// <summary>
        /// Interface class GUID; the same value is passed to both the class-device query and the
        /// interface enumeration, by ref as the interop signatures require.
        /// </summary>
        private Guid _amsHARTDeviceInterfaceGUID = new Guid("DD2540C5-808A-4461-89FE-9CCE766B8E77");

        private AMSHartModemDriver()
        {
            string devicePath = string.Empty;
            try
            {
                // DIGCF_PRESENT limits the set to devices currently attached, and
                // DIGCF_DEVICEINTERFACE makes the GUID an interface class rather than a setup
                // class.
                IntPtr hARTModemDriverInfoSet = SetupApi.SetupDiGetClassDevs(ref _amsHARTDeviceInterfaceGUID, null, IntPtr.Zero, SetupApi.DIGCF_DEVICEINTERFACE | SetupApi.DIGCF_PRESENT);

                SetupApi.SP_DEVICE_INTERFACE_DATA deviceInterfaceData = new SetupApi.SP_DEVICE_INTERFACE_DATA();
                // SetupApi rejects the structure unless cbSize holds its own marshalled size
                // before the call.
                deviceInterfaceData.cbSize = Convert.ToUInt32(Marshal.SizeOf(deviceInterfaceData));

                // Member index 0 means only the first matching interface is ever used; any further
                // matching devices are ignored.
                if (SetupApi.SetupDiEnumDeviceInterfaces(hARTModemDriverInfoSet, System.IntPtr.Zero, ref _amsHARTDeviceInterfaceGUID, 0, ref deviceInterfaceData) == false)
                {
                    // The device info list is destroyed on each failure path before throwing, as
                    // well as on the success path below.
                    SetupApi.SetupDiDestroyDeviceInfoList(hARTModemDriverInfoSet);
                    string errorMessage = String.Format("There is no SP_INTERFACE_DEVICE_DATA available for this GUID instance {0}", _amsHARTDeviceInterfaceGUID);
                    if(Logger != null)
                    {
                        Log("AMSHartModemDriver Error: " + errorMessage, TraceEventType.Error);
                    }
                    throw new AMS.Public.Communication.HARTModemDriver.Library.Exceptions.AmsHartModemDriverException(errorMessage);
                }

                UInt32 requiredSize;
                SetupApi.SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData = new SetupApi.SP_DEVICE_INTERFACE_DETAIL_DATA();
                // For the detail structure, cbSize must be the size of its fixed header, not of
                // the whole buffer: 8 on a 64-bit process because of alignment, or 4 plus the
                // character size on 32-bit (4 + 2 = 6 with two-byte characters).
                if (IntPtr.Size == 8)
                    deviceInterfaceDetailData.cbSize = 8;
                else
                    deviceInterfaceDetailData.cbSize = Convert.ToUInt32(4 + Marshal.SystemDefaultCharSize);

                SetupApi.SP_DEVINFO_DATA deviceInfoData = new SetupApi.SP_DEVINFO_DATA();
                deviceInfoData.cbSize = Convert.ToUInt32(Marshal.SizeOf(deviceInfoData));

                // Passes 1000 as the output buffer length; requiredSize is filled in by the call
                // but not used afterwards.
                if (SetupApi.SetupDiGetDeviceInterfaceDetail(hARTModemDriverInfoSet, ref deviceInterfaceData, ref deviceInterfaceDetailData, 1000, out requiredSize, ref deviceInfoData) == false)
                {
                    SetupApi.SetupDiDestroyDeviceInfoList(hARTModemDriverInfoSet);
                    string errorMessage = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                    if(Logger != null)
                    {
                        Log("AMSHartModemDriver Error: " + errorMessage, TraceEventType.Error);
                    }
                    throw new AMS.Public.Communication.HARTModemDriver.Library.Exceptions.AmsHartModemDriverException(errorMessage);
                }

                devicePath = deviceInterfaceDetailData.DevicePath;
                gFunctionDriverSymbolicLinkName = devicePath;

                // The list is freed once the path string has been copied out, so nothing else
                // refers to it.
                SetupApi.SetupDiDestroyDeviceInfoList(hARTModemDriverInfoSet);

                if (devicePath.Length != 0)
                {
                    // Opened without the overlapped flag, so I/O through this handle is
                    // synchronous; other openers are allowed read sharing only.
                    SafeFileHandle fileHandle = Kernel32.CreateFile(devicePath,(Kernel32.FileAccess.GenericRead | Kernel32.FileAccess.GenericWrite),Kernel32.FileShare.Read,IntPtr.Zero,Kernel32.CreationDisposition.OpenExisting,0,IntPtr.Zero);

                    // A failed open is only logged: FunctionDriverHandle is left unset and
                    // construction still returns normally.
                    if (fileHandle.IsInvalid)
                    {
                        string errorMessage = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                        if(Logger != null)
                        {
                            Log("AMSHartModemDriver Error: " + errorMessage, TraceEventType.Error);
                        }
                    }
                    else
                    {
                        FunctionDriverHandle = fileHandle;
                    }
                }                
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Dispose(false) skips the whole disposing block, so the finalizer touches no managed
        /// objects.
        /// </summary>
        ~AMSHartModemDriver()
        {
            Dispose(false);
        }

        //Allow clients to use the single instance of the driver
        public static AMSHartModemDriver Instance
        {
            get
            {
                // The instance is created on first access; if the constructor throws, _instance
                // stays null and the next access tries again.
                if (_instance == null)
                {
                    _instance = new AMSHartModemDriver();
                }

                return _instance;
            }
        }

        private void Log(string message, TraceEventType traceEventType)
        {
            LogEntry entry = new LogEntry(message, traceEventType);
            if (Logger.ShouldLog(entry))
            {
                Logger.Log(entry);
            }
        }

        #region IDisposable Members

        public virtual void Dispose()
        {
            Dispose(true);
            // The handle was already released by Dispose(true), so finalization is not needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the function driver handle and clears the singleton, so the next Instance access
        /// enumerates the device and opens a new handle.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (FunctionDriverHandle != null)
                {
                    FunctionDriverHandle.Close();
                    FunctionDriverHandle = null;
                }
                _instance = null;
            }
        }

        #endregion

        //Reference count to keep track of the number of AmsHartModem objects using the driver
        public int RefCount
        {
            get;
            private set;
        }

        //File handle to access the Function Driver
        public SafeFileHandle FunctionDriverHandle
        {
            get;
            private set;
        }

        //Symbolic link name for the Function Driver
        public string gFunctionDriverSymbolicLinkName
        {
            // Set once by the constructor to the device path, even when opening that path later
            // fails.
            get; 
            private set;
        }      
        #endregion
    }
}
