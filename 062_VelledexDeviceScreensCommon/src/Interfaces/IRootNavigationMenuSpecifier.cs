namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Marks the details a root navigation item view model factory builds a root menu from; each
    /// factory casts it to the specifier of its own kind (block based, top-level based, compare ...).
    /// </summary>
    public interface IRootNavigationMenuSpecifier
    {
    }
}
