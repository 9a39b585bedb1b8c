/*
 * Resolves sub-UID children of a configuration node from an IReferenceStore keyed by the node's
 * NodeId. Both the lookup by browse name and the full enumeration keep only AccessKeyReference
 * entries. Each kept entry goes to the private builder, which delegates to
 * ConfigurationReferenceProviderUtility with a SubUidType, SubUidNode and HasComponentPrivate node
 * type.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;

public class SubUidReferenceProvider : IReferenceProvider
{
    private readonly IReferenceStore uidContext;

    #region Constructor
    public SubUidReferenceProvider(IReferenceStore uidContext)
    {
        this.uidContext = uidContext;
    }
    #endregion

    #region Interface Implementation (IReferenceProvider)
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        // This failure status is built from the default InformationModelStatus value. It is
        // returned unchanged both for a missing entry and for an entry of another type.
        var status = new Status(default(StatusCodes.InformationModelStatus));
        // The cast comes before the store lookup, so a source node that is not a ConfigNodeAdapter
        // throws even when no entry exists.
        var configurationNode = (ConfigNodeAdapter)sourceNode;
        validRefInfo = null;

        if (!this.uidContext.TryGetReference(sourceNode.NodeId, targetBrowseName, out NamedItem entry))
        {
            return status;
        }

        var accessKeyReference = entry as AccessKeyReference;
        if (accessKeyReference == null)
        {
            return status;
        }

        validRefInfo = this.BuildReferenceInfo(accessKeyReference, configurationNode);
        status = new Status(null, default(StatusType), true);

        return status;
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var configurationNode = (ConfigNodeAdapter)sourceNode;
        var references = new List<ReferenceInfo>();

        // Entries of other types are skipped silently. The result holds only AccessKeyReference
        // entries that also pass the filter, in the order the store yields them.
        foreach (var entry in this.uidContext.GetReferencesById(sourceNode.NodeId))
        {
            var accessKeyReference = entry as AccessKeyReference;
            if (accessKeyReference == null)
            {
                continue;
            }

            var referenceInfo = this.BuildReferenceInfo(accessKeyReference, configurationNode);
            if (filter.Validate(referenceInfo))
            {
                references.Add(referenceInfo);
            }
        }

        return references;
    }
    #endregion Interface Implementation (IReferenceProvider)

    #region Private Method

    /// <summary>
    /// The browse name is read through a cast to BookmarkEntry. The manager, access control node
    /// and workspace handle all come from the parent adapter, so the built child is given the
    /// parent's values.
    /// </summary>
    private ReferenceInfo BuildReferenceInfo(AccessKeyReference accessKeyReference, ConfigNodeAdapter configurationNode)
    {
        return ConfigurationReferenceProviderUtility.BuildReferenceInfo(
            accessKeyReference.Item,
            configurationNode.ConfigurationManager,
            configurationNode.AccessControlNode,
            ((BookmarkEntry)accessKeyReference).BrowseName,
            new NodeType(typeof(SubUidType), typeof(SubUidNode), typeof(HasComponentPrivate)),
            configurationNode.WorkspaceHandle);
    }

    #endregion Private Method
}
