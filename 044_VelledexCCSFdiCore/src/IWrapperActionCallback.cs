namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// The completion callback the EDD service hands to the engine for a running action; the action
    /// handler keeps it with the action's entry and disposes of it when the action is ended.
    /// </summary>
    public interface IWrapperActionCallback
    {
    }
}
