namespace Velledex.DeviceUI.BulkEdit.Implementation.Factories
{
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.DeviceUI.BulkEdit.Implementation.Layout;

    /// <summary>
    /// Represents the factory to create the cyvovan layout rule
    /// </summary>
    public class BulkEditCyvovanLayoutRuleFactory : ILayoutRuleFactory
    {
        /// <summary>
        /// Instantiates a cyvovan layout rule
        /// </summary>
        /// <returns>ILayoutRule</returns>
        public ILayoutRule CreateLayoutRule()
        {
            // A new rule per call carries the bulk-edit widths of 300, 220 and 240 on top of the
            // CYVOVAN base behaviour.
            return new BulkEditCyvovanLayoutRule();
        }
    }
}
