/*
 * Creates one navigation item view model from a creation specifier.
 */
namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INavigationItemViewModelFactory
    {
        INavigationItemViewModel CreateViewModel(INavigationItemVmCreationSpecifier specifier);
    }
}
