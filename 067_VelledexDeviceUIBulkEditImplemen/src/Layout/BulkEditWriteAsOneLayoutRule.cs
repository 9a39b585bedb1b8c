namespace Velledex.DeviceUI.BulkEdit.Implementation.Layout
{
    using Velledex.DeviceUI.UidRenderer.Common.LayoutRules;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Represents the layout rule to be used for write as one.
    /// </summary>
    public class BulkEditWriteAsOneLayoutRule : WriteAsOneLayoutRule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditWriteAsOneLayoutRule"/> class.
        /// </summary>
        public BulkEditWriteAsOneLayoutRule()
        {
            // As per TDD
            ColumnWidthSpan = 300;
            MinimumColumnWidthSpan = 220;
            // Write-as-one layouts keep the 300/220/240 widths, so their columns line up with
            // those of every other bulk-edit format.
            MinimumImageColumnWidthSpan = 240;
        }
    }
}
