/*
 * Contract for a component that lists the method names it supports and invokes one by name on a
 * node. The call is synchronous and returns a Status directly.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using System.Collections.Generic;
using Status = Velledex.CCS.Common.Status.Status;

public interface IMethodInvoker
{
    IEnumerable<string> GetMethodNames();

    Status InvokeMethod(SystemId systemId, INode node, string methodName, object value, CallContext callContext);
}
