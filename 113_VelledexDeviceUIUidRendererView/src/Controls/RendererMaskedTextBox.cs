using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ActiproSoftware.Windows.Controls.Editors;

namespace Velledex.DeviceUI.UidRenderer.View.Controls
{
	/// <summary>
	/// Masked text box that selects its content when it receives keyboard focus.
	/// </summary>
	public class RendererMaskedTextBox : MaskedTextBox
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RendererMaskedTextBox"/> class.
		/// </summary>
		public RendererMaskedTextBox()
		{
			GotKeyboardFocus += OnKeyboardFocus;
		}

		/// <summary>Finalizes an instance of the <see cref="RendererMaskedTextBox"/> class.</summary>
		~RendererMaskedTextBox()
		{
			// The handler is detached only when the finalizer runs.
			GotKeyboardFocus -= OnKeyboardFocus;
		}

		/// <summary>
		/// On keyboard focus, select the text content.
		/// </summary>
		/// <param name="sender">The senders object.</param>
		/// <param name="newFocus">The keyboard focus event.</param>
		private void OnKeyboardFocus(object sender, KeyboardFocusChangedEventArgs newFocus)
		{
			// Text is selected only for keyboard-driven focus; when the pointer is over the box, a
			// click keeps its caret placement.
			if (newFocus != null && newFocus.NewFocus != null && !newFocus.NewFocus.IsMouseOver)
			{
				base.SelectAll();
			}
		}
	}
}
