using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Class ModelNode.
/// </summary>
/// <seealso cref="Velledex.CCS.InformationModel.Framework.Common.BaseNode" />
public class ModelNode : BaseNode
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ModelNode"/> class.
    /// </summary>
    /// <param name="nodeData">The node data.</param>
    /// <param name="nodeBuilder">The node builder.</param>
    /// <param name="referenceProviderManager">The reference provider manager.</param>
    /// <param name="attributeProviderManager">The attribute provider manager.</param>
    public ModelNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager,
        IAttributeProviderManager attributeProviderManager)
        : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
    {
    }

    #endregion
}
