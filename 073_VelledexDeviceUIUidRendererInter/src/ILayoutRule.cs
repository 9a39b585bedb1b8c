/*
 * Read-only set of layout parameters: column counts, general and per-kind minimum column spans,
 * field height, margins, gutters, and flags for stretching, centering, row breaks and the layout
 * format.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// This interface defines rules for the layout.
    /// </summary>
    public interface ILayoutRule
    {
        int MaximumNumberOfColumnsPerRow { get; }
        int MinimumColumnWidthSpan { get; }
        int MaximumColumnWidthSpan { get; }
        int ColumnWidthSpan { get; }
        int MinimumImageColumnWidthSpan { get; }
        int MinimumGroupColumnWidthSpan { get; }
        int MinimumGroupWithinGroupColumnWidthSpan { get; }
        int MinimumCanvasColumnWidthSpan { get; }
        int MinimumFieldHeight { get; }
        int ComplexItemVerticalMargin { get; }
        /// <summary>
        /// A double, unlike the integer span limits, so it can express a fractional multiplier.
        /// </summary>
        double MaximumSpanMultiplier { get; }
        ushort MinimumNumberOfColumnsVisible { get; }
        ushort MinimumNumberOfFieldsVisible { get; }
        double CellMargin { get; }
        double CellGutter { get; }
        bool CanLayoutStretch { get; }
        bool IsLayoutCentered { get; }
        bool IsColumnRowBreaksEnabled { get; }
        bool IsColumnRowRuleEnabled { get; }
        int PercentagePerColumnGridLayout { get; }
        /// <summary>
        /// One of the LayoutFormat values, so a rule set is tied to one format.
        /// </summary>
        LayoutFormat LayoutFormatRule { get; }
        bool RowbreakOnNonInlineImages { get; }
    }
}
