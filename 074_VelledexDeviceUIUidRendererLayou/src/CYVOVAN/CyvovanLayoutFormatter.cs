using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN
{
    /// <summary>
    /// Places the cells built by the cell analysis state machine on the grid: each cell gets its
    /// row and its first column (counted in column spans), a row break starts the next row, and a
    /// cell wider than one column is split into stacked sub-cells.
    /// </summary>
    public class CyvovanLayoutFormatter : ILayoutFormatter<ILayoutItem>
    {
        /// <summary>
        /// The name MainItemViewModelFactory creates a tab control for.
        /// </summary>
        private const string TabControlType = "TabControl";

        private readonly List<ITabControlViewModel> tabControls = new List<ITabControlViewModel>();

        private readonly ILayoutRule layoutRule;

        private ISubCellBuilder subCellBuilder;

        private ILogger logger;

        public CyvovanLayoutFormatter(ISubCellBuilder subCellBuilder, ILogger logger, ILayoutRule layoutRule)
        {
            if (subCellBuilder == null)
            {
                throw new ArgumentNullException(nameof(subCellBuilder));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (layoutRule == null)
            {
                throw new ArgumentNullException(nameof(layoutRule));
            }

            this.subCellBuilder = subCellBuilder;
            this.logger = logger;
            this.layoutRule = layoutRule;
        }

        /// <summary>
        /// The number of the last row of the last layout; rows after the last cell come from
        /// trailing row breaks.
        /// </summary>
        public ushort FinalRowCount { get; private set; }

        /// <summary>
        /// Gives the tab controls of the last layout the width of their container.
        /// </summary>
        public void UpdateTabControlXSpan(ushort containerXSpan)
        {
            foreach (var tabControl in this.tabControls)
            {
                tabControl.UpdatePagesXSpanAsync(containerXSpan).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Returns the cells in layout order with Row and Column set. Row breaks move the next
        /// cell to column 0 of the next row; with the column rule on, a cell that would reach past
        /// MaximumNumberOfColumnsPerRow starts the next row. A cell whose items are all pages gets
        /// them as one tab control.
        /// </summary>
        public IEnumerable<ILayoutItem> DoLayout(IEnumerable<ILayoutItem> itemViewModels)
        {
            if (itemViewModels == null)
            {
                throw new ArgumentNullException(nameof(itemViewModels));
            }

            var items = itemViewModels.ToList();
            var result = new List<ILayoutItem>();
            ushort row = 0;
            ushort column = 0;

            this.tabControls.Clear();

            for (var index = 0; index < items.Count; index++)
            {
                if (items[index] is IRowBreak)
                {
                    row++;
                    column = 0;
                    continue;
                }

                if (!(items[index] is ICellViewModel cell))
                {
                    continue;
                }

                if (cell is CellViewModel pageCell && pageCell.IsAllPage && pageCell.FieldItemsList.Count > 0)
                {
                    this.PutPagesInTabControl(pageCell);
                }

                var xSpan = cell.XSpanCount;

                if (this.layoutRule.IsColumnRowRuleEnabled && column > 0
                    && column + xSpan > this.layoutRule.MaximumNumberOfColumnsPerRow)
                {
                    row++;
                    column = 0;
                }

                cell.Row = row;
                cell.Column = column;

                foreach (var subCell in this.subCellBuilder.SplitCellIntoSubCell(cell, index == items.Count - 1))
                {
                    if (subCell.SubCellNumber > 0)
                    {
                        subCell.SubRowLocation = new SubRowLocation(column, subCell.SubCellNumber.Value);
                    }

                    result.Add(subCell);
                }

                column += xSpan;
            }

            this.FinalRowCount = row;

            return result;
        }

        public void Dispose()
        {
            if (this.subCellBuilder != null)
            {
                this.subCellBuilder.Dispose();
                this.subCellBuilder = null;
            }

            this.tabControls.Clear();
            this.logger = null;
        }

        private void PutPagesInTabControl(CellViewModel pageCell)
        {
            var tabControl = (ITabControlViewModel)UidRendererServiceLocator.Instance.MainItemViewModelFactory.CreateItemViewModel(TabControlType);
            tabControl.AddPagesAsync(pageCell.FieldItemsList.ToList()).GetAwaiter().GetResult();
            pageCell.UpdateCellFieldContent(tabControl);
            this.tabControls.Add(tabControl);
        }
    }
}
