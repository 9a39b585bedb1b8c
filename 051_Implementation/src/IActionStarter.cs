/// <summary>
/// Starts running actions.
/// </summary>
public interface IActionStarter
{
    /// <summary>
    /// Starts the action and returns what can cancel it.
    /// </summary>
    IActionCanceller StartAction(IRunningAction action);
}
