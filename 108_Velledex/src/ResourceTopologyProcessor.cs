using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Builds the menu topology of resource blocks.
/// </summary>
public class ResourceTopologyProcessor : ResourceMenuReferenceProvider
{
    public ResourceTopologyProcessor(IResourceFileService fileService, ILogger logger) : base(fileService, logger)
    { }

    /// <summary>
    /// Gets the display elements of the block matching the node's block index.
    /// </summary>
    /// <param name="nodeBeingModelled">The node being modelled.</param>
    /// <param name="xmlContext">The XML context.</param>
    /// <returns>Child Element</returns>
    protected override List<XElement> GetDisplayElements(ITopologyElementNode nodeBeingModelled, XElement xmlContext)
    {
        var blockNode = (IBlockNode)nodeBeingModelled;
        var elements = new List<XElement>();
        // Takes the first Block element whose Index matches the node's block index. Blocks without
        // an Index are skipped, and a non-numeric Index makes the uint cast throw FormatException.
        var block = xmlContext.
            Descendants("Block").
            FirstOrDefault(_ =>
            {
                var index = _.Attribute("Index");
                return index != null && (uint)index == blockNode.BlockReference.BlockIndex;
            });

        // With no matching block the result is empty, and the base method never sees the whole
        // document.
        if (block != null)
        {
            // The base method receives only the matching Block element, so the elements it finds
            // come from that block.
            elements = base.GetDisplayElements(nodeBeingModelled, block);
        }

        return elements;
    }

    /// <summary>
    /// Creates the menu reference information.
    /// </summary>
    /// <param name="sourceNode">The source node.</param>
    /// <param name="targetBrowseName">Name of the target browse.</param>
    /// <param name="newMenuType">The menu type.</param>
    /// <returns>Reference Info</returns>
    protected override ReferenceInfo CreateMenuReferenceInfo(ITopologyElementNode sourceNode, string targetBrowseName,
        ResourceMenuType newMenuType)
    {
        var referenceInfo = base.CreateMenuReferenceInfo(sourceNode, targetBrowseName, 
            newMenuType);
        var blockInfo = new BlockInfo(true, ((IBlockNode)sourceNode).BlockReference);
        // The node data must be a string-keyed dictionary, or this cast throws.
        var data = (IDictionary<string, object>)referenceInfo.NodeInfo.Data;

        // An existing entry is overwritten, so the key always holds this node's block data.
        if (!data.ContainsKey("ResourceBlockInformationKey"))
        {
            data.Add("ResourceBlockInformationKey", blockInfo);
        }
        else { data["ResourceBlockInformationKey"] = blockInfo; }

        return referenceInfo;
    }
}
