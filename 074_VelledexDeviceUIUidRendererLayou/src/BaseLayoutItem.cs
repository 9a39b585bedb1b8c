using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager
{
    /// <summary>
    /// represents the base class for any layout item within the hierachy of layout items in a screen
    /// </summary>
    public class BaseLayoutItem : ILayoutHeirarchyItem
    {
        private readonly List<ILayoutHeirarchyItem> _LayoutHeirarchyItems = new List<ILayoutHeirarchyItem>();
        private ICellViewModel _Cell;
        private ushort _XSpanCount;
        private ushort _YSpanCount;
        private bool _IsParentGroupBox;

        /// <summary>
        /// the cell associated with the current layout item
        /// </summary>
        public ICellViewModel Cell
        {
            get => _Cell;

            set
            {
                _Cell = value;
                RefreshSpan();
            }
        }

        /// <summary>
        /// the layout items which are contained within the current layout item
        /// </summary>
        public List<ILayoutHeirarchyItem> LayoutItems { get => _LayoutHeirarchyItems; }

        /// <summary>
        /// the number of columns spanned by this layout item and its cells - horizontal cells width determination
        /// </summary>
        public ushort XSpanCount { get => _XSpanCount; set => _XSpanCount = value; }

        /// <summary>
        /// the number of rows spanned by this layout item and its cells - vertical cells height determination
        /// </summary>
        public ushort YSpanCount { get => _YSpanCount; set => _YSpanCount = value; }

        /// <summary>
        /// is the parent a GroupBox
        /// </summary>
        public bool IsParentGroupBox { get => _IsParentGroupBox; set => _IsParentGroupBox = value; }

        /// <summary>
        /// A cell takes priority: when one is set its spans are copied and children are ignored.
        /// </summary>
        private void RefreshSpan()
        {
            if (Cell != null)
            {
                XSpanCount = Cell.XSpanCount;
                YSpanCount = Cell.YSpanCount;
                return;
            }

            // With no cell and no children the spans keep whatever values were set before.
            if (LayoutItems != null && LayoutItems.Any())
            {
                // Only the first child is checked, so the whole list is treated as rows or as
                // columns by that child's type alone; any other first child leaves the spans
                // unchanged.
                if (LayoutItems.First() is IRowLayoutItem)
                {
                    XSpanCount = LayoutItems.Max(l => l.XSpanCount);
                    // Rows stack vertically, so heights add and width is the widest row, e.g. rows
                    // of height 1 and 2 with widths 3 and 4 give 4 by 3.
                    YSpanCount = (ushort)LayoutItems.Sum(l => l.YSpanCount);
                }
                else if (LayoutItems.First() is IColumnLayoutItem)
                {
                    // The sum is cast back to ushort, so totals above 65535 wrap around.
                    XSpanCount = (ushort)LayoutItems.Sum(l => l.XSpanCount);
                    YSpanCount = LayoutItems.Max(l => l.YSpanCount);
                }
            }
        }

        /// <summary>
        /// add the specified layout item as a child of the current layout item instance
        /// </summary>
        /// <param name="layoutItem"></param>
        public void AddLayoutItem(ILayoutHeirarchyItem layoutItem)
        {
            _LayoutHeirarchyItems.Add(layoutItem);
            // Spans are recomputed on every add, so they always reflect the children present at
            // that moment.
            RefreshSpan();
        }

        /// <summary>
        /// release any unamanaged resources used by the current instance
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// release any unamanaged resources used by the current instance
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            try
            {
                // Children are disposed before the list is cleared so none is left undisposed.
                LayoutItems?.ForEach(c => c.Dispose());
                LayoutItems?.Clear();

                if (Cell != null)
                {
                    Cell.Dispose();
                    // Setting the property instead of the field runs RefreshSpan, which recomputes
                    // spans from the now empty children list.
                    Cell = null;
                }
            }
            catch (Exception) { }
        }
    }
}
