/*
 * Creates a navigation control view model from save/cancel services, a save/cancel callback and a
 * menu builder.
 */
namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INavigationControlViewModelFactory
    {
        INavigationControlViewModel CreateNavigationControlViewModel(
            ISaveCancelServices saveCancelServices,
            ISaveCancelCallback saveCancelCallback,
            INavigationControlMenuBuilder menuBuilder);
    }
}
