// Stand-in for SciChart.Charting.Visuals.RenderableSeries and .PointMarkers (SciChart is not served
// here): a renderable series holds its data series and how it would be drawn; it draws nothing.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.PointMarkers;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    /// <summary>How a line is drawn across NaN values: broken, closed over them, or as one fast line.</summary>
    public enum LineDrawMode
    {
        Gaps,
        ClosedLines,
        FastLine,
    }

    /// <summary>A series as drawn on a surface.</summary>
    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; set; }
        Color Stroke { get; set; }
        int StrokeThickness { get; set; }
        IPointMarker PointMarker { get; set; }
        string XAxisId { get; set; }
        string YAxisId { get; set; }
        bool IsVisible { get; set; }
    }

    /// <summary>The common part of the renderable series.</summary>
    public abstract class BaseRenderableSeries : Control, IRenderableSeries
    {
        /// <summary>
        /// No change callback is registered, so assigning a data series touches neither the surface
        /// nor the axes; SciChart's series reacts to a new data series by having its parent surface
        /// redraw.
        /// </summary>
        public static readonly DependencyProperty DataSeriesProperty = DependencyProperty.Register(
            nameof(DataSeries), typeof(IDataSeries), typeof(BaseRenderableSeries), new PropertyMetadata(null));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            nameof(Stroke), typeof(Color), typeof(BaseRenderableSeries), new PropertyMetadata(Colors.Black));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            nameof(StrokeThickness), typeof(int), typeof(BaseRenderableSeries), new PropertyMetadata(1));

        public static readonly DependencyProperty PointMarkerProperty = DependencyProperty.Register(
            nameof(PointMarker), typeof(IPointMarker), typeof(BaseRenderableSeries), new PropertyMetadata(null));

        public static readonly DependencyProperty XAxisIdProperty = DependencyProperty.Register(
            nameof(XAxisId), typeof(string), typeof(BaseRenderableSeries), new PropertyMetadata("DefaultAxisId"));

        public static readonly DependencyProperty YAxisIdProperty = DependencyProperty.Register(
            nameof(YAxisId), typeof(string), typeof(BaseRenderableSeries), new PropertyMetadata("DefaultAxisId"));

        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register(
            nameof(StrokeDashArray), typeof(double[]), typeof(BaseRenderableSeries), new PropertyMetadata(null));

        /// <summary>Whether the series is shown (settable, unlike the element's own IsVisible).</summary>
        public static readonly new DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            nameof(IsVisible), typeof(bool), typeof(BaseRenderableSeries), new PropertyMetadata(true));

        public static readonly DependencyProperty DrawNaNAsProperty = DependencyProperty.Register(
            nameof(DrawNaNAs), typeof(LineDrawMode), typeof(BaseRenderableSeries), new PropertyMetadata(LineDrawMode.Gaps));

        /// <summary>How the line is drawn across NaN values.</summary>
        public LineDrawMode DrawNaNAs { get => (LineDrawMode)GetValue(DrawNaNAsProperty); set => SetValue(DrawNaNAsProperty, value); }

        public IDataSeries DataSeries { get => (IDataSeries)GetValue(DataSeriesProperty); set => SetValue(DataSeriesProperty, value); }

        public Color Stroke { get => (Color)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }

        public int StrokeThickness { get => (int)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }

        public IPointMarker PointMarker { get => (IPointMarker)GetValue(PointMarkerProperty); set => SetValue(PointMarkerProperty, value); }

        public string XAxisId { get => (string)GetValue(XAxisIdProperty); set => SetValue(XAxisIdProperty, value); }

        public string YAxisId { get => (string)GetValue(YAxisIdProperty); set => SetValue(YAxisIdProperty, value); }

        public double[] StrokeDashArray { get => (double[])GetValue(StrokeDashArrayProperty); set => SetValue(StrokeDashArrayProperty, value); }

        public new bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    }

    /// <summary>A series drawn as a line.</summary>
    public class FastLineRenderableSeries : BaseRenderableSeries
    {
    }

    /// <summary>A series drawn as scattered points.</summary>
    public class XyScatterRenderableSeries : BaseRenderableSeries
    {
    }
}

namespace SciChart.Charting.Visuals.PointMarkers
{
    /// <summary>The marker drawn at each point of a series.</summary>
    public interface IPointMarker
    {
        double Width { get; set; }
        double Height { get; set; }
        Color Fill { get; set; }
        Color Stroke { get; set; }
    }

    /// <summary>The common part of the point markers.</summary>
    public abstract class BasePointMarker : Control, IPointMarker
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            nameof(Fill), typeof(Color), typeof(BasePointMarker), new PropertyMetadata(Colors.Transparent));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            nameof(Stroke), typeof(Color), typeof(BasePointMarker), new PropertyMetadata(Colors.Black));

        public Color Fill { get => (Color)GetValue(FillProperty); set => SetValue(FillProperty, value); }

        public Color Stroke { get => (Color)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    }

    /// <summary>A round point marker.</summary>
    public class EllipsePointMarker : BasePointMarker
    {
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            nameof(StrokeThickness), typeof(double), typeof(EllipsePointMarker), new PropertyMetadata(1.0));

        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    }
}
