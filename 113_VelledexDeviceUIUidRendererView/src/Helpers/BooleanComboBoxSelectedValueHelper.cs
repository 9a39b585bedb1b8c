using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    /// <summary>
    /// Provides an attached dependency for ComboBox having boolean source data. Allows a view model to bind to the Value property
    /// of a ComboBox that is bound to a bool collection.
    /// </summary>
    public class BooleanComboBoxSelectedValueHelper
    {
        /// <summary>
        /// Designates the view model definition of the collection which is being bound to the ComboBox
        /// </summary>
        public static DependencyProperty ValueDataProperty =
        DependencyProperty.RegisterAttached("ValueData", typeof(object), typeof(BooleanComboBoxSelectedValueHelper), new PropertyMetadata(new PropertyChangedCallback(OnValueDataChanged)));

        /// <summary>
        /// Sets the value data attached property
        /// </summary>
        /// <param name="d"></param>
        /// <param name="m"></param>
        public static void SetValueData(DependencyObject d, ObservableCollection<ISourceViewModel> m)
        {
            // set the property value
            d.SetValue(ValueDataProperty, m);
        }

        /// <summary>
        /// Callback registered for value data change event
        /// </summary>
        /// <param name="d">dependency object</param>
        /// <param name="e">new value details</param>
        private static void OnValueDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ComboBox cmbSource = null;
            IParameterViewModel parameterViewModelEntity = null;

            try
            {
                // UnsetValue means the property was cleared, not given a value, so there is
                // nothing to apply.
                if (e.NewValue == DependencyProperty.UnsetValue)
                {
                    return;
                }

                cmbSource = d as ComboBox;

                if (cmbSource != null)
                {
                    // A null value with nothing selected clears the leftover text, so the box
                    // shows empty rather than a stale entry.
                    if ((cmbSource.SelectedIndex == -1) &&
                        (e.NewValue == null))
                    {
                        cmbSource.Text = string.Empty;
                        return;
                    }
                    else if (e.NewValue == null)
                    {
                        return;
                    }
                    else if (e.NewValue.GetType() == typeof(Boolean))
                    {
                        return;
                    }

                    parameterViewModelEntity = cmbSource.DataContext as IParameterViewModel;

                    // Without a parameter view model as the data context the change is dropped;
                    // the cast of its Value throws if that is not override data.
                    if (parameterViewModelEntity != null)
                    {
                        // Convert.ToBoolean accepts a string such as "True" or "false" (case
                        // ignored), a number (nonzero is true) or any IConvertible; other input
                        // throws and is logged below.
                        object selectedValue = Convert.ToBoolean(e.NewValue);
                        ((IOverruleDataAttributeViewModel)parameterViewModelEntity.Value).SetData(selectedValue);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a bad value never reaches the binding that set it.
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("ComboBoxSelectedValueHelper: Failed to process value data change due to {0}", ex), TraceEventType.Error));
            }
        }
    }
}
