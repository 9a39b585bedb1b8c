/*
 * Extends wheel zoom so that each wheel step first freezes auto-ranging on the primary axes, then
 * zooms, then reports the new visible ranges to the view model.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs {
    /// <summary>
    /// 滚轮放大缩小修改器.
    /// </summary>
    // OnModifierMouseWheel
    public class GraphCustomMouseWheelZoomModifier : MouseWheelZoomModifier {
        /// <summary>
        /// 接收到一个ModifierMouseWheel事件.
        /// </summary>
        /// <param name="e">事件参数.</param>
        public override void OnModifierMouseWheel(ModifierMouseArgs e) {
            // 修改自动范围为Never
            var defaultAxisAutoRangePropertyModifier = new DefaultAxisAutoRangePropertyModifier();
            // Auto range is turned off before the base zoom runs, so the zoomed range is not
            // replaced by an automatic refit; a null ParentSurface is ignored inside
            // DisableAxisAutoRange.
            defaultAxisAutoRangePropertyModifier.DisableAxisAutoRange(ParentSurface);
            base.OnModifierMouseWheel(e);
            var graphAxisVisibleRangeUpdateEventTrigger = new GraphAxisVisibleRangeUpdateEventTrigger();
            graphAxisVisibleRangeUpdateEventTrigger.TriggerUpdateVisibleRangeEvent(DataContext as IZoomPanNotificationCallback, XAxis, YAxes);
        }
    }
}
