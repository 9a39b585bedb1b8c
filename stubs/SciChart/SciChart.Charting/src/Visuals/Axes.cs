// Stand-in for SciChart.Charting.Visuals.Axes (SciChart is not served here): axes are plain WPF
// controls holding their ranges and settings; they draw nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.Axes
{
    /// <summary>When an axis takes its visible range from its data.</summary>
    public enum AutoRange
    {
        Once,
        Always,
        Never,
    }

    /// <summary>The side of the chart an axis is placed on.</summary>
    public enum AxisAlignment
    {
        Default,
        Left,
        Right,
        Top,
        Bottom,
    }

    /// <summary>The values a tick provider works from.</summary>
    public interface IAxisParams
    {
        IRange VisibleRange { get; set; }
        IRange VisibleRangeLimit { get; set; }
        bool IsXAxis { get; }
    }

    /// <summary>An axis of a chart.</summary>
    public interface IAxis : IAxisParams
    {
        /// <summary>Asks for the axis to be measured and drawn again.</summary>
        void InvalidateElement();

        string Id { get; set; }
        AutoRange AutoRange { get; set; }
        IRange GrowBy { get; set; }
        object AxisTitle { get; set; }
        AxisAlignment AxisAlignment { get; set; }
        bool DrawMajorGridLines { get; set; }
        ITickProvider TickProvider { get; set; }
        ILabelProvider LabelProvider { get; set; }
        string TextFormatting { get; set; }

        /// <summary>The range of the data the axis shows (null when it knows none).</summary>
        IRange GetMaximumRange();
    }

    /// <summary>The properties the axes share, by their owning part.</summary>
    public static class AxisCore
    {
        public static readonly DependencyProperty VisibleRangeProperty = AxisBase.VisibleRangeProperty;

        public static readonly DependencyProperty AxisTitleProperty = AxisBase.AxisTitleProperty;
    }

    /// <summary>The title of an axis.</summary>
    public class AxisTitle : ContentControl
    {
    }

    /// <summary>
    /// The common part of the axes: the visible range and its limit (a visible range is clipped to
    /// the limit), auto-ranging, title, alignment and tick settings.
    /// </summary>
    public abstract class AxisBase : Control, IAxis
    {
        public static readonly DependencyProperty VisibleRangeProperty = DependencyProperty.Register(
            nameof(VisibleRange), typeof(IRange), typeof(AxisBase), new PropertyMetadata(null, null, CoerceVisibleRange));

        public static readonly DependencyProperty VisibleRangeLimitProperty = DependencyProperty.Register(
            nameof(VisibleRangeLimit), typeof(IRange), typeof(AxisBase), new PropertyMetadata(null, (d, e) => d.CoerceValue(VisibleRangeProperty)));

        public static readonly DependencyProperty IdProperty = DependencyProperty.Register(
            nameof(Id), typeof(string), typeof(AxisBase), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty AutoRangeProperty = DependencyProperty.Register(
            nameof(AutoRange), typeof(AutoRange), typeof(AxisBase), new PropertyMetadata(AutoRange.Once));

        public static readonly DependencyProperty GrowByProperty = DependencyProperty.Register(
            nameof(GrowBy), typeof(IRange), typeof(AxisBase), new PropertyMetadata(null));

        public static readonly DependencyProperty AxisTitleProperty = DependencyProperty.Register(
            nameof(AxisTitle), typeof(object), typeof(AxisBase), new PropertyMetadata(null));

        public static readonly DependencyProperty AxisAlignmentProperty = DependencyProperty.Register(
            nameof(AxisAlignment), typeof(AxisAlignment), typeof(AxisBase), new PropertyMetadata(AxisAlignment.Default));

        public static readonly DependencyProperty DrawMajorGridLinesProperty = DependencyProperty.Register(
            nameof(DrawMajorGridLines), typeof(bool), typeof(AxisBase), new PropertyMetadata(true));

        public static readonly DependencyProperty DrawMinorGridLinesProperty = DependencyProperty.Register(
            nameof(DrawMinorGridLines), typeof(bool), typeof(AxisBase), new PropertyMetadata(true));

        public static readonly DependencyProperty TickProviderProperty = DependencyProperty.Register(
            nameof(TickProvider), typeof(ITickProvider), typeof(AxisBase), new PropertyMetadata(null));

        public static readonly DependencyProperty LabelProviderProperty = DependencyProperty.Register(
            nameof(LabelProvider), typeof(ILabelProvider), typeof(AxisBase), new PropertyMetadata(null));

        public static readonly DependencyProperty TextFormattingProperty = DependencyProperty.Register(
            nameof(TextFormatting), typeof(string), typeof(AxisBase), new PropertyMetadata(null));

        public static readonly DependencyProperty MajorDeltaProperty = DependencyProperty.Register(
            nameof(MajorDelta), typeof(IComparable), typeof(AxisBase), new PropertyMetadata(null));

        public static readonly DependencyProperty MinorDeltaProperty = DependencyProperty.Register(
            nameof(MinorDelta), typeof(IComparable), typeof(AxisBase), new PropertyMetadata(null));

        public static readonly DependencyProperty AutoTicksProperty = DependencyProperty.Register(
            nameof(AutoTicks), typeof(bool), typeof(AxisBase), new PropertyMetadata(true));

        public static readonly DependencyProperty TitleStyleProperty = DependencyProperty.Register(
            nameof(TitleStyle), typeof(Style), typeof(AxisBase), new PropertyMetadata(null));

        /// <summary>The style of the axis title (an <see cref="AxisTitle"/>).</summary>
        public Style TitleStyle { get => (Style)GetValue(TitleStyleProperty); set => SetValue(TitleStyleProperty, value); }

        /// <summary>Asks for the axis to be measured and drawn again.</summary>
        public void InvalidateElement()
        {
            InvalidateMeasure();
            InvalidateVisual();
        }

        public IRange VisibleRange { get => (IRange)GetValue(VisibleRangeProperty); set => SetValue(VisibleRangeProperty, value); }

        public IRange VisibleRangeLimit { get => (IRange)GetValue(VisibleRangeLimitProperty); set => SetValue(VisibleRangeLimitProperty, value); }

        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }

        public AutoRange AutoRange { get => (AutoRange)GetValue(AutoRangeProperty); set => SetValue(AutoRangeProperty, value); }

        public IRange GrowBy { get => (IRange)GetValue(GrowByProperty); set => SetValue(GrowByProperty, value); }

        public object AxisTitle { get => GetValue(AxisTitleProperty); set => SetValue(AxisTitleProperty, value); }

        public AxisAlignment AxisAlignment { get => (AxisAlignment)GetValue(AxisAlignmentProperty); set => SetValue(AxisAlignmentProperty, value); }

        public bool DrawMajorGridLines { get => (bool)GetValue(DrawMajorGridLinesProperty); set => SetValue(DrawMajorGridLinesProperty, value); }

        public bool DrawMinorGridLines { get => (bool)GetValue(DrawMinorGridLinesProperty); set => SetValue(DrawMinorGridLinesProperty, value); }

        public ITickProvider TickProvider { get => (ITickProvider)GetValue(TickProviderProperty); set => SetValue(TickProviderProperty, value); }

        public ILabelProvider LabelProvider { get => (ILabelProvider)GetValue(LabelProviderProperty); set => SetValue(LabelProviderProperty, value); }

        public string TextFormatting { get => (string)GetValue(TextFormattingProperty); set => SetValue(TextFormattingProperty, value); }

        public IComparable MajorDelta { get => (IComparable)GetValue(MajorDeltaProperty); set => SetValue(MajorDeltaProperty, value); }

        public IComparable MinorDelta { get => (IComparable)GetValue(MinorDeltaProperty); set => SetValue(MinorDeltaProperty, value); }

        public bool AutoTicks { get => (bool)GetValue(AutoTicksProperty); set => SetValue(AutoTicksProperty, value); }

        /// <summary>True for an axis placed along the X direction.</summary>
        public bool IsXAxis { get; set; }

        /// <summary>The data range this axis shows, set by whoever knows the data (null by default).</summary>
        public IRange DataRange { get; set; }

        /// <summary>
        /// Returns DataRange, which stays null until someone sets it. SciChart's axes instead work
        /// out their maximum range from the data series of the renderable series on their surface.
        /// With no DataRange set, ZoomExtents leaves this axis's visible range as it is.
        /// </summary>
        public virtual IRange GetMaximumRange() => DataRange;

        private static object CoerceVisibleRange(DependencyObject d, object value)
        {
            var axis = (AxisBase)d;
            var range = value as IRange;
            var limit = axis.VisibleRangeLimit;
            if (range == null || limit == null || range.GetType() != limit.GetType())
            {
                return value;
            }

            var clipped = (IRange)range.Clone();
            if (clipped.Min.CompareTo(limit.Min) < 0)
            {
                clipped.Min = limit.Min;
            }

            if (clipped.Max.CompareTo(limit.Max) > 0)
            {
                clipped.Max = limit.Max;
            }

            return clipped;
        }
    }

    /// <summary>An axis of doubles.</summary>
    public class NumericAxis : AxisBase
    {
        public NumericAxis()
        {
            VisibleRange = new DoubleRange(0, 10);
        }

        public static readonly DependencyProperty ScientificNotationProperty = DependencyProperty.Register(
            nameof(ScientificNotation), typeof(ScientificNotation), typeof(NumericAxis), new PropertyMetadata(ScientificNotation.None));

        public ScientificNotation ScientificNotation { get => (ScientificNotation)GetValue(ScientificNotationProperty); set => SetValue(ScientificNotationProperty, value); }
    }

    /// <summary>How a numeric axis writes large or small numbers.</summary>
    public enum ScientificNotation
    {
        None,
        Normalized,
        E,
        LogarithmicBase,
    }

    /// <summary>An axis of dates and times.</summary>
    public class DateTimeAxis : AxisBase
    {
        public DateTimeAxis()
        {
            IsXAxis = true;
            VisibleRange = new DateRange(DateTime.Today, DateTime.Today.AddDays(1));
        }

        public static readonly DependencyProperty SubDayTextFormattingProperty = DependencyProperty.Register(
            nameof(SubDayTextFormatting), typeof(string), typeof(DateTimeAxis), new PropertyMetadata(null));

        public string SubDayTextFormatting { get => (string)GetValue(SubDayTextFormattingProperty); set => SetValue(SubDayTextFormattingProperty, value); }
    }

}

namespace SciChart.Charting.Visuals.Axes.LogarithmicAxis
{
    using SciChart.Charting.Visuals.Axes;

    /// <summary>A numeric axis on a logarithmic scale.</summary>
    public class LogarithmicNumericAxis : NumericAxis
    {
        public static readonly DependencyProperty LogarithmicBaseProperty = DependencyProperty.Register(
            nameof(LogarithmicBase), typeof(double), typeof(LogarithmicNumericAxis), new PropertyMetadata(10.0));

        public LogarithmicNumericAxis()
        {
            VisibleRange = new DoubleRange(1, 10);
        }

        public double LogarithmicBase { get => (double)GetValue(LogarithmicBaseProperty); set => SetValue(LogarithmicBaseProperty, value); }
    }
}
