using System.Windows;

namespace Velledex.DeviceScreens.View
{
    /// <summary>
    /// Window of a device method (user action); its content view model is set as DataContext, and the window shows
    /// the content's action.
    /// </summary>
    public partial class DeviceScreenMethodView : Window
    {
        /// <summary>Initializes the method window.</summary>
        public DeviceScreenMethodView()
        {
            this.InitializeComponent();
        }

        /// <summary>Shows the method window as a dialog and returns when it is closed.</summary>
        public void ShowAndWaitDialog()
        {
            this.ShowDialog();
        }

        /// <summary>Hides the method window (the method goes on without a dialog).</summary>
        public void HideActionDialog()
        {
            this.Hide();
        }
    }
}
