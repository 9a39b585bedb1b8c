/// <summary>
/// Provides an action manager.
/// </summary>
public interface IActionManagerProvider
{
    /// <summary>
    /// Returns the action manager held by this provider.
    /// </summary>
    IActionManager GetActionManager();
}
