/*
 * Chooses a gauge pointer needle shape from a UID line type, so a meter's needle follows the line
 * style of its source. The boxed LineTypeEnum is switched on, and each listed style gets its own
 * PointerNeedleType; every other style ends up with an Arrow needle.
 */
namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using ActiproSoftware.Windows.Controls.Gauge;
    using Velledex.CCS.Common.Data;
    using System;

    public class LineTypeToNeedleTypeConverter : NonSingletonConverterMarkupExtension<LineTypeToNeedleTypeConverter>
    {
        /// <summary>
        /// Converts a LineType to a PointerNeedleType
        /// </summary>
        /// <param name="value"> The value to be converted</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">Any parameters</param>
        /// <param name="culture">The culture</param>
        /// <returns>The converted value object. </returns>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object returnvalue = null;

            // Null input returns null rather than a needle type, because the cast below would
            // throw on it.
            if (value == null)
            {
                return returnvalue;
            }

            // There is no try block here, so a value that is not a boxed LineTypeEnum makes the
            // cast throw an InvalidCastException back to the caller.
            var lineType = (LineTypeEnum)value;
            // Arrow is the default result: OneTwo, Transparent, EightFour, SixTwo, TwoFive, Custom
            // and any unlisted value keep it.
            var pointerType = PointerNeedleType.Arrow;

            switch (lineType)
            {
                case LineTypeEnum.Solid:
                    pointerType = PointerNeedleType.Classic;
                    break;
                case LineTypeEnum.OneEight:
                    pointerType = PointerNeedleType.ThinLine;
                    break;
                case LineTypeEnum.OneFive:
                    pointerType = PointerNeedleType.TriangleTip;
                    break;
                case LineTypeEnum.OneSeven:
                    pointerType = PointerNeedleType.Spear;
                    break;
                case LineTypeEnum.ThreeTwo:
                    pointerType = PointerNeedleType.Rectangle;
                    break;
                case LineTypeEnum.ThreeOne:
                    pointerType = PointerNeedleType.RectTip;
                    break;
                case LineTypeEnum.EightOne:
                    pointerType = PointerNeedleType.Spike;
                    break;
                case LineTypeEnum.SixOne:
                    pointerType = PointerNeedleType.Dart;
                    break;
                case LineTypeEnum.TwelveTwo:
                    pointerType = PointerNeedleType.ShortSpear;
                    break;
                case LineTypeEnum.Custom:
                    break;
                case LineTypeEnum.ThreeFive:
                    pointerType = PointerNeedleType.PinTip;
                    break;
                default:
                    break;
            }

            // The needle type is boxed into the object result, so the bound target must accept a
            // PointerNeedleType.
            returnvalue = pointerType;

            return returnvalue;
        }

        /// <summary>
        /// One way only; ConvertBack always yields null.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
