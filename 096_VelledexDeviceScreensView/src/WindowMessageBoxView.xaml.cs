using System.Windows;
using Velledex.DeviceScreens.ViewModel;

namespace Velledex.DeviceScreens.View
{
    /// <summary>
    /// Message box of a device screen; shows its pop-up view model.
    /// </summary>
    public partial class WindowMessageBoxView : Window
    {
        /// <summary>Initializes the message box for the given pop-up view model.</summary>
        public WindowMessageBoxView(object popUpWindowViewModel)
        {
            this.DataContext = popUpWindowViewModel;
            // Its buttons record the answer and close the window.
            ((PopUpWindowViewModel)popUpWindowViewModel).CloseAction = this.Close;
            this.InitializeComponent();
        }
    }
}
