/*
 * Bundles the configuration node adapter, the call context and the protocol that element writers
 * pass along; its properties are set only here, and the node and call context are required while
 * the protocol may be null.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;

public class NodeContext
{
    public ConfigNodeAdapter UidNode { get; private set; }

    public CallContext CallContext { get; private set; }

    public IProtocol Protocol { get; private set; }

    public NodeContext(ConfigNodeAdapter uidNode, CallContext callContext, IProtocol protocol)
    {
        if (uidNode == null)
        {
            throw new ArgumentNullException("uidNode", "UidNode is null");
        }
        if (callContext == null)
        {
            throw new ArgumentNullException("callContext", "CallContex is null");
        }
        UidNode = uidNode;
        CallContext = callContext;
        Protocol = protocol;
    }
}
