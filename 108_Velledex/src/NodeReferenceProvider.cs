using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using System.Collections.Generic;

/// <summary>
/// Creates Fdi plugin and axis references from a configuration UI tree node via the configuration reference node
/// </summary>
public class NodeReferenceProvider : IReferenceProvider
{
    #region Data

    /// <summary>
    /// Bookmark lookup keyed by source node id; only AttributeAccessEntry entries are turned into
    /// references here.
    /// </summary>
    readonly IReferenceStore cache;

    #endregion

    /// <summary>
    /// Constructs the node reference provider
    /// </summary>
    /// <param name="cache">the context that knows of all valid references available</param>
    public NodeReferenceProvider(IReferenceStore cache)
    {
        this.cache = cache;
    }

    /// <inheritdoc/>
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        var referenceSuccess = new Status(null, StatusType.Success, true);
        // Cast throws InvalidCastException if the source node is not an
        // IConfigurationReferenceNode.
        IConfigurationReferenceNode source = (IConfigurationReferenceNode)sourceNode;

        validRefInfo = null;
        NamedItem bookmark = null;
        if (cache.TryGetReference(sourceNode.NodeId, targetBrowseName, out bookmark))
        {
            // A found bookmark of another kind falls through to BrowseNameInvalid, the same as a
            // missing name.
            if (bookmark is AttributeAccessEntry accessInfo)
            {
                // A plugin's bookmark is built as a plugin (PluginType/PluginNode), any other as an
                // axis, the same as in the full listing below.
                validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(accessInfo.Item,
                                                                                        source.ConfigurationManager,
                                                                                        source.AccessControlNode,
                                                                                        accessInfo.BrowseName, accessInfo.Item.DdItem is Plugin ? new NodeType(typeof(PluginType), typeof(PluginNode), typeof(HasComponentPrivate)) : new NodeType(typeof(AxisType), typeof(AxisNode), typeof(HasComponentPrivate)),
                                                                                        source.WorkspaceHandle);
                return referenceSuccess;

            }
        }

        return new Status(StatusCodes.InformationModelStatus.BrowseNameInvalid);
    }

    /// <inheritdoc/>
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        IConfigurationReferenceNode source = (IConfigurationReferenceNode)sourceNode;
        List<ReferenceInfo> referenceInfos = new List<ReferenceInfo>();
        foreach (var bookmark in cache.GetReferencesById(sourceNode.NodeId))
        {
            if (bookmark is AttributeAccessEntry accessInfo)
            {
                // A plugin's bookmark is built as a plugin reference, any other as an axis reference;
                // the filter then decides which ones are kept.
                var refInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(accessInfo.Item,
                                                                                       source.ConfigurationManager,
                                                                                       source.AccessControlNode,
                                                                                       accessInfo.BrowseName, accessInfo.Item.DdItem is Plugin ? new NodeType(typeof(PluginType), typeof(PluginNode), typeof(HasComponentPrivate)) : new NodeType(typeof(AxisType), typeof(AxisNode), typeof(HasComponentPrivate)),
                                                                                       source.WorkspaceHandle);
                if (filter.Validate(refInfo))
                {
                    referenceInfos.Add(refInfo);
                }
            }
        }

        // Empty list when no bookmark is an AttributeAccessEntry or the filter rejects all of them.
        return referenceInfos;

    }
}
