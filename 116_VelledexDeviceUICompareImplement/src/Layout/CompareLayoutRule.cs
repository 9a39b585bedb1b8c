/*
 * Configures a layout rule for the compare view by setting column, field, spacing and centering
 * values in the constructor and selecting the Compare layout format, so each new instance starts
 * with the same settings.
 */
using Velledex.DeviceUI.UidRenderer.Common.LayoutRules;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.Compare.Implementation.Layout
{
    public class CompareLayoutRule : LayoutRule
    {
        public CompareLayoutRule()
        {
            MaximumNumberOfColumnsPerRow = 9999;
            MinimumColumnWidthSpan = 200;
            MinimumImageColumnWidthSpan = 220;
            MinimumFieldHeight = 45;
            MaximumSpanMultiplier = 1.5;
            MinimumNumberOfColumnsVisible = 3;
            MinimumNumberOfFieldsVisible = 15;
            CellMargin = 2.5;
            CellGutter = 2.5;
            IsColumnRowBreaksEnabled = false;
            IsColumnRowRuleEnabled = false;
            IsLayoutCentered = true;
            PercentagePerColumnGridLayout = 20;

            // Compare view is using only half of the display resolution
            LayoutFormatRule = LayoutFormat.Compare;
        }
    }
}
