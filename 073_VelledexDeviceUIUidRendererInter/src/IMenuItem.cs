namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// An entry of a renderer menu (a contained item or a sub menu).
    /// </summary>
    public interface IMenuItem
    {
    }
}
