/*
 * Maps one PathEntry to a HasComponentPrivate reference that points at a ResourceImageNode, the
 * image-path counterpart of the other ResourceReferenceProviderBase subclasses.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;

public class ResourceImageReferenceProvider : ResourceReferenceProviderBase<PathEntry>, IReferenceProvider
{
    public ResourceImageReferenceProvider(IReferenceStore uidContext) : base(uidContext)
    {
    }

    #region Base Overridable
    /// <summary>
    /// Only two parameters are passed: the entry's Path under "ResourceImagePathKey" and the source
    /// node's access control SystemId. DeviceIconReferenceProvider2 builds the same pair under the
    /// same keys, so both kinds of image node read them alike.
    /// </summary>
    protected override ReferenceInfo BuildReferenceInfo(PathEntry collection, ConfigurationNode3 sourceNode)
    {
        var additionalParameters = new Dictionary<string, object>
        {
            { "ResourceImagePathKey", collection.Path },
            { "SystemId", sourceNode.AccessControlNode.SystemId },
        };

        return new ReferenceInfo(new HasComponentPrivate(),
                                 new NodeInfo(typeof(Velledex.CCS.InformationModel.Fdi.Nodes.ResourceImageNode), collection.BrowseName, new ImageType(), additionalParameters));
    }
    #endregion Base Overridable
}
