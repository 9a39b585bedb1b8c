/*
 * Carries the content to lay out, together with the callbacks that receive parameter value changes
 * and item errors.
 */
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface ILayoutContentInfo
    {
        IUidContent UidContent { get; set; }

        IParameterValueChangeNotificationCallback ParameterChangeNotificationCallback { get; set; }

        IItemErrorCallback ItemErrorCallback { get; set; }
    }
}
