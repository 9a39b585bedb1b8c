using System;

/// <summary>
/// Completion callbacks for the data source's own synchronous calls: each Begin call made with one
/// of these is ended right away by the caller, so the callbacks have nothing left to do.
/// </summary>
public sealed class AsyncCallbacks
{
    public static readonly AsyncCallbacks Instance = new AsyncCallbacks();

    /// <summary>The write-complete callback, cached by its first user.</summary>
    public static AsyncCallback WriteCompleteCallback;

    public void OnReadComplete(IAsyncResult asyncResult)
    {
    }

    public void OnWriteComplete(IAsyncResult asyncResult)
    {
    }

    public void OnScanComplete(IAsyncResult asyncResult)
    {
    }

    public void OnNotifyComplete(IAsyncResult asyncResult)
    {
    }

    public void OnConnectComplete(IAsyncResult asyncResult)
    {
    }

    public void OnDisconnectComplete(IAsyncResult asyncResult)
    {
    }
}
