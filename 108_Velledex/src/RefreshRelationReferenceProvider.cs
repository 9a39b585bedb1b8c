using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Reference Provider for the refresh relations of a set node.
/// </summary>
public partial class RefreshRelationReferenceProvider : IReferenceProvider
{
    /// <summary>
    /// Gets all reference infos.
    /// </summary>
    /// <param name="sourceNode">Source node.</param>
    /// <param name="callContext">Call context</param>
    /// <param name="filter">Filter with information about what References to include.</param>
    /// <returns>IEnumerable of ReferenceInfo.</returns>
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        // The cast throws InvalidCastException when the source node is not an ISetNode.
        GetRefreshRelationSetResult result = ConfigurationSynchronousWrapper.GetRefreshRelationSet((ISetNode)sourceNode, callContext);
        // A failed read aborts the whole browse with the read's status, so the caller gets no
        // partial list.
        if (!result.Status.IsSuccessful)
        {
            throw new StatusException(result.Status, string.Format("Bad status attempting to BeginGetActionSet: Items reference for Node {0}, with status {1}", sourceNode.BrowseName, result.Status));
        }

        IEnumerable<Reference> refreshRelations = result.RefreshRelations;
        List<ReferenceInfo> references = new List<ReferenceInfo>();

        // Relations keep the order the configuration returns. A relation rejected by the filter is
        // dropped, and an empty set yields an empty list.
        foreach (Reference refreshRelation in refreshRelations)
        {
            ReferenceInfo validRefInfo = BuildReferenceInfo(sourceNode, refreshRelation);

            if (filter.Validate(validRefInfo))
            {
                references.Add(validRefInfo);
            }
        }

        return references;
    }
}
