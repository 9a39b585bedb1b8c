using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder
{
    /// <summary>
    /// Provides an interface to build icons for different protocols.
    /// </summary>
    public interface IDeviceIconBuilder
    {
        /// <summary>
        /// Gets the type of this IDeviceIconBuilder.
        /// </summary>
        Type BuilderType { get; }

        /// <summary>
        /// Get the device icon for the relevant protocol.
        /// </summary>
        /// <param name="context">The call context.</param>
        /// <returns>EddServiceReference.</returns>
        EddServiceReference GetDeviceIcon(CallHandleContext context);
    }

    /// <summary>
    /// Represents a locator, which is able to get an IDeviceIconBuilder for a given IProtocol.
    /// </summary>
    public interface IDeviceIconBuilderLocator
    {
        /// <summary>
        /// Gets the supported IDeviceIconBuilder for a given IProtocol.
        /// </summary>
        /// <param name="protocol">The IProtocol to get a IDeviceIconBuilder for.</param>
        /// <returns>A IDeviceIconBuilder which supports the given IProtocol.</returns>
        IDeviceIconBuilder GetDeviceIconBuilder(IProtocol protocol);
    }
}
