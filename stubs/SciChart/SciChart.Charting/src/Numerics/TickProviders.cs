// Stand-in for SciChart.Charting.Numerics.TickProviders (SciChart is not served here): a tick
// provider gives the values of an axis's major and minor ticks.
using System;
using System.Collections.Generic;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

namespace SciChart.Charting.Numerics.TickProviders
{
    /// <summary>Gives the tick values of an axis (untyped view).</summary>
    public interface ITickProvider
    {
        IComparable[] GetMajorTicks(IAxisParams axis);
        IComparable[] GetMinorTicks(IAxisParams axis);
    }

    /// <summary>Gives the tick values of an axis.</summary>
    public abstract class TickProvider<T> : ITickProvider where T : IComparable
    {
        public abstract IList<T> GetMajorTicks(IAxisParams axis);

        public abstract IList<T> GetMinorTicks(IAxisParams axis);

        IComparable[] ITickProvider.GetMajorTicks(IAxisParams axis) => ToComparables(GetMajorTicks(axis));

        IComparable[] ITickProvider.GetMinorTicks(IAxisParams axis) => ToComparables(GetMinorTicks(axis));

        private static IComparable[] ToComparables(IList<T> values)
        {
            var result = new IComparable[values?.Count ?? 0];
            for (var i = 0; i < result.Length; i++)
            {
                result[i] = values[i];
            }

            return result;
        }
    }

    /// <summary>
    /// Ticks of a numeric axis: ten major intervals across the visible range, five minor ones in
    /// each major interval.
    /// </summary>
    public class NumericTickProvider : TickProvider<double>
    {
        public override IList<double> GetMajorTicks(IAxisParams axis) => Ticks(axis, 10);

        public override IList<double> GetMinorTicks(IAxisParams axis) => Ticks(axis, 50);

        private static IList<double> Ticks(IAxisParams axis, int intervals)
        {
            var ticks = new List<double>();
            if (!(axis?.VisibleRange is DoubleRange range) || !range.IsDefined)
            {
                return ticks;
            }

            var step = range.Diff / intervals;
            for (var i = 0; i <= intervals; i++)
            {
                ticks.Add(range.Min + (i * step));
            }

            return ticks;
        }
    }
}
