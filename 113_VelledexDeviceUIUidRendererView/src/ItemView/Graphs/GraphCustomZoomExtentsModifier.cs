/*
 * On a double-click, restores automatic ranging on the primary axes and zooms the chart to fit all
 * of its data. It then reports the resulting ranges to the view model, but only when the left
 * button was part of the click.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs {
    /// <summary>
    /// 自定义放缩最佳比例图表修改器.
    /// </summary>
    // OnModifierDoubleClick
    public class GraphCustomZoomExtentsModifier : ZoomExtentsModifier {
        /// <summary>
        /// 接收到一个ModifierMouseDoubleClick事件.
        /// </summary>
        /// <param name="e">事件参数.</param>
        public override void OnModifierDoubleClick(ModifierMouseArgs e) {
            base.OnModifierDoubleClick(e);

            if (ParentSurface != null) {
                var defaultAxisAutoRangePropertyModifier = new DefaultAxisAutoRangePropertyModifier();
                defaultAxisAutoRangePropertyModifier.EnableAxisAutoRange(ParentSurface);
                // Auto range is enabled again before ZoomExtents, so the axes fit the full data
                // and go on refitting when the data changes.
                ParentSurface.ZoomExtents();
            }

            // A double-click without the left-button flag still resets the view but sends no
            // notification.
            if ((e.MouseButtons & MouseButtons.Left) == 0) {
                return;
            }

            var graphAxisVisibleRangeUpdateEventTrigger = new GraphAxisVisibleRangeUpdateEventTrigger();
            graphAxisVisibleRangeUpdateEventTrigger.TriggerUpdateVisibleRangeEvent(DataContext as IZoomPanNotificationCallback, XAxis, YAxes);
        }
    }
}
