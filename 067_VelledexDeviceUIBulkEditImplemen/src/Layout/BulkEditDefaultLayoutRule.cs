using Velledex.DeviceUI.UidRenderer.Common.LayoutRules;

namespace Velledex.DeviceUI.BulkEdit.Implementation.Layout
{
    /// <summary>
    /// Represents the layout rule to be used for default.
    /// </summary>
    public class BulkEditDefaultLayoutRule : LayoutRule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditDefaultLayoutRule"/> class.
        /// </summary>
        public BulkEditDefaultLayoutRule()
        {
            // As per TDD
            ColumnWidthSpan = 300;
            MinimumColumnWidthSpan = 220;
            // Image columns get a higher floor than plain columns: 240 against 220, both below the
            // preferred 300. The other bulk-edit rules repeat these three values, so a change here
            // leaves this format out of step unless they change too.
            MinimumImageColumnWidthSpan = 240;
        }
    }
}
