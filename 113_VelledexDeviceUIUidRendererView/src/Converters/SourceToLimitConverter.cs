/*
 * Turns a bound value into the limits to show. Null and unset values, LimitViewModel instances and
 * unrecognized values are returned as they are. A single source gives its own Limits. An
 * observable collection of sources gives a new collection holding only the first source's limits.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Get the limit from a source view model
    /// </summary>
    public class SourceToLimitConverter : ConverterMarkupExtension<SourceToLimitConverter>
    {
        /// <summary>
        /// Gets the limit
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return value;
            }

            // Already a limit view model, so no lookup is needed.
            if (value is LimitViewModel)
            {
                return value;
            }

            if (value is ISourceViewModel sourceViewModel)
            {
                return sourceViewModel.Limits;
            }

            if (value is ObservableCollection<ISourceViewModel> sourceViewModels)
            {
                // The new collection copies the limits of only the first source; later sources are
                // ignored. An empty source collection skips this and is returned unchanged at the
                // end.
                ObservableCollection<ILimitViewModel> limitsCollection = new ObservableCollection<ILimitViewModel>();
                if (sourceViewModels.Count > 0)
                {
                    foreach (ILimitViewModel limit in sourceViewModels[0].Limits)
                    {
                        limitsCollection.Add(limit);
                    }

                    return limitsCollection;
                }
            }

            return value;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one-way; calling ConvertBack throws.
            throw new NotImplementedException();
        }
    }
}
