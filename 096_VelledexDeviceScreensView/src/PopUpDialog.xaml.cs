using System.Windows;

namespace Velledex.DeviceScreens.View
{
    /// <summary>
    /// Error pop-up of the device screen creator; its view model is set as DataContext.
    /// </summary>
    public partial class PopUpDialog : Window
    {
        /// <summary>Initializes the pop-up.</summary>
        public PopUpDialog()
        {
            this.InitializeComponent();
        }
    }
}
