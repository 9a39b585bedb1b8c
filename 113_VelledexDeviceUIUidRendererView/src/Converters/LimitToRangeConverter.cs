/*
 * Builds an Actipro gauge range from a limit view model for data binding, copying its start and
 * end values, its help text as the tooltip, and its background as a brush. A flag fixed at
 * construction picks a LinearRange or a CircularRange. The markup-extension path in the base class
 * hands out one shared instance built with the parameterless constructor, so that path yields
 * linear ranges. Conversion is one-way.
 */
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Gauge;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using System;
using System.Globalization;
using System.Windows.Media;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Converts a limit view model into a gauge range, linear or circular.
    /// </summary>
    internal class LimitToRangeConverter : ConverterMarkupExtension<LimitToRangeConverter>
    {
        /// <summary>
        /// Defaults to true, so the parameterless constructor gives linear ranges.
        /// </summary>
        private bool _isLinear = true;

        public LimitToRangeConverter()
        {
        }

        public LimitToRangeConverter(bool isLinear)
        {
            _isLinear = isLinear;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var brushConverter = new UintToBrushConverter();

            // Both branches return null when the bound value is not an ILimitViewModel, so the
            // binding gets no range.
            if (_isLinear)
            {
                var linearRange = new LinearRange();
                if (!(value is ILimitViewModel linearLimit))
                {
                    return null;
                }

                linearRange.StartValue = linearLimit.StartValue;
                linearRange.EndValue = linearLimit.EndValue;
                linearRange.Background = (Brush)brushConverter.Convert(linearLimit.Background, typeof(Brush), null, CultureInfo.CurrentCulture);
                // Only the linear range sets a scale placement and offset, which draws it inside
                // the scale; the circular range keeps the gauge defaults.
                linearRange.ScalePlacement = ScalePlacement.Inside;
                linearRange.ScaleOffset = (Unit)5.0;
                linearRange.HasDropShadow = false;
                linearRange.ToolTip = linearLimit.Help;
                return linearRange;
            }

            var circularRange = new CircularRange();
            if (!(value is ILimitViewModel circularLimit))
            {
                return null;
            }

            circularRange.StartValue = circularLimit.StartValue;
            circularRange.EndValue = circularLimit.EndValue;
            circularRange.Background = (Brush)brushConverter.Convert(circularLimit.Background, typeof(Brush), null, CultureInfo.CurrentCulture);
            circularRange.HasDropShadow = false;
            circularRange.ToolTip = circularLimit.Help;
            return circularRange;
        }

        /// <summary>
        /// Bindings must be one-way, since any write back throws.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
