/*
 * Specifies a parameter read addressed by a reference identifier rather than by a path. The node
 * path is fixed at the root "/", and the attribute names, context and system ID are stored as
 * passed. Unlike the sibling specifiers, its constructor performs no validation, so any argument
 * may be null.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.InformationModel.Data;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    [Serializable]
    public class ReadParameterByRefIdSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        public SystemId Id { get; private set; }
        public NodeRelativePath NodeRelativePath { get; private set; }
        public IEnumerable<String> AttributeNames { get; private set; }
        public CallContext CallContext { get; private set; }
        public IdedValueItemReferenceIdentifier ReferenceIdentifier { get; private set; }

        public ReadParameterByRefIdSpecifier(NodeId node, IdedValueItemReferenceIdentifier referenceIdentifier, IEnumerable<String> attributeNames, CallContext callContext, SystemId systemId)
        {
            this.NodeRelativePath = new NodeRelativePath();
            this.NodeRelativePath.NodeId = node;
            // The path is always "/", whatever node is given.
            this.NodeRelativePath.RelativePath = "/";
            this.ReferenceIdentifier = referenceIdentifier;
            // The sequence is kept by reference, not copied, so a lazy query is re-run each time
            // it is enumerated.
            this.AttributeNames = attributeNames;
            this.CallContext = callContext;
            this.Id = systemId;
        }
    }
}
