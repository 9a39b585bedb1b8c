using Velledex.DeviceScreens.Interfaces;
using System;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to control the progress bar
    /// </summary>
    public interface IDeviceScreenProgressBarViewModel
    {
        /// <summary>
        /// Title displayed in the progress bar window title
        /// </summary>
        string ProgressLabel { get; set; }

        /// <summary>
        /// Message displayed in the progress bar window
        /// </summary>
        string ProgressMessage { get; set; }

        /// <summary>
        /// Progress bar title
        /// </summary>
        string ProgressWindowTitle { get; set; }

        /// <summary>
        /// Gets a list of device screen actions.
        /// </summary>
        FastThreadSafeCollection<IDeviceScreenActionViewModel> DeviceScreenActions { get; }

        /// <summary>
        /// The percentage value for the progress bar
        /// </summary>
        double ProgressBarValue { get; set; }

        /// <summary>
        /// Action called to close the device screen shell window.
        /// </summary>
        Action WindowClose { get; set; }

        /// <summary>
        /// Method to update the progress
        /// </summary>
        /// <param name="label">The title to display in the window title.</param>
        /// <param name="progress">The progress value for the progress bar.</param>
        void UpdateProgress(string label, double progress);

        /// <summary>
        /// Method to end the progress
        /// </summary>
        /// <param name="label">The title to display in the window title.</param>
        /// <param name="progress">The progress value for the progress bar.</param>
        void EndProgress(string label, double progress);
    }
}
