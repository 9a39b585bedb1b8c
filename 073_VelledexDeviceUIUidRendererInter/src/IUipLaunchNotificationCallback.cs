/*
 * Asked to launch a UIP identified by its Guid, with a display label.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using System;
    public interface IUipLaunchNotificationCallback
    {
        void InvokeUip(Guid uipId, string uipLabel);
    }
}
