using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.View.Controls
{
	/// <summary>
	/// In order to support Resource Identifiers and Indirect Lookups
	/// only allow the value to change if the user explicitly changes the selected index.
	/// This also prevents non-indexed members to accidentally modify values
	/// with the mouse wheel
	/// </summary>
	public class RendererComboBox : ComboBox
	{
		/// <summary>The last selected index.</summary>
		private int _lastSelectedIndex;
		private readonly object _lockSelectedIndexChanged = new object();

		/// <summary>
		/// Initializes a new instance of the <see cref="RendererComboBox"/> class.
		/// </summary>
		public RendererComboBox()
		{
			SelectionChanged += OnSelectionChanged;
			DropDownClosed += OnDropDownClosed;
			DropDownOpened += OnDropDownOpened;
			KeyUp += OnKeyUp;
			PreviewMouseWheel += OnPreviewMouseWheel;

			// Starting with both indexes at -1 means the first real selection always differs from
			// the last one and is submitted.
			_lastSelectedIndex = -1;
			SelectedIndex = -1;
		}

		#region OnEvents

		/// <summary>
		/// Changes the selected index.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void OnSelectionChanged(object sender, RoutedEventArgs e)
		{
			CheckCurrentSelected();
		}

		/// <summary>
		/// Checks the selected index when the drop down closes.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void OnDropDownClosed(object sender, EventArgs e)
		{
			CheckCurrentSelected();
		}

		/// <summary>
		/// Focuses this control when the drop down opens.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void OnDropDownOpened(object sender, EventArgs e)
		{
			Focus();
		}
		#endregion

		/// <summary>
		/// Checks if the new index matches the current index
		/// Unfortunately not all stock WPF indexed controls allow this -
		/// Only update if the user explitictly changes the selected index.
		/// This also allows for backwards compartibility where value
		/// items are allowed to be indirect lookups or Resource Identifiers.
		/// This also addresses the issue where non-indexed members values change
		/// unintentionally due to mouse wheel changes.
		/// </summary>
		private void CheckCurrentSelected()
		{
			BindingExpression binding = GetBindingExpression(SelectedValueProperty);
			object lockValue = _lockSelectedIndexChanged;

			lock (lockValue)
			{
				var parameter = DataContext as IParameterViewModel;

				// New index or value changed - submit
				if ((binding != null) && (SelectedIndex >= 0) && (parameter != null))
				{
					if (_lastSelectedIndex != SelectedIndex)
					{
						_lastSelectedIndex = SelectedIndex;
						// The binding is expected to be explicit; here is the only place the
						// chosen value is pushed to the parameter.
						binding.UpdateSource();
					}
				}
				// Nothing is selected and the parameter holds no data - keep the selection cleared
				else if ((binding != null) &&
					(SelectedIndex == -1) &&
					(parameter != null) &&
					(parameter.Value != null) &&
					(((IAttributeViewModel)parameter.Value).Data == null))
				{
					_lastSelectedIndex = SelectedIndex;
					SelectedIndex = -1;
				}
				// Restore the last selected index to not corrupt the current value
				else
				{
					// Setting SelectedIndex raises SelectionChanged again and re-enters this
					// method; the unchanged index then takes this branch and stops.
					SelectedIndex = _lastSelectedIndex;
				}
			}
		}

		/// <summary>
		/// Called when the user presses a key within this control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The key event arguments.</param>
		private void OnKeyUp(object sender, KeyEventArgs e)
		{
			var comboBox = sender as RendererComboBox;
			// Only Up or Down on a closed drop down opens it, so arrow keys choose entries inside
			// the list instead of changing the value directly.
			if ((e.Key != Key.Down) && (e.Key != Key.Up) || comboBox == null || comboBox.IsDropDownOpen)
				return;

			comboBox.IsDropDownOpen = true;
			comboBox.Focus();
		}

		/// <summary>
		/// Called when mouse is over this control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The mouse wheel event arguments.</param>
		private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// While the list is open the wheel scrolls it normally.
			if (IsDropDownOpen)
				return;
			
			// A wheel turn over a highlighted selection box opens the list instead of stepping the
			// value; otherwise the event is passed on unchanged.
			if (IsSelectionBoxHighlighted)
			{
				IsDropDownOpen = true;
				return;
			}
		}
	}
}
