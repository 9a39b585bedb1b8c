/*
 * Shows a value on a ComboBox as uppercase hexadecimal text with a "0x" prefix through the
 * attached ValueData property. Each change of the property runs OnValueDataChanged, which picks
 * the text from the box's selection state and the value's type. In one case it also writes the
 * converted UInt32 back into the data-context parameter's value. Conversion or cast failures are
 * logged and not rethrown.
 */
namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using Velledex.DeviceUI.UidRenderer.Common;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    public class ComboBoxHexDecimalDisplayBehavior
    {
        /// <summary>
        /// The property is typed object, so bindings may supply any value; only the change callback
        /// gives it behaviour.
        /// </summary>
        public static readonly DependencyProperty ValueDataProperty =
            DependencyProperty.RegisterAttached("ValueData", typeof(object), typeof(ComboBoxHexDecimalDisplayBehavior),
                                                new PropertyMetadata(OnValueDataChanged));

        public static void SetValueData(DependencyObject d, ObservableCollection<IParameterViewModel> m)
        {
            d.SetValue(ValueDataProperty, m);
        }

        private static void OnValueDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (e.NewValue != DependencyProperty.UnsetValue)
                {
                    var comboBox = d as ComboBox;
                    if (comboBox != null)
                    {
                        // With no selection, the value itself is shown; for example, 255 becomes
                        // "0xFF".
                        if (comboBox.SelectedIndex == -1 && e.NewValue != null)
                        {
                            UInt32 dataTypeInt = Convert.ToUInt32(e.NewValue);
                            string dataType = dataTypeInt.ToString("X");
                            comboBox.Text = "0x" + dataType;
                        }
                        else if (comboBox.SelectedIndex == -1)
                        {
                            // No selection and a null value show "0x0".
                            comboBox.Text = "0x0";
                        }
                        else if (e.NewValue != null && e.NewValue.GetType() != typeof(UInt32))
                        {
                            var param = comboBox.DataContext as IParameterViewModel;
                            if (param != null)
                            {
                                UInt32 dataTypeInt = Convert.ToUInt32(e.NewValue);
                                string dataType = dataTypeInt.ToString("X");
                                comboBox.Text = "0x" + dataType;
                                ((IOverruleDataAttributeViewModel)param.Value).SetData(dataTypeInt);
                            }
                        }
                        else
                        {
                            // This branch covers a selected item with a UInt32 value, or with a
                            // null value; Convert.ToUInt32 of null gives 0, so the text shows
                            // "0x0".
                            UInt32 dataType = Convert.ToUInt32(e.NewValue);
                            string actualDataType = dataType.ToString("X");
                            comboBox.Text = "0x" + actualDataType;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Values that cannot convert, such as non-numeric strings or negative numbers, end
                // here and leave the text unchanged.
                UidRendererServiceLocator.Instance.Logger.
                Log(new Velledex.CCS.Common.Logging.Interfaces.LogEntry(string.Format(
                        "{0}: Failed to process value data change due to {1}",
                        "ComboBoxHexDecimalDisplayBehavior",
                        ex), TraceEventType.Error));
            }
        }
    }
}
