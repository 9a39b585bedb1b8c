/*
 * Node creation contract: a builder delegate is registered per Type, and CreateNode produces a
 * BaseNode from NodeData for a given type.
 */
using System;

using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Framework.Core
{
    public interface INodeFactory
    {
        void RegisterHandler(Type type, Func<NodeData, INodeBuilder, IAddressSpace, BaseNode> handler);
        BaseNode CreateNode(Type nodeType, NodeData nodeData);        
    }
}
