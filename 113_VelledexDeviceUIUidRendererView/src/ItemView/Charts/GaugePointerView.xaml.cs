/*
 * Each time this pointer's value changes, the handler climbs the visual tree to the enclosing
 * CircularGauge. If the gauge's data context is a chart view model, it calls
 * MinMaxValueUpdateNotify on that model's source list and passes the chart model in.
 */
using ActiproSoftware.Windows.Controls.Gauge;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.Helpers;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Charts
{
    /// <summary>
    /// Interaction logic for GaugePointerView.xaml
    /// </summary>
    public partial class GaugePointerView
    {
        public GaugePointerView()
        {

            InitializeComponent();
        }

        private void GaugePointerView_OnValueChanged(object sender, ActiproSoftware.Windows.DoublePropertyChangedRoutedEventArgs e)
        {
            if (sender is GaugePointerView gp)
            {
                var gauge = VisualTree.FindVisualParent<CircularGauge>(gp);
                if (gauge?.DataContext is IChartViewModel c)
                {
                    // A null or empty source list skips the notification.
                    if (c.SourceList != null && c.SourceList.Any())
                    {
                        c.SourceList.MinMaxValueUpdateNotify(c);
                    }
                }
            }
        }
    }

}
