using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs {
    /// <summary>
    /// 坐标轴可视范围.
    /// </summary>
    public class AxisVisibleRange : IAxisVisibleRange {
        /// <summary>
        /// Gets or sets Gets or sets 坐标轴id.
        /// </summary>
        public string AxisId { get; set; }

        /// <summary>
        /// Gets or sets Gets or sets 最小可视范围.
        /// </summary>
        public double ViewMin { get; set; }

        /// <summary>
        /// Gets or sets Gets or sets 最大可视范围.
        /// </summary>
        public double ViewMax { get; set; }
    }
}
