/*
 * Reads the current visible ranges of a chart's X axis and of each of its Y axes, and passes them
 * as AxisVisibleRange snapshots to a zoom/pan notification callback. The custom wheel, pan and
 * zoom-extents modifiers call it after the chart has applied the user's action, with their
 * DataContext as the callback.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using SciChart.Charting.Visuals.Axes;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs {
    /// <summary>
    /// 图形坐标轴变化事件触发.
    /// </summary>
    public class GraphAxisVisibleRangeUpdateEventTrigger {
        /// <summary>
        /// 触发坐标轴变化.
        /// </summary>
        /// <param name="graphZoomPanNotificationCallback">坐标变化通知回调方法.</param>
        /// <param name="xSciChartAxis">横坐标对象.</param>
        /// <param name="sciChartYAxes">竖坐标集合.</param>
        public void TriggerUpdateVisibleRangeEvent (IZoomPanNotificationCallback graphZoomPanNotificationCallback, IAxis xSciChartAxis, IEnumerable<IAxis> sciChartYAxes) {
            // Nothing is reported if any argument is null, for example when the modifier's
            // DataContext does not implement IZoomPanNotificationCallback.
            if (graphZoomPanNotificationCallback == null || xSciChartAxis == null || sciChartYAxes == null) {
                return;
            }

            // Min and Max are cast to double at this moment; an X range from 0 to 10 becomes
            // ViewMin 0 and ViewMax 10.
            var xAxisVisibleRange = new AxisVisibleRange {
                AxisId = xSciChartAxis.Id, ViewMin = (double)xSciChartAxis.VisibleRange.Min, ViewMax = (double)xSciChartAxis.VisibleRange.Max
            };
            var yAxisVisibleRanges = new List<IAxisVisibleRange>();
            // ToList snapshots the axis collection before the loop, and the Y ranges are added in
            // the order it enumerates.
            foreach (var sciYAxis in sciChartYAxes.ToList()) {
                var yAxisVisibleRange = new AxisVisibleRange {
                    AxisId = sciYAxis.Id, ViewMin = (double)sciYAxis.VisibleRange.Min, ViewMax = (double)sciYAxis.VisibleRange.Max
                };
                yAxisVisibleRanges.Add(yAxisVisibleRange);
            }

            graphZoomPanNotificationCallback.NotifyZoomPanEvent(xAxisVisibleRange, yAxisVisibleRanges);
        }
    }
}
