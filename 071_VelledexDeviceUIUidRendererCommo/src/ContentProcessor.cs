using System;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// Base class for providing specific types of <see cref="ILayoutContentProcessor"/> instances.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public abstract class ContentProcessor : ILayoutContentProcessor, IDisposable
    {
        /// <summary>
        /// Logger instance
        /// </summary>
        protected readonly ILogger Logger;

        /// <summary>
        /// True if the processor is used for bulk editing.
        /// </summary>
        protected bool IsForBulkEdit;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentProcessor"/> class.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/> instance to use for logging in this instance.</param>
        /// <param name="isForBulkEdit">True if the processor is used for bulk editing.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="logger"/> is null.</exception>
        protected ContentProcessor(ILogger logger, bool isForBulkEdit)
        {
            // The null check runs before any field is assigned, so a derived class never sees a
            // processor without a logger.
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            Logger = logger;
            IsForBulkEdit = isForBulkEdit;
        }

        /// <summary>
        /// Derived processors supply the extraction; the base class adds only logging, the bulk
        /// edit flag and the container population helper.
        /// </summary>
        public abstract Task<IContentLayoutResult> ExtractItemsAsync(IRendererLayoutContentInfo layoutContentInfo, IUidBase uidBase);

        /// <summary>
        /// Performs the asynchronous population of the specified container with its child items.
        /// </summary>
        /// <param name="containerViewModel">The container view model.</param>
        /// <returns>
        /// A task representing the status of the operation.
        /// </returns>
        protected virtual async Task<Status> PopulateContainerItemsAsync(IContainerViewModel containerViewModel)
        {
            Status status = null;
            // A null containerViewModel will throw here, because this method does not check its
            // argument.
            var items = await containerViewModel.GetItemsAsync();
            // A null result from the container becomes an Error status, so callers always get a
            // non-null status back.
            if (items == null)
            {
                status = new Status("NULL result received.", StatusType.Error, false);
            }
            else
            {
                // The container's own status is returned unchanged, whatever kind it is.
                status = items.Status;
            }
            return status;
        }

        /// <summary>
        /// This is an empty virtual method, so derived processors that hold resources must override
        /// it.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
