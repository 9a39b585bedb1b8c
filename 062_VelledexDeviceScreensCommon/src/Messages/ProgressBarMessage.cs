/*
 * Pairs a progress bar view model with a parent content reference so both travel in one message.
 * Both are plain mutable properties that stay null until set, and nothing checks that the two
 * belong together.
 */
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Messages
{
    public class ProgressBarMessage
    {
        private IDeviceScreenProgressBarViewModel deviceScreenProgressBar;

        public IDeviceScreenProgressBarViewModel DeviceScreenProgressBar
        {
            get
            {
                return deviceScreenProgressBar;
            }

            set
            {
                deviceScreenProgressBar = value;
            }
        }

        private IContent parentViewModel;

        public IContent ParentViewModel
        {
            get
            {
                return parentViewModel;
            }

            set
            {
                parentViewModel = value;
            }
        }
    }
}
