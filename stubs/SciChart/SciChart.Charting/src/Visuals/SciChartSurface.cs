// Stand-in for SciChart.Charting.Visuals.SciChartSurface (SciChart is not served here): a plain WPF
// control holding its axes, series, annotations and modifiers; it draws nothing.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;

[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Axes")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Axes.LabelProviders")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Axes.LogarithmicAxis")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.RenderableSeries")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Annotations")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.PointMarkers")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.ChartModifiers")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Model.DataSeries")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Numerics.TickProviders")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.ViewportManagers")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Model")]

namespace SciChart.Charting.Visuals
{
    /// <summary>A chart surface.</summary>
    public interface ISciChartSurface
    {
        IAxis XAxis { get; set; }
        AxisCollection XAxes { get; }
        AxisCollection YAxes { get; }
        ObservableCollection<IRenderableSeries> RenderableSeries { get; }
        AnnotationCollection Annotations { get; }
        IViewportManager ViewportManager { get; set; }
        IChartModifier ChartModifier { get; set; }
        void ZoomExtents();
        void InvalidateElement();
    }

    /// <summary>
    /// A chart surface holding its axes, series, annotations, viewport manager and modifier.
    /// ZoomExtents sets each axis's visible range to its data range where it has one.
    /// </summary>
    public class SciChartSurface : Control, ISciChartSurface
    {
        public static readonly DependencyProperty ViewportManagerProperty = DependencyProperty.Register(
            nameof(ViewportManager), typeof(IViewportManager), typeof(SciChartSurface), new PropertyMetadata(null, OnViewportManagerChanged));

        public static readonly DependencyProperty ChartModifierProperty = DependencyProperty.Register(
            nameof(ChartModifier), typeof(IChartModifier), typeof(SciChartSurface), new PropertyMetadata(null, OnChartModifierChanged));

        public static readonly DependencyProperty ChartTitleProperty = DependencyProperty.Register(
            nameof(ChartTitle), typeof(string), typeof(SciChartSurface), new PropertyMetadata(null));

        public SciChartSurface()
        {
            XAxes = new AxisCollection();
            YAxes = new AxisCollection();
            RenderableSeries = new ObservableCollection<IRenderableSeries>();
            Annotations = new AnnotationCollection();
        }

        /// <summary>
        /// The licence call of the real library. This stand-in has no licence to unlock: it keeps
        /// nothing and changes nothing.
        /// </summary>
        public static void SetRuntimeLicenseKey(string licenseKey)
        {
        }

        public AxisCollection XAxes { get; }

        public AxisCollection YAxes { get; }

        /// <summary>The first X axis; setting it makes it the only one.</summary>
        public IAxis XAxis
        {
            get => XAxes.FirstOrDefault();
            set
            {
                XAxes.Clear();
                if (value != null)
                {
                    XAxes.Add(value);
                }
            }
        }

        /// <summary>The first Y axis; setting it makes it the only one.</summary>
        public IAxis YAxis
        {
            get => YAxes.FirstOrDefault();
            set
            {
                YAxes.Clear();
                if (value != null)
                {
                    YAxes.Add(value);
                }
            }
        }

        public ObservableCollection<IRenderableSeries> RenderableSeries { get; }

        public AnnotationCollection Annotations { get; }

        public string ChartTitle { get => (string)GetValue(ChartTitleProperty); set => SetValue(ChartTitleProperty, value); }

        public IViewportManager ViewportManager { get => (IViewportManager)GetValue(ViewportManagerProperty); set => SetValue(ViewportManagerProperty, value); }

        public IChartModifier ChartModifier { get => (IChartModifier)GetValue(ChartModifierProperty); set => SetValue(ChartModifierProperty, value); }

        public void ZoomExtents()
        {
            foreach (var axis in XAxes.Concat(YAxes))
            {
                // In this stub the range comes from each axis's DataRange rather than from the
                // series data, so an axis whose DataRange was never set keeps its current visible
                // range.
                var range = axis.GetMaximumRange();
                if (range != null)
                {
                    axis.VisibleRange = range;
                }
            }
        }

        /// <summary>Asks every axis to be measured and drawn again.</summary>
        public void NotifyAxes()
        {
            foreach (var axis in XAxes.Concat(YAxes))
            {
                axis.InvalidateElement();
            }
        }

        /// <summary>Asks for the surface to be drawn again.</summary>
        public void InvalidateElement()
        {
            InvalidateVisual();
        }

        private static void OnViewportManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as IViewportManager)?.DetachSciChartSurface();
            (e.NewValue as IViewportManager)?.AttachSciChartSurface((ISciChartSurface)d);
        }

        private static void OnChartModifierChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only the new modifier is given this surface, and the replaced one keeps its
            // ParentSurface; SciChart detaches a replaced modifier from the surface.
            if (e.NewValue is IChartModifier modifier)
            {
                modifier.ParentSurface = (ISciChartSurface)d;
            }
        }
    }
}
