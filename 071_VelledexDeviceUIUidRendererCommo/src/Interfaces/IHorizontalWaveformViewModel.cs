using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface defining properties that can be unit tested.
    /// </summary>
    public interface IHorizontalWaveformViewModel
    {

        /// <summary>
        /// Gets or sets the data points as Y values.
        /// </summary>
        ItemCollection<object> DataPointYValueList { get; set; }

        /// <summary>
        /// Gets or sets the editable data point as Y values.
        /// </summary>
        ItemCollection<object> EditableDataPointYValueList { get; set; }

        /// <summary>
        /// Gets or sets the key point as X values.
        /// </summary>
        ItemCollection<object> KeyPointXValueList { get; set; }

        /// <summary>
        /// Gets or sets the key point as Y values.
        /// </summary>
        ItemCollection<object> KeyPointYValueList { get; set; }
    }
}
