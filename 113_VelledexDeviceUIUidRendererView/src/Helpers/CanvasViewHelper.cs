/*
 * Builds a WPF Grid named "ContainerGrid" from a layout hierarchy attached to it through the
 * ContainerLayoutHeirarchy attached property. Setting the property clears the grid, stores the
 * layout's rule in a static field, then recurses through the hierarchy: items whose first child is
 * a column become column definitions, other items become Auto-height rows, and leaf items become
 * cell views bound to their cell view models. Column sets with the same total span get the same
 * shared size group name through a dictionary that lives for one rebuild. Most failures are logged
 * and swallowed at the level where they occur.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.IO;
using Velledex.CCS.Common.Logging.Interfaces;
using SciChart.Core.Extensions;

using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.CommonView;


namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    public class CanvasViewHelper
    {
        #region Variables

        /// <summary>
        /// Layout rule of the hierarchy most recently set on any grid; it is static, so every
        /// builder method in a rebuild reads the rule stored by that rebuild's change callback.
        /// </summary>
        static ILayoutRule parentlayoutRule;

        /// <summary>
        /// Assigned once, in the static constructor, before any setter can use it.
        /// </summary>
        public static DependencyProperty ContainerLayoutHeirarchyProperty;

        #endregion

        #region Public Methods

        /// <summary>
        /// Setting a non-null value rebuilds the grid's whole content through
        /// OnContainerLayoutHeirarchyChanged.
        /// </summary>
        public static void SetContainerLayoutHeirarchy(DependencyObject dependencyObject, ILayoutHeirarchyItem items)
        {
            dependencyObject.SetValue(ContainerLayoutHeirarchyProperty, items);
        }

        #endregion

        #region private Methods

        static CanvasViewHelper()
        {
            ContainerLayoutHeirarchyProperty = DependencyProperty.RegisterAttached("ContainerLayoutHeirarchy", typeof(ILayoutHeirarchyItem),
                                                                                  typeof(CanvasViewHelper), new PropertyMetadata(OnContainerLayoutHeirarchyChanged));
        }

        /// <summary>
        /// Checks the target and value, then rebuilds the grid; a bad target or value throws before
        /// the try block, so the setter's caller receives the exception, while failures during the
        /// rebuild are only logged.
        /// </summary>
        private static void OnContainerLayoutHeirarchyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var grid = dependencyObject as Grid;
            var layout = e.NewValue as IContainerLayoutHeirarchyItem;

            // A null value returns before the checks, so clearing the property leaves the current
            // content in place.
            if (e.NewValue == null)
                return;

            if (grid == null)
            {
                throw new ArgumentNullException("dependencyObject", "Invalid Grid Control");
            }
            else if (layout == null)
                throw new ArgumentNullException("e", "Invalid Layout");
            else if (!grid.Name.Equals("ContainerGrid"))
                throw new InvalidDataException("dependencyObject: Invalid Grid Control");

            try
            {
                Dictionary<int, string> sizeGroupNameSeriesNameMappingDictionary;

                // This must be stored before any Process call, because the column and cell
                // builders read it.
                parentlayoutRule = layout.LayoutRule;

                RemoveAllItemsFromGrid(grid);
                // Created fresh for each rebuild, so shared size group names are only reused
                // within one hierarchy.
                sizeGroupNameSeriesNameMappingDictionary = new Dictionary<int, string>();
                Grid.SetIsSharedSizeScope(grid, true);
                // A container with exactly one child is unwrapped: its child's items are laid out
                // directly in the container grid, with no extra row or nested grid around them.
                if (layout.LayoutItems.Count == 1)
                {
                    var subLayout = layout.LayoutItems.First();
                    ProcessHeirarchyLayout(grid, subLayout, sizeGroupNameSeriesNameMappingDictionary, 0);
                    // The alignment is still decided from the outer layout, not from the unwrapped
                    // child.
                    SetGridPosition(grid, layout);
                    return;
                }

                ProcessHeirarchyLayout(grid, layout, sizeGroupNameSeriesNameMappingDictionary, 0);
                SetGridPosition(grid, layout);
            }
            catch (Exception exp)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("CanvasViewHelper: Failed to process changed in container layout due to {0}", exp), TraceEventType.Error));
            }

        }

        /// <summary>
        /// Stretches the grid when the hierarchy opens with a tab-control row; otherwise it
        /// stretches a span of 0 or 1 and centres a wider span, e.g. XSpanCount 3 gives Center.
        /// </summary>
        static void SetGridPosition(Grid grid, ILayoutHeirarchyItem heirarchy)
        {
            if (NeedsHorozontalLayout(heirarchy))
            {
                grid.HorizontalAlignment = HorizontalAlignment.Stretch;
            }
            else
            {
                if (heirarchy.XSpanCount <= 1)
                    grid.HorizontalAlignment = HorizontalAlignment.Stretch;
                else
                    grid.HorizontalAlignment = HorizontalAlignment.Center;
            }
        }

        /// <summary>
        /// Only the first child, and only the first field of its cell, are checked; a tab control
        /// in any later field does not count.
        /// </summary>
        static bool NeedsHorozontalLayout(ILayoutHeirarchyItem layout)
        {
            bool needsHorizontalLayout = false;
            ILayoutHeirarchyItem firstHeirarchy;
            firstHeirarchy = layout.LayoutItems.FirstOrDefault();
            if (firstHeirarchy is IRowLayoutItem
                && firstHeirarchy.Cell != null && firstHeirarchy.Cell.FieldItemsList.FirstOrDefault() is ITabControlViewModel
               )
                needsHorizontalLayout = true;

            return needsHorizontalLayout;
        }

        /// <summary>
        /// Nested grids are emptied depth-first before the parent's children, rows and columns are
        /// cleared.
        /// </summary>
        static void RemoveAllItemsFromGrid(Grid grid)
        {
            try
            {
                foreach (var item in grid.Children)
                {
                    if (item is Grid)
                        RemoveAllItemsFromGrid(item as Grid);
                }

                grid.Children.Clear();
                grid.RowDefinitions.Clear();
                grid.ColumnDefinitions.Clear();
            }
            catch (System.Exception exp)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("CanvasViewHelper: Failed to remove items from grid due to {0}", exp), TraceEventType.Error));
            }
        }

        /// <summary>
        /// The type of the first child decides the path for all children: if it is a column, the
        /// column builder is used, which keeps only IColumnLayoutItem children; otherwise the row
        /// builder keeps only IRowLayoutItem children. An item with no children and no cell adds
        /// nothing.
        /// </summary>
        static void ProcessHeirarchyLayout(Grid parentGrid, ILayoutHeirarchyItem layout, Dictionary<int, string> sizeGroupNameSeriesNameMappingDictionary, int startingCellNumber)
        {
            try
            {
                Grid.SetIsSharedSizeScope(parentGrid, true);

                if (layout.LayoutItems.Count >= 1)
                {
                    if (layout.LayoutItems.First() is IColumnLayoutItem)
                        ProcessColumnLayoutItem(parentGrid, layout, sizeGroupNameSeriesNameMappingDictionary, startingCellNumber);
                    else
                        ProcessRowEnumerableItem(parentGrid, layout, sizeGroupNameSeriesNameMappingDictionary);
                }
                else if (layout.Cell != null)
                {
                    // A leaf item has no row or column set, so the cell lands in cell (0,0), and
                    // the cell's gutter becomes the margin of the whole parent grid.
                    UIElement newCell = CreateNewCell(layout.Cell);
                    Thickness margins = new Thickness(layout.Cell.Gutter, 0, layout.Cell.Gutter, 0);
                    parentGrid.Children.Add(newCell);
                    parentGrid.Margin = margins;
                }

            }
            catch (Exception exp)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("CanvasViewHelper: Failed to process Heirarchy Layout due to {0}", exp), TraceEventType.Error));
            }
        }

        /// <summary>
        /// Adds one Auto-height row per row item, in list order; the row index comes from the
        /// item's position in the filtered list.
        /// </summary>
        static void ProcessRowEnumerableItem(Grid parentGrid, ILayoutHeirarchyItem layout, Dictionary<int, string> sizeGroupNameSeriesNameMappingDictionary)
        {

            try
            {
                List<IRowLayoutItem> rowCollection = layout.LayoutItems.OfType<IRowLayoutItem>().ToList();
                foreach (IRowLayoutItem row in rowCollection)
                {
                    parentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto, });

                    // A leaf row puts its cell straight into the parent; each such row overwrites
                    // the parent's margin, so the last leaf row's gutter is the one kept.
                    if (row.LayoutItems.Count == 0 && row.Cell != null)
                    {
                        UIElement newCell = CreateNewCell(row.Cell);
                        Thickness margins = new Thickness(row.Cell.Gutter, 0, row.Cell.Gutter, 0);
                        Grid.SetRow(newCell, rowCollection.IndexOf(row));
                        parentGrid.Children.Add(newCell);
                        parentGrid.Margin = margins;
                    }
                    else
                    {
                        Grid grid = new Grid();
                        Grid.SetIsSharedSizeScope(grid, true);

                        grid.HorizontalAlignment = parentlayoutRule.IsLayoutCentered ? HorizontalAlignment.Center : HorizontalAlignment.Left;

                        // A row with a single child passes that child down, so a row wrapping one
                        // column set is laid out by the column builder inside the nested grid.
                        ILayoutHeirarchyItem subLayout = row.LayoutItems.Count == 1 ? row.LayoutItems.First() : row;
                        // Nested rows restart column numbering at 0 in their own grid.
                        ProcessHeirarchyLayout(grid, subLayout, sizeGroupNameSeriesNameMappingDictionary, 0);
                        Grid.SetRow(grid, rowCollection.IndexOf(row));
                        // This sets HorizontalAlignment again, after the assignment made above.
                        SetGridPosition(grid, subLayout);
                        parentGrid.Children.Add(grid);
                    }
                }
            }
            catch (System.Exception exp)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("CanvasViewHelper: Failed to process Row items due to {0}", exp), TraceEventType.Error));
            }
        }

        /// <summary>
        /// In stretch mode the columns go into the parent grid itself with fixed pixel widths of
        /// ColumnWidthSpan; otherwise they go into a new Auto-width grid that sits in a new first
        /// column of the parent, aligned to the top.
        /// </summary>
        static void ProcessColumnLayoutItem(Grid parentGrid, ILayoutHeirarchyItem layout, Dictionary<int, string> sizeGroupNameSeriesNameMappingDictionary, int startingCellNumber)
        {
            List<IColumnLayoutItem> colBindingList = null;
            try
            {
                colBindingList = layout.LayoutItems.OfType<IColumnLayoutItem>().ToList();


                Grid grid;

                if (parentlayoutRule.CanLayoutStretch)
                {
                    grid = parentGrid;
                }
                else
                    grid = new Grid();

                if (!parentlayoutRule.CanLayoutStretch && colBindingList.Count > 0)
                {
                    parentGrid.ColumnDefinitions.Add(new ColumnDefinition());

                    grid.HorizontalAlignment = parentlayoutRule.IsLayoutCentered ? HorizontalAlignment.Center : HorizontalAlignment.Left;
                    grid.VerticalAlignment = VerticalAlignment.Top;
                    Grid.SetColumn(grid, 0);

                    parentGrid.Children.Add(grid);
                }

                string keyName = "";
                // The group key is the sum of the spans, e.g. spans 2, 1 and 1 give 4 and the name
                // "SizeGroup4"; any other column set in this rebuild whose spans also add to 4
                // gets the same name.
                int sumSizeGroup = colBindingList.Aggregate(0, (sum, column) => sum + column.XSpanCount);
                if (!sizeGroupNameSeriesNameMappingDictionary.TryGetValue(sumSizeGroup, out keyName))
                {
                    sizeGroupNameSeriesNameMappingDictionary.Add(sumSizeGroup, "SizeGroup" + sumSizeGroup.ToString());
                    // This re-reads the name just added, so keyName holds it for the loop below.
                    sizeGroupNameSeriesNameMappingDictionary.TryGetValue(sumSizeGroup, out keyName);
                }

                foreach (IColumnLayoutItem col in colBindingList)
                {
                    GridLength columnWidth;

                    if (parentlayoutRule.CanLayoutStretch)
                        columnWidth = new GridLength(parentlayoutRule.ColumnWidthSpan);
                    else
                        columnWidth = new GridLength(0, GridUnitType.Auto);

                    // Each column item adds one column definition per unit of span, all with the
                    // same width and shared size group.
                    for (int columnIndex = 0; columnIndex < col.XSpanCount; columnIndex++)
                    {
                        ColumnDefinition column = new ColumnDefinition
                        {
                            Width = columnWidth,
                        };

                        if (keyName != null && !keyName.IsNullOrEmpty())
                        {
                            column.SharedSizeGroup = keyName;
                        }

                        grid.ColumnDefinitions.Add(column);
                    }

                    // A leaf column puts its cell at the running column offset and spans it over
                    // its own columns, e.g. spans 2 then 1 from offset 0 give column 0 span 2,
                    // then column 2 span 1.
                    if (col.LayoutItems.Count == 0 && col.Cell != null)
                    {
                        UIElement cell = CreateNewCell(col.Cell);
                        Thickness margins = new Thickness(col.Cell.Gutter, 0, col.Cell.Gutter, 0);
                        Grid.SetColumn(cell, startingCellNumber);
                        Grid.SetColumnSpan(cell, (int)col.XSpanCount);
                        grid.Children.Add(cell);
                        // Every leaf column overwrites the grid's margin, so the last leaf's
                        // gutter is the one kept.
                        grid.Margin = margins;
                        startingCellNumber = startingCellNumber + (int)col.XSpanCount;
                    }
                    else
                    {
                        Grid gridBinding = new Grid();

                        ILayoutHeirarchyItem subLayout = col.LayoutItems.Count == 1 ? col.LayoutItems.First() : col;
                        // The nested call receives the current running offset, and the nested
                        // column builder uses it as its first column index.
                        ProcessHeirarchyLayout(gridBinding, subLayout, sizeGroupNameSeriesNameMappingDictionary, startingCellNumber);

                        startingCellNumber = startingCellNumber + (int)col.XSpanCount;
                        // A nested grid is placed by the item's own ColumnNumber, not by the
                        // running offset used for leaf cells.
                        Grid.SetColumn(gridBinding, (int)col.ColumnNumber);
                        // This sets the span on the grid that holds the columns, which in stretch
                        // mode is the parent grid itself.
                        Grid.SetColumnSpan(grid, (int)col.XSpanCount);
                        Grid.SetColumnSpan(gridBinding, (int)col.XSpanCount);
                        grid.Children.Add(gridBinding);
                    }
                }
            }
            catch (Exception exp)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("CanvasViewHelper: Failed to process Column items due to {0}", exp), TraceEventType.Error));
            }
        }

        /// <summary>
        /// Wraps one cell view model in a CyvovanFormatCellView whose DataContext is bound to that
        /// view model; the cell's own Margin becomes the view's side margins, separate from the
        /// Gutter that callers apply to the containing grid.
        /// </summary>
        static UIElement CreateNewCell(ICellViewModel cellObject)
        {
            UIElement cellviewMain = null;

            try
            {

                var gutter = new Thickness(cellObject.Margin, 0, cellObject.Margin, 0);

                var bind = new Binding { Source = cellObject };

                var cellView = new CyvovanFormatCellView
                {
                    Margin = gutter
                };

                cellView.SetBinding(CyvovanFormatCellView.DataContextProperty, bind);

                // Cells that hold a tab control, and all cells in stretch mode, keep the view's
                // default alignment so they can fill their slot.
                if (!parentlayoutRule.CanLayoutStretch && !cellObject.FieldItemsList.Any(item => item is ITabControlViewModel))
                {
                    cellView.HorizontalAlignment = parentlayoutRule.IsLayoutCentered ? HorizontalAlignment.Center : HorizontalAlignment.Left;
                }

                cellviewMain = cellView;
            }
            catch (Exception exp)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("CanvasViewHelper: Failed to create new cell due to {0}", exp), TraceEventType.Error));
                // The exception is rethrown after logging, so the calling builder's catch logs it
                // again and stops building the rest of that level.
                throw;
            }

            return cellviewMain;
        }

        #endregion
    }
}
