using System;

/// <summary>
/// Completion callbacks for the data source's own synchronous calls: each Begin call made with one
/// of these is ended right away by the caller, so the callbacks have nothing left to do.
/// </summary>
public sealed class AsyncCallbacks
{
    public static readonly AsyncCallbacks Instance = new AsyncCallbacks();

    /// <summary>The device-read callback, cached by its first user.</summary>
    public static AsyncCallback DeviceReadCompleteCallback;

    public void OnReadComplete(IAsyncResult asyncResult)
    {
    }

    public void OnDeviceReadComplete(IAsyncResult asyncResult)
    {
    }

    public void OnWriteRequestComplete(IAsyncResult asyncResult)
    {
    }

    public void OnWriteSendComplete(IAsyncResult asyncResult)
    {
    }

    public void OnSendSourceRequestComplete(IAsyncResult asyncResult)
    {
    }

    public void OnSendCommandComplete(IAsyncResult asyncResult)
    {
    }
}
