/*
 * Code-behind for the gauge meter view, which checks each needle value change against the first
 * source's vertical axis limits. The handler walks up the visual tree to find a Canvas holding the
 * chart view model and a grid holding the source view models. GetLimitindex turns the raw limit
 * data into a number, using IsNan to reject NaN values. The chart view model's min/max callback is
 * then told whether the needle lies inside the scaled limits.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Gauge;
using ActiproSoftware.Windows.Controls.Gauge.Primitives;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.Helpers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Charts
{
    /// <summary>
    /// Interaction logic for GaugeMeterChartView.xaml
    /// </summary>
    public partial class GaugeMeterChartView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GaugeMeterChartView"/> class.
        /// </summary>
        public GaugeMeterChartView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// gauges the pointer view OnValueChanged
        /// This function needs to be called whenever pointer value is changes.
        /// </summary>
        private void GaugePointerView_OnValueChanged(object sender, DoublePropertyChangedRoutedEventArgs e)
        {
            if (sender is CircularPointerNeedle pointer)
            {
                var canvas = VisualTree.FindVisualParent<Canvas>(pointer);
                // The source list is the data context of the Grid above the nearest Grid ancestor;
                // if that context is another type, the cast yields null and nothing happens.
                var limitslist =
                        (VisualTree.FindVisualParent<System.Windows.Controls.Grid>(VisualTree.FindVisualParent<System.Windows.Controls.Grid>(pointer)).DataContext as
                             ObservableCollection<ISourceViewModel>);
                if (limitslist != null && canvas != null)
                {
                    // Limits are scaled by 0.7: a minimum of 100 and a maximum of 200 give a band
                    // of 70 to 140, so a needle at 150 sends null and a needle at 100 sends
                    // "Limits".
                    if (limitslist[0] != null && (GetLimitindex(limitslist[0].VerticalAxis.MinimumValue.Data) * 0.7 > pointer.Value
                        || GetLimitindex(limitslist[0].VerticalAxis.MaximumValue.Data) * 0.7 < pointer.Value))
                    {
                        if (canvas.DataContext is IChartViewModel vm)
                        {
                            ((IMinMaxChangeCallback)vm).MinMaxValueUpdateNotify(null);
                        }
                    }
                    else
                    {
                        ((IMinMaxChangeCallback)(canvas.DataContext as IChartViewModel)).MinMaxValueUpdateNotify("Limits");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the limitindex.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        private double GetLimitindex(object dataContext)
        {
            // Null, unset, NaN and unparsable data all become 0.
            if (dataContext != null && dataContext != DependencyProperty.UnsetValue)
            {
                if (IsNan(dataContext) != true)
                {
                    double returnValue;
                    return double.TryParse(dataContext.ToString(), out returnValue) ? returnValue : 0;
                }
            }

            return 0;
        }


        /// <summary>
        /// Returns true or false for double and float, false for long, and null for any other type,
        /// which GetLimitindex treats as not NaN and parses from its text.
        /// </summary>
        private bool? IsNan(object value)
        {
            switch (value)
            {
                case double b:
                    return double.IsNaN(b);
                case float a:
                    return float.IsNaN(a);
                case long _:
                    return false;
                default:
                    return null;
            }
        }
    }
}
