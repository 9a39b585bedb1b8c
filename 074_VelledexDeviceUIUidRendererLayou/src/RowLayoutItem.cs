/*
 * A row layout item that stores a fixed row number and spans one cell in each direction.
 */
using Velledex.Utilities.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.LayoutManager;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager
{
    public class RowLayoutItem : BaseLayoutItem, IRowLayoutItem
    {
        private readonly ushort _rowNumber;

        public RowLayoutItem(int row = 0)
        {
            // In an unchecked context the cast wraps, so row -1 becomes 65535.
            _rowNumber = (ushort)row;

            XSpanCount = 1;
            YSpanCount = 1;
        }

        public ushort RowNumber => _rowNumber;
    }
}
