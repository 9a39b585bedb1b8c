/*
 * Size choices for height and width, valued by position from XxxSmall at 0 to Percentage200 at 27.
 */
namespace Velledex.CCS.Common.Data
{
    public enum HeightAndWidthEnum
    {
        XxxSmall,
        XxSmall,
        XSmall,
        Small,
        Medium,
        Large,
        XLarge,
        XxLarge,
        /// <summary>
        /// EddDisplaySizeDefault is 8 by position, and UNDEFINED shares that value.
        /// </summary>
        EddDisplaySizeDefault,
        EddDisplaySizeQVGA,
        EddDisplaySizeSVGA,
        EddDisplaySizeVGA,
        EddDisplaySize8x3,
        EddDisplaySize8x4,
        EddDisplaySize12x2,
        EddDisplaySize20x4,
        Fixed,
        Infinite,
        WIDTH,
        Auto,
        /// <summary>
        /// The percentage members hold positions 20 to 27, not the percentages themselves.
        /// </summary>
        Percentage25,
        Percentage33,
        Percentage50,
        Percentage66,
        Percentage75,
        Percentage100,
        Percentage150,
        Percentage200,

        // Other spellings of the members above.
        UNDEFINED = EddDisplaySizeDefault,
    }
}
