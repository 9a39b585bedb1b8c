/*
 * Shows an enumerated parameter as text by looking up its numeric value in a list of items and
 * returning that item's description. The first binding value is either a convertible number or a
 * parameter view model whose Value.Data holds the number, and the second is the item list. A value
 * with no matching item is shown as the number followed by the localized undefined text. Any
 * exception is logged and produces an empty string.
 */
using Velledex.CCS.Common.Data.Enumeration;
using Velledex.CCS.Common.Logging.Interfaces;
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
    public class EnumeratedValueToValueWithDisplayFormatConverter : MultiBindingConverterMarkupExtension<EnumeratedValueToValueWithDisplayFormatConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string returnValue = string.Empty;
            try
            {
                var value = values[0];
                var items = values[1];

                if (value != DependencyProperty.UnsetValue && items != DependencyProperty.UnsetValue)
                {
                    // The value starts at 0, so a null value or a view model without data is
                    // looked up as 0; reassigning works because each anonymous object has the same
                    // single uint property.
                    var enumValue = new { Value = 0u };
                    var enumeratedItems = items as List<EnumeratedItem>;
                    var model = value as IParameterViewModel;
                    // The IConvertible test runs first, so a number or numeric string is converted
                    // directly; a negative number or non-numeric text throws and is logged by the
                    // catch.
                    if (value is IConvertible)
                    {
                        enumValue = new { Value = System.Convert.ToUInt32(value) };
                    }
                    else if (model != null && model.Value != null && ((IAttributeViewModel)model.Value).Data != null)
                    {
                        enumValue = new { Value = System.Convert.ToUInt32(((IAttributeViewModel)model.Value).Data) };
                    }

                    // If the second value is not a List<EnumeratedItem>, nothing is looked up and
                    // the empty string is returned.
                    if (enumeratedItems != null)
                    {
                        var item = enumeratedItems.FirstOrDefault(a => a.Value == enumValue.Value);
                        if (item != null)
                        {
                            returnValue = item.Description;
                        }
                        else if (value == null)
                        {
                            // A null value whose default 0 matches no item shows nothing rather
                            // than the number with the undefined text.
                            returnValue = "";
                        }
                        else
                        {
                            string returnValueUndefined;
                            if (string.IsNullOrWhiteSpace((enumValue.Value).ToString()))
                            {
                                returnValueUndefined = CommonStrings.Undefined;
                            }
                            else
                            {
                                // Added Value also in the Display.
                                returnValueUndefined = string.Format("{0} {1}", enumValue.Value, CommonStrings.Undefined);
                            }
                            // Example: value 7 with no item whose Value is 7 gives 7 followed by
                            // the undefined text.
                            returnValue = returnValueUndefined;
                        }
                    }
                }
                else if (value != null && value != DependencyProperty.UnsetValue)
                {
                    // Reached when the item list is unset but the value is present, so the raw
                    // value's text is shown.
                    returnValue = value.ToString();
                }
            }
            catch (Exception exception)
            {
                var logEntry = new LogEntry("Error was encountered in EnumeratedValueToValueWithDisplayFormatConverter", new[] { "Converter" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                UidRendererServiceLocator.Instance.Logger.Log(logEntry);
            }
            return returnValue;
        }
    }
}
