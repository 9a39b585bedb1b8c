/*
 * Shows a ComboBox's value as text when no list item is selected, and otherwise writes the chosen
 * value back to the parameter behind the control. Setting the attached ValueData property runs
 * OnValueDataChanged. That callback either sets the ComboBox Text with the Undefined resource
 * string appended, or converts the value to a uint and passes it to SetData on the overrule data
 * attribute view model reached through the DataContext. Any exception raised during that work is
 * caught and logged, so it never leaves the property change callback.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Velledex.CCS.Common.Data.Enumeration;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    /// <summary>
    /// Attached property helper that shows the value of a ComboBox and pushes the selected value back to the parameter
    /// </summary>
    public class ComboBoxSelectedValueHelper
    {
        /// <summary>
        /// Registered with type object, so any value may be attached; the change callback decides
        /// what to do from the value's runtime type.
        /// </summary>
        public static DependencyProperty ValueDataProperty =
            DependencyProperty.RegisterAttached("ValueData",
                typeof(object),
                typeof(ComboBoxSelectedValueHelper),
                new PropertyMetadata(OnValueDataChanged));

        /// <summary>
        /// Stores the collection as the attached value on d, which runs OnValueDataChanged when it
        /// differs from the current value.
        /// </summary>
        public static void SetValueData(DependencyObject d, ObservableCollection<ISourceViewModel> m)
        {
            d.SetValue(ValueDataProperty, m);
        }

        /// <summary>
        /// Call back for Value change in ComboBox
        /// </summary>
        /// <param name="d">Object that value is attached to</param>
        /// <param name="e">Arguments of value that changes</param>
        private static void OnValueDataChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // We want to deal with only ComboBox instance.
                var comboBox = d as ComboBox;
                // UnsetValue means the property was cleared, and then the control is left
                // untouched.
                if (comboBox != null && e.NewValue != DependencyProperty.UnsetValue)
                {
                    var textToUse = string.Empty;

                    // Only the unselected branch below reads this text; for example, an item whose
                    // Value is 7 gives "7".
                    if (e.NewValue != null && e.NewValue is UndescribedEnumeratedItem)
                    {
                        textToUse = ((UndescribedEnumeratedItem)e.NewValue).Value.ToString();
                    }

                    // -1 means no list item is selected, so the value can only be shown as text.
                    // For example, a plain value 12 shows as "12", a space and the Undefined
                    // string, while a value whose text is blank shows the Undefined string alone.
                    if (comboBox.SelectedIndex == -1)
                    {
                        if (e.NewValue != null)
                        {
                            if (e.NewValue is UndescribedEnumeratedItem)
                            {
                                comboBox.Text = string.IsNullOrWhiteSpace(textToUse)
                                                    ? CommonStrings.Undefined
                                                    : textToUse + " " + CommonStrings.Undefined;
                            }
                            else
                            {
                                comboBox.Text =
                                    string.IsNullOrWhiteSpace(e.NewValue.ToString())
                                        ? CommonStrings.Undefined
                                        : string.Format(
                                            "{0} {1}",
                                            e.NewValue,
                                            CommonStrings.Undefined);
                            }
                        }
                        else
                        {
                            // If no selection set the text to empty
                            comboBox.Text = string.Empty;
                        }
                    }
                    else if (e.NewValue != null && e.NewValue.GetType() != typeof(uint))
                    {
                        // Let's push the value back to the source. ie OverruleDataAttribuet
                        if (comboBox.DataContext is IParameterViewModel parameterViewModel)
                        {
                            // Reached only when an item is selected, the value is non-null and not
                            // already a uint, and the DataContext is a parameter view model; a raw
                            // uint value is neither shown nor written back. Each branch casts
                            // parameterViewModel.Value to the overrule data attribute view model,
                            // so a Value of another type throws and ends in the log.
                            uint changedValue;

                            // Depending on the type of value we need to pass it call it correctly
                            if (e.NewValue is CurrentEnumeratedItem)
                            {
                                // Branches are tested in order and the first matching type wins;
                                // Convert.ToUInt32 throws OverflowException for a negative or too
                                // large Value, which is logged rather than pushed.
                                changedValue = Convert.ToUInt32(((CurrentEnumeratedItem)e.NewValue).Value);

                                ((IOverruleDataAttributeViewModel)parameterViewModel.Value).SetData(changedValue);

                            }
                            else if (e.NewValue is EnumeratedItem)
                            {
                                changedValue = Convert.ToUInt32(((EnumeratedItem)e.NewValue).Value);

                                ((IOverruleDataAttributeViewModel)parameterViewModel.Value).SetData(changedValue);
                            }
                            else if (e.NewValue is UndescribedEnumeratedItem undescribedEnumeratedItem)
                            {
                                // textToUse should contain value, because UndescribedEnumeratedItem
                                // doesn't have any string representation and all text representation
                                // is just e.NewValue.ToString()
                                comboBox.Text = string.IsNullOrWhiteSpace(e.NewValue.ToString())
                                    ? CommonStrings.Undefined
                                    : string.Format("{0} {1}", undescribedEnumeratedItem.Value, CommonStrings.Undefined);

                                // The text keeps the Undefined suffix even though an item is
                                // selected, and the number is then pushed like the other item
                                // kinds.
                                changedValue = Convert.ToUInt32(undescribedEnumeratedItem.Value);
                                ((IOverruleDataAttributeViewModel)parameterViewModel.Value).SetData(changedValue);
                            }
                            else
                            {
                                // Any other value must convert to uint, such as an int 5 giving 5;
                                // otherwise Convert throws and nothing is written.
                                changedValue = Convert.ToUInt32(e.NewValue);

                                ((IOverruleDataAttributeViewModel)parameterViewModel.Value).SetData(changedValue);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged at Error level and not rethrown, so whatever set the
                // value never sees the failure.
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("ComboBoxSelectedValueHelper: Failed to process value data change due to {0}", ex), TraceEventType.Error));
            }
        }
    }
}
