using System;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// This interface is used to manage the display area for the device screen.
    /// </summary>
    public interface IDisplayAreaViewModel: IDisposable, IRendererHandler
    {
        /// <summary>
        /// Set the status display to be displayed in the device screen
        /// </summary>
        /// <param name="deviceScreenStatus">The status to display.</param>
        void SetContentToStatusDisplay(DeviceScreens.Interfaces.DeviceScreenStatus deviceScreenStatus);

        /// <summary>
        /// Update the device screen contents.
        /// </summary>
        /// <param name="rendererLayout">An instance of IRendererLayout representing the new layout to be displayed.</param>
        System.Threading.Tasks.Task UpdateContentAsync(IRendererLayout rendererLayout);

        /// <summary>
        /// To Preprocess UidRenderers.
        /// </summary>
        void PreprocessUidRenderers();

        /// <summary>
        /// To refresh the UI Renderers.
        /// </summary>
        void RefreshUidRenderers();

        /// <summary>
        /// To revert the UidRenderers.
        /// </summary>
        void RevertUidRenderers();
    }
}
