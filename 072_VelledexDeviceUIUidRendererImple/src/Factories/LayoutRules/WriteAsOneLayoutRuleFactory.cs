/*
 * Creates a new WriteAsOneLayoutRule on every call and keeps no state between calls.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.LayoutRules
{
    public class WriteAsOneLayoutRuleFactory : ILayoutRuleFactory
    {
        public ILayoutRule CreateLayoutRule()
        {
            return new Common.LayoutRules.WriteAsOneLayoutRule();
        }
    }
}
