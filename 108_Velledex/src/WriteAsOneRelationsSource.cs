/*
 * Builds the write-as-one relations that include a given node. For each group reference in the
 * configuration's write-as-one set, it fetches the group's member references. Only groups that
 * contain the node's own reference produce a relation, holding the resolved NodeIds of every
 * member in fetch order. For example, with groups A{x,y} and B{z}, asking for x gives one relation
 * [x,y].
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public class WriteAsOneRelationsSource : IWriteRelationProvider
{
	private readonly IReferenceStore _uidContext;

	public WriteAsOneRelationsSource(IReferenceStore uidContext)
	{
		_uidContext = uidContext;
	}

	public IEnumerable<WriteAsOneRelation> GetWriteRelations(IConfigurationReferenceNode referenceNode, CallContext callContext, IEnumerable<Reference> children)
	{
		var writeAsOneRelationsCollection = new List<WriteAsOneRelation>();

		foreach (var child in children)
		{
			// A failed lookup of any group throws StatusException and discards the relations
			// already built; WriteAsOneRelationsAttributeProvider reports that status.
			var status = ConfigurationSynchronousWrapper.TryGetChildren(referenceNode, callContext, child, AttributeKeyword.WriteAsOneItems, out var childrenReferences);
			if (!status.IsSuccessful)
			{
				throw new StatusException(status,
					$"Bad status attempting to GetChildren: for Node {referenceNode.BrowsePath}, with status {status}");
			}

			var nodeIds = new List<NodeId>();
			var childrenReferenceList = childrenReferences.ToList();

			// Members are matched by ValueAccessKeyEquals against the node's own identifier, so
			// groups without the node are skipped.
			if (childrenReferenceList.Any(c => c.Identifier.ValueAccessKeyEquals(referenceNode.ConfigurationReference.Identifier)))
			{
				foreach (var reference in childrenReferenceList)
				{
					// Each member, including the node itself, is resolved through the reference
					// store to the NodeId of its target.
					nodeIds.Add(AttributeProviderHandler.ResolveAttributeReference(referenceNode, _uidContext, reference, callContext).Target.NodeId);
				}
				var writeAsOneRelation = new WriteAsOneRelation(nodeIds);
				writeAsOneRelationsCollection.Add(writeAsOneRelation);
			}
		}

		return writeAsOneRelationsCollection;
	}
}
