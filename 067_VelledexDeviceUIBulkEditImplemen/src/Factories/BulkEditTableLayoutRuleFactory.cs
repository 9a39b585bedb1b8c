namespace Velledex.DeviceUI.BulkEdit.Implementation.Factories
{
    using Velledex.DeviceUI.BulkEdit.Implementation.Layout;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// This class creates the layout rule for the bulk edit table layout.
    /// </summary>
    public class BulkEditTableLayoutRuleFactory : ILayoutRuleFactory
    {
        /// <summary>
        /// Creates the layout rule.
        /// </summary>
        /// <returns>ILayoutRule.</returns>
        public ILayoutRule CreateLayoutRule()
        {
            // A fresh rule instance is returned on every call, so no rule state is shared between
            // tables.
            return new BulkEditTableLayoutRule();
        }
    }
}
