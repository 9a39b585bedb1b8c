namespace Velledex.DeviceUI.UidRenderer.View.Converters.Helpers
{
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.DeviceUI.UidRenderer.View.CommonView;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Helper to ads layout items to grid control
    /// </summary>
    public class GroupCanvasViewHelper
    {
        #region DataMembers
        /// <summary>
        /// Defines current layout rules within uid dump
        /// </summary>
        private static ILayoutRule layoutRules;

        /// <summary>
        ////layout heirarchy as dependency property
        /// </summary>
        public static DependencyProperty ContainerLayoutHeirarchyProperty = DependencyProperty.RegisterAttached(
            "ContainerLayoutHeirarchy",
            typeof(ILayoutHeirarchyItem),
            typeof(GroupCanvasViewHelper),
            new PropertyMetadata(OnContainerLayoutHeirarchyChanged));

        #endregion DataMembers

        #region Public Methods
        /// <summary>
        /// Sets layout item to <see cref="Grid"/> 
        /// </summary>
        /// <param name="dependencyObject">holds the reference to group box</param>
        /// <param name="items">holds the layout item for the group box</param>
        public static void SetContainerLayoutHeirarchy(DependencyObject dependencyObject, ILayoutHeirarchyItem items)
        {
            dependencyObject.SetValue(ContainerLayoutHeirarchyProperty, items);
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Entry point for processing the Uid layout heirarchy
        /// </summary>
        /// <param name="dependencyObject"><see cref="Grid"/></param>
        /// <param name="e"><see cref="ILayoutHeirarchyItem"/></param>
        private static void OnContainerLayoutHeirarchyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            Grid groupGrid = dependencyObject as Grid;
            IContainerLayoutHeirarchyItem groupItems = e.NewValue as IContainerLayoutHeirarchyItem;
            // Clearing the property (null new value) returns before any check, so the grid keeps
            // whatever it last rendered and no exception is thrown.
            if (e.NewValue is null)
            {
                return;
            }
            if (groupGrid == null)
            {
                throw new ArgumentNullException("dependencyObject", "Invalid Grid Control");
            }
            if (groupItems == null)
            {
                throw new ArgumentNullException("e", "Invalid Layout");
            }
            // Only a Grid named "GroupContainerGrid" is accepted. These checks sit outside the try
            // block, so their exceptions reach whoever set the property instead of being logged.
            if (!groupGrid.Name.Equals("GroupContainerGrid"))
            {
                throw new InvalidDataException("dependencyObject: Invalid Grid Control");
            }

            try
            {
                //When its a new groupbox reset the layout rules
                layoutRules = groupItems.LayoutRule;

                //Remove the items from grid Control
                RemoveGridItems(groupGrid);
                //Process the heirarchy of layout and create grids accordingly 
                if (((ILayoutHeirarchyItem)groupItems).LayoutItems.Count == 1)
                {
                    // A root with exactly one child is unwrapped, so that child's rows or columns
                    // go straight into the group grid without an extra nesting level.
                    CreateGridHeirarchy(groupGrid, ((ILayoutHeirarchyItem)groupItems).LayoutItems.First(), layoutRules, 0, groupGrid, groupItems);
                }
                else
                {
                    CreateGridHeirarchy(groupGrid, groupItems, layoutRules, 0, groupGrid, groupItems);
                }
                // The same item is passed as both arguments, so the "span smaller than container"
                // test can never hold and the master grid is always set to Stretch.
                SetHorizontalAlignmentOfMasterGrid(groupGrid, groupItems, groupItems);
            }
            catch (Exception ex)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("CanvasViewHelper: Failed to process changed in container layout due to {0}",
                   ex), System.Diagnostics.TraceEventType.Error));
            }
        }

        /// <summary>
        /// Sets the grid horizontal alignment according to the spanning
        /// </summary>
        /// <param name="containerGrid"><see cref="Grid"/></param>
        /// <param name="layoutHeirarchyItem"><see cref="ILayoutHeirarchyItem"/></param>
        /// <param name="containerLayoutItem"><see cref="ILayoutHeirarchyItem"/></param>
        private static void SetHorizontalAlignmentOfMasterGrid(Grid containerGrid, ILayoutHeirarchyItem layoutHeirarchyItem, ILayoutHeirarchyItem containerLayoutItem)
        {
            // Centering needs a span of at least 2 that is strictly below the container span. With
            // a container span of 4, a span of 2 or 3 gives Center, while 1 or 4 gives Stretch.
            if (layoutHeirarchyItem.XSpanCount > 1 && layoutHeirarchyItem.XSpanCount < containerLayoutItem.XSpanCount)
            {  //Items are spanned to smaller width than container
                containerGrid.HorizontalAlignment = HorizontalAlignment.Center;
            }
            else
            {
                containerGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            }
        }

        /// <summary>
        /// Remove the default items from the grid control
        /// </summary>
        /// <param name="gridControl"><see cref="Grid"/></param>
        private static void RemoveGridItems(Grid gridControl)
        {
            try
            {
                // Nested grids are emptied depth first. The enumeration finishes before Clear
                // runs, so the Children collection is not changed while it is being iterated.
                foreach (var item in gridControl.Children)
                {
                    if (item is Grid)
                    {
                        RemoveGridItems(item as Grid);
                    }
                }
                gridControl.Children.Clear();
                gridControl.RowDefinitions.Clear();
                gridControl.ColumnDefinitions.Clear();
            }
            catch (Exception ex)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("GroupCanvasViewHelper: Failed to remove items from grid due to {0}",
                  ex), System.Diagnostics.TraceEventType.Error));
            }
        }

        /// <summary>
        /// Processes the heirarchy of layout to which group box is bound to.
        /// </summary>
        /// <param name="groupGrid"><see cref="Grid"/>Grid reference in which the layout will be added</param>
        /// <param name="layoutHeirarchyItem"><see cref="ILayoutRule"/>layout item to process</param>
        /// <param name="layoutRule"><see cref="ILayoutRule"/>layout rule for current run</param>
        /// <param name="columnNumber">which column we need to bind the current item</param>
        /// <param name="containerGrid"><see cref="System.Windows.Controls.Grid"/>reference of the container to the span size</param>
        private static void CreateGridHeirarchy(Grid groupGrid, ILayoutHeirarchyItem layoutHeirarchyItem, ILayoutRule layoutRule, int columnNumber, Grid containerGrid, ILayoutHeirarchyItem containerLayoutItem)
        {
            try
            {
                // The branch is chosen only from the type of the first child. In the row path,
                // OfType keeps only row items, so children of other types are not rendered there.
                if (layoutHeirarchyItem.LayoutItems.Count >= 1)
                {
                    if (layoutHeirarchyItem.LayoutItems.First() is IColumnLayoutItem)
                    {
                        ProcessColumnItems(groupGrid, layoutHeirarchyItem, layoutRule, columnNumber, containerGrid, containerLayoutItem);
                    }
                    else
                    {
                        ProcessRowItems(groupGrid, layoutHeirarchyItem, layoutRule, containerGrid, containerLayoutItem);
                    }
                }
                else if (layoutHeirarchyItem.Cell != null)
                {
                    //Process the base cell item
                    //Return the element to bind to grid
                    UIElement cell = CreateCell(layoutHeirarchyItem.Cell, layoutRule);
                    //Processing of cell is done we can create a item in grid 
                    Thickness margin = new Thickness(0, 0, 0, 0);
                    // Under a group box the cell gets its own column definition; otherwise it goes
                    // into the grid's default single cell.
                    if (containerLayoutItem.IsParentGroupBox)
                    {
                        ColumnDefinition columnDefinition = new ColumnDefinition();
                        groupGrid.ColumnDefinitions.Add(columnDefinition);
                    }
                    groupGrid.Children.Add(cell);
                    groupGrid.Margin = margin;
                }
            }
            catch (Exception ex)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("CanvasViewHelper: Failed to process Heirarchy Layout due to {0}",
                   ex), System.Diagnostics.TraceEventType.Error));
            }
        }

        /// <summary>
        /// Processes the row item and attaches to grid control
        /// </summary>
        /// <param name="parentGrid"><see cref="Grid"/>Grid reference in which the layout will be added</param>
        /// <param name="layoutHeirarchyItem"><see cref="ILayoutHeirarchyItem"/>layout item to process</param>
        /// <param name="layoutRules"><see cref="ILayoutRule"/>layout rule for current run</param>
        /// <param name="containerGrid"><see cref="System.Windows.Controls.Grid"/>reference of the canvas to find the span size</param>
        private static void ProcessRowItems(Grid parentGrid, ILayoutHeirarchyItem layoutHeirarchyItem, ILayoutRule layoutRules, Grid containerGrid, ILayoutHeirarchyItem containerLayoutItem)
        {
            try
            {
                //Get all the row items first
                List<IRowLayoutItem> rows = layoutHeirarchyItem.LayoutItems.OfType<IRowLayoutItem>().ToList();
                foreach (IRowLayoutItem rowItem in rows)
                {
                    //New row definition
                    RowDefinition cellRow = new RowDefinition() { Height = GridLength.Auto };
                    // Each row item adds one Auto-height row, so every row is as tall as its
                    // content.
                    parentGrid.RowDefinitions.Add(cellRow);
                    //If the row holds only a cell
                    if (((ILayoutHeirarchyItem)rowItem).LayoutItems.Count == 0 && ((ILayoutHeirarchyItem)rowItem).Cell != null)
                    {
                        //Get the cell reference
                        UIElement cell = CreateCell(((ILayoutHeirarchyItem)rowItem).Cell, layoutRules);
                        //Processing of cell is done we can create a item in grid 
                        Thickness margin = new Thickness(0, 0, 0, 0);
                        // The row index comes from IndexOf, so the same row object appearing twice
                        // lands both times on its first index.
                        Grid.SetRow(cell, rows.IndexOf(rowItem));
                        parentGrid.Children.Add(cell);
                        parentGrid.Margin = margin;
                    }
                    else
                    {
                        //Its a grid so create a grid and add
                        Grid cellGrid = new Grid();
                        // The nested row grid follows the centering rule; otherwise it hugs the
                        // left edge.
                        cellGrid.HorizontalAlignment = layoutRules.IsLayoutCentered ? HorizontalAlignment.Center : HorizontalAlignment.Left;
                        //Get the layout item
                        ILayoutHeirarchyItem rowItemLayout = ((ILayoutHeirarchyItem)rowItem).LayoutItems.Count == 1 ?
                            ((ILayoutHeirarchyItem)rowItem).LayoutItems.First() :
                            (ILayoutHeirarchyItem)rowItem;
                        //Process further heirarchy levels
                        CreateGridHeirarchy(cellGrid, rowItemLayout, layoutRules, 0, containerGrid, containerLayoutItem);
                        Grid.SetRow(cellGrid, rows.IndexOf(rowItem));
                        // Alignment is compared against the container's span. A row narrower than
                        // the container (but spanning more than 1) is centered, otherwise
                        // stretched.
                        SetHorizontalAlignmentOfMasterGrid(cellGrid, rowItemLayout, containerLayoutItem);
                        // The child grid is added only after its hierarchy and row index are set.
                        parentGrid.Children.Add(cellGrid);
                    }
                }

            }
            catch (Exception ex)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("CanvasViewHelper: Failed to process Row items due to {0}",
                   ex), System.Diagnostics.TraceEventType.Error));
            }
        }

        /// <summary>
        /// Processes the columns items and attaches to grid control
        /// </summary>
        /// <param name="parentGrid"><see cref="Grid"/>Grid reference in which the layout will be added</param>
        /// <param name="layoutHeirarchyItem"><see cref="ILayoutHeirarchyItem"/>layout item to process</param>
        /// <param name="layoutRules"><see cref="ILayoutRule"/>layout rule for current run</param>
        /// <param name="columnNumber">column number in which its to be added</param>
        /// <param name="containerGrid"><see cref="System.Windows.Controls.Grid"/>reference of the canvas to find the span size</param>
        private static void ProcessColumnItems(Grid parentGrid, ILayoutHeirarchyItem layoutHeirarchyItem, ILayoutRule layoutRules, int columnNumber, Grid containerGrid, ILayoutHeirarchyItem containerLayoutItem)
        {
            try
            {
                //Get the list of columns
                List<IColumnLayoutItem> columns = layoutHeirarchyItem.LayoutItems.OfType<IColumnLayoutItem>().ToList();
                //Stretched layouts place the columns directly in the parent grid
                Grid columnGrid = layoutRules.CanLayoutStretch ? parentGrid : new Grid();
                if (!layoutRules.CanLayoutStretch && columns.Count > 0)
                {
                    //Create a column definition for the new column
                    ColumnDefinition columnDefinition = new ColumnDefinition();
                    parentGrid.ColumnDefinitions.Add(columnDefinition);
                    //Align the column grid according to the layout rule
                    columnGrid.HorizontalAlignment = layoutRules.IsLayoutCentered ? HorizontalAlignment.Center : HorizontalAlignment.Left;
                    columnGrid.VerticalAlignment = VerticalAlignment.Top;

                    // The new grid is always placed in column 0 of the parent, whatever
                    // columnNumber is.
                    Grid.SetColumn(columnGrid, 0);
                    parentGrid.Children.Add(columnGrid);
                }

                // Every column adds one column definition per unit of XSpanCount, so a column with
                // span 3 adds three definitions. A span of 0 adds none.
                foreach (IColumnLayoutItem column in columns)
                {
                    //Create a column definition for each column this column should span
                    for (int spanIndex = 0; spanIndex < column.XSpanCount; spanIndex++)
                    {
                        GridLength columnSpan;
                        // Several sibling columns share the container width. In a non-stretch
                        // layout the width is Auto regardless of the computed value.
                        if (columns.Count > 1)
                        {
                            double columnWidth;
                            //Stretched after meeting minimun requirement
                            if (containerGrid.ActualWidth >= (GroupCanvasViewHelper.layoutRules.MinimumColumnWidthSpan * containerLayoutItem.XSpanCount))
                            {
                                columnWidth = containerGrid.ActualWidth / containerLayoutItem.XSpanCount;
                            }
                            else
                            {
                                columnWidth = GroupCanvasViewHelper.layoutRules.MinimumColumnWidthSpan;
                            }
                            columnSpan = GroupCanvasViewHelper.layoutRules.CanLayoutStretch ? new GridLength(columnWidth) : new GridLength(0, GridUnitType.Auto);
                        }
                        else if (parentGrid.Equals(containerGrid) && containerLayoutItem.XSpanCount == 1)
                        {
                            //Auto adjust to the parent grid span
                            columnSpan = new GridLength(0, GridUnitType.Auto);
                        }
                        else
                        {
                            //Max we can extend to is the maximum span multiplier times of span for grid
                            columnSpan = GroupCanvasViewHelper.layoutRules.CanLayoutStretch ?
                                new GridLength(GroupCanvasViewHelper.layoutRules.MinimumCanvasColumnWidthSpan * GroupCanvasViewHelper.layoutRules.MaximumSpanMultiplier) :
                                new GridLength(0, GridUnitType.Auto);
                        }
                        ColumnDefinition spanDefinition = new ColumnDefinition() { Width = columnSpan };
                        columnGrid.ColumnDefinitions.Add(spanDefinition);
                    }

                    // The code recurses when the column has children or no cell. A column with
                    // neither still gets an empty nested grid.
                    if (column.LayoutItems.Count != 0 || column.Cell == null)
                    {
                        Grid layoutTempGrid = new Grid();
                        // A single child is unwrapped, as in the row path.
                        ILayoutHeirarchyItem columnItemLayout = column.LayoutItems.Count == 1 ? column.LayoutItems[0] : (ILayoutHeirarchyItem)column;
                        //Process the heirarchy
                        CreateGridHeirarchy(layoutTempGrid, columnItemLayout, layoutRules, columnNumber, containerGrid, containerLayoutItem);
                        // columnNumber advances by the span so the next cell in this level starts
                        // after this column.
                        columnNumber += column.XSpanCount;
                        // Nested grids are placed by the column's own ColumnNumber, while cells
                        // (at 331) are placed by the running columnNumber.
                        Grid.SetColumn(layoutTempGrid, (int)column.ColumnNumber);
                        // In a stretched layout columnGrid is the parent grid, so this span is set
                        // on the parent itself.
                        Grid.SetColumnSpan(columnGrid, (int)column.XSpanCount);
                        Grid.SetColumnSpan(layoutTempGrid, (int)column.XSpanCount);
                        columnGrid.Children.Add(layoutTempGrid);
                    }
                    else
                    {
                        //Processing of cell is done we can create a item in grid 
                        UIElement cell = CreateCell(column.Cell, layoutRules);
                        Thickness margin = new Thickness(0, 0, 0, 0);
                        // The running columnNumber is used here, so cells follow one another left
                        // to right by their spans.
                        Grid.SetColumn(cell, columnNumber);
                        Grid.SetColumnSpan(cell, (int)column.XSpanCount);
                        columnGrid.Children.Add(cell);
                        columnGrid.Margin = margin;
                        columnNumber += column.XSpanCount;
                    }
                }
            }
            catch (Exception ex)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("CanvasViewHelper: Failed to process Column items due to {0}",
                  ex), System.Diagnostics.TraceEventType.Error));
            }
        }

        /// <summary>
        /// Creates a new cell view 
        /// </summary>
        /// <param name="cellViewModel"><see cref="ICellViewModel"/>cell view model to bind to cell view</param>
        /// <param name="layoutRule"><see cref="ILayoutRule"/>layout view model to set the horizontal alignment of cell</param>
        /// <returns>Returns a new cell view</returns>
        private static UIElement CreateCell(ICellViewModel cellViewModel, ILayoutRule layoutRule)
        {
            UIElement cellView;
            try
            {
                Thickness cellMargin = new Thickness(0, 0, 0, 0);
                Binding cellBinding = new Binding()
                {
                    Source = cellViewModel
                };
                cellView = new CyvovanFormatCellView() { Margin = cellMargin };
                ((CyvovanFormatCellView)cellView).SetBinding(FrameworkElement.DataContextProperty, cellBinding);
                // Cells containing a tab control keep the default stretch alignment. Other cells
                // are centered or left aligned only when the layout cannot stretch.
                if (!layoutRule.CanLayoutStretch && !cellViewModel.FieldItemsList.Any(item => item is ITabControlViewModel))
                {
                    ((CyvovanFormatCellView)cellView).HorizontalAlignment = layoutRule.IsLayoutCentered ? HorizontalAlignment.Center : HorizontalAlignment.Left;
                }
            }
            catch (Exception ex)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("CanvasViewHelper: Failed to create new cell due to {0}",
                 ex), System.Diagnostics.TraceEventType.Error));
                // The error is rethrown after logging. The calling method's catch then logs it
                // again and skips the remaining items at that level.
                throw; 
            }
            return cellView;
        } 
        #endregion Private Methods
    }
}
