/// <summary>
/// Treats cancelling as running the action; Cancel just calls Invoke.
/// </summary>
public class ActivityDispatcher : IActionCanceller
{
    public void Cancel(IRunningAction action)
    {
        action.Invoke();
    }
}
