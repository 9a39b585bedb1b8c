namespace Velledex.DeviceUI.BulkEdit.Implementation.Factories
{
    using Velledex.DeviceUI.BulkEdit.Implementation.Layout;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// This class creates the layout rule for the bulk edit layout.
    /// </summary>
    public class BulkEditWriteAsOneLayoutRuleFactory : ILayoutRuleFactory
    {
        /// <summary>
        /// Creates the layout rule.
        /// </summary>
        /// <returns>ILayoutRule.</returns>
        public ILayoutRule CreateLayoutRule()
        {
            return new BulkEditWriteAsOneLayoutRule();
        }
    }
}
