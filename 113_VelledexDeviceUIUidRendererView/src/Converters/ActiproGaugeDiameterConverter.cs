using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Value converter that calculates the diameter of a gauge from the panel size and the usable chart count.
    /// </summary>
    public class ActiproGaugeDiameterConverter : MultiBindingConverterMarkupExtension<ActiproGaugeDiameterConverter>
    {
        /// <summary>
        /// Convert
        /// </summary>
        public override object Convert(object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            object returnValue = null;
            int usableChartCount = 0;
            double diameter = 0;
            double wishDiameter = 0.9;
            // Only 90% of the panel width is offered to the gauges, so a 400-wide panel yields
            // 360. The casts assume both sizes arrive as doubles.
            double guagePanelWidth = (double)values[0] * wishDiameter;
            double guidePanelHeight = (double)values[1];

            // When the scaled width does not exceed the height, one gauge fills the smaller side
            // and the source count is not consulted.
            if (!(guagePanelWidth > guidePanelHeight))
            {
                returnValue = Math.Min(guidePanelHeight, guagePanelWidth);
            }
            else
            {
                try
                {
                    // Any failure here, such as values[2] not being a gauge chart view model or a
                    // null source list, falls back to the smaller side below.
                    SourceListViewModel sourceList = ((GaugeMeterChartViewModel)values[2]).SourceList;

                    // calculated a usable chart count.
                    usableChartCount = sourceList.Where(s => s != null).Where(s => s.IsData()).ToList().Count();

                    // The width is split evenly between data sources: 360 over 3 sources gives
                    // 120. A count of zero is treated as one so the division stays finite.
                    diameter = guagePanelWidth / (usableChartCount == 0 ? 1 : usableChartCount);

                    // A zero height is ignored rather than collapsing the diameter to zero.
                    returnValue = guidePanelHeight != 0 ? Math.Min(diameter, guidePanelHeight) : diameter;
                }
                catch (Exception)
                {
                    returnValue = Math.Min(guidePanelHeight, guagePanelWidth);
                }
            }

            return returnValue;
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
