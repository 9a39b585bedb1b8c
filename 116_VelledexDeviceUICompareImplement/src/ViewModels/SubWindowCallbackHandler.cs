/*
 * Every sub-window request the compare screen could make is refused by throwing
 * NotSupportedException, so any attempt to open a sub-window, edit display or write-as-one window
 * fails at the call.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.Compare.Implementation.ViewModels
{
    /// <summary>
    /// Sub-window callback of the compare screen: like UIPs, sub-windows are not launched from a compare.
    /// </summary>
    public class SubWindowCallbackHandler : ISubWindowLaunchNotificationCallback
    {
        public void Invoke(IUid uid) => throw new NotSupportedException();

        public void Invoke(IUidBase uidBase) => throw new NotSupportedException();

        public void Invoke(IUidEditDisplay uidEditDisplay, bool isReadOnly) => throw new NotSupportedException();

        /// <summary>
        /// This throws before returning an IAsyncResult, so no callback runs and
        /// EndInvokeWriteAsOneWindow is never reached.
        /// </summary>
        public IAsyncResult BeginInvokeWriteAsOneWindow(IWriteAsOneSpecifier writeAsOneSpecifier, AsyncCallback callback, object state) => throw new NotSupportedException();

        public Status EndInvokeWriteAsOneWindow(IAsyncResult asyncResult) => throw new NotSupportedException();
    }
}
