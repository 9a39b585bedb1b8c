using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.BulkEdit.Implementation.Layout
{
    /// <summary>
    /// Represents the layout rule to be used for legacy layout format.
    /// </summary>
    public class BulkEditCyvovanWithNoRowbreakAfterNonInlineImageLayoutRule : BulkEditCyvovanLayoutRule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditCyvovanWithNoRowbreakAfterNonInlineImageLayoutRule"/> class.
        /// </summary>
        public BulkEditCyvovanWithNoRowbreakAfterNonInlineImageLayoutRule()
        {
            // Set the legacy format on the layout rule.
            LayoutFormatRule = LayoutFormat.CyvovanWithNoRowbreaksAfterNonInlineImage;

            // Legacy rendering did not performed rowbreak after non-inline images resulting in missmatching columns
            RowbreakOnNonInlineImages = false;
        }
    }
}
