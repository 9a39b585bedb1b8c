using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Attribute View Model factory Interface
    /// </summary>
    public interface IAttributeViewModelFactory
    {
        /// <summary>
        ///  Extracts the base node, determines the node type, and creates a view model representing the attribute.
        /// </summary>
        /// <param name="name">Name of the attribute as marked in the UID</param>
        /// <param name="baseNode">The base node, which must have an attached attribute node</param>
        /// <returns>Attribute view model</returns>
        IAttributeViewModel CreateAttributeViewModel(string name, IBaseNode baseNode);
    }
}
