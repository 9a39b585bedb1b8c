namespace Velledex.DeviceUI.BulkEdit.Implementation.Factories
{
    using Velledex.DeviceUI.BulkEdit.Implementation.Layout;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Represents the factory to create the legacy format layout rule.
    /// </summary>
    public class BulkEditLegacyLayoutRuleFactory : ILayoutRuleFactory
    {
        /// <summary>
        /// Instantiates a legacy layout rule.
        /// </summary>
        /// <returns>ILayoutRule</returns>
        public ILayoutRule CreateLayoutRule()
        {
            // Legacy reuses the CYVOVAN widths but sets the legacy format and turns off the row break
            // after non-inline images.
            return new BulkEditCyvovanWithNoRowbreakAfterNonInlineImageLayoutRule();
        }
    }
}
