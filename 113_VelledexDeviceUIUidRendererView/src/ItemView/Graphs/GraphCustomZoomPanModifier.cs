/*
 * Ends a drag-pan by freezing auto-ranging on the primary axes and, when the right button is
 * released, reporting the panned visible ranges to the view model.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs {
    /// <summary>
    /// 拖拽图表修改器.
    /// </summary>
    // OnModifierMouseUp
    public class GraphCustomZoomPanModifier : ZoomPanModifier {
        /// <summary>
        /// 接收到一个ModifierMouseUp事件.
        /// </summary>
        /// <param name="e">事件参数.</param>
        public override void OnModifierMouseUp(ModifierMouseArgs e) {
            // Auto range is set to Never before the base handler finishes the pan, so the dragged
            // range is not refitted automatically.
            if (ParentSurface != null) {
                // 修改自动范围为Never
                var defaultAxisAutoRangePropertyModifier = new DefaultAxisAutoRangePropertyModifier();
                defaultAxisAutoRangePropertyModifier.DisableAxisAutoRange(ParentSurface);
            }

            base.OnModifierMouseUp(e);

            // A release without the right-button flag, such as a plain left-button release,
            // returns without a notification; auto range stays disabled in both cases.
            if ((e.MouseButtons & MouseButtons.Right) == 0) {
                return;
            }

            var graphAxisVisibleRangeUpdateEventTrigger = new GraphAxisVisibleRangeUpdateEventTrigger();
            graphAxisVisibleRangeUpdateEventTrigger.TriggerUpdateVisibleRangeEvent(DataContext as IZoomPanNotificationCallback, XAxis, YAxes);
        }
    }
}
