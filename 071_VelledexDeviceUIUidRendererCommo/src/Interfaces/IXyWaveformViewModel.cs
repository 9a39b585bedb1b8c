/*
 * Holds paired x and y value lists for data, editable and key points. It also carries a point
 * count and a flag for whether the waveform points to a single coordinate.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    public interface IXyWaveformViewModel
    {
        int NumberOfPoints { get; set; }
        bool IsPointingToASingleCoordinate { get; set; }
        ItemCollection<object> KeyPointXValueList { get; set; }
        ItemCollection<object> KeyPointYValueList { get; set; }
        ItemCollection<object> DataPointXValueList { get; set; }
        ItemCollection<object> DataPointYValueList { get; set; }
        ItemCollection<object> EditableDataPointXValueList { get; set; }
        ItemCollection<object> EditableDataPointYValueList { get; set; }
    }
}
