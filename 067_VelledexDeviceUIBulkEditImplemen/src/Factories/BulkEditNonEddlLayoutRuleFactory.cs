namespace Velledex.DeviceUI.BulkEdit.Implementation.Factories
{
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.LayoutRules;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Represents the factory to create the non-eddl layout rule
    /// </summary>
    public class BulkEditNonEddlLayoutRuleFactory : ILayoutRuleFactory
    {
        /// <summary>
        /// Instantiates a non-eddl layout rule
        /// </summary>
        /// <returns>ILayoutRule</returns>
        public ILayoutRule CreateLayoutRule()
        {
            return new Layout.BulkEditNonEddlLayoutRule();
        }
    }
}
