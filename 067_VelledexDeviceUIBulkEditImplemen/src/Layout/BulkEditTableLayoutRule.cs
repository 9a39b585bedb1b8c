using Velledex.DeviceUI.UidRenderer.Common.LayoutRules;

namespace Velledex.DeviceUI.BulkEdit.Implementation.Layout
{
    /// <summary>
    /// Represents the layout rule to be used for table layout.
    /// </summary>
    public class BulkEditTableLayoutRule : TableLayoutRule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditTableLayoutRule"/> class.
        /// </summary>
        public BulkEditTableLayoutRule()
        {
            // As per TDD
            ColumnWidthSpan = 300;
            MinimumColumnWidthSpan = 220;
            // Table layouts use the shared bulk-edit widths: 300 preferred, never below 220, or
            // 240 when the column holds an image.
            MinimumImageColumnWidthSpan = 240;
        }
    }
}
