/*
 * Lists unit-relation references for a set node. It fetches the node's unit relation set
 * synchronously from configuration, turns each relation into reference info through
 * TryBuildReference, and keeps only those the filter accepts.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using System.Collections.Generic;

/// <summary>
/// Creates Fdi unit references from a configuration UI tree node.
/// </summary>
public partial class UnitRelationReferenceProvider : IReferenceProvider
{

    /// <inheritdoc/>
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        // The source node must be an ISetNode; the cast throws for any other node type.
        GetUnitRelationSetResult result = ConfigurationSynchronousWrapper.GetUnitRelationSet((ISetNode)sourceNode, callContext);
        // A failed fetch aborts the whole listing with a StatusException instead of returning a
        // partial or empty list.
        if (!result.Status.IsSuccessful)
        {
            throw new StatusException(result.Status, $"Bad status attempting to BeginGetActionSet: Items reference for Node {sourceNode.BrowseName}, with status {result.Status}");
        }

        IEnumerable<Reference> references = result.UnitRelations;
        List<ReferenceInfo> referenceInfos = new List<ReferenceInfo>();
        using (var referencesEnumerator = references.GetEnumerator())
        {
            while (referencesEnumerator.MoveNext())
            {
                Reference reference = referencesEnumerator.Current;
                ReferenceInfo refInfo = TryBuildReference(sourceNode, reference);
                // The filter sees whatever TryBuildReference returns for each relation, and only
                // the results it accepts are kept.
                if (filter.Validate(refInfo))
                {
                    referenceInfos.Add(refInfo);
                }
            }
        }
        // The list is empty when the set has no relations or the filter rejects every one of them.
        return referenceInfos;
    }
}
