namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Exposes the public members of GaugeChartViewModel object. Primarily used for unit testing.
    /// </summary>
    public interface IGaugeChartViewModel
    {
        /// <summary>
        /// Gets an instance of <see cref="ITickMarksViewModel"/>.
        /// </summary>
        ITickMarksViewModel TickMarks { get; }

        /// <summary>
        /// Gets the value of the Gauge Diameter.
        /// </summary>
        uint GaugeDiameter { get; }
    }
}
