using Velledex.CCS.Common.Status;
using System;

/// <summary>
/// Starts and stops the execution of actions.
/// </summary>
public interface IActionController : IActionCanceller
{
    /// <summary>
    /// Begin and End calls pair up; pass the returned IAsyncResult to EndStart.
    /// </summary>
    IAsyncResult BeginStart(AsyncCallback callback, object state);

    Status EndStart(IAsyncResult asyncResult);

    /// <summary>
    /// Pass the returned IAsyncResult to EndStop.
    /// </summary>
    IAsyncResult BeginStop(AsyncCallback callback, object state);

    Status EndStop(IAsyncResult asyncResult);
}
