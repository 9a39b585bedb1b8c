/*
 * Splits a cell that spans two or more columns into a list of sub cells, numbered from 0, by
 * scanning its field items in order. SplitCellIntoSubCell returns narrower cells unchanged. For
 * wider cells it stores the empty-cell flag in a field and then calls BreakCell, which reads that
 * flag at the end. Sub cell 0 is the original cell with its field content replaced; each later sub
 * cell is a new CellViewModel that carries the original Column and Row. Dispose only drops the
 * logger reference.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN
{
    public class SubCellBuilder : ISubCellBuilder, IDisposable
    {
        #region Private Members

        private ILogger logger;
        private bool canAddEmptyCell;

        private readonly ILayoutRule layoutRule;

        #endregion Private Members

        #region Constructor

        public SubCellBuilder(ILogger logger, ILayoutRule layoutRule)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (layoutRule == null)
            {
                throw new ArgumentNullException("layoutRule");
            }

            this.layoutRule = layoutRule;
            this.logger = logger;
        }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// Divide field items into multiple sub cell
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="canAddEmptyCell"></param>
        /// <returns></returns>
        public List<ICellViewModel> SplitCellIntoSubCell(ICellViewModel cell, bool canAddEmptyCell)
        {
            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }

            if (cell.XSpanCount < 2)
            {
                return new List<ICellViewModel>() { cell };
            }

            this.canAddEmptyCell = canAddEmptyCell;
            return BreakCell(cell);
        }

        #endregion Public Methods

        #region IDisposable

        public virtual void Dispose()
        {
            Dispose(true);
        }

        #endregion IDisposable

        #region Private Methods

        /// <summary>
        /// Break a cell into multiple sub cell
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        private List<ICellViewModel> BreakCell(ICellViewModel cell)
        {
            List<ICellViewModel> result = new List<ICellViewModel>();

            // A cell with no field items is returned alone as sub cell 0 and never reaches the
            // empty-cell step.
            if (cell.FieldItemsList.Count < 1)
            {
                cell.SubCellNumber = 0;
                result.Add(cell);
                return result;
            }

            List<ILayoutItem> subCellList = new List<ILayoutItem>();
            // This is a working copy made by ToList, so the removals below never change the cell's
            // own FieldItemsList.
            List<ILayoutItem> remainList = cell.FieldItemsList.ToList();

            bool allItemsProcessed = false;
            ushort subCellNumber = 0;

            while (!allItemsProcessed)
            {
                subCellList.Clear();

                //the widest remaining item closes the first row of the sub cell
                ILayoutItem widestItem = remainList.OrderByDescending(item => item.XSpanCount).ToList().First();
                int widestItemIndex = remainList.IndexOf(widestItem);
                subCellList.AddRange(remainList.GetRange(0, widestItemIndex + 1).ToList());
                remainList.RemoveRange(0, widestItemIndex + 1);

                // Items after the widest one join the sub cell while each span is at least the
                // span of the last item taken, so the tail never gets narrower. For example, spans
                // 1,2,1,1 give sub cell 0 = [1,2], because the next 1 is narrower than 2, and then
                // sub cell 1 = [1,1].
                foreach (ILayoutItem layoutItem in remainList)
                {
                    if (layoutItem.XSpanCount < subCellList.Last().XSpanCount)
                    {
                        break;
                    }

                    subCellList.Add(layoutItem);
                }

                if (subCellNumber != 0)
                {
                    result.Add(new CellViewModel(subCellList, logger, this.layoutRule) { SubCellNumber = subCellNumber, Column = cell.Column, Row = cell.Row });
                }
                else
                {
                    cell.UpdateCellFieldContent(subCellList);
                    cell.SubCellNumber = subCellNumber;
                    result.Add(cell);
                }

                // Except removes the items that the foreach took, since they stay in remainList
                // during that loop; it also drops repeated entries. Each pass takes at least the
                // widest item, so the loop ends.
                remainList = remainList.Except(subCellList).ToList();
                allItemsProcessed = remainList.Count == 0;
                subCellNumber++;
            }

            // Only the last sub cell is checked. When the flag is on, an empty sub cell numbered
            // one past it is appended.
            if (result.Last().XSpanCount > 1 && canAddEmptyCell)
            {
                //add empty cell for incomplete row
                subCellList.Clear();
                result.Add(new CellViewModel(subCellList, logger, this.layoutRule) { SubCellNumber = subCellNumber, Column = cell.Column, Row = cell.Row });
            }

            return result;
        }

        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                logger = null;
            }
        }
        #endregion
    }
}
