/*
 * Runs the specified actions asynchronously in the Begin/End pattern; pass the IAsyncResult from
 * BeginInvokeActions to EndInvokeActions to get the Status.
 */
using Velledex.CCS.Common.Status;
using System;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IActionNotificationService
    {
        IAsyncResult BeginInvokeActions(ClientInvokeActionSpecifier clientInvokeActionSpecifier, AsyncCallback callback, object state);
        Status EndInvokeActions(IAsyncResult asyncResult);
    }
}
