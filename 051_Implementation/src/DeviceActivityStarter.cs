using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Starts each activity on the session of the device it targets, so that a device in direct access
/// holds its activities back; an activity whose target is no device node runs at once.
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
        return device != null && device.Session != null ? device.Session : (IActionCanceller)direct;
    }
}
