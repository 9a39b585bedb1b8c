/*
 * Hosts the UID rendering user control. It loads its XAML layout, registers the SciChart runtime
 * license each time an instance is constructed, and exposes an ILogger through a dependency
 * property that can be set with the instance Logger property or the static SetLogger helper.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Velledex.DeviceUI.UidRenderer.View.Converters;
using ActiproSoftware.Windows.Controls.Gauge;
using System.CodeDom;

namespace Velledex.DeviceUI.UidRenderer.View
{
    public partial class UIDControl : UserControl
    {
        public static readonly DependencyProperty LoggerProperty = DependencyProperty.Register("Logger", typeof(ILogger), typeof(UIDControl), new PropertyMetadata(new PropertyChangedCallback(OnLoggerChanged)));

        private const string SCI_CHART_LICENSE_KEY = "YOUR-SCICHART-LICENSE-KEY";

        public UIDControl()
        {
            InitializeComponent();
            SciChart.Charting.Visuals.SciChartSurface.SetRuntimeLicenseKey(SCI_CHART_LICENSE_KEY);
        }

        /// <summary>
        /// Lets callers or markup assign the logger through any DependencyObject reference without
        /// a typed UIDControl.
        /// </summary>
        public static void SetLogger(DependencyObject d, ILogger s)
        {
            d.SetValue(LoggerProperty, s);
        }

        private static void OnLoggerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            _ = e.NewValue;
        }

        public ILogger Logger
        {
            // Reads through the dependency property system, so values set via SetLogger, bindings
            // or styles show up here.
            get { return (ILogger)GetValue(LoggerProperty); }
            set { SetValue(LoggerProperty, value); }
        }

        private void UIDControl_OnUnloaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
