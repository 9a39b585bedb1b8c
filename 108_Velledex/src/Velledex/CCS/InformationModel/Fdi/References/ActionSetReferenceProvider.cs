/*
 * Exposes one HasComponent reference from a topology element to a child set node whose type is the
 * generic argument and whose browse name is fixed by the subclass. The child's node data carries
 * the source element under the TopologyElement key, which is the key ActionSetNode's constructor
 * requires. ActionSetReferenceProvider binds this to ActionSetNode under the name ActionSet.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;

namespace Velledex.CCS.InformationModel.Fdi.References
{
	public abstract class SetReferenceProvider<T> : IReferenceProvider where T : BaseNode
	{
		#region Data Members
		protected string setBrowseName = string.Empty;
		#endregion
		#region Class or Structure

		protected SetReferenceProvider(string reference)
		{
			setBrowseName = reference;
		}
		#endregion
		#region Method Implement from IReferenceProviderManager

		public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
		{
			Status output;
			validRefInfo = null;
			// The string comparison is ordinal and case-sensitive. A mismatch returns a successful
			// not-found status with validRefInfo left null.
			if (targetBrowseName == this.setBrowseName)
			{
				validRefInfo = this.BuildReferenceInfo(sourceNode);
				output = new Status(null, StatusType.Success, true);
			}
			else
			{
				output = new Status(StatusCodes.InformationModelStatus.BrowseNameNotFound, StatusType.Success, false);
			}
			return output;
		}

		public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
		{
			List<ReferenceInfo> referenceInfos = new List<ReferenceInfo>();
			// There is exactly one candidate reference, so the result holds either that one item
			// or none, depending on the filter.
			ReferenceInfo component = this.BuildReferenceInfo(sourceNode);
			if (filter.Validate(component))
			{
				referenceInfos.Add(component);
			}
			return referenceInfos;
		}
		/// <summary>
		/// Builds the reference to the set node of the given topology element.
		/// </summary>
		private ReferenceInfo BuildReferenceInfo(INode sourceNode)
		{
			// The source node must be a topology element; the cast throws otherwise.
			ITopologyElementNode topologyElementNode = (ITopologyElementNode)sourceNode;
			Dictionary<string, object> nodeData = new Dictionary<string, object>() { { "TopologyElement", topologyElementNode } };
			return new ReferenceInfo((BaseReferenceType)new HasComponent(), new NodeInfo(typeof(T), this.setBrowseName, new BaseObjectType(), nodeData));
		}
		#endregion
	}
}

public class ActionSetReferenceProvider : SetReferenceProvider<ActionSetNode>
{
	public ActionSetReferenceProvider() : base("ActionSet")
	{
	}
}
