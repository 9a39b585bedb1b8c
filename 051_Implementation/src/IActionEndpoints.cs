/// <summary>
/// Provides the controllers used to start and stop actions.
/// </summary>
public interface IActionEndpoints
{
    /// <summary>
    /// Controller that starts actions.
    /// </summary>
    IActionController GetStartController();

    /// <summary>
    /// Canceller that stops actions.
    /// </summary>
    IActionCanceller GetStopController();
}
