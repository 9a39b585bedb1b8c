using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Converter to take a list of sources and return the first one
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "converter MarkupExtension")]
    public class SourceListToSourceConverter : ConverterMarkupExtension<SourceListToSourceConverter>
    {
        /// <summary>
        /// Converts the value to the first source of the list
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and DependencyProperty.UnsetValue pass through unchanged, so WPF treats the
            // binding as having no value yet instead of showing a converted placeholder.
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return value;
            }

            // Only an ObservableCollection of ISourceViewModel is unwrapped; an empty collection,
            // or any other list type, is returned as it came in, so callers must cope with getting
            // a list back.
            if (value is ObservableCollection<ISourceViewModel> sources && sources.Count > 0)
            {
                return sources[0];
            }

            return value;
        }

        /// <summary>
        /// ConvertBack Support not implemented
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a TwoWay binding through this converter throws on write-back.
            throw new NotImplementedException();
        }
    }
}
