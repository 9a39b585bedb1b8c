using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common.LayoutRules;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN;
using Velledex.DeviceUI.UidRenderer.LayoutManager.Factory;
using Xunit;

namespace UidLayout.Tests
{
    public class LayoutManagerTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromMinutes(1);

        private static ILayoutHeirarchyItem Lay(ILayoutRule rule, IEnumerable<ILayoutItem> items, out ILayoutManager<ILayoutItem> manager)
        {
            manager = new LayoutManagerFactory(new ListLogger()).CreateLayoutManager(rule);
            var task = manager.ProcessItemsAsync(items.ToList());
            Assert.True(task.Wait(Wait));
            return task.Result;
        }

        /// <summary>The names of the fields in a cell, e.g. "A,B"; an empty cell gives "".</summary>
        private static string Names(ICellViewModel cell) => string.Join(",", cell.FieldItemsList.Cast<Field>().Select(f => f.Name));

        /// <summary>The row's columns as "number:fields" entries.</summary>
        private static string Columns(ILayoutHeirarchyItem row) =>
            string.Join(" ", row.LayoutItems.Cast<IColumnLayoutItem>().Select(c => c.ColumnNumber + ":" + Names(c.Cell)));

        [Fact]
        public void CyvovanRuleLaysRowsColumnsAndCellsFromTheBreaks()
        {
            var a = new Field("A"); var b = new Field("B"); var c = new Field("C"); var d = new Field("D"); var e = new Field("E");
            var root = Lay(new CyvovanLayoutRule(),
                new ILayoutItem[] { a, new ColumnBreak(), b, c, new RowBreak(), d, new ColumnBreak(), new ColumnBreak(), e, new RowBreak() },
                out var manager);

            var rows = root.LayoutItems.Cast<IRowLayoutItem>().ToList();
            Assert.Equal(new ushort[] { 0, 1, 2 }, rows.Select(r => r.RowNumber));
            // Row 0: A, then B and C stacked in the next column.
            Assert.Equal("0:A 1:B,C", Columns(rows[0]));
            // Row 1: two column breaks in a row leave an empty column between D and E.
            Assert.Equal("0:D 1: 2:E", Columns(rows[1]));
            // The trailing row break gives an empty last row.
            Assert.Empty(rows[2].LayoutItems);
            Assert.Null(rows[2].Cell);
            Assert.Equal(3, manager.ContainerXSpan);
            // Row heights: 2 (B over C) + 1 + 1.
            Assert.Equal(4, manager.ContainerYSpan);
        }

        [Fact]
        public void TableRuleIgnoresBreaksAndStacksAllItemsInOneCell()
        {
            var root = Lay(new TableLayoutRule(),
                new ILayoutItem[] { new Field("A"), new ColumnBreak(), new Field("B"), new RowBreak(), new Field("C") },
                out var manager);

            var row = Assert.Single(root.LayoutItems.Cast<IRowLayoutItem>());
            Assert.Equal("A,B,C", Names(row.Cell));
            Assert.Equal(1, manager.ContainerXSpan);
            Assert.Equal(3, manager.ContainerYSpan);
        }

        [Fact]
        public void ItemWiderThanACellSplitsTheCellIntoStackedSubCells()
        {
            // A medium chart: 3 columns wide, 8 rows high.
            var size = new CyvovanComplexItemSizeFormatter().GetSize(HeightAndWidthEnum.Medium);
            var chart = new Field("Chart", size.Item1, size.Item2);
            var root = Lay(new CyvovanLayoutRule(),
                new ILayoutItem[] { new Field("F1"), new Field("F2"), chart, new Field("F3"), new ColumnBreak(), new Field("F4") },
                out var manager);

            var row = Assert.Single(root.LayoutItems.Cast<IRowLayoutItem>());
            var columns = row.LayoutItems.Cast<IColumnLayoutItem>().ToList();
            Assert.Equal(new ushort[] { 0, 3 }, columns.Select(c => c.ColumnNumber));
            // The first cell ends its first sub-cell with the chart; F3 follows in a sub-row below.
            var subRows = columns[0].LayoutItems.Cast<IRowLayoutItem>().ToList();
            Assert.Equal("F1,F2,Chart", Names(subRows[0].Cell));
            Assert.Equal(3, subRows[0].Cell.XSpanCount);
            Assert.Equal("F3", Names(subRows[1].Cell));
            Assert.Equal((ushort?)1, subRows[1].Cell.SubCellNumber);
            Assert.Equal(1, subRows[1].Cell.XSpanCount);
            // F4 starts after the chart's three columns; the stacked F3 adds no width.
            Assert.Equal("F4", Names(columns[1].Cell));
            Assert.Equal(4, manager.ContainerXSpan);
        }

        [Fact]
        public void ColumnBreaksAtTheStartAndEndOfARowLeaveEmptyCells()
        {
            // A row break, then two column breaks: two empty columns before A on row 1.
            var root = Lay(new CyvovanLayoutRule(),
                new ILayoutItem[] { new RowBreak(), new ColumnBreak(), new ColumnBreak(), new Field("A"), new ColumnBreak(), new ColumnBreak() },
                out var manager);

            var rows = root.LayoutItems.Cast<IRowLayoutItem>().ToList();
            Assert.Equal(2, rows.Count);
            Assert.Empty(rows[0].LayoutItems);
            Assert.Equal("0: 1: 2:A 3: 4:", Columns(rows[1]));
            Assert.Equal(5, manager.ContainerXSpan);
        }

        [Fact]
        public void ColumnRuleMovesAWideItemThatDoesNotFitToTheNextRow()
        {
            var items = new ILayoutItem[]
            {
                new Field("F1"), new ColumnBreak(), new Field("F2"), new ColumnBreak(), new Field("F3"), new ColumnBreak(),
                new Field("Chart", 3, 8), new ColumnBreak(), new Field("F5")
            };

            // CYVOVAN: at most 5 columns a row; 3 used, so the 3-wide chart starts the next row and an
            // empty cell closes the first.
            var root = Lay(new CyvovanLayoutRule(), items, out var manager);
            var rows = root.LayoutItems.Cast<IRowLayoutItem>().ToList();
            Assert.Equal(2, rows.Count);
            Assert.Equal("0:F1 1:F2 2:F3 3:", Columns(rows[0]));
            Assert.Equal("0:Chart 3:F5", Columns(rows[1]));
            Assert.Equal(4, manager.ContainerXSpan);

            // Without the column rule (non-EDDL) everything stays on one row.
            root = Lay(new NonEddlLayoutRule(), items, out manager);
            var row = Assert.Single(root.LayoutItems.Cast<IRowLayoutItem>());
            Assert.Equal("0:F1 1:F2 2:F3 3:Chart 6:F5", Columns(row));
            Assert.Equal(7, manager.ContainerXSpan);
        }
    }
}
