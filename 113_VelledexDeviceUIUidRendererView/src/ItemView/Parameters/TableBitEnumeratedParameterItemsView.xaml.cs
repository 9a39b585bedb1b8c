/*
 * Shows the bound parameter's attribute data as hexadecimal text in a combo box, for example 0xFF,
 * when the value changes or the user presses Up or Down. The key handler just reruns the
 * value-change handler. The parameter comes from the combo box's DataContext, and its Value is
 * cast to IAttributeViewModel to read Data. Data that is not a uint is written back as a uint so
 * that the text and the stored value agree.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Parameters
{
    /// <summary>
    /// Interaction logic for TableBitEnumeratedParameterItemsView.xaml
    /// </summary>
    public partial class TableBitEnumeratedParameterItemsView : UserControl
    {
        public TableBitEnumeratedParameterItemsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless the sender is a ComboBox whose DataContext is an
        /// IParameterViewModel; any exception from a cast or conversion is logged, not rethrown.
        /// </summary>
        private void ComboBox_OnValueChanged(object sender, EventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                try
                {
                    if (comboBox.DataContext is IParameterViewModel parameterViewModel)
                    {
                        // Data equal to UnsetValue means no value is assigned yet, so the text is
                        // left unchanged.
                        if (((IAttributeViewModel)parameterViewModel.Value).Data ==
                            System.Windows.DependencyProperty.UnsetValue)
                        {
                            return;
                        }

                        // With no item selected, the text is rebuilt from the data alone (255
                        // gives 0xFF, null gives 0x0), and nothing is written back.
                        if (comboBox.SelectedIndex == -1)
                        {
                            if (((IAttributeViewModel)parameterViewModel.Value).Data != null)
                            {
                                var dataValue =
                                    System.Convert.ToUInt32(((IAttributeViewModel)parameterViewModel.Value).Data);
                                var dataToDisplay = dataValue.ToString("X");
                                comboBox.Text = "0x" + dataToDisplay;
                            }
                            else
                            {
                                comboBox.Text = "0x0";
                            }
                        }
                        else if ((((IAttributeViewModel)parameterViewModel.Value).Data == null)
                                 || (((IAttributeViewModel)parameterViewModel.Value).Data.GetType() == typeof(uint)))
                        {
                            // Convert.ToUInt32 turns null into 0, so null and uint data only
                            // refresh the text without touching the model.
                            var dataValue =
                                System.Convert.ToUInt32(((IAttributeViewModel)parameterViewModel.Value).Data);
                            var dataToDisplay = dataValue.ToString("X");
                            comboBox.Text = "0x" + dataToDisplay;
                        }
                        else
                        {
                            // Any other type, such as int 10, becomes 10u, shows as 0xA and is
                            // stored back through SetData, so later passes take the uint branch.
                            var dataValue =
                                System.Convert.ToUInt32(((IAttributeViewModel)parameterViewModel.Value).Data);
                            var dataToDisplay = dataValue.ToString("X");
                            comboBox.Text = "0x" + dataToDisplay;
                            ((IOverruleDataAttributeViewModel)parameterViewModel.Value).SetData(dataValue);
                        }
                    }
                }
                catch (Exception ex)
                {
                    UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(
                        $"ComboBoxHexDecimalDisplayBehavior: Failed to process value data change due to {ex}",
                        System.Diagnostics.TraceEventType.Error));
                }
            }
        }

        /// <summary>
        /// Up and Down rerun the hex refresh for the sender; that handler ignores its EventArgs, so
        /// null is passed, and other keys are not acted on here.
        /// </summary>
        private void UIElement_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            switch (e.Key)
            {
                case Key.Down:
                case Key.Up:
                    ComboBox_OnValueChanged(sender, null);
                    break;
            }
        }
    }
}
