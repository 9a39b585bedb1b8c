/*
 * Decides whether parameters may be shown for a bound value, returning false only when the code
 * can prove there are none and true in every other case. Null, unset, unknown types and non-empty
 * collections that are not observable all reach the final true. Any exception is logged as an
 * error through the shared service locator's logger, and the method then also returns true.
 * ConvertBack hands the value back unchanged.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using UidRendererAssembly = Velledex.DeviceUI.UidRenderer.Common;
namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Converter for checking if the source has parameters
    /// </summary>
    public class SourceParamCountToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Returns whether there are parameters related to the source collection
        /// </summary>
        /// <param name="value">Source collection</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Converter for object selection")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Log and swallow an exception that should not cause an exception that can not be handled")]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ObservableCollection<ISourceViewModel> sources = null;

            try
            {
                // With nothing bound yet, the default is to show, so the method returns true
                // rather than false.
                if (value == null || value == DependencyProperty.UnsetValue)
                {
                    return true;
                }

                sources = value as ObservableCollection<ISourceViewModel>;

                if (sources != null)
                {
                    // Returns true at the first source that has any parameters. False comes only
                    // after every source is checked, and an empty collection gives false at once.
                    // Example: sources with 0 and 2 parameters reach true on the second.
                    foreach (ISourceViewModel source in sources)
                    {
                        if (source.Parameters.Count > 0)
                        {
                            return true;
                        }
                    }
                    return false;
                }

                // Reached only by source collections that are not the observable type above. Only
                // emptiness is checked here; a non-empty one falls through to true without looking
                // at its parameters.
                if (value is ICollection<ISourceViewModel> sourceViewModelCollection)
                {
                    if (sourceViewModelCollection.Count == 0)
                    {
                        return false; // there are no sources
                    }
                }

                // A single source with parameters also falls through to the final true.
                if (value is ISourceViewModel sourceViewModel)
                {
                    if (sourceViewModel.Parameters.Count == 0)
                    {
                        return false; // there won't be any visible parameters
                    }
                }

                if (value is ICollection<IParameterViewModel> parameterViewModels)
                {
                    if (parameterViewModels.Count == 0)
                    {
                        return false; // there won't be any visible parameters
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception, such as one from reading Parameters on a source, is logged here
                // instead of being thrown back into the binding.
                UidRendererServiceLocator.Instance.Logger.Log(new Velledex.CCS.Common.Logging.Interfaces.LogEntry(string.Format("SourceParamCountToBooleanConverter {0}", ex), TraceEventType.Error));
            }

            return true;
        }

        /// <summary>
        /// Passes the value straight back instead of throwing.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
