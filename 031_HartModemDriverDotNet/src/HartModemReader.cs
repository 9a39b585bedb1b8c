/*
 * Reads HART packets from a device opened for overlapped Win32 I/O and hands each packet to
 * subscribers. Each call to ReadLoop clears the read event and issues one ReadFile into an
 * unmanaged buffer, using an unmanaged OVERLAPPED block whose event is _readEvent. It then waits
 * on the read and exit events together. When bytes arrive they are copied into a HartMessage and
 * raised through ContinuousReadCompleted. The constructor allocates the buffer and the OVERLAPPED
 * block once, and every read reuses them, so only one read can be outstanding at a time. Dispose
 * cancels any pending read, waits for it to end, and frees both blocks. ReadLoop must not run
 * after that.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Data;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using Velledex.CCS.Common.Logging.Interfaces;

internal class HartModemReader : BackgroundWorkerLauncher, IDisposable
{
    private readonly ILogger _log;
    private SafeFileHandle _hartDeviceHandle;
    private Thread _readerThread;

    private event Action<HartMessage, Status> ContinuousReadCompleted;

    public void SubscribeMessageReceived(Action<HartMessage, Status> handler)
    {
        ContinuousReadCompleted += handler;
    }

    public void UnsubscribeMessageReceived(Action<HartMessage, Status> handler)
    {
        ContinuousReadCompleted -= handler;
    }

    private readonly string portName;
    private bool _disposed = false;
    /// <summary>
    /// Unmanaged buffer of HART.MAX_PACKET_SIZE bytes that ReadFile fills; it stays at a fixed
    /// address while a read is pending.
    /// </summary>
    private readonly IntPtr _readBuffer;
    private const int NumberOfIntPtrsInNativeOverlappedStructure = 64;
    /// <summary>
    /// Marshalled OVERLAPPED block passed to every ReadFile, GetOverlappedResult and CancelIoEx
    /// call; unmanaged memory keeps it from being moved by the garbage collector during I/O.
    /// </summary>
    private IntPtr _pointerToNativeOverlapped;
    private NativeOverlapped _nativeOverlapped;
    private ManualResetEvent _readEvent;
    private ManualResetEvent _exitEvent;
    /// <summary>
    /// The order matters: WaitAny returns index 0 for a finished read and 1 for an exit request,
    /// and the switch in ReadLoop relies on these indexes.
    /// </summary>
    private WaitHandle[] _waitHandles;

    private byte[] buffer = new byte[HART.MAX_PACKET_SIZE];

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool CancelIoEx(SafeFileHandle hFile, IntPtr lpOverlapped);

    public HartModemReader(string portName, SafeFileHandle hartDeviceHandle, ILogger logger)
    {
        // A null handle throws NullReferenceException here, before the logger is checked.
        if (hartDeviceHandle.IsInvalid || hartDeviceHandle.IsClosed)
            throw new ArgumentException("Device Handle is not valid!", nameof(hartDeviceHandle));

        if (logger == null)
            throw new ArgumentNullException(nameof(logger));

        this.portName = portName;
        _hartDeviceHandle = hartDeviceHandle;
        _log = logger;

        _readEvent = new ManualResetEvent(false);
        _exitEvent = new ManualResetEvent(false);
        _readBuffer = Marshal.AllocCoTaskMem(HART.MAX_PACKET_SIZE);
        _pointerToNativeOverlapped = Marshal.AllocCoTaskMem(NumberOfIntPtrsInNativeOverlappedStructure);
        _nativeOverlapped.OffsetHigh = 0;
        _nativeOverlapped.OffsetLow = 0;
        // The raw event handle is stored, so _readEvent must stay open while a read is pending;
        // the kernel signals it when the read finishes.
        _nativeOverlapped.EventHandle = _readEvent.SafeWaitHandle.DangerousGetHandle();
        // Marshalled once with zero offsets; every later read reuses this same block and event.
        Marshal.StructureToPtr(_nativeOverlapped, _pointerToNativeOverlapped, true);

        _waitHandles = new WaitHandle[2] { _readEvent, _exitEvent };
    }

    /// <summary>
    /// Performs one read and returns true only when at least one byte arrived and all subscribers
    /// returned without throwing. It returns false for a null handle, a ReadFile or
    /// GetOverlappedResult failure, zero bytes, an exit request or any exception.
    /// </summary>
    public bool ReadLoop()
    {
        bool exitValue = false;

        try
        {
            // The manual-reset event stays signalled after the previous read until reset, so it is
            // cleared before this read starts.
            _readEvent.Reset();

            if (_hartDeviceHandle == null)
            {
                var logEntry = new LogEntry($"Aborting Continuous reader thread since Device Handle is no longer valid...", new List<string>()
                {
                    "HartModem"
                }, null, System.Diagnostics.TraceEventType.Error);
                _log.Log(logEntry);
                return exitValue;
            }

            // A read that finishes synchronously still signals the event and goes through the same
            // wait and copy path as a pending one.
            bool completedSynchronously = NativeMethods.ReadFile(_hartDeviceHandle, _readBuffer, (uint)HART.MAX_PACKET_SIZE, IntPtr.Zero, _pointerToNativeOverlapped);
            {
                // The last Win32 error is read only when ReadFile returned false; a true return
                // counts as code 0 and skips the error branch.
                int errorCode = completedSynchronously ? 0 : Marshal.GetLastWin32Error();

                // 997 = ERROR_IO_PENDING: the read completes asynchronously
                if (errorCode != 0 && errorCode != 997)
                {
                    // 995 = ERROR_OPERATION_ABORTED
                    if (errorCode == 995)
                    {
                        var logEntry = new LogEntry($"OnReadCompleted ReadFileEx Error. GetLastError: {new Win32Exception(errorCode).Message}",
                            new List<string>()
                            {
                                "HartModem"
                            }, null, System.Diagnostics.TraceEventType.Information);
                        _log.Log(logEntry);
                    }
                    else
                    {
                        var logEntry = new LogEntry($"ReaderThreadProc ReadFileEx Error. GetLastError: {new Win32Exception(errorCode).Message}",
                            new List<string>()
                            {
                                "HartModem"
                            }, null, System.Diagnostics.TraceEventType.Error);
                        _log.Log(logEntry);
                    }

                    return exitValue;
                }

                byte[] returnBytes = default(byte[]);

                uint numberOfBytesRead = 0;
                // Blocks with no timeout until the read finishes or the exit event is set.
                int whichEventHandle = WaitHandle.WaitAny(_waitHandles, Timeout.Infinite);

                switch (whichEventHandle)
                {
                    case 0:
                        // With the wait flag true, this blocks until the transfer is complete and
                        // then reports the byte count.
                        if (!NativeMethods.GetOverlappedResult(_hartDeviceHandle, _pointerToNativeOverlapped, out numberOfBytesRead, true))
                        {
                            _log.Log(new LogEntry($"{portName} GetOverlappedResult was not successful!", new List<string>()
                            {
                                "HartModem"
                            }, null, System.Diagnostics.TraceEventType.Error));

                            return false;
                        }

                        if (numberOfBytesRead > 0)
                        {
                            // For example, 12 bytes read gives a 12-byte array, so the message
                            // holds no unused tail of the buffer.
                            returnBytes = new byte[numberOfBytesRead];
                            // Copying into a fresh managed array means the next ReadFile, which
                            // reuses _readBuffer, cannot overwrite the bytes handed to
                            // subscribers.
                            Marshal.Copy(_readBuffer, returnBytes, 0, (int)numberOfBytesRead);

                            var stat = new Status((long)0, StatusType.Info, true);
                            var responseMessage = new HartMessage(returnBytes);
                            var logEntry = new LogEntry("Response received from device", new List<string>()
                            {
                                "HartModem"
                            }, System.Diagnostics.TraceEventType.Information);
                            logEntry.ExtendedProperties.Add("From", returnBytes);
                            _log.Log(logEntry);
                            // Subscribers run synchronously on the thread that called ReadLoop; if
                            // one throws, the catch below logs it and exitValue stays false.
                            OnReadCompleted(responseMessage, stat);

                            exitValue = true;
                        }
                        else
                        {
                            _log.Log(new LogEntry($"{portName} GetOverlappedResult was not successful!", new List<string>()
                            {
                                "HartModem"
                            }, null, System.Diagnostics.TraceEventType.Error));
                        }
                        break;
                    // An exit request returns false and leaves the pending read to be cancelled by
                    // Dispose.
                    case 1:
                        {
                            var logEntry = new LogEntry("Exit Requested", new List<string>()
                            {
                                "HartModem"
                            }, null, System.Diagnostics.TraceEventType.Warning);
                            _log.Log(logEntry);
                        }
                        break;
                    case WaitHandle.WaitTimeout:
                        {
                            var logEntry = new LogEntry("Timeout", new List<string>()
                            {
                                "HartModem"
                            }, null, System.Diagnostics.TraceEventType.Error);
                            _log.Log(logEntry);
                        }
                        break;
                    default:
                        _log.Log(new LogEntry("WaitHandle.WaitAny returned none of the expected returns", new List<string>()
                        {
                            "HartModem"
                        }, null, System.Diagnostics.TraceEventType.Error));
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            var logEntry = new LogEntry("An exception occurred in Read.", new List<string>()
            {
                "HartModem"
            }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _log.Log(logEntry);
        }

        return exitValue;
    }

    private void OnReadCompleted(HartMessage hartMessageReceived, Status status)
    {
        if (ContinuousReadCompleted != null)
        {
            ContinuousReadCompleted(hartMessageReceived, status);
        }
    }

    /// <summary>
    /// Repeated calls are harmless, because DestroyHandles returns at once once _disposed is set.
    /// </summary>
    public void Dispose()
    {
        DestroyHandles(true);
    }

    private void DestroyHandles(bool wait)
    {
        if (wait)
        {
            if (_disposed)
                return;

            _disposed = true;

            try
            {
                // A read still in progress is cancelled and waited for so the OS no longer
                // writes into the buffers that are freed below.
                if (_hartDeviceHandle != null && !_hartDeviceHandle.IsClosed)
                {
                    uint cancelledBytes;
                    CancelIoEx(_hartDeviceHandle, _pointerToNativeOverlapped);
                    // The blocking wait returns once the cancelled or completed read has ended;
                    // its result and byte count are ignored.
                    NativeMethods.GetOverlappedResult(_hartDeviceHandle, _pointerToNativeOverlapped, out cancelledBytes, true);
                }

                if (_readerThread != null)
                {
                    _exitEvent.Set();
                    _exitEvent.Close();
                    _exitEvent = null;

                    _readEvent.Close();
                    _readEvent = null;

                    _readerThread.Join();
                    _readerThread = null;

                    _hartDeviceHandle = null;
                }

                // Freed only after the pending read has ended; ReadLoop passes these pointers to
                // ReadFile, so it must not be called after this point.
                Marshal.FreeCoTaskMem(_readBuffer);
                Marshal.FreeCoTaskMem(_pointerToNativeOverlapped);
            }
            catch (Exception)
            {
            }
        }
    }
}
