namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A device action (method) reached from a parameter or a view, e.g. a pre-edit, post-edit or
    /// refresh action.
    /// </summary>
    public interface IAction : IActionBase
    {
    }
}
