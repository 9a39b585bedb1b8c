/*
 * Contract that produces an AttributeValueBox from a node adapter, a call context and an
 * IProtocol.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;

public interface IProtocolResolver
{
    AttributeValueBox ResolveProtocol(ConfigNodeAdapter node, CallContext context, IProtocol protocol);
}
