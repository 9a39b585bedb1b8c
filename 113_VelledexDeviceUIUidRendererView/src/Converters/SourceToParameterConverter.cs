using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Converter for getting the parameters from a source model view
    /// </summary>
    public class SourceToParameterConverter : ConverterMarkupExtension<SourceToParameterConverter>
    {
        /// <summary>
        /// Get the parameter from the source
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

            // An already-built ParameterListViewModel is returned as is, so chained or repeated
            // conversion does not wrap it again.
            if (value is ParameterListViewModel)
            {
                return value;
            }

            if (value is ISourceViewModel sourceViewModel)
            {
                return sourceViewModel.Parameters;
            }

            // Unlike the limits converter, this merges the parameters of every source, in list
            // order, into one new list. Two sources with three and two parameters give five
            // entries. An empty source list gives an empty list, not the input.
            if (value is ObservableCollection<ISourceViewModel> sourceViewModels)
            {
                ParameterListViewModel parameters = new ParameterListViewModel();
                foreach (ISourceViewModel source in sourceViewModels)
                {
                    foreach (IParameterViewModel parameterViewModel in source.Parameters)
                    {
                        parameters.Add(parameterViewModel);
                    }
                }

                return parameters;
            }

            return value;
        }

        /// <summary>
        /// Convert back not implemented
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
