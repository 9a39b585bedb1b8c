namespace Velledex.CCS.InformationModel.Fdi.Interfaces
{
    /// <summary>
    /// This interface defines nodes that are Set nodes
    /// </summary>
    public interface ISetNode
    {
        /// <summary>
        ///  This property gets the TopologyElementNode that this Set node is
        ///  part of which allows the set node to have access to an AccessControl node
        /// </summary>
        ITopologyElementNode TopologyElementNode { get; }
    }
}
