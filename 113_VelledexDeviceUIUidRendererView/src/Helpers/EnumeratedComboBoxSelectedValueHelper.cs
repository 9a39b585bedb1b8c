/*
 * Attached property that, when set on a ComboBox whose ItemsSource is a List<EnumeratedItem>,
 * turns the new value into a uint. It shows the matching item's description as the box's text, or
 * the number followed by the Undefined text, and then writes the number into the parameter view
 * model's value. All the work happens in the change callback, so setting an equal value again does
 * nothing. Any exception there is logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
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
public class EnumeratedComboBoxSelectedValueHelper 
{
    /// <summary>
    /// The property is typed as object so that each of the accepted value shapes can be bound, and
    /// every change runs OnValueDataChanged.
    /// </summary>
    public static DependencyProperty ValueDataProperty = DependencyProperty.RegisterAttached("ValueData", typeof (object), typeof (EnumeratedComboBoxSelectedValueHelper), new PropertyMetadata(new PropertyChangedCallback(OnValueDataChanged)));

    public static void SetValueData(DependencyObject d, ObservableCollection<ISourceViewModel> m)
    {
      d.SetValue(EnumeratedComboBoxSelectedValueHelper.ValueDataProperty, m);
    }

    private static void OnValueDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      try
      {
        if (e.NewValue == DependencyProperty.UnsetValue)
          return;
        ComboBox comboBox = d as ComboBox;
        if (comboBox == null)
          return;
        uint value = 0;
        List<EnumeratedItem> list = comboBox.ItemsSource as List<EnumeratedItem>;
        // A source that is not a list, or a null value, clears the text and leaves the view model
        // untouched.
        if (list == null || e.NewValue == null)
        {
          comboBox.Text = string.Empty;
          return;
        }
        // Each wrapper type is unwrapped to its Value, and any other object is converted directly.
        // A boxed int 5 becomes 5u, while a negative number throws and is logged below.
        if (e.NewValue is CurrentEnumeratedItem)
        {
          CurrentEnumeratedItem newValue = (CurrentEnumeratedItem) e.NewValue;
          value = Convert.ToUInt32(((EnumeratedItem) newValue).Value);
        }
        else if (e.NewValue is EnumeratedItem)
        {
          EnumeratedItem newValue = (EnumeratedItem) e.NewValue;
          value = Convert.ToUInt32(newValue.Value);
        }
        else if (e.NewValue is UndescribedEnumeratedItem)
        {
          UndescribedEnumeratedItem newValue = (UndescribedEnumeratedItem) e.NewValue;
          value = Convert.ToUInt32(newValue.Value);
        }
        else
          value = Convert.ToUInt32(e.NewValue);
        // The first item with an equal Value wins, so later duplicates are never shown.
        EnumeratedItem enumeratedItem = list.FirstOrDefault<EnumeratedItem>((Func<EnumeratedItem, bool>) (item => item.Value == value));
        // With no match, a value of 7 shows as "7 " followed by the Undefined text.
        comboBox.Text = enumeratedItem == null ? (!string.IsNullOrWhiteSpace(value.ToString()) ? string.Format("{0} {1}", value, CommonStrings.Undefined) : CommonStrings.Undefined) : enumeratedItem.Description;
        IParameterViewModel dataContext = comboBox.DataContext as IParameterViewModel;
        // The resolved number is written back even when no item matched. A Value that is not an
        // IOverruleDataAttributeViewModel throws here and ends up in the log.
        if (dataContext != null)
          ((IOverruleDataAttributeViewModel) dataContext.Value).SetData(value);
      }
      catch (Exception ex)
      {
        UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("EnumeratedComboBoxSelectedValueHelper: Failed to process value data change due to {0}", ex), TraceEventType.Error));
      }
    }
}
}
