using System.Windows;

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
            this.InitializeComponent();
        }
    }
}
