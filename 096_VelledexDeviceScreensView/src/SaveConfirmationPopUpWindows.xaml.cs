using System.Windows;
using Velledex.DeviceScreens.ViewModel;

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
            // Its buttons record the answer and close the window.
            ((PopUpWindowViewModel)saveConfirmationPopUpWindowViewModel).CloseAction = this.Close;
            this.InitializeComponent();
        }
    }
}
