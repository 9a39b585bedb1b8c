using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Implementation;

/// <summary>
/// Represents a device node that can be locked and reports its state.
/// </summary>
public interface IDeviceNode : IAccessControlNode, IEditableNode, ILockable, INode
{
    /// <summary>
    /// The controller of the node's session.
    /// </summary>
    IActionController Session { get; }

    /// <summary>
    /// Locks the node on behalf of the given user context.
    /// </summary>
    void Lock(IUserContext userContext);

    /// <summary>
    /// Releases a lock taken through Lock with a matching user context.
    /// </summary>
    void Unlock(IUserContext userContext);

    Status Status();

    /// <summary>
    /// Reports Normal, DirectAccess or DeletingDevice.
    /// </summary>
    DeviceNodeState NodeState();

    /// <summary>
    /// Status as seen by the given user context.
    /// </summary>
    Status GetStatus(IUserContext userContext);
}
