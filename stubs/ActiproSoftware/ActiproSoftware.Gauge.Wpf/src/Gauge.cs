// Stand-in for ActiproSoftware.Windows.Controls.Gauge (Actipro is not served here): circular and
// linear gauges as plain WPF controls holding their scales, tick sets, ranges and pointers.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ActiproSoftware.Windows.Controls.Gauge.Primitives;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    /// <summary>How the intervals of a tick set are spaced.</summary>
    public enum IntervalType
    {
        EqualDistances,
        Logarithmic,
        InverseLogarithmic,
    }

    /// <summary>Where a range is drawn against the scale.</summary>
    public enum ScalePlacement
    {
        Overlay,
        Inside,
        Outside,
    }

    /// <summary>Which end of the scale a pointer bar grows from.</summary>
    public enum PointerBarOrigin
    {
        StartValue,
        EndValue,
        Zero,
    }

    /// <summary>The shape of a needle.</summary>
    public enum PointerNeedleType
    {
        Arrow,
        Classic,
        Dart,
        PinTip,
        Rectangle,
        RectTip,
        ShortSpear,
        Spear,
        Spike,
        ThinLine,
        TriangleTip,
    }

    /// <summary>A length in device-independent units.</summary>
    public struct Unit : IEquatable<Unit>
    {
        public Unit(double value)
        {
            Value = value;
        }

        public double Value { get; }

        public static explicit operator Unit(double value) => new Unit(value);

        public static implicit operator double(Unit unit) => unit.Value;

        public bool Equals(Unit other) => Value.Equals(other.Value);

        public override bool Equals(object obj) => obj is Unit other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>A round gauge with its scales.</summary>
    [ContentProperty(nameof(Scales))]
    public class CircularGauge : Control
    {
        public CircularScaleCollection Scales { get; } = new CircularScaleCollection();
    }

    public class CircularScaleCollection : ObservableCollection<CircularScale>
    {
    }

    /// <summary>A scale of a round gauge with its tick sets.</summary>
    [ContentProperty(nameof(TickSets))]
    public class CircularScale : FrameworkElement
    {
        public ObservableCollection<CircularTickSet> TickSets { get; } = new ObservableCollection<CircularTickSet>();
    }

    /// <summary>A tick set of a round scale.</summary>
    public class CircularTickSet : TickSetBase
    {
    }

    /// <summary>A needle pointing at its value.</summary>
    public class CircularPointerNeedle : PointerBase
    {
        public static readonly DependencyProperty NeedleTypeProperty = DependencyProperty.Register(
            nameof(NeedleType), typeof(PointerNeedleType), typeof(CircularPointerNeedle), new PropertyMetadata(PointerNeedleType.Arrow));

        public PointerNeedleType NeedleType { get => (PointerNeedleType)GetValue(NeedleTypeProperty); set => SetValue(NeedleTypeProperty, value); }
    }

    /// <summary>A coloured range of a round scale.</summary>
    public class CircularRange : RangeBase
    {
    }

    public class CircularTickMarkMajor : TickMarkBase
    {
    }

    public class CircularTickMarkMinor : TickMarkBase
    {
        public CircularTickMarkMinor()
        {
            Count = 51;
        }
    }

    public class CircularTickLabelMajor : TickLabelBase
    {
    }

    /// <summary>One tick mark at its own value.</summary>
    public class CircularTickMarkCustom : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(CircularTickMarkCustom), new PropertyMetadata(0.0));

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    }

    /// <summary>One label with its text at its own value.</summary>
    public class CircularTickLabelCustom : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(CircularTickLabelCustom), new PropertyMetadata(0.0));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(CircularTickLabelCustom), new PropertyMetadata(null));

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    public class MajorTickMarkLabelCollection : ObservableCollection<TickLabelBase>
    {
    }

    public class MinorTickMarkCollection : ObservableCollection<TickMarkBase>
    {
    }

    public class MicroTickMarkCollection : ObservableCollection<TickMarkBase>
    {
    }

    /// <summary>A straight gauge with its scales; its orientation is an attached property.</summary>
    [ContentProperty(nameof(Scales))]
    public class LinearGauge : Control
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.RegisterAttached(
            "Orientation", typeof(Orientation), typeof(LinearGauge), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.Inherits));

        public ObservableCollection<LinearScale> Scales { get; } = new ObservableCollection<LinearScale>();

        public static void SetOrientation(DependencyObject element, Orientation value) => element.SetValue(OrientationProperty, value);

        public static Orientation GetOrientation(DependencyObject element) => (Orientation)element.GetValue(OrientationProperty);
    }

    /// <summary>A scale of a straight gauge with its tick sets and pointers.</summary>
    [ContentProperty(nameof(TickSets))]
    public class LinearScale : FrameworkElement
    {
        public ObservableCollection<LinearTickSet> TickSets { get; } = new ObservableCollection<LinearTickSet>();

        public ObservableCollection<PointerBase> Pointers { get; } = new ObservableCollection<PointerBase>();
    }

    /// <summary>A tick set of a straight scale.</summary>
    public class LinearTickSet : TickSetBase
    {
    }

    /// <summary>A bar growing from its origin to its value.</summary>
    public class LinearPointerBar : PointerBase
    {
        public static readonly DependencyProperty BarOriginProperty = DependencyProperty.Register(
            nameof(BarOrigin), typeof(PointerBarOrigin), typeof(LinearPointerBar), new PropertyMetadata(PointerBarOrigin.StartValue));

        public PointerBarOrigin BarOrigin { get => (PointerBarOrigin)GetValue(BarOriginProperty); set => SetValue(BarOriginProperty, value); }
    }

    /// <summary>A marker at its value.</summary>
    public class LinearPointerMarker : PointerBase
    {
    }

    /// <summary>A coloured range of a straight scale.</summary>
    public class LinearRange : RangeBase
    {
    }

    public class LinearTickMarkMajor : TickMarkBase
    {
    }

    public class LinearTickLabelMajor : TickLabelBase
    {
    }
}
