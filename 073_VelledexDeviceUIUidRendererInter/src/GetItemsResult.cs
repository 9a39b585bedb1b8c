using Velledex.CCS.Common.Status;
using System;
using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Result of a container's item fetch. Status is always set, but ItemList is null when the
    /// status-only constructor is used.
    /// </summary>
    public class GetItemsResult
    {
        /// <summary>
        /// Getter retrives Status object
        /// </summary>
        public Status Status
        {
            get { return _status; }
        }
        private readonly Status _status;

        /// <summary>
        /// Getter retrives ItemList
        /// </summary>
        public ICollection<IItemViewModel> ItemList
        {
            get { return _itemList; }
        }
        private readonly ICollection<IItemViewModel> _itemList;

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="status"></param>
        public GetItemsResult(Status status)
        {
            // Status is mandatory for both constructors, since the two-argument one chains to this
            // one first.
            if (status == null)
                throw new ArgumentNullException(nameof(status));
            _status = status;
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="status">holds the status information</param>
        /// <param name="itemList">holds item list.</param>
        public GetItemsResult(Status status, ICollection<IItemViewModel> itemList) : this(status)
        {
            // Null is rejected here, but an empty collection is accepted and stored as it is.
            if (itemList == null)
                throw new ArgumentNullException(nameof(itemList));

            _itemList = itemList;
        }

    }
}
