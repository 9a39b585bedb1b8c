using Velledex.DeviceUI.BulkEdit.Implementation.Layout;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.BulkEdit.Implementation.Factories
{
    /// <summary>
    /// Represents the factory to create layout rule to be used for default.
    /// </summary>
    public class BulkEditDefaultLayoutRuleFactory : ILayoutRuleFactory
    {
        /// <summary>
        /// Instantiates a layout rule to be used for default.
        /// </summary>
        /// <returns>ILayoutRule</returns>
        public ILayoutRule CreateLayoutRule()
        {
            // Every call returns a new instance, so a caller that changes its rule does not affect
            // rules handed out later.
            return new BulkEditDefaultLayoutRule();
        }
    }
}
