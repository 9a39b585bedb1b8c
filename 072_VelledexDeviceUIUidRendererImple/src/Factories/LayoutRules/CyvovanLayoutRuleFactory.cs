using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.LayoutRules
{
    /// <summary>
    /// Returns a new CYVOVAN layout rule on every call.
    /// </summary>
    public class CyvovanLayoutRuleFactory : ILayoutRuleFactory
    {
        public ILayoutRule CreateLayoutRule()
        {
            return new Common.LayoutRules.CyvovanLayoutRule();
        }
    }
}
