using System.Windows;
using Velledex.DeviceScreens.ViewModel;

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
            // The view model, set as DataContext, closes the window when a button has recorded its answer.
            this.DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is PopUpWindowViewModel popUp)
                {
                    popUp.CloseAction = this.Close;
                }
            };
            this.InitializeComponent();
        }
    }
}
