using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.Utilities.Common.ViewModels;
using System;
using System.Reflection;

namespace Velledex.DeviceScreens.Common.ViewModels
{
    /// <summary>
    /// Base class for the Device UI view models, exposing common base level properties that are used with all Device UIs.
    /// </summary>
    public abstract class DeviceScreenBaseViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// Backing field for IsInDebugMode; change notification is raised only when the value
        /// actually changes.
        /// </summary>
        private bool isInDebugMode;
        protected readonly IDeviceScreenErrorHandler ErrorHandler;
        private bool disposed = false;

        /// <summary>
        /// Gets or sets a value indicating whether is in debug mode.
        /// </summary>
        public bool IsInDebugMode
        {
            get
            {
                return isInDebugMode;
            }

            set
            {
                // MethodBase.GetCurrentMethod().Name is "set_IsInDebugMode" here, so Substring(4)
                // strips "set_" and yields "IsInDebugMode"; renaming the property renames the
                // notification with it, but moving this line into a helper method would report the
                // helper's name instead.
                RaiseAndSetIfChanged(MethodBase.GetCurrentMethod().Name.Substring(4), ref isInDebugMode, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceScreenBaseViewModel" /> class.
        /// </summary>
        /// <param name="logger">Logger for logging diagnostic messages</param>
        /// <param name="errorHandler">The DeviceScreen error handler reference</param>
        public DeviceScreenBaseViewModel(ILogger logger, IDeviceScreenErrorHandler errorHandler)
            : base(logger)
        {
            // The handler is required because derived classes call ErrorHandler directly,
            // including inside their own constructor catch blocks.
            if (errorHandler == null)
            {
                throw new ArgumentNullException("errorHandler");
            }

            // Assigned only after the null check, so ErrorHandler is never null for any
            // constructed instance.
            ErrorHandler = errorHandler;
        }

        /// <summary>
        /// Performs the object tear-down operations.
        /// </summary>
        /// <remarks>
        /// Dispose() calls Dispose(true)
        /// </remarks>
        public void Dispose()
        {
            // Dispose of unsafe resources.
            Dispose(true);
        }

        /// <summary>
        /// Performs the object dispose operations.
        /// </summary>
        /// <param name="disposing"><c>True</c> are explicitly called, <c>false</c> otherwise.</param>
        /// <remarks>
        /// If disposing equals true, the method has been called directly or
        /// indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!disposed)
            {
                // Set the disposed flag, so that we will not try to dispose multiple times.
                disposed = true;
            }
        }
    }
}
