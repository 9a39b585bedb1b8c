namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// A column break among a container's items: the items after it start a new cell (column).
    /// </summary>
    public interface IColumnBreak : IItemViewModel, ILayoutItem
    {
    }
}
