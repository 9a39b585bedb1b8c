using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants;

/// <summary>
/// The writer queue of a modem port. Requests are sent one at a time, in order, on a worker thread:
/// the command frame is written to the modem, then the reader reads the frame that follows, and the
/// request's callback gets success when a frame was read, HMSG_NO_RESPONSE when none was, or
/// HMSG_COMM_ERROR when the write failed. The reader waits without a time limit, so a request the
/// device doesn't answer holds the queue. At most HART.MAX_QUEUE_SIZE requests wait; one more gets
/// HMSG_REQUEST_QUEUE_FULL, and the requests still waiting at Shutdown get HMSG_ABORTED.
/// </summary>
internal class RequestSender
{
    private const int ErrorIoPending = 997;
    private const int OverlappedSize = 64;

    private readonly SafeFileHandle _hartModemFilehandle;
    private readonly string _portName;
    private readonly ILogger _logger;
    private readonly HartModemReader _reader;
    private readonly Queue<KeyValuePair<CommandRequest, Action<CommandRequest, Status>>> _requests = new Queue<KeyValuePair<CommandRequest, Action<CommandRequest, Status>>>();
    private readonly object _requestsLock = new object();
    private bool _shutdown;

    public RequestSender(SafeFileHandle hartModemFilehandle, string portName, ILogger logger, HartModemReader reader)
    {
        _hartModemFilehandle = hartModemFilehandle;
        _portName = portName;
        _logger = logger;
        _reader = reader;

        // A background thread: a request the device never answers leaves it waiting in the reader.
        var worker = new Thread(SendRequests) { Name = "HART request sender " + portName, IsBackground = true };
        worker.Start();
    }

    public void SendRequest(CommandRequest request, Action<CommandRequest, Status> onResponse)
    {
        lock (_requestsLock)
        {
            if (!_shutdown && _requests.Count < HART.MAX_QUEUE_SIZE)
            {
                _requests.Enqueue(new KeyValuePair<CommandRequest, Action<CommandRequest, Status>>(request, onResponse));
                Monitor.Pulse(_requestsLock);
                return;
            }
        }

        onResponse(request, new Status(_shutdown ? HARTMessageReturnCodes.HMSG_ABORTED : HARTMessageReturnCodes.HMSG_REQUEST_QUEUE_FULL, StatusType.Error, false));
    }

    public void Shutdown()
    {
        KeyValuePair<CommandRequest, Action<CommandRequest, Status>>[] waiting;

        lock (_requestsLock)
        {
            _shutdown = true;
            waiting = _requests.ToArray();
            _requests.Clear();
            Monitor.PulseAll(_requestsLock);
        }

        foreach (var request in waiting)
        {
            request.Value(request.Key, new Status(HARTMessageReturnCodes.HMSG_ABORTED, StatusType.Error, false));
        }
    }

    private void SendRequests()
    {
        IntPtr overlapped = Marshal.AllocHGlobal(OverlappedSize);

        try
        {
            while (true)
            {
                KeyValuePair<CommandRequest, Action<CommandRequest, Status>> request;

                lock (_requestsLock)
                {
                    while (_requests.Count == 0 && !_shutdown)
                    {
                        Monitor.Wait(_requestsLock);
                    }

                    if (_shutdown)
                    {
                        return;
                    }

                    request = _requests.Dequeue();
                }

                Status status;
                try
                {
                    status = Send(request.Key.GetCommandSpecifier().HartCommandMessage.Data, overlapped);
                }
                catch (Exception ex)
                {
                    var logEntry = new LogEntry(string.Format("An exception occurred while sending a request to {0}.", _portName), new List<string> { "HartModem" }, null, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);
                    _logger.Log(logEntry);
                    status = new Status(HARTMessageReturnCodes.HMSG_COMM_ERROR, StatusType.Error, false);
                }

                request.Value(request.Key, status);
            }
        }
        finally
        {
            Marshal.FreeHGlobal(overlapped);
        }
    }

    /// <summary>
    /// Writes the frame, waits for the write to finish, then reads the frame that follows.
    /// </summary>
    private Status Send(byte[] frame, IntPtr overlapped)
    {
        Marshal.StructureToPtr(new NativeOverlapped(), overlapped, false);

        var logEntry = new LogEntry("Request sent to device", new List<string> { "HartModem" }, TraceEventType.Information);
        logEntry.ExtendedProperties.Add("To", frame);
        _logger.Log(logEntry);

        uint written;
        if ((!NativeMethods.WriteFile(_hartModemFilehandle, frame, (uint)frame.Length, IntPtr.Zero, overlapped) && Marshal.GetLastWin32Error() != ErrorIoPending)
            || !NativeMethods.GetOverlappedResult(_hartModemFilehandle, overlapped, out written, true))
        {
            var message = string.Format("Writing to the Hart Modem on {0} failed. Win32Error: {1}", _portName, new Win32Exception(Marshal.GetLastWin32Error()).Message);
            _logger.Log(new LogEntry(message, new List<string> { "HartModem" }, null, TraceEventType.Error));
            return new Status(HARTMessageReturnCodes.HMSG_COMM_ERROR, StatusType.Error, false);
        }

        return _reader.ReadLoop()
            ? new Status(HARTMessageReturnCodes.HMSG_SUCCESS, StatusType.Info, true)
            : new Status(HARTMessageReturnCodes.HMSG_NO_RESPONSE, StatusType.Error, false);
    }
}
