/*
 * Read-only set of services passed to IActionBootstrapper.Bootstrap to build an action view model.
 * ActionHostServices implements it, and because it is IDisposable, the holder can release the
 * references when done.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using System;
    using System.Collections.Generic;
    using CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    public interface IActionHostServices : IDisposable
    {
        string Label { get; }
        bool IsBlocking { get; }
        IEnumerable<IActionBase> UidActions { get; }

        IRendererBootstrapper RendererBootstrapper { get; }
        IParameterViewModelFactory ParameterViewModelFactory { get; }

        IHostServices DeviceScreenHostServices { get; }
        IRendererBehavior RendererBehavior { get; }
    }
}
