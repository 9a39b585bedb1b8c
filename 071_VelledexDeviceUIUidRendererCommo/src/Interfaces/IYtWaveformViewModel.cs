/*
 * Extends IWaveformViewModel with an initial x value, an x increment and a point count. It adds
 * y-value lists for data, editable and key points, and only key points also keep an explicit x
 * list.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    public interface IYtWaveformViewModel : IWaveformViewModel
    {
        double XIncrement { get; set; }
        double XInitial { get; set; }
        int NumberOfPoints { get; set; }
        ItemCollection<object> KeyPointYValueList { get; set; }
        ItemCollection<object> KeyPointXValueList { get; set; }
        ItemCollection<object> DataPointYValueList { get; set; }
        ItemCollection<object> EditableDataPointYValueList { get; set; }
    }
}
