/*
 * Sets up the WriteAsOne layout rule. Its constructor runs after the LayoutRule base constructor,
 * so each value assigned here replaces the default. Every value matches TableLayoutRule except the
 * format. RowbreakOnNonInlineImages and ComplexItemVerticalMargin are not assigned and keep the
 * base values true and 12.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.LayoutRules
{
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Defines the <see cref="WriteAsOneLayoutRule" />.
    /// </summary>
    public class WriteAsOneLayoutRule : LayoutRule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteAsOneLayoutRule"/> class.
        /// </summary>
        public WriteAsOneLayoutRule()
        {
            this.MaximumNumberOfColumnsPerRow = 9999;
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
            this.IsColumnRowBreaksEnabled = false;
            this.IsColumnRowRuleEnabled = false;
            this.CanLayoutStretch = true;
            this.IsLayoutCentered = true;
            this.PercentagePerColumnGridLayout = 20;
            // This format alone separates this rule from the Table rule. Unlike the other
            // properties, its setter is public and goes through RaiseAndSetIfChanged.
            this.LayoutFormatRule = LayoutFormat.WriteAsOne;
        }
    }
}
