/// <summary>
/// This interface defines the edit flags of a presented element.
/// </summary>
public interface IEditFlags
{
    /// <summary>
    /// Gets whether the element is enabled.
    /// </summary>
    bool GetIsEnabled();

    /// <summary>
    /// Gets whether the element is visible.
    /// </summary>
    bool GetIsVisible();

    /// <summary>
    /// Gets whether the element is read only.
    /// </summary>
    bool GetIsReadOnly();
}
