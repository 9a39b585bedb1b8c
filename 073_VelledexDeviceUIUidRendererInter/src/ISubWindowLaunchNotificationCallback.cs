namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Client.Interfaces;
    using CCS.Common.Status;
    using System;
    using Status = CCS.Common.Status.Status;

    /// <summary>
    /// This is an interface defined to invoke the subwindow window for the bootstrapper.
    /// </summary>
    public interface ISubWindowLaunchNotificationCallback
    {
        /// <summary>
        /// This method invokes the sub window using the parameter's node to be partially rendered in the sub-window.
        /// </summary>
        void Invoke(IUid uid);

        /// <summary>
        /// This method invokes the sub window using the layout node to be partially rendered in the sub-window.
        /// </summary>
        void Invoke(IUidBase uidBase);

        /// <summary>
        /// This method invokes the sub window using UidEditDisplay node to be partially rendered in the sub-window.
        /// </summary>
        void Invoke(IUidEditDisplay uidEditDisplay, bool isReadOnly);

        /// <summary>
        /// This method invokes the write as one opens a write as one renering window.
        /// </summary>
        /// <param name="callback">optional callback that returns a status</param>
        /// <param name="state">optional state</param>
        IAsyncResult BeginInvokeWriteAsOneWindow(IWriteAsOneSpecifier writeAsOneSpecifier, AsyncCallback callback, object state);
        
        /// <summary>
        /// This method ends the invocede write as one window.
        /// </summary>
        /// <param name="asyncResult"> is the asynchornous status.</param>
        Status EndInvokeWriteAsOneWindow(IAsyncResult asyncResult);
    }
}
