using System;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Value converter that calculates the margin of a gauge from the chart size and the gauge diameter.
    /// </summary>
    public class ActiproGaugeMarginConverter : MultiBindingConverterMarkupExtension<ActiproGaugeMarginConverter>
    {

        /// <summary>
        /// Convert
        /// </summary>
        public override object Convert(object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            double wishDiameter = 0.65;
            // 65% of the chart size is the space the gauge is centred in, so a chart of 200 gives
            // 130.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;
            double chartDiameter = System.Convert.ToDouble(values[0], culture) * wishDiameter;
            double gaugeDiamer = System.Convert.ToDouble(values[1], culture) / 2;
            // Half the gauge diameter is subtracted and the rest halved: with a diameter of 100,
            // (130 - 50) / 2 = 40. The result goes negative when half the diameter exceeds the
            // scaled chart size.
            double gaugeTopMargin = (chartDiameter - gaugeDiamer) / 2;

            return new Thickness(10, gaugeTopMargin, 10, 0);
        }

        // No need to implement converting back on a one-way binding
        /// <summary>
        /// Convert back
        /// </summary>
        public override object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
