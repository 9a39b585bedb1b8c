using Velledex.DeviceUI.UidRenderer.Common.LayoutRules;

namespace Velledex.DeviceUI.BulkEdit.Implementation.Layout
{
    /// <summary>
    /// Represents the layout rule to be used for non-eddl devices.
    /// </summary>
    public class BulkEditNonEddlLayoutRule : NonEddlLayoutRule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditNonEddlLayoutRule"/> class.
        /// </summary>
        public BulkEditNonEddlLayoutRule()
        {
            // As per TDD
            ColumnWidthSpan = 300;
            MinimumColumnWidthSpan = 220;
            // The same 300/220/240 widths as the other bulk-edit rules, so columns from non-EDDL
            // devices keep the shared sizing.
            MinimumImageColumnWidthSpan = 240;
        }
    }
}
