using System;

using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Define an interface for the information of a pending asynchronous call to the comm layer
    /// </summary>
    public interface IPendingAsyncInfo
    {
        /// <summary>
        /// Gets the ID that uniquely distinguishes this async call to the comm service.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// gets the container view model being associated to the async call
        /// </summary>
        IContainerViewModel ContainerViewModel{ get; }

        /// <summary>
        /// Gets the async call results
        /// </summary>
        IAsyncResult AsyncResult { get; }
    }
}
