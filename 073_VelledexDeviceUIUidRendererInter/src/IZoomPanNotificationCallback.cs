/*
 * Reports a zoom or pan as the visible range of the x axis and of each y axis.
 */
using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IZoomPanNotificationCallback
    {
        void NotifyZoomPanEvent(IAxisVisibleRange xAxisVisibleRange, IEnumerable<IAxisVisibleRange> yAxisVisibleRanges);
    }
}
