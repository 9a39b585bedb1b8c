namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// A row break among a container's items: the items after it start a new row.
    /// </summary>
    public interface IRowBreak : IItemViewModel, ILayoutItem
    {
    }
}
