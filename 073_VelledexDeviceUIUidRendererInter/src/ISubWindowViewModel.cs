namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using System.Windows.Input;

    /// <summary>
    /// This interface provides the services for a class to contain subwindow
    /// and invoke this mechanism.
    /// </summary>
    public interface ISubWindowViewModel : IContainSubWindowCallback,
                                           ISubscribable
    {
        /// <summary>
        /// Opens the sub window; same action as Launch.
        /// </summary>
        ICommand LaunchCommand { get; }

        void Launch();
    }
}
