namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// A navigation item standing for an empty view.
    /// </summary>
    public interface IEmptyNavigationItemViewModel : INavigationItemViewModel
    {
    }
}
