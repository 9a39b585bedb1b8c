/*
 * Bundles the inputs of one attribute read into one object that
 * IAttributeProvider.BeginReadAttributes takes. The inputs are the node, the attribute names, the
 * call context, the system id and the protocol.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Framework.Common
{
    public class InternalReadSpecifier
    {
        /// <summary>
        /// Private setters mean the values are set only in the constructor.
        /// </summary>
        public INode Node { get; private set; }
        public IEnumerable<string> AttributeNames { get; private set; }
        public CallContext CallContext { get; private set; }
        public SystemId Id { get; private set; }
        public IProtocol Protocol { get; private set; }

        public InternalReadSpecifier(INode node, IEnumerable<string> attributeNames, CallContext callContext,
            SystemId id, IProtocol protocol)
        {
            // The arguments are stored as given with no null checks. AttributeNames keeps the
            // caller's enumerable itself, not a copy.
            Node = node;
            AttributeNames = attributeNames;
            CallContext = callContext;
            Id = id;
            Protocol = protocol;
        }
    }

}
