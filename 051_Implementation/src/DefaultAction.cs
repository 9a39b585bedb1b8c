/// <summary>
/// Represents the default action.
/// </summary>
public class DefaultAction : ActionBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DefaultAction"/> class.
    /// </summary>
    public DefaultAction()
    {
    }
}
