namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A device action that is an element of a UID, e.g. a method button on a page or an action
    /// in a layout's edit or refresh action list.
    /// </summary>
    public interface IUidAction : IUidBase, IActionBase
    {
    }
}
