/*
 * Ties a request context to the action identifier and device view identifier it concerns; all
 * three are plain read/write properties with no validation.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data.DeviceViewIdentifier;

public class ActionRequestInfo
{
    private ActionRequestContext3 _actionRequest;
    private ActionId _id;
    private DeviceViewIdentifier _viewIdentifier;

    public ActionRequestContext3 RequestContext { get => _actionRequest; set => _actionRequest = value; }
    public ActionId Action { get => _id; set => _id = value; }
    public DeviceViewIdentifier DeviceView { get => _viewIdentifier; set => _viewIdentifier = value; }
}
