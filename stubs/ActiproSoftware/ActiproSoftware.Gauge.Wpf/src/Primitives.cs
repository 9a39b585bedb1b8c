// Stand-in for ActiproSoftware.Windows.Controls.Gauge.Primitives (Actipro is not served here): the
// base classes of the gauges' pointers, tick sets, tick marks, ranges and scales. They hold their
// values and draw nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Gauge;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/gauge", "ActiproSoftware.Windows.Controls.Gauge")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/gauge", "ActiproSoftware.Windows.Controls.Gauge.Primitives")]

namespace ActiproSoftware.Windows.Controls.Gauge.Primitives
{
    /// <summary>A pointer of a gauge: its value; a change of the value raises ValueChanged.</summary>
    public abstract class PointerBase : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(PointerBase), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ValueChanged), RoutingStrategy.Bubble, typeof(DoublePropertyChangedRoutedEventHandler), typeof(PointerBase));

        public static readonly DependencyProperty BorderWidthProperty = DependencyProperty.Register(
            nameof(BorderWidth), typeof(double), typeof(PointerBase), new PropertyMetadata(0.0));

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        /// <summary>The width of the pointer's border.</summary>
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }

        public event DoublePropertyChangedRoutedEventHandler ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pointer = (PointerBase)d;
            pointer.RaiseEvent(new DoublePropertyChangedRoutedEventArgs(ValueChangedEvent, pointer, (double)e.OldValue, (double)e.NewValue));
        }
    }

    /// <summary>A set of ticks of a scale: its value range and whether it is logarithmic, with its pointers and ranges.</summary>
    public abstract class TickSetBase : FrameworkElement
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(double), typeof(TickSetBase), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(double), typeof(TickSetBase), new PropertyMetadata(100.0));

        public static readonly DependencyProperty IsLogarithmicProperty = DependencyProperty.RegisterAttached(
            nameof(IsLogarithmic), typeof(bool), typeof(TickSetBase), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty IntervalTypeProperty = DependencyProperty.Register(
            nameof(IntervalType), typeof(IntervalType), typeof(TickSetBase), new PropertyMetadata(IntervalType.EqualDistances));

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }

        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        public bool IsLogarithmic { get => (bool)GetValue(IsLogarithmicProperty); set => SetValue(IsLogarithmicProperty, value); }

        public IntervalType IntervalType { get => (IntervalType)GetValue(IntervalTypeProperty); set => SetValue(IntervalTypeProperty, value); }

        public ObservableCollection<PointerBase> Pointers { get; } = new ObservableCollection<PointerBase>();

        public ObservableCollection<RangeBase> Ranges { get; } = new ObservableCollection<RangeBase>();

        public ObservableCollection<FrameworkElement> Ticks { get; } = new ObservableCollection<FrameworkElement>();
    }

    /// <summary>
    /// Tick marks (or labels) of a tick set at the values <see cref="GetValues"/> gives; by default
    /// <see cref="Count"/> values spread evenly from the tick set's minimum to its maximum.
    /// </summary>
    public abstract class TickMarkBase : Control
    {
        public static readonly DependencyProperty CountProperty = DependencyProperty.Register(
            nameof(Count), typeof(int), typeof(TickMarkBase), new PropertyMetadata(11));

        public int Count { get => (int)GetValue(CountProperty); set => SetValue(CountProperty, value); }

        /// <summary>The tick set the marks belong to (set by the tick set's owner).</summary>
        public TickSetBase TickSet { get; set; }

        /// <summary>The tick set's minimum.</summary>
        public double Minimum => TickSet?.Minimum ?? 0.0;

        /// <summary>The tick set's maximum.</summary>
        public double Maximum => TickSet?.Maximum ?? 100.0;

        /// <summary>Whether the tick set is logarithmic.</summary>
        public bool IsLogarithmic => TickSet?.IsLogarithmic ?? false;

        /// <summary>The values the marks stand at.</summary>
        public DoubleCollection Values => GetValues();

        protected virtual DoubleCollection GetValues()
        {
            var values = new DoubleCollection();
            double minimum = TickSet?.Minimum ?? 0.0;
            double maximum = TickSet?.Maximum ?? 100.0;
            int count = Math.Max(Count, 2);
            for (int i = 0; i < count; i++)
            {
                values.Add(minimum + ((maximum - minimum) * i / (count - 1)));
            }

            return values;
        }
    }

    /// <summary>Labels of the tick marks: the value written with the format.</summary>
    public abstract class TickLabelBase : TickMarkBase
    {
        public static readonly DependencyProperty TextFormatProperty = DependencyProperty.Register(
            nameof(TextFormat), typeof(string), typeof(TickLabelBase), new PropertyMetadata(null));

        public string TextFormat { get => (string)GetValue(TextFormatProperty); set => SetValue(TextFormatProperty, value); }
    }

    /// <summary>A coloured range of a tick set.</summary>
    public abstract class RangeBase : Control
    {
        public static readonly DependencyProperty StartValueProperty = DependencyProperty.Register(
            nameof(StartValue), typeof(double), typeof(RangeBase), new PropertyMetadata(0.0));

        public static readonly DependencyProperty EndValueProperty = DependencyProperty.Register(
            nameof(EndValue), typeof(double), typeof(RangeBase), new PropertyMetadata(0.0));

        public static readonly DependencyProperty HasDropShadowProperty = DependencyProperty.Register(
            nameof(HasDropShadow), typeof(bool), typeof(RangeBase), new PropertyMetadata(true));

        public static readonly DependencyProperty ScalePlacementProperty = DependencyProperty.Register(
            nameof(ScalePlacement), typeof(ScalePlacement), typeof(RangeBase), new PropertyMetadata(ScalePlacement.Overlay));

        public static readonly DependencyProperty ScaleOffsetProperty = DependencyProperty.Register(
            nameof(ScaleOffset), typeof(Unit), typeof(RangeBase), new PropertyMetadata(default(Unit)));

        public double StartValue { get => (double)GetValue(StartValueProperty); set => SetValue(StartValueProperty, value); }

        public double EndValue { get => (double)GetValue(EndValueProperty); set => SetValue(EndValueProperty, value); }

        public bool HasDropShadow { get => (bool)GetValue(HasDropShadowProperty); set => SetValue(HasDropShadowProperty, value); }

        public ScalePlacement ScalePlacement { get => (ScalePlacement)GetValue(ScalePlacementProperty); set => SetValue(ScalePlacementProperty, value); }

        public Unit ScaleOffset { get => (Unit)GetValue(ScaleOffsetProperty); set => SetValue(ScaleOffsetProperty, value); }
    }
}
