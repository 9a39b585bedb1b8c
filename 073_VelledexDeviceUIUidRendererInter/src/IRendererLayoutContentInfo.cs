/*
 * Extends layout content info with sub-window and UIP launch callbacks, a layout rule, renderer
 * behavior, and read-only values for the view source, the read-only flag and the write-as-one
 * popup flag.
 */
using Velledex.Utilities.Common;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IRendererLayoutContentInfo : ILayoutContentInfo
    {
        ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback { get; set; }

        IUipLaunchNotificationCallback UipLaunchNotificationCallback { get; set; }

        ILayoutRule LayoutRule { get; set; }

        ViewDataSource View { get; }
        
        bool IsReadOnly { get; }

        bool IsWriteAsOnePopupAllowed { get; }

        IRendererBehavior RendererBehavior { get; set; }
    }
}
