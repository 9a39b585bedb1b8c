using System;
using System.Globalization;

namespace Velledex.DeviceUI.UidRenderer.View.Converters.GaugeMeter
{
	/// <summary>
	/// Converter for identifying Translate Y for Parameter label in the GaugeMeter.
	/// </summary>
	public class GaugeParameterLabelTranslateYConverter : ConverterMarkupExtension<GaugeParameterLabelTranslateYConverter>
	{
		/// <summary>
		/// Converts height value based on gauge meter.
		/// </summary>
		/// <param name="value">Height of the gauge meter.</param>
		/// <param name="targetType">Target of the conversion.</param>
		/// <param name="parameter">Dummy.</param>
		/// <param name="culture">Dummy.</param>
		/// <returns>Value to translate Parameter label.</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var opposite = 0.0;
			var adjacent = 0.0;
			var translateY = 0.0;
			//Code explanation
			//Since set dashboard height will be a dynamic value in which the user can change the device ui renderer width
			//We need to calculated a visually pleasing value for the translateY because the current value in place
			//Only works when the dashboard height value is set back to its original value.

			if (!(value is double))
				return 0;

			opposite = (double) value;
			// Linear fit for the label offset: translateY = opposite - (1.245 * opposite - 21.8) =
			// 21.8 - 0.245 * opposite.
			adjacent = 1.245 * opposite - 21.8;
			// For a height of 200 the adjacent is 227.2 and translateY is -27.2; the result
			// reaches zero near a height of 89.
			translateY = opposite - adjacent;

			return translateY;
		}

		/// <summary>
		/// Method for converting back (not supported).
		/// </summary>
		/// <param name="value">Not used.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>Throws NotSupportedException.</returns>
		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
