using Velledex.CCS.Common.Actions;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Finds the action manager responsible for a node or an action.
/// </summary>
public interface IActionManagerResolver
{
    /// <summary>
    /// Manager responsible for an access control node.
    /// </summary>
    IActionManager ResolveForNode(IAccessControlNode node);

    /// <summary>
    /// Manager responsible for a general node.
    /// </summary>
    IActionManager ResolveForINode(INode node);

    /// <summary>
    /// Manager responsible for the action with this id.
    /// </summary>
    IActionManager ResolveForAction(ActionId actionId);
}
