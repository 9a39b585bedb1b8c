/*
 * Code-behind for a vertical meter chart that reacts when a gauge pointer bar's value changes. The
 * handler walks up the visual tree to the enclosing group box and to a grid holding the source
 * view models. It reads the first source's vertical axis limits and, when the bar value goes past
 * 80% of either limit, asks the group box's chart view model to recompute its minimum and maximum.
 * Two axis subclasses only load their XAML content.
 */
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;

using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Utility.Mouse;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Data.Model;
using SciChart.Data.Numerics;
using SciChart.Charting.Visuals.Axes.LogarithmicAxis;
using SciChart.Charting.Visuals.RenderableSeries;

using ActiproSoftware.Windows.Controls.Gauge.Primitives;
using Velledex.DeviceUI.UidRenderer.View.Helpers;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Charts
{
    /// <summary>
    /// Interaction logic for VerticalMeterChartView.xaml
    /// </summary>
    public partial class VerticalMeterChartView : UserControl
    {
        public VerticalMeterChartView()
        {
            this.InitializeComponent();
        }

        private void PointerBase_OnValueChanged(object sender, ActiproSoftware.Windows.DoublePropertyChangedRoutedEventArgs e)
        {
            var bar = sender as ActiproSoftware.Windows.Controls.Gauge.LinearPointerBar;
            if (bar != null)
            {
                GroupBox groupBox = VisualTree.FindVisualParent<GroupBox>(bar);
                // The source collection comes from the grid that encloses the bar's nearest grid,
                // not from the nearest grid itself.
                System.Windows.Controls.Grid grid = VisualTree.FindVisualParent<System.Windows.Controls.Grid>(VisualTree.FindVisualParent<System.Windows.Controls.Grid>(bar));
                ObservableCollection<ISourceViewModel> source = grid.DataContext as ObservableCollection<ISourceViewModel>;
                if (source != null)
                {
                    if (groupBox != null)
                    {
                        // With limits 0 and 100 the thresholds are 0 and 80, so a value of 85 or
                        // -1 triggers the update and 50 does not.
                        if (source.Count > 0 && source[0] != null
                            && (ToDouble(source[0].VerticalAxis.MinimumValue.Data) * 0.8 > bar.Value
                            || ToDouble(source[0].VerticalAxis.MaximumValue.Data) * 0.8 < bar.Value))
                        {
                            Common.Interfaces.IChartViewModel model = groupBox.DataContext as Common.Interfaces.IChartViewModel;
                            // The model is cast to the callback interface and notified with a null
                            // argument.
                            if (model != null)
                                ((IMinMaxChangeCallback)model).MinMaxValueUpdateNotify(null);
                        }
                    }
                }
            }
        }

        private double ToDouble(object value)
        {
            // A string such as "5" makes IsNaN return null, and null is not equal to false, so it
            // yields 0.0.
            if (value != null && value != DependencyProperty.UnsetValue && IsNaN(value) == false)
            {
                double result;
                // A failed parse leaves result at 0.0.
                double.TryParse(value.ToString(), out result);
                return result;
            }
            return 0.0;
        }

        private bool? IsNaN(object value)
        {
            // true if NaN
            // false if actual number
            // null if not a number
            if (value is float)
                return float.IsNaN((float)value);
            if (value is double)
                return double.IsNaN((double)value);
            // Other types, including short and string, fall through to null.
            if (value is long || value is int || value is decimal)
                return false;
            return null;
        }
    }

    public partial class YAxisLogarithmicView : LogarithmicNumericAxis
    {
        /// <summary>
        /// Constructor only loads the XAML-defined content for this axis.
        /// </summary>
        public YAxisLogarithmicView()
        {
            this.InitializeComponent();
        }
    }

    public partial class YAxisView : NumericAxis
    {
        public YAxisView()
        {
            this.InitializeComponent();
        }
    }
}
