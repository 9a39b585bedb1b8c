// Stand-in for SciChart.Charting.Visuals.Axes.LabelProviders (SciChart is not served here): a label
// provider writes an axis value as text.
using System;
using System.Globalization;

namespace SciChart.Charting.Visuals.Axes.LabelProviders
{
    /// <summary>Writes an axis value as label text.</summary>
    public interface ILabelProvider
    {
        string FormatLabel(IComparable dataValue);
        string FormatCursorLabel(IComparable dataValue);
    }

    /// <summary>The common part of the label providers: the axis's text formatting.</summary>
    public abstract class LabelProviderBase : ILabelProvider
    {
        /// <summary>The .NET format string of the labels (null: the value's own text).</summary>
        public string TextFormatting { get; set; }

        public virtual string FormatLabel(IComparable dataValue) => Format(dataValue, TextFormatting);

        public virtual string FormatCursorLabel(IComparable dataValue) => FormatLabel(dataValue);

        protected static string Format(IComparable dataValue, string format)
        {
            if (dataValue is IFormattable formattable)
            {
                return formattable.ToString(format, CultureInfo.CurrentCulture);
            }

            return dataValue?.ToString() ?? string.Empty;
        }
    }

    /// <summary>Labels of a numeric axis.</summary>
    public class NumericLabelProvider : LabelProviderBase
    {
    }

    /// <summary>Labels of a date-time axis: the time of day, with the date when the value is at midnight.</summary>
    public class DateTimeLabelProvider : LabelProviderBase
    {
        public override string FormatLabel(IComparable dataValue)
        {
            if (dataValue is DateTime dateTime && TextFormatting == null)
            {
                return dateTime.TimeOfDay == TimeSpan.Zero
                    ? dateTime.ToString("d", CultureInfo.CurrentCulture)
                    : dateTime.ToString("T", CultureInfo.CurrentCulture);
            }

            return base.FormatLabel(dataValue);
        }

        public override string FormatCursorLabel(IComparable dataValue)
        {
            if (dataValue is DateTime dateTime && TextFormatting == null)
            {
                return dateTime.ToString("G", CultureInfo.CurrentCulture);
            }

            return base.FormatCursorLabel(dataValue);
        }
    }
}
