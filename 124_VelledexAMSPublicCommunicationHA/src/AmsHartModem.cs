/*
 * Drives one HART modem port through a device handle whose name is derived from the port's
 * symbolic link, alongside the shared function driver handle from AMSHartModemDriver. Open must
 * run first: it builds the HART link name, opens it for overlapped I/O, and sets the receive mask
 * to zero. Configuration, mask queries, and the protocol settings go to the driver as
 * DeviceIoControl requests. Writes use overlapped I/O and wait for completion. Reads are either
 * synchronous or queued with ReadFileEx and later collected with GetAsynchronousReadData. Every
 * access to the modem handle is serialized on _fileHandleLock. UpdateComPortState instead sends
 * port details from the registry to the shared function driver handle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using Microsoft.Win32;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Constants;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Exceptions;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library
{
    using Logging.Interfaces;

    internal class AmsHartModem : IDevice
    {
        #region Private members

	    /// <summary>
	    /// Holds the com port name.
	    /// </summary>
        private string _comPortName;

	    /// <summary>
	    /// Holds the com port link name.
	    /// </summary>
        private string _comPortLinkName;

        /// <summary>
	    /// Holds the HART modem link name.
	    /// </summary>
        private string _hartLinkName;

        /// <summary>
	    /// Holds the HART modem file handle.
	    /// </summary>
        private SafeFileHandle _modemFileHandle;

        /// <summary>
	    /// Holds the AmsHartModemDriver object.
	    /// </summary>
        private AMSHartModemDriver _amsHARTModemDriver;

        /// <summary>
	    /// Holds the logger used by AmsHartModem.
	    /// </summary>
        private ILogger _logger;

	    /// <summary>
	    /// Holds the HART receive buffer.
	    /// </summary>
        private byte[] _readBuffer = new byte[HART.MAX_PACKET_SIZE];

        /// <summary>
        /// Lock to Synchronize the access to file handle.
        /// </summary>
        private Object _fileHandleLock = new Object();

        #endregion

        #region CTORS

        /// <summary>
        /// Every instance shares the singleton driver, and each new instance overwrites the
        /// driver's Logger, so the driver logs through whichever logger was passed most recently.
        /// </summary>
        public AmsHartModem(ILogger logger)
        {
            _logger = logger;
            _amsHARTModemDriver = AMSHartModemDriver.Instance;
            _amsHARTModemDriver.Logger = logger;
        }

        /// <summary>
        /// With a null logger every logging branch in this class is skipped, because each Log call
        /// is guarded by a null check.
        /// </summary>
        public AmsHartModem()
            : this(null)
        {
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Open method is called before any other IO on the AmsHartModem object.
        /// </summary>
        /// <param name="symbolicLinkName">Symbolic link name for AMSHartModemDriver function driver.</param>
        public void Open(string symbolicLinkName)
        {
            _comPortLinkName = string.Empty;
            _comPortName = string.Empty;

            // Example: "SERCOM12" becomes "\\.\SERHART12", which is then opened below and turned
            // into "COM12" by GetComPortName.
            _hartLinkName = GetHartLinkName(symbolicLinkName);

            // Opened with the overlapped attribute, which Write and the asynchronous read path
            // rely on.
            SafeFileHandle modemHandle = Kernel32.CreateFile(_hartLinkName, Kernel32.FileAccess.GenericRead | Kernel32.FileAccess.GenericWrite, Kernel32.FileShare.Read, IntPtr.Zero, Kernel32.CreationDisposition.OpenExisting, Kernel32.FileAttributes.Overlapped, IntPtr.Zero);

            // On failure _modemFileHandle is left as it was, and the exception carries only the
            // Win32 message.
            if (modemHandle.IsInvalid)
            {
                string win32ErrorMessage = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                string errorMessage = String.Format("AmsHartModem::Open Error: Failed to create filehandle for {0} .", _hartLinkName);

                if(_logger != null)
                {
                    Log(errorMessage, TraceEventType.Error);
                    Log("AmsHartModem::Open Error: " + win32ErrorMessage, TraceEventType.Error);
                }
                throw new HartModemInvalidHandleException(win32ErrorMessage);
            }
            else
            {
                _comPortName = GetComPortName(_hartLinkName);
                _modemFileHandle = modemHandle;

                string message = String.Format("AmsHartModem::Open Info: Filehandle created successfully for {0} .", _hartLinkName);
                if(_logger != null)
                {
                    Log(message, TraceEventType.Information);
                }
            }

            //Subscribe for HART response
            SubscribeForMessage(0);
        }

        /// <summary>
        /// Takes the text after the last "HART" and puts "COM" in front, so "\\.\SERHART12" gives
        /// "COM12". The search is case-sensitive.
        /// </summary>
        private string GetComPortName(string hartLinkName)
        {
            string comPortName = "COM";
            string hartText = "HART";
            int hartLoc = hartLinkName.LastIndexOf(hartText);
            string portNumber = hartLinkName.Substring(hartLoc + hartText.Length);
            comPortName += portNumber;

            return comPortName;
        }

        /// <summary>
        /// Replaces the last "COM" in the link name with "HART", keeps the port number after it,
        /// and adds the "\\.\" device prefix. If the name contains no "COM", LastIndexOf returns -1
        /// and Substring throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetHartLinkName(string symbolicLinkName)
        {
            string comText = "COM";
            string hartText = "HART";
            int comLoc = symbolicLinkName.LastIndexOf(comText);
            string hartModemFunctionDriverLinkName = symbolicLinkName.Substring(0, comLoc);
            string portNumber = symbolicLinkName.Substring(comLoc + comText.Length);
            hartModemFunctionDriverLinkName += hartText + portNumber;
            string devicePath = "\\\\.\\";
            string fileHandleLinkName = devicePath + hartModemFunctionDriverLinkName;

            return fileHandleLinkName;
        }

        /// <summary>
        /// Searches the SERIALCOMM device map, whose value data are port names, for an entry equal
        /// to ComPortName and returns that value's name. Returns an empty string when no value
        /// matches or the key has no values.
        /// </summary>
        private string GetComPortSymbolicLinkName(string ComPortName)
        {
            string symbolicLink = "";

            try
            {
                RegistryKey serialCommKey = Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM");
                if (serialCommKey.ValueCount > 0)
                {
                    foreach (string valuename in serialCommKey.GetValueNames())
                    {
                        // The comparison is exact and case-sensitive, and the first match wins.
                        if (ComPortName == serialCommKey.GetValue(valuename).ToString())
                        {
                            symbolicLink = valuename;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if(_logger != null)
                {
                    Log("AmsHartModem::GetComPortSymbolicLinkName Error: " + ex.Message, TraceEventType.Error);
                }
                // Any failure, including a missing key, is logged and rethrown to the caller.
                throw ex;
            }

            return symbolicLink;
        }

        /// <summary>
        /// Configuration is exposed to the user.
        /// </summary>
        public void Configure(CONFIG_DATA configurationData)
        {
            // Rejects a missing, closed, or invalid handle before building the request.
            if (IsOpen() == false)
            {
                if(_logger != null)
                {
                    Log("AmsHartModem::Configure Error: Invalid filehandle for HART Modem.", TraceEventType.Error);
                }
                throw new HartModemInvalidHandleException("Invalid filehandle for HART Modem.");
            }

            // Mode is always sent as zero; only master type and retry count come from the caller,
            // each narrowed to a char.
            HARTPROTOCOL_DATA hartInfo = new HARTPROTOCOL_DATA();
            hartInfo.MasterType = (char)configurationData.master_type;
            hartInfo.Mode = '\0';
            hartInfo.Retries = (char)configurationData.num_retries;
            // SetProtocol reports failure as false rather than by throwing, so the exception is
            // raised here.
            if (SetProtocol(hartInfo) == false)
            {
                string errorMessage = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                if(_logger != null)
                {
                    Log("AmsHartModem::Configure Error: " + errorMessage, TraceEventType.Error);
                }
                throw new SetProtocolException(errorMessage);
            }
        }

        /// <summary>
        /// True only when the handle exists, has not been closed, and is valid. Close leaves the
        /// object in place, so after Close this returns false through IsClosed.
        /// </summary>
        public bool IsOpen()
        {
            bool retVal = true;
            if (_modemFileHandle != null)
            {
                if (_modemFileHandle.IsClosed || _modemFileHandle.IsInvalid)
                {
                    retVal = false;
                }
            }
            else
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Sends a local copy of the settings as both input and output buffer, so any values the
        /// driver writes back appear in the log line, not in the caller's struct. Returns false
        /// without throwing when the handle is invalid or the control call fails.
        /// </summary>
        private bool SetProtocol(HARTPROTOCOL_DATA protocolInfo)
        {
            bool status = false;
            HARTPROTOCOL_DATA ProtocolInfo = protocolInfo;
            int bytesReturned = 0;

            lock (_fileHandleLock)
            {
                if (_modemFileHandle.IsInvalid)
                {
                    if(_logger != null)
                    {
                        Log("AmsHartModem::SetProtocol Error: Invalid File Handle for HART Modem.", TraceEventType.Error);
                    }
                    return status;
                }

                bytesReturned = 0;
                // The same structure size is passed for input and output.
                status = Kernel32.DeviceIoControl(_modemFileHandle, 
                                                  0x9C400E44, 
                                                  ref ProtocolInfo, 
                                                  Marshal.SizeOf(ProtocolInfo), 
                                                  ref ProtocolInfo, 
                                                  Marshal.SizeOf(ProtocolInfo), 
                                                  ref bytesReturned, 
                                                  IntPtr.Zero);
            }

            // The error code is read outside the lock, after the control call; nothing in between
            // makes another interop call.
            if (!status)
            {
                string win32ErrorMessage = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                if(_logger != null)
                {
                    Log("AmsHartModem::SetProtocol Error: " + win32ErrorMessage, TraceEventType.Error);
                }
            }
            else
            {
                string message = String.Format("MasterType: {0:x2} Mode: {1:x2} Retries: {2:x2} .", (int)ProtocolInfo.MasterType, (int)ProtocolInfo.Mode, (int)ProtocolInfo.Retries);
                if(_logger != null)
                {
                    Log(message, TraceEventType.Information);
                }
            }

            return status;
        }

        /// <summary>
        /// Reads the driver's protocol settings into a local copy and logs them; the return value
        /// is the control call's success flag.
        /// </summary>
        private bool GetProtocol(ref HARTPROTOCOL_DATA ProtocolInfo)
        {
            bool status = false;
            HARTPROTOCOL_DATA protocolInfo = ProtocolInfo;
            int bytesReturned = 0;

            lock (_fileHandleLock)
            {
                if (_modemFileHandle.IsInvalid)
                {
                    if(_logger != null)
                    {
                        Log("AmsHartModem::GetProtocol Error: Invalid File Handle for HART Modem.", TraceEventType.Error);
                    }
                    return status;
                }

                bytesReturned = 0;
                status = Kernel32.DeviceIoControl(_modemFileHandle, 
                                                  0x9C400E40,
                                                  ref protocolInfo, 
                                                  Marshal.SizeOf(protocolInfo), 
                                                  ref protocolInfo, 
                                                  Marshal.SizeOf(protocolInfo), 
                                                  ref bytesReturned, 
                                                  IntPtr.Zero);
            }

            if (!status)
            {
                string win32ErrorMessage = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                if(_logger != null)
                {
                    Log("AmsHartModem::GetProtocol Error: " + win32ErrorMessage, TraceEventType.Error);
                }
            }
            else
            {
                string message = String.Format("MasterType: {0:x2} Mode: {1:x2} Retries: {2:x2}", (int)protocolInfo.MasterType, (int)protocolInfo.Mode, (int)protocolInfo.Retries);
                if(_logger != null)
                {
                    Log(message, TraceEventType.Information);
                }
            }

            return status;
        }

        /// <summary>
        /// Supported only on AMS enabled PC cards.
        /// AMS Modem would be implicitly subscribed for all Hart responses.
        /// </summary>
        public int SubscribeForMessage(byte messageTypeMask)
        {
            int retVal = -1;

            HART_RECEIVE_MASK RcvMask = new HART_RECEIVE_MASK();
            RcvMask.RcvMask = messageTypeMask;
            if (SetReadMask(RcvMask))
            {
                retVal = 0;
            }

            return retVal;
        }

        /// <summary>
        /// Same pattern as SetProtocol: the mask struct is both input and output buffer, and
        /// failure returns false after logging.
        /// </summary>
        private bool SetReadMask(HART_RECEIVE_MASK readMaskData)
        {
            bool status = false;
            int bytesReturned = 0;

            lock (_fileHandleLock)
            {
                if (_modemFileHandle.IsInvalid)
                {
                    if(_logger != null)
                    {
                        Log("AmsHartModem::SetReadMask Error: Invalid File Handle for HART Modem.", TraceEventType.Error);
                    }
                    return status;
                }

                bytesReturned = 0;
                status = Kernel32.DeviceIoControl(_modemFileHandle, 
                                                  0x9C400E50, 
                                                  ref readMaskData, 
                                                  Marshal.SizeOf(readMaskData), 
                                                  ref readMaskData, 
                                                  Marshal.SizeOf(readMaskData), 
                                                  ref bytesReturned, 
                                                  IntPtr.Zero);
            }

            if (!status)
            {
                string win32ErrorMessage = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                if(_logger != null)
                {
                    Log("AmsHartModem::SetReadMask Error: " + win32ErrorMessage, TraceEventType.Error);
                }
            }
            else
            {
                string message = String.Format("ReadMaskData.RcvMask: {0:x2}", (int)readMaskData.RcvMask);
                if(_logger != null)
                {
                    Log(message, TraceEventType.Information);
                }
            }

            return status;
        }

        /// <summary>
        /// Unlike the set methods, this throws on an invalid handle. A failed control call is only
        /// logged, and the freshly created struct's zero mask is returned, which looks the same as
        /// a real zero mask.
        /// </summary>
        public byte GetReadMask()
        {
            bool status = false;
            HART_RECEIVE_MASK readMaskData = new HART_RECEIVE_MASK();
            int bytesReturned = 0;

            lock (_fileHandleLock)
            {
                if (_modemFileHandle.IsInvalid)
                {
                    if(_logger != null)
                    {
                        Log("AmsHartModem::GetReadMask Error: Invalid filehandle for HART Modem.", TraceEventType.Error);
                    }
                    throw new HartModemInvalidHandleException("Invalid filehandle for HART Modem.");
                }

                status = Kernel32.DeviceIoControl(_modemFileHandle, 
                                                  0x9C400E4C, 
                                                  ref readMaskData,
                                                  Marshal.SizeOf(readMaskData), 
                                                  ref readMaskData, 
                                                  Marshal.SizeOf(readMaskData), 
                                                  ref bytesReturned, 
                                                  IntPtr.Zero);
            }
            
            if (!status)
            {
                string win32ErrorMessage = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                if(_logger != null)
                {
                    Log("AmsHartModem::GetReadMask Error: " + win32ErrorMessage, TraceEventType.Error);
                }
            }
            else
            {
                string message = String.Format("ReadMaskData.RcvMask: {0:x2} ", (int)readMaskData.RcvMask);
                if(_logger != null)
                {
                    Log(message, TraceEventType.Information);
                }
            }

            return readMaskData.RcvMask;
        }

        /// <summary>
        /// Method to Write data on the AmsHartModem object.
        /// </summary>
        /// <param name="data">Data to be written on to the filehandle.</param>
        /// <param name="bytesToWrite">Number of bytes to be written.</param>
        /// <param name="bytesWritten">Number of bytes written.</param>
        public void Write(byte[] data, uint bytesToWrite, out uint bytesWritten, ref System.Threading.NativeOverlapped overlappedInfo)
        {
            // ret starts at -1 so that a WriteFile that succeeds at once ends up in the else
            // branch below instead of the wait.
            bool status = false;
            long ret = -1;
            string errorMessage, win32ErrorMessage;

            lock (_fileHandleLock)
            {
                if (_modemFileHandle.IsInvalid)
                {
                    if(_logger != null)
                    {
                        Log("AmsHartModem::Write Error: Invalid filehandle for HART Modem.", TraceEventType.Error);
                    }
                    throw new HartModemInvalidHandleException("Invalid filehandle for HART Modem.");
                }

                // bytesToWrite is unsigned, so its test only catches zero; a null data array fails
                // before the check with a NullReferenceException.
                if (data.Length <= 0 || bytesToWrite <= 0)
                {
                    if(_logger != null)
                    {
                        Log("AmsHartModem::Write Error: Data length or bytes to write is zero.", TraceEventType.Error);
                    }
                    throw new InvalidParameterException("Data length or bytes to write is zero");
                }
                else
                {
                    //Send command to modem
                    status = Kernel32.WriteFile(_modemFileHandle, data, bytesToWrite, out bytesWritten, ref overlappedInfo);
                }
            }

            if (!status)
            {
                // Only a failed WriteFile sets ret, and ERROR_IO_PENDING is treated as success
                // because the overlapped write is still in progress.
                ret = Marshal.GetLastWin32Error();

                switch (ret)
                {
                    case Kernel32.ERROR_IO_PENDING:
                        ret = Kernel32.ERROR_SUCCESS;
                        break;
                }
            }

            if (ret == Kernel32.ERROR_SUCCESS)
            {
                //Wait for it to complete at any cost!!
                lock (_fileHandleLock)
                {
                    // Waits with bWait true, holding the lock until the write finishes, so all
                    // other operations on this handle block meanwhile; bytesWritten is overwritten
                    // with the final count.
                    status = Kernel32.GetOverlappedResult(_modemFileHandle, ref overlappedInfo, out bytesWritten, true);
                }

                if (!status)
                {
                    errorMessage = String.Format("GetOverlappedResult failed with status {0:x}", ret);
                    win32ErrorMessage = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                    if(_logger != null)
                    {
                        Log(errorMessage + win32ErrorMessage, TraceEventType.Error);
                    }
                    throw new GetOverLappedResultException(errorMessage + win32ErrorMessage);
                }
            }
            else
            {
                // Reached either after an immediate success (ret still -1) or after a real error
                // code; only the error case throws.
                if(_logger != null)
                {
                    Log("AmsHartModem::Write Error: Unknown status.", TraceEventType.Error);
                }
                // A write that completed at once (WriteFile returned true) is not a failure.
                if (!status)
                {
                    // The Win32Exception carries the original error code from WriteFile.
                    throw new Win32Exception((int)ret);
                }
            }
        }

        /// <summary>
        /// Returns the received data from AmsHartModem.
        /// </summary>
        /// <param name="data">Data returned by the AmsHartModem.</param>
        /// <param name="bytesRead">Number of bytes read.</param>
        public void Read(byte[] data, uint bytesToRead, out uint bytesRead)
        {
            // Passes no overlapped structure although the handle was opened for overlapped I/O;
            // bytesRead receives whatever ReadFile reports.
            bool status = false;

            lock (_fileHandleLock)
            {
                if (_modemFileHandle.IsInvalid)
                {
                    if(_logger != null)
                    {
                        Log("AmsHartModem::Read Error: Invalid filehandle for HART Modem.", TraceEventType.Error);
                    }
                    throw new HartModemInvalidHandleException("Invalid filehandle for HART Modem.");
                }

                status = Kernel32.ReadFile(_modemFileHandle, data, bytesToRead, out bytesRead, IntPtr.Zero);
            }

            // Failure is thrown as ReadException, unlike the asynchronous path below, which only
            // returns false.
            if (!status)
            {
                string win32ErrorMessage = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                if(_logger != null)
                {
                    Log("AmsHartModem::Read Error: " + win32ErrorMessage, TraceEventType.Error);
                }
                throw new ReadException(win32ErrorMessage);
            }
        }

        /// <summary>
        /// Queues a read with ReadFileEx; the callback runs only when the issuing thread enters an
        /// alertable wait. The buffer and overlapped memory must stay valid until the read
        /// completes, and the caller owns both.
        /// </summary>
        public bool AsynchronousRead(IntPtr buffer, uint bytesToRead, IntPtr overlappedInfo, AMS.Public.Communication.HARTModemDriver.Library.Kernel32.FileIoCompletionRoutine callback)
        {
            int lastError = -1;
            bool status = false;

            lock (_fileHandleLock)
            {
                if (_modemFileHandle.IsInvalid)
                {
                    if(_logger != null)
                    {
                        Log("AmsHartModem::AsynchronousRead Error: Invalid File Handle for HART Modem.", TraceEventType.Error);
                    }
                    throw new HartModemInvalidHandleException("Invalid File Handle for HART Modem.");
                }

                status = Kernel32.ReadFileEx(_modemFileHandle, buffer, bytesToRead, overlappedInfo, callback);
                
                // A false return is logged at Information level unless the error is
                // ERROR_IO_PENDING, and is passed back to the caller rather than thrown.
                if (status == false)
                {
                    lastError = Marshal.GetLastWin32Error();
                    if (lastError != Kernel32.ERROR_IO_PENDING)
                    {
                        string win32ErrorMessage = new Win32Exception(lastError).Message;
                        if(_logger != null)
                        {
                            Log("AmsHartModem::AsynchronousRead Info: " + win32ErrorMessage, TraceEventType.Information);
                        }
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Polls GetOverlappedResult without waiting until the read reports done. It returns true
        /// every time it returns at all, and holds the lock for the whole loop, so other handle
        /// operations block until it finishes.
        /// </summary>
        public bool GetAsynchronousReadData(ref uint bytesRead, ref System.Threading.NativeOverlapped overlappedInfo)
        {
            bool status = false;
            int lastError = -1;
            uint errors;
            Kernel32.COMSTAT comstat = new Kernel32.COMSTAT();

            lock (_fileHandleLock)
            {
                if (_modemFileHandle.IsInvalid)
                {
                    if(_logger != null)
                    {
                        Log("AmsHartModem::GetAsynchronousReadData Error: Invalid File Handle for HART Modem.", TraceEventType.Error);
                    }
                    throw new HartModemInvalidHandleException("Invalid File Handle for HART Modem.");
                }

                while (Kernel32.GetOverlappedResult(_modemFileHandle, ref overlappedInfo, out bytesRead, false) == false)
                {
                    lastError = Marshal.GetLastWin32Error();
                    // ERROR_IO_INCOMPLETE just means keep polling; any other error clears the
                    // port's communication error state with ClearCommError, and the loop then
                    // tries again.
                    if (lastError != Kernel32.ERROR_IO_INCOMPLETE)
                    {
                        Kernel32.ClearCommError(_modemFileHandle, out errors, out comstat);
                    }
                }
                status = true;
            }

            return status;
        }

        /// <summary>
        /// Method to release the AmsHartModem object.
        /// </summary>
        public void Close()
        {
            // The field is not cleared, so IsOpen afterwards sees a closed handle and reports
            // false.
            try
            {
                lock (_fileHandleLock)
                {
                    // Skips a handle that was never opened or is invalid, so calling Close twice
                    // does nothing more.
                    if (_modemFileHandle != null && _modemFileHandle.IsInvalid == false)
                    {
                        _modemFileHandle.Close();
                        _modemFileHandle.Dispose();
                        if(_logger != null)
                        {
                            Log("AmsHartModem::Close Info: Modem filehandle closed.", TraceEventType.Information);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if(_logger != null)
                {
                    Log("AmsHartModem::Close Error: " + ex.Message, TraceEventType.Error);
                }
                throw;
            }
        }

        /// <summary>
        /// Looks up the registry link name for ComPortName and sends both strings to the shared
        /// function driver handle, not the modem handle, and outside _fileHandleLock. Returns false
        /// when no registry entry exists, the handle is invalid, or the control call fails.
        /// </summary>
        public bool UpdateComPortState(string ComPortName)
        {
            bool status = false;

            // Find the symbolic link name for the specified ComPort
            string symbolicLinkName = GetComPortSymbolicLinkName(ComPortName);
            // An empty result means the port is absent from SERIALCOMM, so nothing is sent.
            if (symbolicLinkName.Length != 0)
            {
                HART_MODEM_INIT_INFO initInfo = new HART_MODEM_INIT_INFO();
                int BytesReturned = 0;

                // Each string gets an explicit terminator, and each length is in bytes including
                // it: "COM3" has 4 characters, so 4 * 2 + 2 = 10.
                initInfo.szComPortName = ComPortName + '\0';
                initInfo.szComPortNameLen = (uint)(ComPortName.Length * sizeof(char) + 2);
                initInfo.szPortDeviceLinkName = symbolicLinkName + '\0';
                initInfo.szPortDeviceLinkNameLen = (uint)(symbolicLinkName.Length * sizeof(char) + 2);
                
                // This reads the handle that the driver singleton opened in its constructor.
                if (_amsHARTModemDriver.FunctionDriverHandle.IsInvalid)
                {
                    if(_logger != null)
                    {
                        Log("AmsHartModem::UpdateComPortState Error: Invalid FunctionDriverHandle.", TraceEventType.Error);
                    }
                    return status;
                }
                
                status = Kernel32.DeviceIoControl(_amsHARTModemDriver.FunctionDriverHandle,
                                                   0x9C400E6C, 
                                                   ref initInfo, 
                                                   Marshal.SizeOf(initInfo), 
                                                   ref initInfo, 
                                                   Marshal.SizeOf(initInfo), 
                                                   ref BytesReturned, 
                                                   IntPtr.Zero);

                if (!status)
                {
                    string win32ErrorMessage = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                    if(_logger != null)
                    {
                        Log("AmsHartModem::UpdateComPortState Error: " + win32ErrorMessage, TraceEventType.Error);
                    }
                }
            }
            return status;
        }
        #endregion

        /// <summary>
        /// Callers check _logger for null before each call, because this method dereferences it
        /// directly.
        /// </summary>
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
