/*
 * Builds one HasComponent reference from a topology element node to a CriticalParameterSet node,
 * either by browse-name lookup or by filtered enumeration. Both paths call GetReferenceInfo, which
 * stores the source node in the context entries under "TopologyElement".
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;

public class CriticalParameterSetReferenceProvider : IReferenceProvider
{
	#region IReferenceProvider

	public Velledex.CCS.Common.Status.Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
	{
		Velledex.CCS.Common.Status.Status status;

		// Only the exact, case-sensitive name "CriticalParameterSet" succeeds. Any other name,
		// including null, gives a null out value and an InvalidBrowseName status marked as failed.
		switch (targetBrowseName)
		{
			case "CriticalParameterSet":
				validRefInfo = this.GetReferenceInfo(sourceNode);
				status = new Velledex.CCS.Common.Status.Status(null, default(StatusType), true);
				break;
			default:
				validRefInfo = null;
				status = new Velledex.CCS.Common.Status.Status(StatusCodes.InformationModelStatus.InvalidBrowseName, default(StatusType), false);
				break;
		}

		return status;
	}

	public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
	{
		IList<ReferenceInfo> refInfos = new List<ReferenceInfo>();

		ReferenceInfo refInfo = this.GetReferenceInfo(sourceNode);
		// The filter decides whether the returned list holds one entry or is empty.
		if (filter.Validate(refInfo))
		{
			refInfos.Add(refInfo);
		}

		return refInfos;
	}

	#endregion

	#region Private

	private ReferenceInfo GetReferenceInfo(INode sourceNode)
	{
		// This direct cast throws InvalidCastException when the source node is not an
		// ITopologyElementNode.
		ITopologyElementNode topologyElementNode = (ITopologyElementNode)sourceNode;

		IDictionary<string, object> contextEntries = new Dictionary<string, object>()
		{
			{ 
				"TopologyElement",
				topologyElementNode
			}
		};

		return new ReferenceInfo(
			new HasComponent(),
			new NodeInfo(
				typeof(CriticalParameterSetNode),
				"CriticalParameterSet",
				new BaseObjectType(),
				contextEntries));
	}

	#endregion
}
