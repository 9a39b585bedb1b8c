using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Error notifier
    /// </summary>
    public interface IErrorNotification
    {
        /// <summary>
        /// Gets the error state
        /// </summary>
        ErrorState ErrorState { get; }

        /// <summary>
        /// Gets the list of errors without duplicates
        /// </summary>
        IList<string> UniqueError { get; }

        /// <summary>
        /// Maps a state to its message text, independently of the current ErrorState.
        /// </summary>
        string GetErrorMessage(ErrorState errorState);
    }
}
