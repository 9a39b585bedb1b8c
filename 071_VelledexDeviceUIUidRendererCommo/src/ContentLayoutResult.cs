using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// Basic implementation of the <see cref="IContentLayoutResult"/> interface.
    /// </summary>
    public class ContentLayoutResult : IContentLayoutResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContentLayoutResult"/> class.
        /// </summary>
        /// <param name="status">The operation <see cref="Status"/>.</param>
        /// <param name="itemList">The list of <see cref="IItemViewModel"/> resulting from the operation, if successful, <c>null</c> otherwise.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="status"/> is null.</exception>
        public ContentLayoutResult(Status status, ICollection<IItemViewModel> itemList)
        {
            // Only the status is required; a null status throws, while a null item list is
            // accepted.
            if (status == null)
            {
                throw new System.ArgumentNullException(nameof(status));
            }

            // Both properties have private setters, so the values given here are fixed for the
            // life of the instance.
            Status = status;
            // The item list may be null, which the constructor documentation ties to an
            // unsuccessful operation, so readers should check Status before using it.
            ItemList = itemList;
        }

        /// <summary>
        /// Gets the result status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public Status Status { get; private set; }

        /// <summary>
        /// Gets the list of <see cref="IItemViewModel"/> returned from the operation.
        /// </summary>
        /// <value>
        /// The item list.
        /// </value>
        public ICollection<IItemViewModel> ItemList { get; private set; }
    }
}
