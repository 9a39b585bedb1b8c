/*
 * Turns a bound value into a Color or a SolidColorBrush, depending on the binding target, and
 * accepts either an integer color or a color string. Black is the starting result and is kept when
 * the value is zero, null or cannot be converted, because every exception is swallowed.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
  /// <summary>
  /// This converter is a BrushConverter that supports an int as well as the standard WPF HEX string
  /// </summary>
  public class UintToBrushConverter : ConverterMarkupExtension<UintToBrushConverter> {
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      var brush = new SolidColorBrush();
      var colorResult = new Color();
      try {
        // Default to Black in case of issue
        brush = Brushes.Black;
        colorResult = Colors.Black; // Using Colors instead of Brushes for faster performance. 

        int intValue;
        // Integers format as at least six hex digits, so 16711680 becomes #FF0000, while a
        // negative value such as -1 yields eight digits, #FFFFFFFF, which is read as ARGB.
        if (int.TryParse(value.ToString(), out intValue)) {
          if (intValue != 0) {
            var hexColorString = string.Format("#{0:X6}", intValue);
            if (targetType == typeof(Color)) {
              var converted = ColorConverter.ConvertFromString(hexColorString);
              if (converted != null)
                colorResult = (Color)converted;
            }
            else
              brush = (SolidColorBrush)new BrushConverter().ConvertFrom(hexColorString);
          }
        }
        else if (targetType == typeof(Color)) {
          var converted = ColorConverter.ConvertFromString(value.ToString());
          if (converted != null)
            colorResult = (Color)converted;
        }
        else {
          var colorString = value.ToString();
          // The brush path needs a leading #, so a bare hex string like FF0000 is prefixed before
          // parsing.
          if (!colorString.StartsWith("#"))
            colorString = "#" + colorString;
          brush = (SolidColorBrush)new BrushConverter().ConvertFrom(colorString);
        }
      }
      catch (Exception) {
      }
      if (targetType == typeof(Color))
        return colorResult;
      return brush;
    }

    /// <summary>
    /// One-way only, so binding back throws.
    /// </summary>
    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }

  }


}
