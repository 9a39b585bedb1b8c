/*
 * Compare-mode renderer behavior that passes false for all three base arguments and also supplies
 * a behavior for the right node.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Behaviors
{
    public class DefaultCompareRendererBehavior : RendererBehavior, ICompareRendererBehavior
    {
        public DefaultCompareRendererBehavior(): base(false, false, false) { }

        /// <summary>
        /// Each read builds a new RendererBehavior with three false arguments, so two reads never
        /// return the same instance.
        /// </summary>
        public IRendererBehavior RightNodeRendererBehavior
        {
            get { return new RendererBehavior(false, false, false); }
        }
    }
}
