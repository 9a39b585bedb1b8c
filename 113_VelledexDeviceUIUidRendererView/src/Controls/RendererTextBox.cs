using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velledex.DeviceUI.UidRenderer.View.Controls
{
	/// <summary>
	/// Text box that selects its content when it receives keyboard focus.
	/// </summary>
	public class RendererTextBox : TextBox
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RendererTextBox"/> class.
		/// </summary>
		public RendererTextBox()
		{
			GotKeyboardFocus += OnKeyboardFocus;
		}
 	
		/// <summary>
		/// On keyboard focus, select the text content.
		/// </summary>
		/// <param name="sender">The senders object.</param>
		/// <param name="newFocus">The keyboard focus event.</param>
		private void OnKeyboardFocus(object sender, KeyboardFocusChangedEventArgs newFocus)
		{
			// Selecting all on mouse focus would be overridden by the click, so it is applied only
			// when focus arrives without the pointer over the box.
			if (newFocus != null && newFocus.NewFocus != null && !newFocus.NewFocus.IsMouseOver)
			{
				SelectAll();
			}
		}
	}
}
