/*
 * Holds untyped x-value lists for data, editable and key points as item collections. Only key
 * points also get a y-value list here.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    public interface IVerticalWaveformViewModel
    {
        ItemCollection<object> DataPointXValueList { get; set; }

        ItemCollection<object> EditableDataPointXValueList { get; set; }

        ItemCollection<object> KeyPointXValueList { get; set; }

        ItemCollection<object> KeyPointYValueList { get; set; }
    }
}
