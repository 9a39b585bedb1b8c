// Stand-in for SciChart.Data.Model's ranges (SciChart is not served here): a range holds its minimum
// and maximum, gives their difference, and compares by value.
using System;

namespace SciChart.Data.Model
{
    /// <summary>A range of values (untyped view).</summary>
    public interface IRange
    {
        IComparable Min { get; set; }
        IComparable Max { get; set; }
        IComparable Diff { get; }
        bool IsDefined { get; }
        IRange SetMinMax(double min, double max);
        object Clone();

        /// <summary>The smallest range holding both ranges.</summary>
        IRange Union(IRange other);

        /// <summary>The range widened below and above by the given fractions of its length.</summary>
        IRange GrowBy(double minFraction, double maxFraction);
    }

    /// <summary>A range of values of one type.</summary>
    public interface IRange<T> : IRange where T : IComparable
    {
        new T Min { get; set; }
        new T Max { get; set; }
    }

    /// <summary>The common part of the typed ranges: the two ends, value equality.</summary>
    public abstract class Range<T> : IRange<T>, IEquatable<Range<T>> where T : IComparable
    {
        protected Range()
        {
        }

        protected Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public T Min { get; set; }

        public T Max { get; set; }

        IComparable IRange.Min { get => Min; set => Min = (T)value; }

        IComparable IRange.Max { get => Max; set => Max = (T)value; }

        IComparable IRange.Diff => DiffAsComparable();

        /// <summary>True when both ends are set and Min is not above Max.</summary>
        public virtual bool IsDefined => Min != null && Max != null && Min.CompareTo(Max) <= 0;

        protected abstract IComparable DiffAsComparable();

        public abstract IRange SetMinMax(double min, double max);

        public abstract object Clone();

        public IRange Union(IRange other)
        {
            var union = (Range<T>)Clone();
            if (other == null)
            {
                return union;
            }

            if (other.Min.CompareTo(union.Min) < 0)
            {
                union.Min = (T)other.Min;
            }

            if (other.Max.CompareTo(union.Max) > 0)
            {
                union.Max = (T)other.Max;
            }

            return union;
        }

        public IRange GrowBy(double minFraction, double maxFraction)
        {
            double min = Convert.ToDouble(Min, System.Globalization.CultureInfo.InvariantCulture);
            double max = Convert.ToDouble(Max, System.Globalization.CultureInfo.InvariantCulture);
            double length = max - min;
            return ((IRange)Clone()).SetMinMax(min - (length * minFraction), max + (length * maxFraction));
        }

        public bool Equals(Range<T> other) => other != null && other.GetType() == GetType() && Equals(Min, other.Min) && Equals(Max, other.Max);

        public override bool Equals(object obj) => Equals(obj as Range<T>);

        public override int GetHashCode() => ((Min?.GetHashCode() ?? 0) * 397) ^ (Max?.GetHashCode() ?? 0);

        public override string ToString() => $"{GetType().Name} {{Min={Min}, Max={Max}}}";
    }

    /// <summary>A range of doubles.</summary>
    public class DoubleRange : Range<double>
    {
        public DoubleRange()
        {
        }

        public DoubleRange(double min, double max) : base(min, max)
        {
        }

        public double Diff => Max - Min;

        public override bool IsDefined => !double.IsNaN(Min) && !double.IsNaN(Max) && Min <= Max;

        protected override IComparable DiffAsComparable() => Diff;

        public override IRange SetMinMax(double min, double max)
        {
            Min = min;
            Max = max;
            return this;
        }

        public override object Clone() => new DoubleRange(Min, Max);
    }

    /// <summary>A range of dates and times.</summary>
    public class DateRange : Range<DateTime>
    {
        public DateRange()
        {
        }

        public DateRange(DateTime min, DateTime max) : base(min, max)
        {
        }

        public TimeSpan Diff => Max - Min;

        protected override IComparable DiffAsComparable() => Diff;

        /// <summary>Takes the ends as tick counts.</summary>
        public override IRange SetMinMax(double min, double max)
        {
            Min = new DateTime((long)min);
            Max = new DateTime((long)max);
            return this;
        }

        public override object Clone() => new DateRange(Min, Max);
    }
}
