// Stand-in for SciChart.Charting.ChartModifiers (SciChart is not served here): modifiers receive the
// surface's mouse events and change the axes' visible ranges (zoom, pan, zoom to extents).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Utility.Mouse;
using SciChart.Data.Model;

namespace SciChart.Charting.ChartModifiers
{
    /// <summary>Which axes a modifier acts on.</summary>
    public enum XyDirection
    {
        XDirection,
        YDirection,
        XYDirection,
    }

    /// <summary>A modifier of a surface.</summary>
    public interface IChartModifier
    {
        ISciChartSurface ParentSurface { get; set; }
        bool IsEnabled { get; set; }
        void OnModifierMouseDown(ModifierMouseArgs e);
        void OnModifierMouseMove(ModifierMouseArgs e);
        void OnModifierMouseUp(ModifierMouseArgs e);
        void OnModifierMouseWheel(ModifierMouseArgs e);
        void OnModifierDoubleClick(ModifierMouseArgs e);
    }

    /// <summary>The common part of the modifiers: the surface, its axes, the mouse event hooks.</summary>
    public abstract class ChartModifierBase : FrameworkElement, IChartModifier
    {
        public static readonly DependencyProperty ExecuteOnProperty = DependencyProperty.Register(
            nameof(ExecuteOn), typeof(ExecuteOn), typeof(ChartModifierBase), new PropertyMetadata(ExecuteOn.MouseLeftButton));

        public static readonly DependencyProperty XyDirectionProperty = DependencyProperty.Register(
            nameof(XyDirection), typeof(XyDirection), typeof(ChartModifierBase), new PropertyMetadata(XyDirection.XYDirection));

        public ISciChartSurface ParentSurface { get; set; }

        public ExecuteOn ExecuteOn { get => (ExecuteOn)GetValue(ExecuteOnProperty); set => SetValue(ExecuteOnProperty, value); }

        public XyDirection XyDirection { get => (XyDirection)GetValue(XyDirectionProperty); set => SetValue(XyDirectionProperty, value); }

        public IAxis XAxis => ParentSurface?.XAxis;

        public IEnumerable<IAxis> YAxes => ParentSurface?.YAxes ?? Enumerable.Empty<IAxis>();

        public virtual void OnModifierMouseDown(ModifierMouseArgs e)
        {
        }

        public virtual void OnModifierMouseMove(ModifierMouseArgs e)
        {
        }

        public virtual void OnModifierMouseUp(ModifierMouseArgs e)
        {
        }

        public virtual void OnModifierMouseWheel(ModifierMouseArgs e)
        {
        }

        public virtual void OnModifierDoubleClick(ModifierMouseArgs e)
        {
        }

        /// <summary>Scales a numeric range about its centre by the factor.</summary>
        protected static void Scale(IAxis axis, double factor)
        {
            if (axis?.VisibleRange is DoubleRange range && range.IsDefined)
            {
                var centre = (range.Min + range.Max) / 2;
                var half = range.Diff * factor / 2;
                axis.VisibleRange = new DoubleRange(centre - half, centre + half);
            }
        }
    }

    /// <summary>The mouse action a modifier runs on.</summary>
    public enum ExecuteOn
    {
        MouseLeftButton,
        MouseMiddleButton,
        MouseRightButton,
        MouseDoubleClick,
        MouseMove,
    }

    /// <summary>Pans the visible ranges while the mouse is dragged.</summary>
    public class ZoomPanModifier : ChartModifierBase
    {
        private Point? lastPoint;

        /// <summary>
        /// Every mouse button starts a drag here, because ExecuteOn is never checked. SciChart's
        /// ZoomPanModifier pans only on the button that ExecuteOn names.
        /// </summary>
        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            lastPoint = e.MousePoint;
        }

        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            if (lastPoint == null)
            {
                return;
            }

            var dx = e.MousePoint.X - lastPoint.Value.X;
            var dy = e.MousePoint.Y - lastPoint.Value.Y;
            lastPoint = e.MousePoint;
            if (XyDirection != XyDirection.YDirection)
            {
                Shift(XAxis, -dx);
            }

            if (XyDirection != XyDirection.XDirection)
            {
                foreach (var axis in YAxes)
                {
                    Shift(axis, dy);
                }
            }
        }

        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            lastPoint = null;
        }

        /// <summary>
        /// The pixel distance of the drag is added to the data range as it is, with no conversion
        /// through the axis. SciChart maps the drag into data units, so in this stub the range
        /// moves by screen pixels, not by data.
        /// </summary>
        private static void Shift(IAxis axis, double by)
        {
            if (axis?.VisibleRange is DoubleRange range)
            {
                axis.VisibleRange = new DoubleRange(range.Min + by, range.Max + by);
            }
        }
    }

    /// <summary>Zooms the visible ranges in or out as the wheel turns (10 % a notch).</summary>
    public class MouseWheelZoomModifier : ChartModifierBase
    {
        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            var factor = e.Delta > 0 ? 0.9 : e.Delta < 0 ? 1.0 / 0.9 : 1.0;
            if (XyDirection != XyDirection.YDirection)
            {
                Scale(XAxis, factor);
            }

            if (XyDirection != XyDirection.XDirection)
            {
                foreach (var axis in YAxes)
                {
                    Scale(axis, factor);
                }
            }
        }
    }

    /// <summary>Zooms the surface to the extents of its data on a double click.</summary>
    public class ZoomExtentsModifier : ChartModifierBase
    {
        /// <summary>
        /// This runs on every double click whatever ExecuteOn holds, whereas SciChart's
        /// ZoomExtentsModifier acts on the action that ExecuteOn names.
        /// </summary>
        public override void OnModifierDoubleClick(ModifierMouseArgs e)
        {
            ParentSurface?.ZoomExtents();
        }
    }

    /// <summary>A group of modifiers acting as one: each event goes to each child in turn.</summary>
    [ContentProperty(nameof(ChildModifiers))]
    public class ModifierGroup : ChartModifierBase
    {
        public ModifierGroup()
        {
            ChildModifiers = new ObservableCollection<IChartModifier>();
        }

        public ModifierGroup(params IChartModifier[] childModifiers) : this()
        {
            foreach (var modifier in childModifiers)
            {
                ChildModifiers.Add(modifier);
            }
        }

        public ObservableCollection<IChartModifier> ChildModifiers { get; }

        public override void OnModifierMouseDown(ModifierMouseArgs e) => ForEach(m => m.OnModifierMouseDown(e));

        public override void OnModifierMouseMove(ModifierMouseArgs e) => ForEach(m => m.OnModifierMouseMove(e));

        public override void OnModifierMouseUp(ModifierMouseArgs e) => ForEach(m => m.OnModifierMouseUp(e));

        public override void OnModifierMouseWheel(ModifierMouseArgs e) => ForEach(m => m.OnModifierMouseWheel(e));

        public override void OnModifierDoubleClick(ModifierMouseArgs e) => ForEach(m => m.OnModifierDoubleClick(e));

        private void ForEach(System.Action<IChartModifier> action)
        {
            foreach (var modifier in ChildModifiers.ToList())
            {
                modifier.ParentSurface = ParentSurface;
                if (modifier.IsEnabled)
                {
                    action(modifier);
                }
            }
        }
    }

    /// <summary>Shows a legend of the surface's series; a series can be kept out of it.</summary>
    public class LegendModifier : ChartModifierBase
    {
        public static readonly DependencyProperty IncludeSeriesProperty = DependencyProperty.RegisterAttached(
            "IncludeSeries", typeof(bool), typeof(LegendModifier), new PropertyMetadata(true));

        /// <summary>
        /// Nothing is drawn in this stub: ShowLegend only holds its value and LegendSeries only
        /// lists the series, whereas SciChart's LegendModifier builds a visible legend from them.
        /// </summary>
        public static readonly DependencyProperty ShowLegendProperty = DependencyProperty.Register(
            nameof(ShowLegend), typeof(bool), typeof(LegendModifier), new PropertyMetadata(false));

        public bool ShowLegend { get => (bool)GetValue(ShowLegendProperty); set => SetValue(ShowLegendProperty, value); }

        public static void SetIncludeSeries(DependencyObject element, bool value) => element.SetValue(IncludeSeriesProperty, value);

        public static bool GetIncludeSeries(DependencyObject element) => (bool)element.GetValue(IncludeSeriesProperty);

        /// <summary>The series the legend lists.</summary>
        public IEnumerable<IRenderableSeries> LegendSeries =>
            ParentSurface?.RenderableSeries.Where(s => !(s is DependencyObject d) || GetIncludeSeries(d)) ?? Enumerable.Empty<IRenderableSeries>();
    }
}
