/*
 * Always passes false as the blocking flag, so discreet invocations never block; all argument
 * checks are left to the base constructor.
 */
using Velledex.CCS.Client.Interfaces;
using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public class DiscreetInvokeActionSpecifier : ClientInvokeActionSpecifier
    {
        public DiscreetInvokeActionSpecifier(string label, IEnumerable<IActionBase> actions, IActionStateNotification actionStateNotification, IRendererBehavior rendererBehavior) : base(label, actions, actionStateNotification, rendererBehavior, false)
        {
        }
    }
}
