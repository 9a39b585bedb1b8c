/*
 * Disposable content view model that is also a messenger member and host-services callback, and it
 * exposes its UID host services and renderer bootstrapper.
 */
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IUidContentViewModel : IContent, IMessengerMember, IHostServicesCallback, IDisposable
    {
        IHostServices DeviceScreenUidHostServices { get; }

        IRendererBootstrapper UidRendererBootstrapper { get; }
    }
}
