/*
 * Chooses the color of a drawn line from two bound values, a line type and a numeric color, and
 * returns a Color or a SolidColorBrush to suit the binding target. Lines whose type is not a limit
 * use the numeric color as hex RGB, while limit lines get one of two fixed shades.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
  public class UintLineColorToBrushConverter : IMultiValueConverter {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
      // Until both bindings resolve, return an empty result instead of converting.
      if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue) {
        if (targetType == typeof(Color))
          return default(Color);
        return new SolidColorBrush();
      }
      var brush = new SolidColorBrush();
      var colorResult = default(Color);
      try {
        LineTypeEnum lineTypeArg = values[0] is LineTypeEnum ? (LineTypeEnum)values[0] : default(LineTypeEnum);
        ulong color = values[1] != null ? (ulong)values[1] : 0;
        var colValue = ulong.Parse(color.ToString());
        string hexColorString;
        // For example, color 255 on a non-limit line becomes #0000FF, and a limit type whose name
        // also holds HighHigh or LowLow takes the first fixed shade.
        if (!LineTypeEquals(lineTypeArg, "Limit"))
          hexColorString = string.Format("#{0:X6}", colValue);
        else if (LineTypeEquals(lineTypeArg, "HighHigh") || LineTypeEquals(lineTypeArg, "LowLow"))
          hexColorString = "#BFBFBF";
        else
          hexColorString = "#D9D9D9";
        if (targetType == typeof(Color))
          colorResult = (Color)ColorConverter.ConvertFromString(hexColorString);
        else
          brush = (SolidColorBrush)new BrushConverter().ConvertFrom(hexColorString);
      }
      catch (Exception) {
      }
      // If anything above threw, the untouched default Color or empty brush is returned.
      if (targetType == typeof(Color))
        return colorResult;
      return brush;
    }

    private static bool LineTypeEquals(LineTypeEnum lineType, string value) {
      value = value.ToUpper();
      return lineType.ToString().ToUpper().Contains(value);
    }


    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      return null;
    }


  }
}
