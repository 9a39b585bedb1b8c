using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Framework.Core
{
    public interface IAddressSpace
    {
        /// <summary>
        /// The root node, built when the address space is made; browsing starts at its NodeId.
        /// </summary>
        INode RootNode { get; }

        /// <summary>
        /// Lookup by relative path needs a call context; the id-based overloads do not.
        /// </summary>
        INode GetNode(NodeRelativePath nodeRelativePath, CallContext callContext);
        INode GetNode(NodeId nodeId);
        INode GetNode(SystemId systemId);
    }
}
