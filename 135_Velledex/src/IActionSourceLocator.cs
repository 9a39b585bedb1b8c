/// <summary>
/// Locates the action source for a value.
/// </summary>
public interface IActionSourceLocator
{
    /// <summary>
    /// Returns the action source that handles the given reference value.
    /// </summary>
    IActionSource GetActionSource(ReferenceValue referenceValue);
}
