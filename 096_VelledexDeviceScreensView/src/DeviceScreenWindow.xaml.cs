using System;
using System.Windows;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.View
{
    /// <summary>
    /// Sub-window of a device screen (a UID, a UIP or another content opened from the screen);
    /// shows the content of its sub-window view model.
    /// </summary>
    public partial class DeviceScreenWindow : Window
    {
        private readonly bool isModeless;

        /// <summary>
        /// Initializes the sub-window for its view model; a modeless sub-window does not block its owner.
        /// </summary>
        public DeviceScreenWindow(IDeviceScreenSubWindowViewModel viewModel, bool isModeless)
        {
            this.ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            this.isModeless = isModeless;
            this.IsModal = !isModeless;
            this.DataContext = viewModel;
            this.Closing += viewModel.OnWindowClosing;
            this.InitializeComponent();
        }

        /// <summary>Gets the view model of the sub-window.</summary>
        public IDeviceScreenSubWindowViewModel ViewModel { get; }

        /// <summary>Gets a value indicating whether the sub-window still blocks its owner.</summary>
        public bool IsModal { get; private set; }

        /// <summary>
        /// Gets or sets the content shown; setting it hands the content to the view model.
        /// </summary>
        public ISubWindowContent SubWindowContent
        {
            get { return this.ViewModel.DeviceScreenContentViewModel; }
            set { this.ViewModel.AddContent(value); }
        }

        /// <summary>Shows the sub-window: modeless beside its owner, else as a dialog of it.</summary>
        public void ShowSubWindow()
        {
            if (this.isModeless)
            {
                this.Show();
            }
            else
            {
                this.ShowDialog();
            }
        }

        /// <summary>Brings the sub-window to the front when it is shown.</summary>
        public void ActivateWindowIfPossible()
        {
            if (this.IsVisible)
            {
                this.Activate();
            }
        }

        /// <summary>Sets whether the sub-window blocks its owner (false once it is released).</summary>
        public void UpdateSubWindowMode(bool isModal)
        {
            this.IsModal = isModal;
        }
    }
}
