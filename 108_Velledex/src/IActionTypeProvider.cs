using Velledex.CCS.Common.Actions;

/// <summary>
/// A node that stands for a device action and tells which kind of action it is.
/// </summary>
public interface IActionTypeProvider
{
    /// <summary>
    /// The kind of action the node stands for.
    /// </summary>
    ActionTypeEnum GetActionType();
}
