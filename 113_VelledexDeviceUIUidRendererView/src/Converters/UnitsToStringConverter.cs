using System;
using System.Globalization;
using Velledex.CCS.Common.Data.Units;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
  /// <summary>
  /// Converter for showing the text representation of a units item
  /// </summary>
  public class UnitsToStringConverter : ConverterMarkupExtension<UnitsToStringConverter> {
    /// <summary>
    /// Determines the display settings value for the units instance
    /// </summary>
    /// <param name="value">A units instance to convert</param>
    /// <param name="targetType">N/A</param>
    /// <param name="parameter">N/A</param>
    /// <param name="culture">The current culture</param>
    /// <returns>The display value of the units into as a string</returns>
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      // TimeValueUnits and ArithmeticUnits return their Value as it is, not as a string; only
      // UndescribedUnits is turned into text here.
      if (value is TimeValueUnits)
        return ((TimeValueUnits)value).Value;
      if (value is ArithmeticUnits) 
        return ((ArithmeticUnits)value).Value; 
      if (value is UndescribedUnits) {
        var numericValue = ((UndescribedUnits)value).Value;
        // This formats with the current thread culture, not the culture parameter.
        return numericValue.ToString();
      }
      // Other non-null values pass through unchanged, and null becomes an empty string.
      return value ?? string.Empty;
    }

    /// <summary>
    /// Not Implemented
    /// </summary>
    /// <param name="value">N/A</param>
    /// <param name="targetType">N/A</param>
    /// <param name="parameter">N/A</param>
    /// <param name="culture">N/A</param>
    /// <returns>N/A</returns>
    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
