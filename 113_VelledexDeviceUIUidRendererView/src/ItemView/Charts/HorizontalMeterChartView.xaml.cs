using ActiproSoftware.Windows.Controls.Gauge;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.Helpers;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Charts
{
    /// <summary>
    /// Interaction logic for HorizontalMeterChartView.xaml
    /// </summary>
    public partial class HorizontalMeterChartView
    {
        public HorizontalMeterChartView()
        {
            InitializeComponent();
        }
        private void PointerBase_OnValueChanged(object sender, ActiproSoftware.Windows.DoublePropertyChangedRoutedEventArgs e)
        {
            if (sender is LinearPointerBar pb)
            {
                var gb = VisualTree.FindVisualParent<GroupBox>(pb);
                // The sources come from the grid that encloses the pointer's nearest grid. A data
                // context of any other type gives null and skips the notification.
                var sourcevm = VisualTree.FindVisualParent<System.Windows.Controls.Grid>(VisualTree.FindVisualParent<System.Windows.Controls.Grid>(pb)).DataContext as ObservableCollection<ISourceViewModel>;
                if (gb?.DataContext is IChartViewModel c)
                {
                    // To identify the min and max from the given config. 
                    if (sourcevm != null && sourcevm.Count > 0 && sourcevm[0] != null && (ToDouble(sourcevm[0].VerticalAxis.MinimumValue.Data) * 0.8 > pb.Value || ToDouble(sourcevm[0].VerticalAxis.MaximumValue.Data) * 0.8 < pb.Value))
                    {
                        // With a minimum of 0 and a maximum of 100, the band is 0 to 80, so a
                        // value of 85 or -1 triggers this call. With a minimum of -100, the lower
                        // edge becomes -80.
                        c.MinMaxValueUpdateNotify(null);
                    }
                }
            }
        }
        private double ToDouble(object val)
        { 
            // IsNotANumber returns null for types it does not recognise, such as strings or ints,
            // and those still go on to parsing. Only NaN floats and doubles are rejected here.
            if (val != DependencyProperty.UnsetValue && val != null && IsNotANumber(val) != true)
            {
                double value = 0.0;
                // If parsing fails, TryParse leaves value at 0, so unparsable text also yields 0.
                double.TryParse(val.ToString(), out value);
                return value;
            }
            return 0.0;
        }
        /// <summary>
        /// Returns true or false only for float, double and long, and null for every other type.
        /// </summary>
        private bool? IsNotANumber(object val)
        {
            if (val is float)
            {
                return float.IsNaN((float)val);
            }
            if (val is double)
            {
                return double.IsNaN((double)val);
            }
            if (val is long)
            {
                return false;
            }
            return null;
        }
    }
}
