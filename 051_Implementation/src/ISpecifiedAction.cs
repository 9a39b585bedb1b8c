using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// A running action that carries the specifier of its node.
/// </summary>
public interface ISpecifiedAction : IRunningAction
{
    /// <summary>
    /// Specifier of the node the action runs on.
    /// </summary>
    INodeSpecifier Specifier { get; }
}
