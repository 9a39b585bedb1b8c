/*
 * Offline renderer behavior that only fixes all three base constructor arguments to false;
 * BulkEditRendererBehavior builds on it.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Behaviors
{
    public class DefaultOfflineRendererBehavior : RendererBehavior
    {
        public DefaultOfflineRendererBehavior()
            : base(false, false, false) { }
    }
}
