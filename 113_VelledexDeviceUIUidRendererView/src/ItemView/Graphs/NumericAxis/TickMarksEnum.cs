/*
 * Four enums map the same size names to tick counts held as member values, split by height or
 * width and by major or minor ticks.
 */
namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs.NumericAxis
{
    /// <summary>
    /// Helps to Identify the number of major tickmarks to be rendered on the Y Axis 
    /// for Major ticks depending on the unit height
    /// </summary>
    public enum HeightMajorTickMarkCountEnum
    {
        ExtraExtraSmallChartTickMark = 2,

        ExtraSmallChartTickMark = 4,

        SmallChartTickMark = 5,

        /// <summary>
        /// Several members share the value 5, so they compare equal, and turning 5 back into a name
        /// may give any of them.
        /// </summary>
        MediumChartTickMark = 5,

        LargeChartTickMark = 5,

        ExtraLargeChartTickMark = 5,

        ExtraExtraLargeChartTickMark = 5,

        DefaultTickMarks = 5
    }

    /// <summary>
    /// These are the minor tick counts per height size; the three smallest sizes get 0 minor ticks.
    /// </summary>
    public enum HeightMinorTickMarkCountEnum
    {
        ExtraExtraSmallChartTickMark = 0,

        ExtraSmallChartTickMark = 0,

        SmallChartTickMark = 0,

        MediumChartTickMark = 9,

        LargeChartTickMark = 9,

        ExtraLargeChartTickMark = 9,

        ExtraExtraLargeChartTickMark = 13,

        DefaultTickMarks = 5
    }

    public enum WidthMajorTickMarkCountEnum
    {
        ExtraExtraSmallChartTickMark = 4,

        ExtraSmallChartTickMark = 4,

        SmallChartTickMark = 5,

        MediumChartTickMark = 7,

        LargeChartTickMark = 7,

        ExtraLargeChartTickMark = 7,

        ExtraExtraLargeChartTickMark = 10,

        DefaultTickMarks = 5
    }

    public enum WidthMinorTickMarkCountEnum
    {
        ExtraExtraSmallChartTickMark = 0,

        ExtraSmallChartTickMark = 0,

        SmallChartTickMark = 9,

        MediumChartTickMark = 13,

        LargeChartTickMark = 19,

        ExtraLargeChartTickMark = 25,

        ExtraExtraLargeChartTickMark = 37,

        /// <summary>
        /// The default is 5 here, although the two smallest width sizes give 0.
        /// </summary>
        DefaultTickMarks = 5
    }
}
