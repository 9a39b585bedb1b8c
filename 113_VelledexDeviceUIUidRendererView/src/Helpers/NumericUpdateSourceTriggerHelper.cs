/*
 * Uses an attached property as a trigger: when its value changes on an Int64EditBox, DoubleEditBox
 * or MaskedTextBox, the control's own Value or Text binding is pushed to its source, and the
 * DataContext view model's AssessEditBehaviorCommand then runs. The new value is never stored
 * anywhere else. Both steps happen only while the control holds keyboard focus.
 */
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Editors.Primitives;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    /// <summary>
    /// Interface to set UpdateSourceTrigger for DoudleEditBox or Int64EditBox(nullable) value to "PropertyChanged".
    /// Due to issue with nullable data type in bindingexpression, so this intermediate work around is implemented.
    /// </summary> 
    public class NumericUpdateSourceTriggerHelper
    {
        /// <summary>
        /// Typed as object, so any bound value can raise OnNumericValueChanged.
        /// </summary>
        public static DependencyProperty NumericValueProperty = DependencyProperty.RegisterAttached("NumericValue", typeof(object),
                                                                             typeof(NumericUpdateSourceTriggerHelper),
                                                                             new PropertyMetadata(OnNumericValueChanged));

        public static void SetNumericValue(DependencyObject d, object m)
        {
            d.SetValue(NumericUpdateSourceTriggerHelper.NumericValueProperty, m);
        }

        private static void OnNumericValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Any exception raised here is caught and ignored, so it never reaches the property
            // system.
            try
            {
                if (e.NewValue == null) return;

                FrameworkElement element = null;

                if (d is Int64EditBox)
                    element = d as FrameworkElement;

                if (d is DoubleEditBox)
                    element = d as FrameworkElement;

                if (d is MaskedTextBox)
                    element = d as FrameworkElement;

                // Unset values do not count as a change to act on.
                if (e.NewValue == DependencyProperty.UnsetValue) return;

                if (element == null) return;

                var viewmodel = element.DataContext as IParameterViewModel;

                BindingExpression bindingExpression = null;

                // Picks the binding to flush: the nullable Value property for the two numeric
                // editors, and Text for MaskedTextBox.
                if (d is Int64EditBox)
                    bindingExpression = element.GetBindingExpression(PartEditBoxBase<long?>.ValueProperty);

                if (d is DoubleEditBox)
                    bindingExpression = element.GetBindingExpression(PartEditBoxBase<double?>.ValueProperty);

                if (d is MaskedTextBox)
                    bindingExpression = element.GetBindingExpression(TextBox.TextProperty);
 
                string str = e.NewValue?.ToString() ?? string.Empty;

                // A value whose text is empty stops here without updating anything.
                if (string.IsNullOrEmpty(str)) return;

                if (bindingExpression == null) return;
 
                // Changes arriving while focus is elsewhere, such as values set from code, neither
                // update the source nor run the command.
                if (element.IsKeyboardFocusWithin)
                {
                    bindingExpression.UpdateSource();
 
                    // Runs after UpdateSource, so the view model already holds the new value when
                    // the command executes.
                    if (viewmodel?.AssessEditBehaviorCommand != null)
                    {
                        viewmodel.AssessEditBehaviorCommand.Execute(null);
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
    }
}
