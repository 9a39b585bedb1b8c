/*
 * Combines the response-specifier and request-callback contracts with display and menu texts, a
 * response object, and commands to invoke, abort and close the action. It also exposes the process
 * state and a scan progress tracker, and registers a closing callback together with the state
 * object that is handed to it.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using System;
    using System.Windows.Input;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Actions;
    using Velledex.DeviceScreens.Interfaces;

    public interface IActionViewModel : IDisposable, IActionRequestCallback, IActionResponseSpecifier
    {
        string Label { get; }
        string Help { get; }
        string MenuLabel { get; }
        string MenuHelp { get; }
        object ResponseObject { get; }

        ICommand InvokeActionCommand { get; }
        ICommand AbortActionCommand { get; }
        ICommand CloseActionCommand { get; }
        ActionProcessStateEnum ProcessState { get; }
        IScanDeviceProgressTracker ScanDeviceProgressTracker { get; }

        void RegisterCloseNotificationCallback(Action<ActionStateEnum, object> callback, object state);
    }
}
