namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Layout of a compare navigation item; the display area and the shell tell compare layouts
    /// from the others by this type.
    /// </summary>
    public interface ICompareRendererLayout : IRendererLayout
    {
    }
}
