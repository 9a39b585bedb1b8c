/*
 * Builds the display text for an indexed value, where values[0] is the selected value or a
 * parameter view model and values[1] is a list of IndexedReferenceArrayDescription entries. The
 * selected value is turned into an unsigned index, and the matching description is returned. An
 * index with no match is shown together with the localized Undefined text. Any exception inside
 * the conversion is logged, and the text built so far, usually empty, is returned.
 */
using ActiproSoftware.Windows.Data;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class IndexValueToValueWithDisplayFormatConverter : MultiBindingConverterMarkupExtension<IndexValueToValueWithDisplayFormatConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string valueWithDisplayFormatString = String.Empty;
            try
            {
                var selectedValue = values[0];
                var referenceArrayDescription = values[1];
                // If values[0] is unset the result stays empty; if only values[1] is unset, a
                // non-null selected value is shown through its ToString.
                if (selectedValue != DependencyProperty.UnsetValue)
                {
                    if (referenceArrayDescription != DependencyProperty.UnsetValue)
                    {
                        uint index = 0;
                        var referenceArrayDescriptions = referenceArrayDescription as List<IndexedReferenceArrayDescription>;
                        var selectedParameterViewModel = selectedValue as IParameterViewModel;
                        // Primitive values such as ints or numeric strings convert directly, while
                        // a parameter view model supplies the Data of its Value read as an
                        // attribute view model. A negative or non-numeric value makes ToUInt32
                        // throw, which lands in the catch and yields empty text.
                        if (selectedValue is IConvertible)
                        {
                            index = System.Convert.ToUInt32(selectedValue);
                        }
                        else if (selectedParameterViewModel != null && selectedParameterViewModel.Value != null)
                        {
                            if (((IAttributeViewModel)selectedParameterViewModel.Value).Data != null)
                            {
                                index = System.Convert.ToUInt32(((IAttributeViewModel)selectedParameterViewModel.Value).Data);
                            }
                        }

                        // When values[1] isn't a List<IndexedReferenceArrayDescription>, the cast
                        // gives null and the result stays empty.
                        if (referenceArrayDescriptions != null)
                        {
                            var currentArrayDescription = referenceArrayDescriptions.FirstOrDefault(v => v.Index == index);
                            if (currentArrayDescription != null)
                            {
                                valueWithDisplayFormatString = currentArrayDescription.Description;
                            }
                            else if (selectedValue == null)
                            {
                                // A null selected value is neither IConvertible nor a view model,
                                // so index stays 0; a description with Index 0 is still shown, and
                                // the text is empty only when no such entry exists.
                                valueWithDisplayFormatString = "";
                            }
                            else
                            {
                                // For example, index 7 with no matching entry gives "7 " followed
                                // by CommonStrings.Undefined.
                                valueWithDisplayFormatString = string.Format("{0} {1}", index, CommonStrings.Undefined);
                            }
                        }
                    }
                    else if (selectedValue != null)
                    {
                        valueWithDisplayFormatString = selectedValue.ToString();
                    }
                }
            }
            catch (Exception exp)
            {
                // The log entry carries the Converter category at Error level and stores the
                // exception under the Exception key.
                var logEntry = new CCS.Common.Logging.Interfaces.LogEntry("Error was encountered in IndexValueToValueWithDisplayFormatConverter", new List<string> { "Converter" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exp);
                UidRendererServiceLocator.Instance.Logger.Log(logEntry);
            }
            return valueWithDisplayFormatString;
        }
        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
