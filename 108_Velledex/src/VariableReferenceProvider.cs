/*
 * Provides references from a node to its variable members, looked up in a shared reference store
 * by the node's id. Only member items whose description item is a Variable are considered. For
 * each one, the variable type attribute is read first and then used to build a HasComponentPrivate
 * reference. A single lookup reports failures as a status, while enumeration throws when a type
 * cannot be read and skips items whose reference cannot be built.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

public class VariableReferenceProvider : IReferenceProvider
{
	#region Method Implement from IReferenceProviderManager
	private readonly IReferenceStore uidContext;

	public VariableReferenceProvider(IReferenceStore uidContext)
	{
		this.uidContext = uidContext;
	}

	/// <summary>
	/// Resolves a single browse name to a variable reference. The default status is a successful
	/// "not found" result, so a missing member or a non-variable item is not treated as an error.
	/// The cast requires the source node to be an IConfigurationNode.
	/// </summary>
	public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
	{
		validRefInfo = null;
		IConfigurationNode provider = (IConfigurationNode)sourceNode;
		Status status = new Status(StatusCodes.InformationModelStatus.ReferenceNotFound, StatusType.Success, false);
		NamedItem entry = default(NamedItem);
		if (uidContext.TryGetReference(sourceNode.NodeId, targetBrowseName, out entry))
		{
			MemberReferenceItem memberItem = entry as MemberReferenceItem;
			if (memberItem != null && memberItem.Item.DdItem is Variable)
			{
				VariableTypeEnum variableType;
				// The type must be read first because it is passed into TryBuildVariableReference.
				// A failed read becomes the returned status, with validRefInfo left null.
				status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(provider.ConfigurationManager, memberItem.WorkspaceHandle, memberItem.Item, callContext, out variableType);
				if (status.IsSuccessful)
				{
					// The entry is cast to BookmarkEntry to get its browse name, and this cast
					// throws for a member item that is not one. The build status becomes the
					// result.
					status = VariableReferenceProviderUtility.TryBuildVariableReference(memberItem.Item, provider.ConfigurationManager, provider.AccessControlNode, memberItem.WorkspaceHandle, ((BookmarkEntry)memberItem).BrowseName, memberItem.Viewable, memberItem.Editable, memberItem.ExpandedRecursively, typeof(HasComponentPrivate), variableType, out validRefInfo);
				}
			}
		}
		return status;
	}

	public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
	{
		IConfigurationNode provider = (IConfigurationNode)sourceNode;
		List<ReferenceInfo> referenceInfos = new List<ReferenceInfo>();
		// Each entry stored under the node id yields at most one reference.
		foreach (NamedItem entry in uidContext.GetReferencesById(sourceNode.NodeId))
		{
			MemberReferenceItem memberItem = entry as MemberReferenceItem;
			if (memberItem == null || !(memberItem.Item.DdItem is Variable))
			{
				continue;
			}

			VariableTypeEnum variableType;
			Status status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(provider.ConfigurationManager, memberItem.WorkspaceHandle, memberItem.Item, callContext, out variableType);
			if (!status.IsSuccessful)
			{
				// Unlike the single lookup, a failed type read aborts the whole enumeration
				// instead of skipping the entry.
				throw new StatusException(status, "Unable to read VariableType Attribute");
			}

			ReferenceInfo referenceInfo;
			if (!VariableReferenceProviderUtility.TryBuildVariableReference(memberItem.Item, provider.ConfigurationManager, provider.AccessControlNode, memberItem.WorkspaceHandle, ((BookmarkEntry)memberItem).BrowseName, memberItem.Viewable, memberItem.Editable, memberItem.ExpandedRecursively, typeof(HasComponentPrivate), variableType, out referenceInfo).IsSuccessful)
			{
				// Entries whose reference cannot be built are dropped without any error.
				continue;
			}

			// The filter runs after building, so it sees the complete reference info. References
			// it rejects are left out, and the list is empty when nothing matches.
			if (filter.Validate(referenceInfo))
			{
				referenceInfos.Add(referenceInfo);
			}
		}
		return referenceInfos;
	}
	#endregion
}
