namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// A root navigation item of a compare screen.
    /// </summary>
    public interface ICompareRootNavigationItemViewModel : IRootNavigationItemViewModel
    {
    }
}
