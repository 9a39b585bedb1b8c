namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This is the interface used for the layout heirarchy items.
    /// </summary>
    public interface ILayoutHeirarchyItem : ILayoutItem, IDisposable
    {
        /// <summary>
        /// Child items forming the layout tree; filled through AddLayoutItem.
        /// </summary>
        List<ILayoutHeirarchyItem> LayoutItems { get; }

        ICellViewModel Cell { get; set; }

        /// <summary>
        /// Marks that the parent of this item is a group box.
        /// </summary>
        bool IsParentGroupBox { get; set; }

        void AddLayoutItem(ILayoutHeirarchyItem layoutItem);
    }
}
