/*
 * A linear gauge scale whose code-behind asks the hosting meter chart's view model to recompute
 * its range. The sourcelistchange handler has a property-changed signature. It climbs to the
 * nearest UserControl ancestor and treats that control's DataContext as a MeterChartViewModel. It
 * calls MinMaxValueUpdateNotify only when the chart has at least one source. Any exception raised
 * along the way is logged and not rethrown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using ActiproSoftware.Windows.Controls.Gauge;


using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.View.Helpers;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Charts
{
    public partial class BarScaleView : LinearScale
    {
        /// <summary>
        /// C'tor
        /// </summary>
        public BarScaleView()
        {
            this.InitializeComponent();
        }


        /// <summary>
        /// Asks the meter chart view model of the hosting control to update its minimum and maximum values
        /// when the data context changes and the chart has sources.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void sourcelistchange(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender != null)
            {
                try
                {

                    // This is a hard cast, so a DataContext of any other type throws
                    // InvalidCastException, which the catch block logs. A null DataContext passes
                    // the cast and is stopped by the null check below.
                    MeterChartViewModel meterChartViewModel = (MeterChartViewModel)this.FindAncestor<UserControl>().DataContext;

                    if (meterChartViewModel != null)
                    {
                        IChartViewModel _chartViewModel = meterChartViewModel as IChartViewModel;

                        // A null or empty source list gives no values to take a range from, so no
                        // update is requested.
                        if (((_chartViewModel.SourceList) != null) && (_chartViewModel.SourceList.Any()))
                        {
                            meterChartViewModel.MinMaxValueUpdateNotify();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged through the shared service locator's logger at Error
                    // severity so that nothing propagates out of the event handler.
                    UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(
                        string.Format("BarScaleView error on sourcelist change {0}", ex),
                        System.Diagnostics.TraceEventType.Error));
                }
            }
        }

    }
}
