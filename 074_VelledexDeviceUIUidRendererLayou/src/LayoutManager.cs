/*
 * Turns a flat list of layout items into a tree of rows and columns for a grid container.
 * ProcessItemsAsync filters out break items when the rule disables them, then passes the rest
 * through the cell builder and the layout formatter. It walks the resulting cells row by row,
 * building a container of row items: a sub-row with several cells becomes column items, and nested
 * rows appear where one column stacks several cells. While walking, a per-row map of column items
 * lets later sub-rows attach under a column made earlier in the same row. The widest row sets the
 * container width, and ContainerXSpan and ContainerYSpan hold the results of the last call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Velledex.CCS.Common.Logging.Interfaces;

using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager
{
   public class LayoutManager : ILayoutManager<ILayoutItem>, IDisposable
   {
      /// <summary>
      /// Maps a column's start index, counted in cell spans, to its column item. BuildHierarchy
      /// clears it for each top-level row, so it only holds columns of the row being built.
      /// </summary>
      private Dictionary<int, IColumnLayoutItem> _columns;

      /// <summary>
      /// Guards every read and write of _columns. Monitor locks are re-entrant, so the nested lock
      /// taken from FindCellsOnRowAndMemebersInColumn does not block the same thread.
      /// </summary>
      private readonly object _columnDictionaryLock = new object();

      /// <summary>
      /// Width of the widest row seen. It is reset to 1 per call, so the width is at least 1.
      /// </summary>
      private ushort _xSpan = 1;

      private ushort _ySpan = 1;

      /// <summary>
      /// Last row index the layout must reach. Empty rows are padded up to and including it.
      /// </summary>
      private ushort _finalRowCount;

      protected ICellCollectionBuilder<ILayoutItem> CellCollectionBuilder;

      protected ILayoutFormatter<ILayoutItem> LayoutFormatter;

      private ILogger _logger;

      private ILayoutRule _layoutRule;


      public LayoutManager(ILogger logger,
         ILayoutRule layoutRule,
         ILayoutFormatter<ILayoutItem> layoutFormatter,
         ICellCollectionBuilder<ILayoutItem> cellCollectionBuilder)
      {
         if (layoutRule == null) { throw new ArgumentNullException(nameof(layoutRule)); }

         if (logger == null) { throw new ArgumentNullException(nameof(logger)); }

         if (layoutFormatter == null) { throw new ArgumentNullException(nameof(layoutFormatter)); }

         if (cellCollectionBuilder == null) { throw new ArgumentNullException(nameof(cellCollectionBuilder)); }

         lock (_columnDictionaryLock)
         {
            _columns = new Dictionary<int, IColumnLayoutItem>();
         }
         _xSpan = 1;
         _ySpan = 1;

         _layoutRule = layoutRule;
         LayoutFormatter = layoutFormatter;

         CellCollectionBuilder = cellCollectionBuilder;

         _logger = logger;
      }

      public ushort ContainerXSpan => _xSpan;

      public ushort ContainerYSpan => _ySpan;

      /// <summary>
      /// Does all of its work synchronously and returns an already completed task.
      /// </summary>
      public Task<ILayoutHeirarchyItem> ProcessItemsAsync(IEnumerable<ILayoutItem> itemViewModels)
      {
         if (itemViewModels == null) { throw new NullReferenceException(); }

         // Starts each call with an empty column map, so columns from an earlier call cannot be
         // matched.
         lock (_columnDictionaryLock)
         {
            if (_columns != null)
            {
               _columns = null;
               _columns = new Dictionary<int, IColumnLayoutItem>();
            }
         }

         _xSpan = 1;

         var cells = FilterBreaks(itemViewModels);
         var cellModel = CellCollectionBuilder.GenerateCells(cells);
         var layoutItems = LayoutFormatter.DoLayout(cellModel);
         // Read only after DoLayout, because BuildHierarchy pads trailing rows up to this value.
         _finalRowCount = LayoutFormatter.FinalRowCount;

         var rootItem = BuildHierarchy(layoutItems);

         // Height is taken from the finished tree, while the formatter gets the width only after
         // every row has been measured.
         _ySpan = rootItem.YSpanCount;

         LayoutFormatter.UpdateTabControlXSpan(_xSpan);

         return Task.FromResult(rootItem);
      }

      public virtual void Dispose()
      {
         Dispose(true);
      }

      private IEnumerable<ILayoutItem> FilterBreaks(IEnumerable<ILayoutItem> unfitleredItems)
      {
         var itemViewModels = new List<ILayoutItem>(unfitleredItems);

         // When breaks are disabled, column and row break markers are dropped so the cell builder
         // never sees them.
         if (!_layoutRule.IsColumnRowBreaksEnabled)
         {
            return itemViewModels.Where(x => !(x is IColumnBreak) && !(x is IRowBreak)).ToList();
         }

         return itemViewModels;
      }

      private ILayoutHeirarchyItem BuildHierarchy(IEnumerable<ILayoutItem> cellViewModels)
      {
         var rootItem = new ContainerLayoutItem(_layoutRule);

         // Only cell view models take part; any other item from the formatter is ignored.
         var cellViewModelList = new List<ILayoutItem>(cellViewModels).OfType<ICellViewModel>().ToList();

         if (cellViewModelList.Count < 1)
         {
            // With no cells the root has no rows at all, not even the padding up to
            // _finalRowCount.
            return rootItem;
         }

         var cellsUnderEvaluation = cellViewModelList.ToList();
         var firstCell = cellsUnderEvaluation.First();

         // Adds empty rows before the first cell, e.g. a first cell on row 2 adds rows 0 and 1.
         for (var row = 0; row < firstCell.Row; row++)
         {
            rootItem.AddLayoutItem(new RowLayoutItem(row));
         }

         var lastRow = 0;
         var allCellsEvaluated = false;

         while (!allCellsEvaluated)
         {
            lock (_columnDictionaryLock)
            {
               // Column matches apply only within one top-level row.
               _columns.Clear();
            }

            int currentRow = cellsUnderEvaluation.First().Row;

            var nextRowNumber = rootItem.LayoutItems.Count == 0
               ? 0
               : rootItem.LayoutItems.OfType<IRowLayoutItem>().ToList().Last().RowNumber + 1;

            // Cells must arrive in ascending row order: a cell whose row was already emitted
            // cannot be placed, so the data is rejected.
            if (nextRowNumber > currentRow)
            {
               throw new InvalidDataException();
            }

            // Fills gaps with empty rows. For example, if row 1 was the last emitted and the next
            // cell is on row 4, rows 2 and 3 are added, and the loop leaves nextRowNumber at 4.
            while (nextRowNumber < currentRow)
            {
               rootItem.AddLayoutItem(new RowLayoutItem(nextRowNumber));
               nextRowNumber++;
            }

            var currentRowCells =
               cellsUnderEvaluation.Where(x => x.Row == currentRow).ToList();

            var currentRowItem = new RowLayoutItem(nextRowNumber);
            FindCellsOnRowAndMemebersInColumn(currentRowCells, currentRowItem);
            rootItem.AddLayoutItem(currentRowItem);

            DoColumnJustification(currentRowCells);

            rootItem.XSpanCount = _xSpan;

            lastRow = currentRowCells.Last().Row;

            // Every cell of the row is removed at once, so the next pass starts at a new row.
            cellsUnderEvaluation = cellsUnderEvaluation.Except(currentRowCells).ToList();
            allCellsEvaluated = cellsUnderEvaluation.Count == 0;
         }

         // Pads after the last cell. For example, a last row of 4 and a final count of 6 add rows
         // 5 and 6.
         for (var row = lastRow + 1; row <= _finalRowCount; row++)
         {
            rootItem.AddLayoutItem(new RowLayoutItem(row));
         }

         return rootItem;
      }

      private void FindCellsOnRowAndMemebersInColumn(
          IEnumerable<ICellViewModel> cells,
          ILayoutHeirarchyItem mainRow)
      {
         if (cells == null) { throw new ArgumentNullException(nameof(cells)); }

         if (mainRow == null) { throw new ArgumentNullException(nameof(mainRow)); }

         var remainingCells = cells.ToList();

         while (remainingCells.Count != 0)
         {
            // Groups the remaining cells by the sub-row of the first one and takes that group's
            // first column as the anchor.
            var subRowLocation = remainingCells.First().SubRowLocation;

            var cellsWithSameSubRow = remainingCells.Where(
               x => x.SubRowLocation == subRowLocation).ToList();

            var currentCol = cellsWithSameSubRow.First().Column;

            var cellsInColumn = remainingCells.Where(x => x.Column == currentCol).ToList();

            var columnAlreadyInMap = false;

            lock (_columnDictionaryLock)
            {
               // A column made by an earlier sub-row of this row takes the group as a new nested
               // row, numbered after its last row item.
               if (_columns.ContainsKey(currentCol))
               {
                  columnAlreadyInMap = true;

                  var column = _columns[currentCol];
                  var nextRow = new RowLayoutItem(
                     column.LayoutItems.OfType<IRowLayoutItem>().Last().RowNumber + 1);
                  AddRowItemsToMapOfAllColumnItemsInHierarchy(remainingCells,
                     cellsWithSameSubRow,
                     nextRow);
                  column.AddLayoutItem(nextRow);
               }
            }

            if (!columnAlreadyInMap)
            {
               // A new nested row is opened when the main row already holds content, or when a
               // lone cell heads a column that stacks two or more cells. Otherwise the group fills
               // the main row directly.
               if (mainRow.LayoutItems.Count != 0
                   || (cellsWithSameSubRow.Count <= 1 && cellsInColumn.Count >= 2))
               {
                  var rowItems = mainRow.LayoutItems.OfType<IRowLayoutItem>().ToList();
                  var rowNumber = rowItems.Count == 0 ? 0 : rowItems.Last().RowNumber + 1;

                  var nextRow = new RowLayoutItem(rowNumber);
                  AddRowItemsToMapOfAllColumnItemsInHierarchy(remainingCells,
                     cellsWithSameSubRow,
                     nextRow);
                  mainRow.AddLayoutItem(nextRow);
               }
               else
               {
                  AddRowItemsToMapOfAllColumnItemsInHierarchy(remainingCells,
                     cellsWithSameSubRow,
                     mainRow);
               }
            }

            remainingCells = remainingCells.Except(cellsWithSameSubRow).ToList();
         }
      }

      private void AddRowItemsToMapOfAllColumnItemsInHierarchy(List<ICellViewModel> cellUnderEvaluation,
         List<ICellViewModel> cellWithSameSubRow,
         ILayoutHeirarchyItem row)
      {
         if (cellUnderEvaluation == null) { throw new ArgumentNullException(nameof(cellUnderEvaluation)); }

         if (cellWithSameSubRow == null) { throw new ArgumentNullException(nameof(cellWithSameSubRow)); }

         if (row == null) { throw new ArgumentNullException(nameof(row)); }

         // A single cell is placed straight on the row and registers no column.
         if (cellWithSameSubRow.Count == 1)
         {
            row.Cell = cellWithSameSubRow.First();
            return;
         }

         var currentColumnIndex = 0;

         foreach (var cell in cellWithSameSubRow)
         {
            var columnIndex = currentColumnIndex;

            var cellsInColumn = cellUnderEvaluation.Where(x => x.Column == columnIndex).ToList();

            // Columns start at a running index built from the spans, e.g. spans 1, 2, 1 give
            // columns at 0, 1 and 3.
            var column = new ColumnLayoutItem(columnIndex, cell.XSpanCount);

            currentColumnIndex += cell.XSpanCount;

            lock (_columnDictionaryLock)
            {
               if (_columns.ContainsKey(columnIndex))
               {
                  // A later sub-row with the same start index replaces the map entry, so the
                  // newest column is the one matched.
                  _columns[columnIndex] = column;
               }
               else
               {
                  _columns.Add(columnIndex, column);
               }
            }

            // When more cells share this column, the cell is wrapped in row 0 so later sub-rows
            // can add rows 1, 2 and on under it.
            if (cellsInColumn.Count >= 2)
            {
               var wrapper = new RowLayoutItem(0);
               wrapper.Cell = cell;
               column.AddLayoutItem(wrapper);
            }
            else
            {
               column.Cell = cell;
            }

            row.AddLayoutItem(column);
         }
      }

      /// <summary>
      /// The container width is the widest row, measured as the sum of its cells' spans. For
      /// example, rows with spans 1+2 and 4 give a width of 4. Sub-cells after the first sit under
      /// their cell and add no width. The ushort sum wraps past 65535.
      /// </summary>
      private void DoColumnJustification(IEnumerable<ICellViewModel> currentCells)
      {
         ushort rowSpanUnderComparison = 0;

         foreach (var cell in currentCells.Where(x => !(x.SubCellNumber > 0)))
         {
            rowSpanUnderComparison += cell.XSpanCount;
         }

         // Keeps the larger of the running width and this row's width.
         _xSpan = _xSpan > rowSpanUnderComparison ? _xSpan : rowSpanUnderComparison;
      }

      private void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (CellCollectionBuilder != null)
            {
               CellCollectionBuilder.Dispose();
            }

            // Fields are nulled after disposal, so each null check here makes a second Dispose
            // call do nothing.
            CellCollectionBuilder = null;

            lock (_columnDictionaryLock)
            {
               if (_columns != null)
               {
                  // Only the columns of the last row processed are still in the map to be
                  // disposed.
                  _columns.Values.ToList()
                     .ForEach(x =>
                     {
                        x.Dispose();
                     });

                  _columns.Clear();
                  _columns = null;
               }
            }

            if (LayoutFormatter != null)
            {
               LayoutFormatter.Dispose();
            }

            LayoutFormatter = null;
         }
      }
   }
}
