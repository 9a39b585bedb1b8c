namespace Velledex.DeviceUI.Actions.Interfaces
{
    using System;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Creates what an action dialog needs for the device's requests: the response sent back, the
    /// response object shown, and the view models of parameters and UIDs the device asks for.
    /// The action view model disposes it when the action closes.
    /// </summary>
    public interface IActionItemFactory : IActionResponseObjectFactory, IDisposable
    {
        /// <summary>
        /// Creates the response that answers the device through the given callback.
        /// </summary>
        IActionResponse CreateActionResponse(object responseCallback);

        /// <summary>
        /// Creates the view model of a parameter the device asks the user for.
        /// </summary>
        IParameterViewModel CreateParameterViewModel(IParameterBase uid);

        /// <summary>
        /// Creates the renderer of a UID the device asks to show.
        /// </summary>
        IUidRenderer CreateUidViewModel(IUid uid);
    }
}
