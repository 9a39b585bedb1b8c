/*
 * Renderer behavior for bulk editing that keeps the offline behavior's base settings and also
 * reports that the can-transfer buttons should show.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Behaviors
{
    public class BulkEditRendererBehavior : DefaultOfflineRendererBehavior, IBulkEditRendererBehavior
    {
        /// <summary>
        /// This is fixed at true, and no constructor argument or setter changes it.
        /// </summary>
        public bool ShouldShowCanTransferButtons
        {
            get { return true; }
        }
    }
}
