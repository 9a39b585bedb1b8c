namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// A separator entry of a context menu; menus tell separators from the other items by this type.
    /// </summary>
    public interface IMenuSeparatorItemViewModel : IMenuItemViewModel
    {
    }
}
