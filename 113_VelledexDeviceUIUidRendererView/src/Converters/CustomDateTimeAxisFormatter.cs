/*
 * Both overrides run the same check. Null gives "N/A". Otherwise the value goes through
 * Convert.ToDateTime, and a year of 1 gives "N/A". Any other date is passed to the base provider's
 * formatting.
 */
using SciChart.Charting.Visuals.Axes.LabelProviders;
using System;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Shows "N/A" instead of the axis and cursor label text when the value is missing
    /// or is 1-Jan-0001.
    /// </summary>
    public class CustomDateTimeAxisFormatter : DateTimeLabelProvider
    {      
      
        public override string FormatCursorLabel(IComparable dataValue)
        {
            if (dataValue != null)
            {
                var dt = Convert.ToDateTime(dataValue);
                // Testing only the year covers default(DateTime) and any time near it, so
                // 0001-03-05 also shows N/A.
                if (dt.Year == 1)
                    return "N/A";
                else
                    return base.FormatCursorLabel(dataValue);
            }
            else
                return "N/A";
        }

        public override string FormatLabel(IComparable dataValue)
        {
            if (dataValue!=null)
            {
                var dt = Convert.ToDateTime(dataValue);
                if (dt.Year == 1)
                    return "N/A";
                else
                    return base.FormatLabel(dataValue);
            }
            else
                return "N/A";
        }
    }
}
