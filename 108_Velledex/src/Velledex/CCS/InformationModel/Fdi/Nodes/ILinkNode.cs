/*
 * Standalone contract that exposes only a read-only ParentMenuStyle value.
 */
using Velledex.CCS.InformationModel.Fdi.Interfaces;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public interface ILinkNode
    {
        ImsMenuStyle ParentMenuStyle { get; }
    }
}
