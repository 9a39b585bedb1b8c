/*
 * Returns a new NonEddlLayoutRule on every call; the factory holds no state of its own between
 * calls.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.LayoutRules
{
    public class NonEddlLayoutRuleFactory : ILayoutRuleFactory
    {
        public ILayoutRule CreateLayoutRule()
        {
            return new Common.LayoutRules.NonEddlLayoutRule();
        }
    }
}
