using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    /// <summary>
    /// What the initialization of navigation item view models needs: the error handler their errors go to.
    /// </summary>
    public class NavigationItemViewModelInitializerSpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationItemViewModelInitializerSpecifier"/> class.
        /// </summary>
        /// <param name="errorHandler">The error handler.</param>
        public NavigationItemViewModelInitializerSpecifier(IDeviceScreenErrorHandler errorHandler)
        {
            this.ErrorHandler = errorHandler;
        }

        /// <summary>
        /// Gets the error handler.
        /// </summary>
        public IDeviceScreenErrorHandler ErrorHandler { get; }
    }
}
