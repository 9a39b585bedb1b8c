/*
 * Sets up the Cyvovan layout rule. Its constructor runs after the LayoutRule base constructor, so
 * each value assigned here replaces a base default. Compared with those defaults, only the column
 * cap, the column-row rule flag and the format change. ComplexItemVerticalMargin is not assigned
 * and keeps 12. CyvovanWithNoRowbreakAfterNonInlineImageLayoutRule runs this constructor first,
 * then changes only the format and the image row-break flag.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.LayoutRules
{
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Defines the <see cref="CyvovanLayoutRule" />.
    /// </summary>
    public class CyvovanLayoutRule : LayoutRule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CyvovanLayoutRule"/> class.
        /// </summary>
        public CyvovanLayoutRule()
        {
            // Caps a row at 5 columns, where the base allows 9999.
            this.MaximumNumberOfColumnsPerRow = 5;
            this.ColumnWidthSpan = 300;
            this.MinimumColumnWidthSpan = 250;
            this.MaximumColumnWidthSpan = 450;
            this.MinimumCanvasColumnWidthSpan = 316;
            this.MinimumGroupColumnWidthSpan = 293;
            this.MinimumGroupWithinGroupColumnWidthSpan = 276;
            this.MinimumImageColumnWidthSpan = 220;
            this.MinimumFieldHeight = 51;
            this.MaximumSpanMultiplier = 1.5;
            this.MinimumNumberOfColumnsVisible = 3;
            this.MinimumNumberOfFieldsVisible = 15;
            this.CellMargin = 2.5;
            this.CellGutter = 2.5;
            this.CanLayoutStretch = true;
            this.IsLayoutCentered = true;
            this.IsColumnRowBreaksEnabled = true;
            // Unlike the base default, the column-row rule is switched on.
            this.IsColumnRowRuleEnabled = true;
            this.PercentagePerColumnGridLayout = 20;
            this.LayoutFormatRule = LayoutFormat.Cyvovan;
            this.RowbreakOnNonInlineImages = true;
        }
    }
}
