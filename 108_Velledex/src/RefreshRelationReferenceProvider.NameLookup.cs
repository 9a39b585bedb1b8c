using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Nodes;

/// <summary>
/// Reference Provider for the refresh relations of a set node: the lookup of one relation by name
/// (SetRelationReferenceProviderBase).
/// </summary>
public partial class RefreshRelationReferenceProvider : SetRelationReferenceProviderBase
{
    public RefreshRelationReferenceProvider()
        : base(typeof(RefreshRelationType), typeof(RefreshRelationNode), ConfigurationSynchronousWrapper.GetRefreshRelationByName)
    {
    }
}
