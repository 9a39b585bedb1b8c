/*
 * Supplies the critical-parameters layout rule, building a new instance on every call so callers
 * never share one rule object.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.LayoutRules
{
    public class CriticalParametersLayoutRuleFactory : ILayoutRuleFactory
    {
        public ILayoutRule CreateLayoutRule()
        {
            return new Common.LayoutRules.CriticalParametersLayoutRule();
        }
    }
}
