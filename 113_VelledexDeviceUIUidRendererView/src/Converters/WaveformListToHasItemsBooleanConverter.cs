/*
 * Tells a binding whether a waveform collection holds any items, returning a boxed bool. Only a
 * value typed as ObservableCollection<IWaveformViewModel> can yield true; any other type, null or
 * UnsetValue yields false. ConvertBack passes the value through unchanged.
 */
#region Imports

using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

#endregion Imports

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Determines if observable collection of Waveform has items.
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    public class WaveformListToHasItemsBooleanConverter : ConverterMarkupExtension<WaveformListToHasItemsBooleanConverter>
    {
        #region IValueConverter Methods

        public override object Convert(object value,
                                       Type targetType,
                                       object parameter,
                                       CultureInfo culture)
        {
            var result = false;
            // The as-cast gives null for any other collection type, so a non-empty List of
            // waveforms still reports false.
            var observableCollection = value as ObservableCollection<IWaveformViewModel>;

            if (value != DependencyProperty.UnsetValue
                && observableCollection != null
                && observableCollection.Any())
            {
                return true;
            }

            return result;
        }

        public override object ConvertBack(object value,
                                           Type targetType,
                                           object parameter,
                                           CultureInfo culture)
        {
            // Returns the input as is, so a two-way binding writes back the same bool it received.
            return value;
        }

        #endregion IValueConverter Methods
    }
}
