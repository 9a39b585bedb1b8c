using Velledex.DeviceUI.UidRenderer.LayoutManager;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager
{
    /// <summary>
    /// Layout item for a single grid column; it always starts one row high and keeps the column
    /// span given at construction until a cell or child changes it.
    /// </summary>
    public class ColumnLayoutItem : BaseLayoutItem, Interfaces.IColumnLayoutItem
    {
        private readonly ushort _ColumnNumber;

        /// <summary>
        /// initializes a new instance of the ColumnLayoutItem class
        /// </summary>
        /// <param name="column"></param>
        /// <param name="xSpan"></param>
        public ColumnLayoutItem(int column, ushort xSpan)
        {
            // The cast keeps only the low 16 bits, so a negative or oversized column wraps rather
            // than throwing.
            _ColumnNumber = (ushort)column;
            XSpanCount = xSpan;
            YSpanCount = 1;
        }

        /// <summary>
        /// the column number represented by this layout item
        /// </summary>
        public ushort ColumnNumber { get => _ColumnNumber; }

    }
}
