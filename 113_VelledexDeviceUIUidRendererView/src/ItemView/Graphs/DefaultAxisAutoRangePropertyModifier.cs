/*
 * Switches the chart's primary axes between fixed and automatic ranging, so that a range the user
 * set by zooming or panning is not refitted automatically. DisableAxisAutoRange sets Y axes with
 * id "YPrimary" and an X axis with id "XPrimary" to AutoRange.Never, then stops the annotation
 * viewport manager from overriding visible ranges. EnableAxisAutoRange undoes both steps in the
 * reverse order. The wheel and pan modifiers call the disable method, and the double-click
 * zoom-extents modifier calls the enable method.
 */
using Velledex.DeviceUI.UidRenderer.View.Converters.Helpers;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs {
    /// <summary>
    /// 默认坐标轴自动范围属性修改器.
    /// 让鼠标操作或axis范围变化不影响原有的自动范围属性.
    /// </summary>
    public class DefaultAxisAutoRangePropertyModifier {
        /// <summary>
        /// 禁用坐标轴自适应范围.
        /// </summary>
        /// <param name="parentSurface">父容器.</param>
        public void DisableAxisAutoRange(ISciChartSurface parentSurface) {
            if (parentSurface == null) {
                return;
            }

            if (parentSurface.YAxes != null) {
                foreach (var axis in parentSurface.YAxes) {
                    // Only Y axes whose Id is exactly "YPrimary" change; any other Y axis keeps
                    // its own AutoRange setting.
                    if (axis.Id.Equals("YPrimary")) {
                        axis.AutoRange = AutoRange.Never;
                    }
                }
            }

            if (parentSurface.XAxis != null && parentSurface.XAxis.Id == "XPrimary") {
                parentSurface.XAxis.AutoRange = AutoRange.Never;
            }

            // The annotation step runs only when the surface uses a
            // ViewportManagerWithAnnotations; any other viewport manager is left as it is.
            if (parentSurface.ViewportManager is ViewportManagerWithAnnotations) {
                ((ViewportManagerWithAnnotations)parentSurface.ViewportManager).DisableOverrideAxisVisibleRangeForAnnotations();
            }
        }

        /// <summary>
        /// 启用坐标轴的自适应范围属性.
        /// </summary>
        /// <param name="parentSurface">父容器.</param>
        public void EnableAxisAutoRange(ISciChartSurface parentSurface) {
            if (parentSurface == null) {
                return;
            }

            // Here the viewport manager is switched back before the axes, the reverse of the order
            // used when disabling.
            if (parentSurface.ViewportManager is ViewportManagerWithAnnotations) {
                ((ViewportManagerWithAnnotations)parentSurface.ViewportManager).EnableOverrideAxisVisibleRangeForAnnotations();
            }

            if (parentSurface.YAxes != null) {
                foreach (var axis in parentSurface.YAxes) {
                    if (axis.Id.Equals("YPrimary")) {
                        axis.AutoRange = AutoRange.Always;
                    }
                }
            }

            if (parentSurface.XAxis != null && parentSurface.XAxis.Id == "XPrimary") {
                parentSurface.XAxis.AutoRange = AutoRange.Always;
            }
        }
    }
}
