/*
 * Builds variable references for a configuration node from the bookmarks stored under the node's
 * id, either for one browse name or for all of them through a filter. Only MemberReferenceItem
 * bookmarks count. A Bit item is typed BitEnumerated directly, while a Variable item's type is
 * read from its VariableType attribute through the configuration manager. The reference is then
 * built with HasComponentPrivate as its reference type. The two paths fail differently: the single
 * lookup returns a bad status, while the full listing throws when the attribute read fails and
 * silently skips items that fail to build or are neither Bit nor Variable.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.References;

/// <summary>
/// Creates variable references from a configuration UI node for an FDI package.
/// </summary>
public class VariableReferenceProvider2 : IReferenceProvider
{
    #region Data

    /// <summary>
    /// Lookup of reference bookmarks by source node id; shared by single-name and full browse
    /// paths.
    /// </summary>
    private readonly IReferenceStore cache;

    #endregion

    /// <summary>
    /// Construct the variable reference provider
    /// </summary>
    /// <param name="cache">the context that knows of all valid references available</param>
    public VariableReferenceProvider2(IReferenceStore cache)
    {
        // The store is kept as given; both browse paths only read from it and this class never
        // writes to it.
        this.cache = cache;
    }

    /// <inheritdoc/>
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        IConfigurationNode sourceConfigurationNode = (IConfigurationNode)sourceNode;
        // The status starts as BrowseNameInvalid, so a missing bookmark, a bookmark of another
        // kind, and an item that is neither Bit nor Variable all return this same status.
        Status status = new Status(StatusCodes.InformationModelStatus.BrowseNameInvalid);
        NamedItem bookmark = null;

        if (!cache.TryGetReference(sourceNode.NodeId, targetBrowseName, out bookmark))
        {
            return status;
        }

        MemberReferenceItem memberItem = bookmark as MemberReferenceItem;
        if (memberItem == null)
        {
            return status;
        }

        VariableTypeEnum variableType = VariableTypeEnum.Undefined;
        // Bit is tested before Variable, so an item that matches both is treated as BitEnumerated
        // without any attribute read.
        if (memberItem.Item.DdItem is Bit)
        {
            variableType = VariableTypeEnum.BitEnumerated;
            // This success status is what lets the Bit case pass the check below; no attribute
            // read happens for bits.
            status = new Status(null, StatusType.Success, true);
        }
        else if (memberItem.Item.DdItem is Variable)
        {
            // For a Variable, both the status and variableType come from the attribute read, and a
            // failed read is returned unchanged by the check below.
            status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(sourceConfigurationNode.ConfigurationManager,
                                                                                  sourceConfigurationNode.WorkspaceHandle,
                                                                                  memberItem.Item,
                                                                                  callContext,
                                                                                  out variableType);
        }

        // This check also stops items that are neither Bit nor Variable, since their status is
        // still BrowseNameInvalid.
        if (!status.IsSuccessful)
        {
            return status;
        }

        // This path passes the member's workspace handle, where the full listing passes the node's
        // workspace handle in the same position.
        return VariableReferenceProviderUtility.TryBuildVariableReference(
            memberItem.Item,
            sourceConfigurationNode.ConfigurationManager,
            sourceConfigurationNode.AccessControlNode,
            memberItem.WorkspaceHandle,
            memberItem.BrowseName,
            memberItem.Viewable,
            memberItem.Editable,
            memberItem.ExpandedRecursively,
            typeof(HasComponentPrivate),
            variableType,
            out validRefInfo);
    }

    /// <inheritdoc/>
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        // The cast requires a configuration node, so any other node type throws here before the
        // store is read.
        IConfigurationNode sourceConfigurationNode = (IConfigurationNode)sourceNode;
        List<ReferenceInfo> referenceInfos = new List<ReferenceInfo>();

        foreach (var bookmark in cache.GetReferencesById(sourceNode.NodeId))
        {
            if (bookmark is MemberReferenceItem memberItem)
            {
                // hasVariableType records that the item was a Bit or a Variable; any other member
                // item is skipped without error.
                bool hasVariableType = false;
                VariableTypeEnum variableType = VariableTypeEnum.Undefined;

                if (memberItem.Item.DdItem is Bit)
                {
                    variableType = VariableTypeEnum.BitEnumerated;
                    hasVariableType = true;
                }
                else if (memberItem.Item.DdItem is Variable)
                {
                    Status status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(sourceConfigurationNode.ConfigurationManager,
                                                                                                 sourceConfigurationNode.WorkspaceHandle,
                                                                                                 memberItem.Item,
                                                                                                 callContext,
                                                                                                 out variableType);
                    if (!status.IsSuccessful)
                    {
                        // Unlike the single-name lookup, a failed attribute read here stops the
                        // whole listing instead of skipping just this item.
                        throw new StatusException(status, "Unable to read VariableType Attribute");
                    }

                    hasVariableType = true;
                }

                if (hasVariableType)
                {
                    Status buildStatus = VariableReferenceProviderUtility.TryBuildVariableReference(
                        memberItem.Item,
                        sourceConfigurationNode.ConfigurationManager,
                        sourceConfigurationNode.AccessControlNode,
                        sourceConfigurationNode.WorkspaceHandle,
                        memberItem.BrowseName,
                        memberItem.Viewable,
                        memberItem.Editable,
                        memberItem.ExpandedRecursively,
                        typeof(HasComponentPrivate),
                        variableType,
                        out ReferenceInfo referenceInfo);

                    // A failed build skips the item quietly, and the filter runs only on
                    // references that were built successfully.
                    if (buildStatus.IsSuccessful && filter.Validate(referenceInfo))
                    {
                        referenceInfos.Add(referenceInfo);
                    }
                }
            }
        }

        // The list is empty when the node has no member bookmarks or none of them survive building
        // and filtering.
        return referenceInfos;
    }
}
