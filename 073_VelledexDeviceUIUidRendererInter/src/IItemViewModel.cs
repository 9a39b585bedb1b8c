namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Common.Status;
    using System;
    using Utilities.Common;
    using Status = CCS.Common.Status.Status;
    
    /// <summary>
    /// Defines an item view model that takes uid as its node type.
    /// </summary>
    public interface IItemViewModel : IDisposable
    {
        /// <summary>
        /// Lifecycle state, see ItemState; callers can set it, so transitions are not enforced
        /// here.
        /// </summary>
        ItemState State { get; set; }

        Status Status { get; }

        bool IsReadOnly { get; set; }

        /// <summary>
        /// Marks the item as used in a bulk edit view.
        /// </summary>
        bool IsForBulkEdit { get; set; }

        ViewDataSource View { get; set; }

        /// <summary>
        /// Whether a write as one popup may be opened from this item.
        /// </summary>
        bool IsWriteAsOnePopupAllowed { get; set; }

        ILayoutRule LayoutRule { get; set; }


    }
}
