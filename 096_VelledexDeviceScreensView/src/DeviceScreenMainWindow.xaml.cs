#nullable enable

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels;

namespace Velledex.DeviceScreens.View
{
  /// <summary>
  /// Interaction logic for DeviceScreenMainWindow.xaml.
  /// </summary>
  public partial class DeviceScreenMainWindow : Window, IDeviceScreenMainWindow, IModalView
  {
    /// <summary>
    /// Modal child views currently keeping the owner disabled; each view is held at most once,
    /// compared by reference.
    /// </summary>
    private readonly System.Collections.Generic.List<IModalView> _modalViews;

    #region Constructor(s).

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceScreenMainWindow"/> class.
    /// </summary>
    /// <param name="vm">
    /// Reference to the window's View Model.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para>
    /// <paramref name="vm"/> was <b>null</b>.
    /// </para>
    /// </exception>
    public DeviceScreenMainWindow(IDeviceScreenShellViewModel vm)
    {
      this._modalViews = new System.Collections.Generic.List<IModalView>();

      // The list is created before this check, so it exists even if the constructor throws.
      if (vm == null)
      {
        throw new ArgumentNullException("vm");
      }

      // DataContext is set before InitializeComponent so that bindings resolve against the view
      // model on first load.
      this.DataContext = vm;

      // Register the VM's OnWindowClosing method with the window's closing event handler.
      this.Closing += vm.OnWindowClosing;

      // Register our event handler.
      // This alternative is specified since we need access to the raw event parameters.
      this.Loaded += this.OnLoaded;

      // Load the window's layout; all controls in the window
      // inherit the window's DataContext.
      this.InitializeComponent();
    }

    #endregion


    #region Public methods.

    /// <summary>
    /// Enables or disables the specified window handle based on the value in <paramref name="enable" /> parameter.
    /// </summary>
    /// <param name="handle">
    /// Reference to the window to be disabled.
    /// (Maybe the device screen main window or a popup window).
    /// </param>
    /// <param name="enable">
    /// <b>true</b> if window is to be enabled; otherwise <b>false</b>.
    /// </param>
    /// <param name="callingView">
    /// The popup HMI to be handling the enabling and disabling of windows.
    /// </param>
    public void HandleEnableWindow(
      IntPtr handle,
      bool enable,
      IModalView callingView)
    {
      // Enabling from a view that was never registered does nothing, so a stray or repeated enable
      // call cannot re-enable the window early.
      if (enable is true)
      {
        if (_modalViews.Exists(c => ReferenceEquals(c, callingView)))
        {
          _modalViews.Remove(callingView);

          // Only re-enable the window once no modal view is left open.
          if (_modalViews.Count < 1)
          {
            // The return value only reports the previous disabled state, so it is discarded.
            _ = EnableWindow(handle, true);
            // Focus is returned only after the last modal view closes, so the window does not take
            // focus while another modal view is still open.
            Focus();
          }
        }
      }
      else
      {
        // Registering the same view twice would need two enable calls to remove it, so duplicates
        // are skipped; the window is still disabled every time.
        if (!_modalViews.Exists(c => ReferenceEquals(c, callingView)))
        {
          _modalViews.Add(callingView);
        }

        _ = EnableWindow(handle, false);
      }
    }

    /// <summary>
    /// Displays the device screen main window as a Dialog to its owner.
    /// Used for launching the editor from a screen scope, the editor takes
    /// ownership of the screen.
    /// Without an owner, the window is shown as a modal dialog.
    /// </summary>
    /// <exception cref="InvalidDataException">
    /// The owner is not an <see cref="IModalView"/>.
    /// </exception>
    public void ShowAsDialogToOwner()
    {
      IntPtr handle = IntPtr.Zero;

      // With no owner there is no window to disable, so the standard blocking modal dialog is used
      // instead.
      if (Owner == null)
      {
        ShowDialog();
        return;
      }

      // The owner must track modal views itself; an owner that cannot is rejected before anything
      // is disabled.
      if (this.Owner is IModalView modalWindow)
      {
        // get the handle of the main window.
        handle = new System.Windows.Interop.WindowInteropHelper(this.Owner).Handle;

        // Launch this window from the owning window.
        // The owner disables all top level windows (so user can't
        // interact with owner process - allows modal behavior) until
        // we call IModalView.HandleEnableWindow() with enabling true.
        modalWindow.HandleEnableWindow(handle, false, this);

        // Show the window.
        Show();
      }
      else
      {
        throw new InvalidDataException("Owner");
      }
    }

    /// <summary>
    /// Shows the main window.
    /// </summary>
    public void ShowMainWindow()
    {
      // Display the window.
      this.Show();
    }

    /// <summary>
    /// Closes the main window.
    /// </summary>
    public void CloseMainWindow()
    {
      // Close the window.
      this.Close();
    }

    #endregion


    /// <summary>
    /// Runs after Closing, so the view model's OnWindowClosing has already run when it is disposed
    /// here.
    /// </summary>
    private void DeviceScreenMainWindow_OnClosed(object sender, EventArgs e)
    {
      // Dispose of the view model.
      if (this.DataContext is IDeviceScreenShellViewModel shellViewModel)
      {
        shellViewModel.Dispose();
      }
    }

    /// <summary>
    /// A menu selected in a navigation tree sends its selection to the screen (its refresh command).
    /// </summary>
    private void NavigationTree_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      (e.NewValue as NavigationItemViewModel)?.RefreshRendererCommand.Execute(null);
    }

    /// <summary>
    /// Handles the <see cref="E:Loaded" /> event.
    /// Called after 'OnInitialized()" method of the windows base class is called.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Request keyboard focus be given to us.
      // This lets the owning process know that this window
      // should receive keyboard messages.
      this.Focus();

      // Make sure the main window is not set as topmost
      // once it is loaded.
      this.Topmost = false;
    }

    #region Window handle management.

    /// <summary>
    /// System function to be used to disable/enable windows.
    /// Only top level windows may be disabled.
    /// </summary>
    /// <param name="hWnd">
    /// The sibling window.
    /// </param>
    /// <param name="enable">
    /// Value indicating if window is to be enabled if 'true'; otherwise window is disabled.
    /// </param>
    /// <returns>
    /// If the window was previously disabled, the return value is nonzero.
    /// If the window was not previously disabled, the return value is zero.
    /// </returns>
    [DllImport("user32.dll", EntryPoint = "EnableWindow")]
    private static extern bool EnableWindow(IntPtr hWnd, bool enable);

    #endregion


    #region Event management.

    /// <summary>
    /// Unsubscribes from view events.
    /// </summary>
    private void UnsubscribeFromEvents()
    {
      // Detaches the handler added in the constructor.
      this.Loaded -= this.OnLoaded;
    }

    #endregion
  }
}
