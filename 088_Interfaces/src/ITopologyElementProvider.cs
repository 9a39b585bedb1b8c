/// <summary>
/// Exposes the topology element node that an object is associated with.
/// </summary>
public interface ITopologyElementProvider
{
	Velledex.CCS.InformationModel.Fdi.Interfaces.ITopologyElementNode TopologyElementNode { get; }
}
