using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Data;

/// <summary>
/// Reference Provider for RefreshRelationSetNode.
/// </summary>
public class RefreshRelationSetReferenceProvider : SetReferenceProvider<RefreshRelationSetNode>
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public RefreshRelationSetReferenceProvider()
        : base("RefreshRelationSet")
    { }
}
