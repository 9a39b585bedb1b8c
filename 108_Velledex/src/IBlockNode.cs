using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// A function block's node: a configuration node bound to the block's reference, which gives the block's
/// index, type and profile.
/// </summary>
public interface IBlockNode : IConfigurationReferenceNode
{
    /// <summary>
    /// The block's reference (its index, type and profile).
    /// </summary>
    BlockReference BlockReference { get; }
}
