/*
 * A fixed preset of layout settings: the constructor assigns constant values to settings inherited
 * from LayoutRule and marks the rule with the CriticalParameters layout format.
 */
using Velledex.CCS.Async;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.LayoutRules
{
    public class CriticalParametersLayoutRule : LayoutRule
    {
        #region Constructors

        public CriticalParametersLayoutRule()
        {
            this.MaximumNumberOfColumnsPerRow = 9999;
            // The starting column width of 300 sits inside the 250 to 450 range set by the next
            // two lines. The canvas, group, nested-group and image columns each get their own
            // lower limit.
            this.ColumnWidthSpan = 300;
            this.MinimumColumnWidthSpan = 250;
            this.MaximumColumnWidthSpan = 450;
            this.MinimumCanvasColumnWidthSpan = 316;
            this.MinimumGroupColumnWidthSpan = 293;
            this.MinimumGroupWithinGroupColumnWidthSpan = 276;
            this.MinimumImageColumnWidthSpan = 220;
            // This change allows parameters with textboxes to draw correctly on the CP screen while Browse mode is active
            this.MinimumFieldHeight = 45;
            this.MaximumSpanMultiplier = 1.5;
            this.MinimumNumberOfColumnsVisible = 3;
            this.MinimumNumberOfFieldsVisible = 15;
            this.CellMargin = 2.5;
            this.CellGutter = 2.5;
            // Row breaks and the row rule are turned off, while stretching and centering are
            // turned on.
            this.IsColumnRowBreaksEnabled = false;
            this.IsColumnRowRuleEnabled = false;
            this.CanLayoutStretch = true;
            this.IsLayoutCentered = true;
            this.PercentagePerColumnGridLayout = 20;
			this.LayoutFormatRule = LayoutFormat.CriticalParameters;
        }

        #endregion
    }
}
