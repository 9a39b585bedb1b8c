/*
 * Follows the Begin/End asynchronous pattern: BeginInvokeResponse starts the call for the given
 * response info, and EndInvokeResponse returns its Status.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using System;

    using CCS.Common.Status;

    public interface IActionResponse : IDisposable
    {
        IAsyncResult BeginInvokeResponse(IActionResponseInfo actionResponseInfo, AsyncCallback callback, object state);
        Status EndInvokeResponse(IAsyncResult ar);
    }
}
