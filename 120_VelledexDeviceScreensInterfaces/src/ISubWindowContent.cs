using Velledex.CCS.Common.Data;
using System.Collections.Generic;
using System.ComponentModel;

namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Sub Window 
    /// </summary>
    public interface ISubWindowContent
    {
        /// <summary>
        /// Gets a value indicating whether this instance is launched as sub window or not.
        /// Used to determine the context of the current window.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is launched as sub window; otherwise, <c>false</c>. 
        /// </value>
        bool IsLaunchedAsSubWindow { get; }
        /// <summary>
        /// Gets the label displayed as Window Title.
        /// </summary>
        /// <value>
        /// The sub window label.
        /// </value>
        string SubWindowLabel { get; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is modal or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is modal; otherwise, <c>false</c>.
        /// </value>
        bool IsModal { get; set; }
        /// <summary>
        /// Gets a value indicating whether this instance is renderer failed or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is renderer failed; otherwise, <c>false</c>.
        /// </value>
        bool IsRendererFailed { get; }
        /// <summary>
        /// Gets the renderer error list.
        /// </summary>
        /// <value>
        /// The renderer error list.
        /// </value>
        List<IDeviceScreenError> RendererErrorList { get; }
        /// <summary>
        /// Gets the list of device screen actions.
        /// </summary>
        /// <value>
        /// The list of device screen actions.
        /// </value>
        List<IDeviceScreenAction> DeviceScreenActionsList { get; }
        /// <summary>
        /// Gets or sets the device screen sub window call back.
        /// </summary>
        /// <value>
        /// The device screen sub window call back.
        /// </value>
        IDeviceScreenSubWindowCallBack DeviceScreenSubWindowCallBack { get; set; }
        /// <summary>
        /// Sets the status of the window as busy.
        /// </summary>
        /// <param name="statusMessage">The status message.</param>
        void SetBusyStatus(string statusMessage);
        /// <summary>
        /// Cancels the status of the window as busy.
        /// </summary>
        void CancelBusyStatus();
        /// <summary>
        /// Raised when a error is occured in the renderered window.
        /// </summary>
        /// <param name="deviceScreenError">The device screen error.</param>
        void HandleSubWindowError(IDeviceScreenError deviceScreenError);
        /// <summary>
        /// Raised when the error in the rendered window is rectified.
        /// </summary>
        /// <param name="deviceScreenError">The device screen error.</param>
        void HandleSubWindowClearError(IDeviceScreenError deviceScreenError);
        /// <summary>
        /// Raised when the sub window is closed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        void OnSubWindowClosing(object sender, CancelEventArgs e);
        /// <summary>
        /// Updates the device status.
        /// </summary>
        /// <param name="status">The status.</param>
        void UpdateDeviceStatus(DeviceScreenStatus status);
        /// <summary>
        /// To close the sub window.
        /// </summary>
        /// <param name="asyncResult">The asynchronous.</param>
        void TryClose(System.IAsyncResult asyncResult = null);
    }
}
