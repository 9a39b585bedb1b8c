// Stand-in for SciChart.Charting.XyDirection (SciChart is not served here): the directions a chart
// modifier acts in.
namespace SciChart.Charting
{
    public enum XyDirection
    {
        XDirection,
        YDirection,
        XYDirection,
    }
}
