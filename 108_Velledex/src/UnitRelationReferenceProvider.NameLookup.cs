using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

/// <summary>
/// Reference Provider for the unit relations of a set node: the lookup of one relation by name
/// (SetRelationReferenceProviderBase).
/// </summary>
public partial class UnitRelationReferenceProvider : SetRelationReferenceProviderBase
{
    public UnitRelationReferenceProvider()
        : base(typeof(UnitRelationType), typeof(UnitRelationNode), ConfigurationSynchronousWrapper.GetUnitRelationByName)
    {
    }

    /// <summary>
    /// Builds the reference to a UnitRelationNode (SetRelationReferenceProviderBase.BuildReferenceInfo).
    /// </summary>
    private ReferenceInfo TryBuildReference(INode sourceNode, Reference unitRelation) => BuildReferenceInfo(sourceNode, unitRelation);
}
