namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Common.Data;
    using System.Collections.ObjectModel;

    /// <summary>
    /// View model for a vector of values shown as a list.
    /// </summary>
    public interface IVectorViewModel : IItemViewModel,
                                 IParameterChangeNotification
    {
        /// <summary>
        /// Gets value that determines whether the vector has been modified.
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// Heading of vector.
        /// </summary>
        string Heading { get; }

        /// <summary>
        /// Items of the vector, observable so the view updates when entries change.
        /// </summary>
        ObservableCollection<object> ValueList { get; }

        /// <summary>
        /// Gets a value representing the Orientaion of the contained items
        /// </summary>
        OrientationEnum ContainedInOrientation { get; }

        /// <summary>
        /// Sets the callback used to open sub windows for entries.
        /// </summary>
        void SetSubWindowLaunchNotificationCallback(ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback);
    }
}
