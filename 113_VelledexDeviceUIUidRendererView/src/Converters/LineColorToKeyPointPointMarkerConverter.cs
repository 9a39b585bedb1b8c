namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Media;

    using SciChart.Charting.Visuals.PointMarkers;

    /// <summary>
    /// Defines the <see cref="LineColorToKeyPointPointMarkerConverter" />
    /// </summary>
    public class LineColorToKeyPointPointMarkerConverter : NonSingletonConverterMarkupExtension<LineColorToKeyPointPointMarkerConverter>
    {
        /// <summary>
        /// Converts line color into an EllipsePointMarker
        /// </summary>
        /// <param name="value">the source value</param>
        /// <param name="targetType">the type of the target</param>
        /// <param name="parameter">converter parameter</param>
        /// <param name="culture">culture info</param>
        /// <returns>object that represents a point marker</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A new marker is built on every call, because one SciChart marker instance cannot be
            // shared by several series.
            var ellipsePoint = new EllipsePointMarker();
            // The unboxing cast needs a boxed uint exactly. An int or null throws, and Convert has
            // no catch.
            var intVal = (uint)value;
            // UintToBrushConverter is expected to return a Color when asked for typeof(Color). Any
            // other result makes this cast throw.
            var solidColor = (Color)new UintToBrushConverter().Convert(intVal, typeof(Color), null, CultureInfo.CurrentCulture);
            // Stroke and fill share one colour, so the 5x5 ellipse draws as a solid dot.
            ellipsePoint.Width = 5;
            ellipsePoint.Height = 5;
            ellipsePoint.Stroke = solidColor;
            ellipsePoint.Fill = solidColor;
            ellipsePoint.StrokeThickness = 3;
            return ellipsePoint;
        }

        /// <summary>
        /// This Methos is used to override ConvertBack method for PointMarker Convertfor KeyPoint
        /// </summary>
        /// <param name="value">Source Value</param>
        /// <param name="targetType">Target Type</param>
        /// <param name="parameter">Parameters</param>
        /// <param name="culture">Current Culture</param>
        /// <returns>Scichart PointMarker</returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Passes the marker through unchanged. No colour is recovered.
            return value;
        }
    }
}
