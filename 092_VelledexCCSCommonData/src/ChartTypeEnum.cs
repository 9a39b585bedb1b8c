/*
 * Chart kinds valued by position, from Gauge at 0 to Line at 13.
 */
namespace Velledex.CCS.Common.Data
{
    public enum ChartTypeEnum
    {
        Gauge,
        HorizontalBar,
        Scope,
        Strip,
        Sweep,
        VerticalBar,
        Algebraic,
        Cam,
        Curve,
        Demand,
        LogAxis,
        Shedding,
        Coil,
        Line,
    }
}
