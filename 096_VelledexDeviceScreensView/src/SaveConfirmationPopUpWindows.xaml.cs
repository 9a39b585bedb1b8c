using System.Windows;

namespace Velledex.DeviceScreens.View
{
    /// <summary>
    /// Pop-up asking to confirm a save; shows its save-confirmation view model.
    /// </summary>
    public partial class SaveConfirmationPopUpWindows : Window
    {
        /// <summary>Initializes the pop-up for the given save-confirmation view model.</summary>
        public SaveConfirmationPopUpWindows(object saveConfirmationPopUpWindowViewModel)
        {
            this.DataContext = saveConfirmationPopUpWindowViewModel;
            this.InitializeComponent();
        }
    }
}
