/// <summary>
/// Cancels running actions.
/// </summary>
public interface IActionCanceller
{
    /// <summary>
    /// Cancels the given running action.
    /// </summary>
    void Cancel(IRunningAction action);
}
