using System;
using System.Diagnostics.CodeAnalysis;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.CCS.Common.Status;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// Pending Async Info
    /// </summary>
    public class PendingAsyncInfo : IPendingAsyncInfo
    {
        /// <summary>
        /// This guid will be set by the ServicesProvider
        /// </summary>
        public Guid Id
        {
            get;
            private set;
        }

        /// <summary>
        /// The composite control on which the async operation is to be performed.
        /// </summary>
        public IContainerViewModel ContainerViewModel
        {
            get;
            private set;
        }

        /// <summary>
        /// The Async result to perform the EndInvoke() on
        /// </summary>
        public IAsyncResult AsyncResult
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PendingAsyncInfo(Guid id, 
            IContainerViewModel container,
            IAsyncResult asyncResult)
        {
            // Guid.Empty is rejected so that every pending entry carries a distinct, assigned
            // identifier.
            if (id == Guid.Empty)
                throw new ArgumentException("id is invalid!");

            // All three values are required and the setters are private, so an instance never
            // holds a null container or async result after construction.
            if (container == null)
                throw new ArgumentNullException(nameof(container));

            if (asyncResult == null)
                throw new ArgumentNullException(nameof(asyncResult));

            // The properties are fixed once here and cannot be reassigned from outside the class.
            Id = id;
            ContainerViewModel = container;
            AsyncResult = asyncResult;
        }
    }
}
