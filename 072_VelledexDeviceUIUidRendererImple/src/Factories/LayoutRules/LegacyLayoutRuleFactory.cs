using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.LayoutRules
{
    /// <summary>
    /// Legacy layout uses the CYVOVAN rule with no row break after a non-inline image, and a new
    /// instance is made on every call.
    /// </summary>
    public class LegacyLayoutRuleFactory : ILayoutRuleFactory
    {
        public ILayoutRule CreateLayoutRule()
        {
            return new Common.LayoutRules.CyvovanWithNoRowbreakAfterNonInlineImageLayoutRule();
        }
    }
}
