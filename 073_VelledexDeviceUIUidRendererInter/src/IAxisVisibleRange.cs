namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// ViewMin and ViewMax bound the visible window of the axis identified by AxisId.
    /// </summary>
    public interface IAxisVisibleRange
    {
        /// <summary>
        /// Axis Identifier.
        /// </summary>
        string AxisId { get; set; }

        /// <summary>
        /// Min value for x-axis.
        /// </summary>
        double ViewMin { get; set; }

        /// <summary>
        /// Max value for x-axis.
        /// </summary>
        double ViewMax { get; set; }
    }
}
