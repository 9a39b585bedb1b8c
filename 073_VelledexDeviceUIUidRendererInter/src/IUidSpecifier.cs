namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Names the UID a renderer shows: a UID node, a UID element or a layout's content.
    /// </summary>
    public interface IUidSpecifier
    {
    }
}
