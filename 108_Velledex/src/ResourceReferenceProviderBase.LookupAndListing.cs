using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// The lookup and listing shared by the resource reference providers: the children of a resource node are the entries
/// of type TEntry the resource UID generation stored for it in the UID context.
/// </summary>
public abstract partial class ResourceReferenceProviderBase<TEntry>
{
    /// <summary>
    /// Resolves the entry stored for the source node under the browse name; a missing entry or one of another kind
    /// gives BrowseNameInvalid with a null reference.
    /// </summary>
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        if (!this.uidContext.TryGetReference(sourceNode.NodeId, targetBrowseName, out NamedItem entry) || !(entry is TEntry typedEntry))
        {
            return new Status(StatusCodes.InformationModelStatus.BrowseNameInvalid, StatusType.Local, false);
        }

        validRefInfo = this.BuildReferenceInfo(typedEntry, (ConfigurationNode3)sourceNode);
        return new Status(null, StatusType.Local, true);
    }

    /// <summary>
    /// Lists the entries of type TEntry stored for the source node, in store order, that the filter accepts.
    /// </summary>
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var referenceInfos = new List<ReferenceInfo>();
        foreach (var entry in this.uidContext.GetReferencesById(sourceNode.NodeId))
        {
            if (entry is TEntry typedEntry)
            {
                var referenceInfo = this.BuildReferenceInfo(typedEntry, (ConfigurationNode3)sourceNode);
                if (filter.Validate(referenceInfo))
                {
                    referenceInfos.Add(referenceInfo);
                }
            }
        }

        return referenceInfos;
    }
}
