namespace Velledex.DeviceUI.BulkEdit.Implementation.Layout
{
    using Velledex.DeviceUI.UidRenderer.Common.LayoutRules;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Represents the layout rule to be used for cyvovan devices.
    /// </summary>
    public class BulkEditCyvovanLayoutRule : CyvovanLayoutRule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditCyvovanLayoutRule"/> class.
        /// </summary>
        public BulkEditCyvovanLayoutRule()
        {
            // As per TDD
            ColumnWidthSpan = 300;
            MinimumColumnWidthSpan = 220;
            // These match the default bulk-edit rule: 300 preferred, 220 minimum, and 240 for
            // image columns, so CYVOVAN devices line up with other formats.
            MinimumImageColumnWidthSpan = 240;
        }
    }
}
