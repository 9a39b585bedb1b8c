/*
 * Maps a UID line type, passed in as a boxed LineTypeEnum, to the dash pattern WPF uses for a
 * stroke, so a binding can draw each line style as dashed or solid. The switch picks a pattern,
 * and the result is then shaped to the binding's target type: either the raw double array or a
 * DoubleCollection. Any exception is logged through the renderer's service locator, and the input
 * value is handed back unchanged.
 */
namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common;
    using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows.Media;

    public class LineTypeToLineStrokeConverter : ConverterMarkupExtension<LineTypeToLineStrokeConverter>
    {
        /// <summary>
        /// This function will handle the conversion from UID LineType to a stroke dash array
        /// </summary>
        /// <param name="value">The UID LineType</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">any parameters</param>
        /// <param name="culture">current culture</param>
        /// <returns>The stroke dash array, or the original value for a solid line</returns>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            LineTypeEnum lineType;
            // Kept as the fallback result: solid, custom, unlisted and failed conversions all
            // return the input value unchanged rather than null.
            object returnValue = value;

            double[] strokeDashArray = null;
            object lineStroke = null;

            try
            {
                // A null value returns null before the cast, because unboxing null to an enum
                // would throw.
                if (value == null)
                {
                    return lineStroke;
                }

                // Now do the conversion
                lineType = (LineTypeEnum)value;
                // Each pair is a dash length followed by a gap length, in multiples of the stroke
                // thickness, and the pair repeats along the whole line; OneTwo at thickness 2
                // draws 14 units on and 10 off.
                switch (lineType)
                {
                    case LineTypeEnum.Solid:
                        strokeDashArray = null;
                        break;
                    case LineTypeEnum.OneTwo:
                        strokeDashArray = new double[] { 7, 5 };
                        break;
                    // Transparent gets very short dashes with long gaps, 2 on and 20 off.
                    case LineTypeEnum.Transparent:
                        strokeDashArray = new double[] { 2, 20 };
                        break;
                    case LineTypeEnum.OneEight:
                        strokeDashArray = new double[] { 6, 2 };
                        break;
                    case LineTypeEnum.OneFive:
                        strokeDashArray = new double[] { 2, 2 };
                        break;
                    case LineTypeEnum.OneSeven:
                        strokeDashArray = new double[] { 7, 3 };
                        break;
                    case LineTypeEnum.ThreeTwo:
                        strokeDashArray = new double[] { 5, 3 };
                        break;
                    case LineTypeEnum.ThreeOne:
                        strokeDashArray = new double[] { 3, 2 };
                        break;
                    case LineTypeEnum.EightFour:
                        strokeDashArray = new double[] { 9, 5 };
                        break;
                    case LineTypeEnum.EightOne:
                        strokeDashArray = new double[] { 9, 4 };
                        break;
                    case LineTypeEnum.SixOne:
                        strokeDashArray = new double[] { 4, 3 };
                        break;
                    case LineTypeEnum.SixTwo:
                        strokeDashArray = new double[] { 4, 2 };
                        break;
                    case LineTypeEnum.TwelveTwo:
                        strokeDashArray = new double[] { 8, 3 };
                        break;
                    // Custom sets no pattern, so the array stays null and the code falls through
                    // to the solid-line return below.
                    case LineTypeEnum.Custom:
                        break;
                    case LineTypeEnum.ThreeFive:
                        strokeDashArray = new double[] { 11, 4 };
                        break;
                    case LineTypeEnum.TwoFive:
                        strokeDashArray = new double[] { 5, 4 };
                        break;
                    default:
                        strokeDashArray = null;
                        break;
                }

                // A null array means no pattern was chosen for this line type.
                if (strokeDashArray == null)
                {
                    // Return a solid line
                    return returnValue;
                }

                // Check the target types
                if (targetType == strokeDashArray.GetType())
                {
                    // A target asking for double[] gets the array as it is.
                    lineStroke = strokeDashArray;
                }
                else
                {
                    // Any other target type gets a DoubleCollection, the type WPF shapes use for
                    // StrokeDashArray.
                    lineStroke = new DoubleCollection(strokeDashArray);
                }
            }
            catch (Exception ex)
            {
                // Reached when, for example, value is not a boxed LineTypeEnum and the cast
                // throws; the entry is tagged with this converter's name at error level, and the
                // exception is attached before logging.
                var entry = new ValueConvertersLogEntry("An exception was encountered while converting StrokeDashArray.", new List<string> { "LineTypeToLineStrokeConverter" }, TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", ex);
                UidRendererServiceLocator.Instance.Logger.Log(entry);
                return returnValue;
            }
            return lineStroke;
        }

        /// <summary>
        /// Conversion is one way only; any value written back yields null.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
