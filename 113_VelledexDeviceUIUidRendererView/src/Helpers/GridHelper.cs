/*
 * Builds a DataGrid's columns at run time from the vector list of the grid's IGridViewModel data
 * context, triggered when the attached VectorList property is set. In non-horizontal orientation
 * each vector becomes one column headed by its Heading; in horizontal orientation there is one
 * column per value position, and vector headings go on the row headers. Every cell is a
 * ContentControl bound to Value[index] of its row item, with its template chosen by the grid's
 * "ItemsTemplateSelector" resource. Grids with at most three columns are then sized to share the
 * width equally.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    using Interfaces;

    /// <summary>
    /// Defines the <see cref="GridHelper" />.
    /// </summary>
    public class GridHelper
    {
        /// <summary>
        /// Defines the VectorListProperty.
        /// </summary>
        public static DependencyProperty VectorListProperty =
            DependencyProperty.RegisterAttached(
                "VectorList",
                typeof(object),
                typeof(GridHelper),
                new PropertyMetadata(OnVectorListChanged));

        /// <summary>
        /// The SetVectorList.
        /// </summary>
        /// <param name="d">The d<see cref="DependencyObject"/>.</param>
        /// <param name="m">The m<see cref="ObservableCollection{ItemViewModel}"/>.</param>
        public static void SetVectorList(DependencyObject d, ObservableCollection<ItemViewModel> m)
        {
            // Setting a value to a new one runs OnVectorListChanged, which rebuilds the columns.
            d.SetValue(VectorListProperty, m);
        }

        /// <summary>
        /// The OnVectorListChanged.
        /// </summary>
        /// <param name="sender">The sender<see cref="DependencyObject"/>.</param>
        /// <param name="e">The e<see cref="DependencyPropertyChangedEventArgs"/>.</param>
        private static void OnVectorListChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var gridDatagrid = sender as DataGrid;
            // The list is read from the view model in the DataContext, not from e.NewValue, so the
            // set value only acts as a trigger; a sender that is not a DataGrid, or that has no
            // such context or list, is left unchanged.
            var dataGridViewModel = gridDatagrid?.DataContext as IGridViewModel;
            var vectorList = dataGridViewModel?.VectorList;
            if (vectorList == null)
            {
                return;
            }

            if (gridDatagrid.Columns.Count > 0)
            {
                // Old columns are removed so a rebuild does not add to the previous set.
                gridDatagrid.Columns.Clear();
            }

            if (dataGridViewModel.Orientation != OrientationEnum.Horizontal)
            {
                // Column i shows Value[i] of each row item; with three vectors this gives three
                // columns headed by their Heading values.
                for (var i = 0; i < vectorList?.Count; i++)
                {
                    var column = new DataGridTemplateColumn
                    {
                        Header = vectorList[i].Heading,
                        CellTemplate = CreateCellTemplate(gridDatagrid, i),
                    };
                    gridDatagrid?.Columns.Add(column);
                }
            }
            else
            {
                foreach (var val in vectorList)
                {
                    for (var j = 0; j < val.ValueList.Count; j++)
                    {
                        // A column index already created by an earlier vector is skipped, so the
                        // column count ends at the longest ValueList: lists of length 2 and 4 give
                        // Column 0 and 1 from the first, then Column 2 and 3 from the second.
                        if (gridDatagrid.Columns.Count - 1 >= j)
                        {
                            continue;
                        }

                        var column = new DataGridTemplateColumn { Header = "Column " + j, CellTemplate = CreateCellTemplate(gridDatagrid, j) };
                        gridDatagrid.Columns.Add(column);
                    }
                }

                // In this layout the rows carry the vector headings, set as each row loads.
                gridDatagrid.LoadingRow += GridDataGrid_LoadingRow;
            }

            FixGridColumn(sender);
        }

        /// <summary>
        /// The Create Cell Template.
        /// </summary>
        /// <param name="gridView">The gridView<see cref="DataGrid"/>.</param>
        /// <param name="index">The index<see cref="int"/>.</param>
        /// <returns>The <see cref="DataTemplate"/>.</returns>
        private static DataTemplate CreateCellTemplate(DataGrid gridView, int index)
        {
            var dt = new DataTemplate();
            try
            {
                // If the resource key is not found, the binding source is null and the cell gets
                // no selector.
                var binding = new Binding
                {
                    Source = gridView.TryFindResource("ItemsTemplateSelector") as DataTemplateSelector,
                };

                // The path is relative to the row's item, so the column index picks an entry from
                // that item's Value.
                var bindingCellContent = new Binding
                {
                    Path = new PropertyPath(CreateValueCellPath(index)),
                };

                var factory = new FrameworkElementFactory(typeof(ContentControl));

                factory.SetBinding(ContentControl.ContentProperty, bindingCellContent);

                factory.SetBinding(ContentControl.ContentTemplateSelectorProperty, binding);

                // If any step above throws, the returned template has no visual tree.
                dt.VisualTree = factory;
            }
            catch (Exception)
            {
                // ignored
            }

            return dt;
        }

        /// <summary>
        /// Create Value Cell path.
        /// </summary>
        /// <param name="index">The index<see cref="int"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private static string CreateValueCellPath(int index)
        {
            // Invariant formatting keeps the index as plain digits, e.g. 2 gives "Value[2]".
            return $"Value[{index.ToString(CultureInfo.InvariantCulture)}]";
        }

        /// <summary>
        /// The GridDataGrid_LoadingRow.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="DataGridRowEventArgs"/>.</param>
        private static void GridDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                var dataGrid = sender as DataGrid;
                var dataGridViewModel = dataGrid?.DataContext as IGridViewModel;
                if (dataGridViewModel == null)
                {
                    return;
                }

                // Headers are set only when the view model asks for them; a failed cast falls to
                // the catch below.
                if (!(bool)dataGridViewModel.IsHeadingVisible)
                {
                    return;
                }

                var i = e.Row.GetIndex();
                // Row i takes the heading of vector i; rows beyond the vector count get no header.
                if (i < dataGridViewModel.VectorList.Count)
                {
                    var rowHeaderBinding = new Binding
                    {
                        Source = dataGridViewModel.VectorList[i].Heading,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    };
                    e.Row.SetBinding(DataGridRow.HeaderProperty, rowHeaderBinding);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// The FixGridColumn sizes.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        private static void FixGridColumn(object sender)
        {
            try
            {
                var dataGrid = sender as DataGrid;
                // Grids with more than three columns keep their default widths.
                if (dataGrid == null || dataGrid == DependencyProperty.UnsetValue || dataGrid.Columns.Count > 3)
                {
                    return;
                }

                foreach (var column in dataGrid.Columns)
                {
                    // Equal star widths split the space evenly, e.g. two columns get half each.
                    column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
