namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Represents the XY data pair that forms a complete data point.
    /// </summary>
    public interface IDataPoint
    {
        /// <summary>
        /// Value of the independent variable in the data point.
        /// </summary>
        object XValue { get; set; }

        /// <summary>
        /// Value of the dependet variable in the data point.
        /// </summary>
        object YValue { get; set; }
    }
}
