/*
 * Sets up the NonEddl layout rule. Its constructor runs after the LayoutRule base constructor, so
 * any value assigned here wins. Compared with the base, it caps rows at 5 columns, turns
 * stretching off and sets the NonEddl format. RowbreakOnNonInlineImages and
 * ComplexItemVerticalMargin are not assigned, so they keep the base values true and 12.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.LayoutRules
{
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Defines the <see cref="NonEddlLayoutRule" />.
    /// </summary>
    public class NonEddlLayoutRule : LayoutRule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NonEddlLayoutRule"/> class.
        /// </summary>
        public NonEddlLayoutRule()
        {
            this.MaximumNumberOfColumnsPerRow = 5;
            this.ColumnWidthSpan = 300;
            this.MinimumColumnWidthSpan = 250;
            this.MaximumColumnWidthSpan = 450;
            this.MinimumCanvasColumnWidthSpan = 316;
            this.MinimumGroupColumnWidthSpan = 293;
            this.MinimumGroupWithinGroupColumnWidthSpan = 276;
            this.MinimumImageColumnWidthSpan = 220;
            // Raises the minimum field height from the base value of 51 to 60; no other rule here
            // changes it.
            this.MinimumFieldHeight = 60;
            this.MaximumSpanMultiplier = 1.5;
            this.MinimumNumberOfColumnsVisible = 3;
            this.MinimumNumberOfFieldsVisible = 15;
            this.CellMargin = 2.5;
            this.CellGutter = 2.5;
            this.IsColumnRowBreaksEnabled = true;
            this.IsColumnRowRuleEnabled = false;
            this.CanLayoutStretch = false;
            this.IsLayoutCentered = true;
            this.PercentagePerColumnGridLayout = 20;
            this.LayoutFormatRule = LayoutFormat.NonEddl;
        }
    }
}
