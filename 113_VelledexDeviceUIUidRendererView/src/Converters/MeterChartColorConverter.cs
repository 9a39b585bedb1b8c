/*
 * Picks the brush for a meter chart line from a multi-binding whose first value is the list of
 * sources and whose second value is the source being drawn. Transparent lines get a transparent
 * brush. A source with its own color is converted directly. A source without one gets a color from
 * MeterChartColorHelper, based on an identifier built from its text fields and on the hex colors
 * collected from the sources.
 */
namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using Velledex.CCS.Common.Data;
    using Velledex.DeviceUI.UidRenderer.Common;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
    using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart;
    using Velledex.DeviceUI.UidRenderer.View.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Windows.Media;

    public class MeterChartColorConverter :  MultiBindingConverterMarkupExtension<MeterChartColorConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string colorHexNumberString;
            var returnValue = string.Empty;
            var colorHexNumberList = new List<string>();

            // Both bound values must be present, and values needs at least two entries; the casts
            // below throw if the values have other types.
            if (values[0] == null)
            {
                return null;
            }

            if (values[1] == null)
            {
                return null;
            }

            // Retrieve the sources
            foreach (ISourceViewModel sourceViewModel in (SourceListViewModel)values[0])
            {
                if (sourceViewModel.LineColor != uint.MaxValue
                    || sourceViewModel.LineColor != 0
                    || sourceViewModel.LineColor.ToString("X6") != "000000")
                {
                    // X6 pads to at least six hex digits, so 0xFF00 is stored as "00FF00"; larger
                    // values keep all their digits, for example "FF112233".
                    colorHexNumberList.Add(sourceViewModel.LineColor.ToString("X6"));
                }
            }

            // An invisible line is drawn transparent
            if (((SourceViewModel)values[1]).LineType == LineTypeEnum.Transparent)
            {
                return Brushes.Transparent;
            }

            // uint.MaxValue marks a source that has no color of its own.
            if (((SourceViewModel)values[1]).LineColor != uint.MaxValue)
            {
                // The color goes on as a decimal string, so 0xFF0000 becomes "16711680", and
                // UintToBrushConverter turns it into a brush.
                colorHexNumberString = ((SourceViewModel)values[1]).LineColor.ToString();
            }
            else
            {
                // The line color does not exist, try getting an easily gettable string identifier to generate random colors
                // Try for name(bindName) first.
                returnValue = string.Empty;
                // Name, Label and MemberDescription are joined into one identifier; a null part
                // adds nothing to the string.
                returnValue += ((SourceViewModel)values[1]).Name + ((SourceViewModel)values[1]).Label + ((SourceViewModel)values[1]).MemberDescription;
                
                // The current-color string passed here is always "4294967295", since this branch
                // runs only when LineColor is uint.MaxValue.
                colorHexNumberString = MeterChartColorHelper.Instance.AssignColor(returnValue, ((SourceViewModel)values[1]).LineColor.ToString(), colorHexNumberList);                    
            }

            return new UintToBrushConverter().Convert(colorHexNumberString, targetType, null, System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Back conversion is not supported and returns null.
        /// </summary>
        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }
}
