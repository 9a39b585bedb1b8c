using System.Windows;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.View
{
    /// <summary>
    /// Window of a discreet (silently run) device action, opened when the device asks the user
    /// something; shows the action's content view model.
    /// </summary>
    public partial class DeviceScreenActionRendererMainWindow : Window
    {
        /// <summary>
        /// Initializes the window for the screen that runs the action and the action's content.
        /// </summary>
        public DeviceScreenActionRendererMainWindow(IMessengerMember deviceScreen, object actionContentViewModel)
        {
            this.DeviceScreen = deviceScreen;
            this.DataContext = actionContentViewModel;
            this.InitializeComponent();
        }

        /// <summary>Gets the screen that runs the action.</summary>
        public IMessengerMember DeviceScreen { get; }
    }
}
