using System.Windows;
using Velledex.DeviceScreens.ViewModel;

namespace Velledex.DeviceScreens.View
{
    /// <summary>
    /// Pop-up listing the results (errors) of a save; shows its save-result view model.
    /// </summary>
    public partial class ErrorsPopUpWindowsView : Window
    {
        /// <summary>Initializes the pop-up for the given save-result view model.</summary>
        public ErrorsPopUpWindowsView(object saveResultPopUpWindowViewModel)
        {
            this.DataContext = saveResultPopUpWindowViewModel;
            // Its buttons record the answer and close the window.
            ((PopUpWindowViewModel)saveResultPopUpWindowViewModel).CloseAction = this.Close;
            this.InitializeComponent();
        }
    }
}
