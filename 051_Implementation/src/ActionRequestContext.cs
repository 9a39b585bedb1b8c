/*
 * Groups the data for one action request: the system, the owning ActionNode, the CallContext, a
 * request callback, the payload, the action id and a target reference. The constructor copies each
 * argument unchanged into a settable property and checks none of them.
 */
using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

public class ActionRequestContext
{
    public ActionRequestContext(SystemId systemId, ActionNode owner, CallContext context, IActionRequestCallback requestCallback, object payload, ActionId action, Reference targetReference)
    {
        SystemId = systemId;
        Owner = owner;
        Context = context;
        RequestCallback = requestCallback;
        Payload = payload;
        Action = action;
        TargetReference = targetReference;
    }

    public SystemId SystemId { get; set; }
    public ActionNode Owner { get; set; }
    public CallContext Context { get; set; }
    public IActionRequestCallback RequestCallback { get; set; }
    /// <summary>
    /// The payload is passed through as an untyped object with no conversion or null check.
    /// </summary>
    public object Payload { get; set; }
    public ActionId Action { get; set; }
    public Reference TargetReference { get; set; }
}
