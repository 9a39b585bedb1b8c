// Stand-in for SciChart.Charting.Model.DataSeries (SciChart is not served here): a data series
// appends and holds its X and Y points.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SciChart.Data.Model;

namespace SciChart.Charting.Model.DataSeries
{
    /// <summary>A series of points (untyped view).</summary>
    public interface IDataSeries
    {
        string SeriesName { get; set; }
        int Count { get; }
        bool HasValues { get; }
        bool AcceptsUnsortedData { get; set; }
        IList XValues { get; }
        IList YValues { get; }
        IRange XRange { get; }
        IRange YRange { get; }
        void Clear();
        void RemoveAt(int index);
        event EventHandler DataSeriesChanged;
    }

    /// <summary>A series of points with typed X and Y values.</summary>
    public interface IDataSeries<TX, TY> : IDataSeries
        where TX : IComparable
        where TY : IComparable
    {
        new IList<TX> XValues { get; }
        new IList<TY> YValues { get; }
        void Append(TX x, TY y);
        void Append(IEnumerable<TX> x, IEnumerable<TY> y);
    }

    /// <summary>An X-Y series (untyped view).</summary>
    public interface IXyDataSeries : IDataSeries
    {
    }

    /// <summary>An X-Y series with typed values.</summary>
    public interface IXyDataSeries<TX, TY> : IDataSeries<TX, TY>, IXyDataSeries
        where TX : IComparable
        where TY : IComparable
    {
    }

    /// <summary>
    /// Holds X-Y points in the order they are appended.
    /// </summary>
    public class XyDataSeries<TX, TY> : IXyDataSeries<TX, TY>
        where TX : IComparable
        where TY : IComparable
    {
        private readonly List<TX> xValues = new List<TX>();
        private readonly List<TY> yValues = new List<TY>();
        private readonly object sync = new object();

        public XyDataSeries()
        {
        }

        public string SeriesName { get; set; }

        /// <summary>
        /// This flag is only stored: Append keeps points in any X order whatever it says, whereas
        /// SciChart's XyDataSeries throws when unsorted X values are appended while it is false.
        /// </summary>
        public bool AcceptsUnsortedData { get; set; }

        public int Count
        {
            get { lock (sync) return xValues.Count; }
        }

        public bool HasValues => Count > 0;

        public IList<TX> XValues => xValues;

        public IList<TY> YValues => yValues;

        IList IDataSeries.XValues => xValues;

        IList IDataSeries.YValues => yValues;

        public IRange XRange => RangeOf(xValues);

        public IRange YRange => RangeOf(yValues);

        public event EventHandler DataSeriesChanged;

        public void Append(TX x, TY y)
        {
            lock (sync)
            {
                xValues.Add(x);
                yValues.Add(y);
            }

            DataSeriesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Append(IEnumerable<TX> x, IEnumerable<TY> y)
        {
            var ys = y.ToList();
            var i = 0;
            foreach (var xValue in x)
            {
                Append(xValue, ys[i++]);
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                xValues.Clear();
                yValues.Clear();
            }

            DataSeriesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveAt(int index)
        {
            lock (sync)
            {
                xValues.RemoveAt(index);
                yValues.RemoveAt(index);
            }

            DataSeriesChanged?.Invoke(this, EventArgs.Empty);
        }

        private static IRange RangeOf<T>(List<T> values) where T : IComparable
        {
            if (values.Count == 0)
            {
                return null;
            }

            var min = values.Min();
            var max = values.Max();
            switch (min)
            {
                case DateTime minDate:
                    return new DateRange(minDate, (DateTime)(object)max);
                default:
                    return new DoubleRange(Convert.ToDouble(min), Convert.ToDouble(max));
            }
        }
    }
}
