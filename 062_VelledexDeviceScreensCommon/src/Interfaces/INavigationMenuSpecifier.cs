namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Specifies the navigation menu to build.
    /// </summary>
    public interface INavigationMenuSpecifier
    {
    }
}
