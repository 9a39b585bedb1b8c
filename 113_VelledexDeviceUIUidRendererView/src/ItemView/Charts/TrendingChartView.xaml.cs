/*
 * Code-behind for a trending chart control that stores the starting time window and per-series
 * value ranges from its view model and puts the chart back to them. The Loaded handler sets
 * ChartVM, the X-axis ranges and limits, and fills the parallel Y minimum and maximum lists. A
 * double-click restores the X range, fills the Y lists if they are still empty, applies them to
 * each Y axis and asks the view model to refresh. A mouse wheel snaps back any Y axis zoomed out
 * past ±50000. Both mouse handlers do nothing until Loaded has set ChartVM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using SciChart.Charting.Model;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Charts;

/// <summary>
/// Interaction logic for TrendingChartView.xaml
/// </summary>
public partial class TrendingChartView : UserControl
{
    private DateTime _currentMax = new DateTime();
    private DateTime _currentMin = new DateTime();
    /// <summary>
    /// Lower bound of the X-axis range limit; stays the default DateTime when the view model has no
    /// horizontal axis.
    /// </summary>
    private DateTime _firstMinimumTime = new DateTime();
    /// <summary>
    /// Parallel to _currentYMin, one entry per source, matched by position to TrendingCharts.YAxes.
    /// </summary>
    private List<double> _currentYMax = new();
    private List<double> _currentYMin = new();

    private TrendingChartViewModel ChartVM { get; set; }

    public TrendingChartView()
    {
        InitializeComponent();
    }

    private void TrendingChartView_Loaded(object sender, RoutedEventArgs e)
    {
        if (TrendingCharts.DataContext == null)
        {
            return;
        }

        ChartVM = TrendingCharts.DataContext as TrendingChartViewModel;
        if (ChartVM is null)
        {
            return;
        }

        if (ChartVM.HorizontalAxis != null)
        {
            // The window is read from the view model's horizontal axis, and its first minimum is
            // kept as the earliest time the user can pan to.
            _firstMinimumTime = Convert.ToDateTime(ChartVM.HorizontalAxis.Min);
            _currentMin = Convert.ToDateTime(ChartVM.HorizontalAxis.Min);
            _currentMax = Convert.ToDateTime(ChartVM.HorizontalAxis.Max);
        }
        else
        {
            // Without a horizontal axis the window starts now and spans Length milliseconds, so a
            // Length of 60000 gives a one-minute window.
            var now = DateTime.Now;
            _currentMin = now;
            _currentMax = now.AddMilliseconds(ChartVM.Length);
        }

        XAxis.VisibleRange = new DateRange(this._currentMin, this._currentMax);
        XAxisSweep.VisibleRange = new DateRange(_currentMin, _currentMax);
        // Panning is allowed back to the first minimum and up to 12 hours beyond the current
        // maximum.
        XAxis.VisibleRangeLimit = new DateRange(this._firstMinimumTime, this._currentMax.AddHours(12));
        XAxisSweep.VisibleRangeLimit = new DateRange(this._firstMinimumTime, this._currentMax.AddHours(12));

        var axis = ChartVM.SourceList?.Select(source => source.VerticalAxis).ToList();
        if (axis?.Count > 0)
        {
            foreach (var element in axis)
            {
                // A missing axis or value is stored as 0, so list positions still line up with the
                // sources.
                _currentYMin.Add(Convert.ToDouble(element?.MinimumValue?.Data ?? 0d));
                _currentYMax.Add(Convert.ToDouble(element?.MaximumValue?.Data ?? 0d));
            }
        }
    }

    private void TrendingChartView_OnUnloaded(object sender, RoutedEventArgs e)
    {
    }


    protected override async void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
        base.OnMouseDoubleClick(e);
        if (ChartVM == null)
        {
            return;
        }

        try
        {
            // The horizontal axis is read again so changes in the view model are picked up;
            // otherwise the values from Loaded are reused.
            if (ChartVM.HorizontalAxis != null)
            {
                _currentMin = Convert.ToDateTime(ChartVM.HorizontalAxis.Min);
                _currentMax = Convert.ToDateTime(ChartVM.HorizontalAxis.Max);
            }

            XAxis.VisibleRange = new DateRange(_currentMin, _currentMax);

            // This runs only when Loaded stored nothing, for example when SourceList was null or
            // empty at load.
            if (_currentYMin.Count == 0 || _currentYMax.Count == 0)
            {
                var sourceList = ChartVM.SourceList;
                if (sourceList != null && sourceList.Count > 0)
                {
                    foreach (var source in sourceList)
                    {
                        var element = source.VerticalAxis;
                        if (element == null)
                        {
                            _currentYMin.Add(0);
                            _currentYMax.Add(100);
                            continue;
                        }

                        var minimum = Convert.ToDouble(element.MinimumValue.Data);
                        var maximum = Convert.ToDouble(element.MaximumValue.Data);
                        if (maximum > minimum)
                        {
                            // A range narrower than 5 is widened by 3 on each side, so 10..12
                            // becomes 7..15.
                            if (maximum - minimum < 5)
                            {
                                _currentYMin.Add(minimum - 3);
                                _currentYMax.Add(maximum + 3);
                            }
                            else
                            {
                                _currentYMin.Add(minimum);
                                _currentYMax.Add(maximum);
                            }
                        }
                        else
                        {
                            // A range whose maximum is not above its minimum falls back to 0..100,
                            // as a missing axis does.
                            _currentYMin.Add(0);
                            _currentYMax.Add(100);
                        }
                    }
                }
            }

            if (_currentYMax.Count > 0 && _currentYMin.Count > 0)
            {
                int i = 0;
                // Ranges are applied by position, so YAxes must be in the same order as
                // SourceList.
                foreach (var yAxis in TrendingCharts.YAxes)
                {
                    yAxis.VisibleRange = new DoubleRange(_currentYMin[i], _currentYMax[i]);
                    i++;
                }
            }

            await ChartVM.InvokeRefreshActionsAsync(false);
        }
        catch (Exception ex)
        {
            // The failure is wrapped in a new exception that keeps the original as its inner
            // exception.
            throw new Exception("Error on TrendingChartsView:OnModifierDoubleClick {0}", ex);
        }

    }

    protected override void OnMouseWheel(MouseWheelEventArgs e)
    {
        base.OnMouseWheel(e);
        try
        {
            // Y axes are reset only when the view model has at least one source.
            if (ChartVM != null && (ChartVM.SourceList != null && ChartVM.SourceList.Count > 0))
            {


                int i = 0;
                foreach (var yAxis in TrendingCharts.YAxes)
                {
                    var min = Convert.ToDouble(yAxis.VisibleRange.Min);
                    var max = Convert.ToDouble(yAxis.VisibleRange.Max);
                    // An axis is reset only when both ends pass the bounds: -60000..70000 is
                    // reset, but -60000..40000 is left as it is.
                    if (min < -50000 && max > 50000)
                
                       {
                           yAxis.VisibleRange = new DoubleRange(_currentYMin[i], _currentYMax[i]);
                       }
                    i++;
                }
            }

        }
        catch (Exception Ex)
        {
            throw new Exception("Error on TrendingChartsView:OnModifierMouseWheel {0}", Ex);
        }
    }

}
