using System;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// interface for column layout item
    /// </summary>
    public interface IColumnLayoutItem: ILayoutHeirarchyItem
    {
        /// <summary>
        /// This is read-only once the item has been created.
        /// </summary>
        UInt16 ColumnNumber { get;  }
    }
}
