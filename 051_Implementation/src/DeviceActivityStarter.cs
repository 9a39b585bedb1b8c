using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Starts each activity on the session of the device it targets, so that a device in direct access
/// holds its activities back; an activity whose target is no device node runs at once, and so do the
/// activities that enter, use, leave or break direct access (the session would hold them back too:
/// entering waits until the session's activities have finished).
/// </summary>
public class DeviceActivityStarter : IActionStarter
{
    private readonly IAddressSpace addressSpace;
    private readonly ActivityDispatcher direct = new ActivityDispatcher();

    public DeviceActivityStarter(IAddressSpace addressSpace)
    {
        this.addressSpace = addressSpace;
    }

    public IActionCanceller StartAction(IRunningAction action)
    {
        INode node = null;
        try
        {
            node = addressSpace.GetNode(action.Target);
        }
        catch (StatusException)
        {
        }

        var device = node as IDeviceNode;
        var directAccess = action is EnterDirectAccessActivity || action is TransferActivity || action is ExitDirectAccessActivity || action is BreakLockAccessControlActivity;
        return !directAccess && device != null && device.Session != null ? device.Session : (IActionCanceller)direct;
    }
}
