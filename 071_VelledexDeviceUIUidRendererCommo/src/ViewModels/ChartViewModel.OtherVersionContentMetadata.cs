/*
 * Fills a chart view model's label, help, validity, chart type, cycle time and visibility from its
 * content, each with a fallback value, and derives the minimal horizontal zoom span from the chart
 * length. Teardown first awaits the base unsubscription, then, while holding the lock on j,
 * disposes every data source and each limit's vertical axis and drops both collections.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels;

public abstract partial class ChartViewModel : ComplexItemViewModel, IChartViewModel
{
    /// <summary>
    /// Reads each metadata item from Content in turn and hands ExtractData the fallback for that
    /// property; the inherited ApplyContent is not called.
    /// </summary>
    private void ApplyContentWithTimestampsMetadata()
    {
        // If ItemViewModel can not or need not to return any values, calling inherited
        // ApplyContent(...) is unnecessary.

        SingleResult<string> labelResult = Content.GetLabel();
        Label = ExtractData(labelResult, "");

        SingleResult<string> helpResult = Content.GetHelp();
        Help = ExtractData(helpResult, "");

        SingleResult<bool> validityResult = Content.GetValidity();
        Validity = ExtractData(validityResult, false);

        SingleResult<ChartTypeEnum> chartTypeResult = Content.GetChartType();
        ChartType = ExtractData(chartTypeResult, ChartTypeEnum.TrendAllLimits);

        SingleResult<uint> cycleTimeResult = Content.GetCycleTime();
        // With no usable result, cycle time gets 1000u, visibility true and validity false.
        CycleTime = ExtractData(cycleTimeResult, 1000u);

        SingleResult<bool> visibilityResult = Content.GetVisibility();
        Visibility = ExtractData(visibilityResult, true);

        // The minimal zoom is one thirtieth of Length, read as milliseconds; for Length 30000 this
        // gives 1000 ms, or 10,000,000 ticks.
        var span = TimeSpan.FromMilliseconds(Length / 30d);
        var spanTicks = span.Ticks;
        // The normal and sweep constraints both hold the span as a DateTime counted from
        // DateTime.MinValue, so 10,000,000 ticks becomes one second after it.
        MinimalZoomConstraintX = new DateTime(spanTicks);
        MinimalZoomConstraintXSweep = new DateTime(spanTicks);

    }

    /// <summary>
    /// Sets the same properties, fallbacks and zoom constraints as the timestamp variant above.
    /// </summary>
    private void ApplyContentWithFloatArraysMetadata()
    {

        // If ItemViewModel can not or need not to return any values, calling inherited
        // ApplyContent(...) is unnecessary.

        SingleResult<string> labelResult = Content.GetLabel();
        Label = ExtractData(labelResult, "");

        SingleResult<string> helpResult = Content.GetHelp();
        Help = ExtractData(helpResult, "");

        SingleResult<bool> validityResult = Content.GetValidity();
        Validity = ExtractData(validityResult, false);

        SingleResult<ChartTypeEnum> chartTypeResult = Content.GetChartType();
        ChartType = ExtractData(chartTypeResult, ChartTypeEnum.TrendAllLimits);

        SingleResult<uint> cycleTimeResult = Content.GetCycleTime();
        CycleTime = ExtractData(cycleTimeResult, 1000u);

        SingleResult<bool> visibilityResult = Content.GetVisibility();
        Visibility = ExtractData(visibilityResult, true);

        var span = TimeSpan.FromMilliseconds(Length / 30d);
        var spanTicks = span.Ticks;
        MinimalZoomConstraintX = new DateTime(spanTicks);
        MinimalZoomConstraintXSweep = new DateTime(spanTicks);

    }

    /// <summary>
    /// The base unsubscription is awaited before the lock is taken, since C# allows no await inside
    /// a lock body.
    /// </summary>
    private async Task UnsubscribeFromSourcesAsync()
    {
        await UnsubscribeAsync();

        // Both collections are torn down under the lock on j, so other code locking on j waits
        // until teardown ends.
        lock (j)
        {
            if (SourceList != null)
            {
                // Takes the first source on each pass until the list is empty.
                while (SourceList.Count > 0)
                {
                    var source = SourceList.First();

                    try
                    {
                        // A failed removal is ignored, and the finally block still disposes the
                        // source.
                        try
                        {
                            SourceList.Remove(source);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    finally
                    {
                        if (source != null)
                        {
                            source.Dispose();
                        }
                    }
                }

                SourceList.Clear();
                // After the loop the list is cleared once more and then set to null.
                SourceList = null;
            }

            // Only each limit's vertical axis is disposed, and only when present; the limits
            // themselves are just removed.
            foreach (var limitViewModel in limits.ToList())
            {
                var verticalAxis = limitViewModel.VerticalAxis;

                if (verticalAxis != null)
                {
                    verticalAxis.Dispose();
                }
            }

            limits.Clear();
            // Once teardown completes, limits and SourceList are both null.
            limits = null;
        }
    }
}
