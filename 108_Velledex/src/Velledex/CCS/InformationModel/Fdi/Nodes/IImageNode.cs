/*
 * Configuration reference node contract that also exposes an ImsMenuStyle named ParentMenuStyle.
 */
using Velledex.CCS.InformationModel.Fdi.Interfaces;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public interface IImageNode : IConfigurationReferenceOperations, IConfigurationReferenceNode
    {
        ImsMenuStyle ParentMenuStyle { get; }
    }
}
