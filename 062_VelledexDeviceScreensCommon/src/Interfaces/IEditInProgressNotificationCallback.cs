namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to notify the Edit change.
    /// </summary>
    public interface IEditInProgressNotificationCallback
    {
        /// <summary>
        /// To notify.
        /// </summary>
        /// <param name="isInEditState">true or false</param>
        void Notify(bool isInEditState);
    }
}
