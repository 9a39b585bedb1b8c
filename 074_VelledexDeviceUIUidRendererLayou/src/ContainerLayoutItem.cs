using System;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.LayoutManager;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager
{
    /// <summary>
    /// represents a container layout item (i.e. either a row or a column) which contain other layout items
    /// </summary>
    public class ContainerLayoutItem : BaseLayoutItem, IContainerLayoutHeirarchyItem
    {
        private ILayoutRule _LayoutRule;

        /// <summary>
        /// initializes a new instance of the ContainerLayoutItem class
        /// </summary>
        /// <param name="layoutRule">identifies how the layout items are stacked within the container, i.e. as rows or columns</param>
        public ContainerLayoutItem(ILayoutRule layoutRule)
        {
            // A rule is required because it decides how the children are stacked.
            if (layoutRule == null)
                throw new ArgumentNullException(nameof(layoutRule));

            LayoutRule = layoutRule;
            // Starts as one cell in each direction until children or a cell supply real spans.
            XSpanCount = 1;
            YSpanCount = 1;
        }

        /// <summary>
        /// the layout rule for the layout items within the container layout item
        /// </summary>
        public ILayoutRule LayoutRule
        {
            get => _LayoutRule;
            set => _LayoutRule = value;
        }
    }
}
