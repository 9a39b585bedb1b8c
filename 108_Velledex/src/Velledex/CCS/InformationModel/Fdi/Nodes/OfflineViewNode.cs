namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
  using System;

  using Velledex.CCS.InformationModel.Framework.Common;

  using Velledex.CCS.Configuration.Interfaces.Results;
  using Velledex.CCS.Configuration.Interfaces.Specifiers;

  /// <summary>
  /// This class represents a view node in the "offline" context; that is,
  /// while in the directory panel with an offline device (new or existing) selected.
  /// It extends the base view node implementation.
  /// </summary>
  public class OfflineViewNode : BaseViewNode, ActionDispatcher
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OfflineViewNode"/> class.
    /// </summary>
    /// <param name="nodeData">The node data.</param>
    /// <param name="builder">The builder.</param>
    /// <param name="referenceProviderManager">The reference provider manager.</param>
    /// <param name="attributeProviderManager">The attribute provider manager.</param>
    public OfflineViewNode(NodeData nodeData, INodeBuilder builder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
      : base(nodeData, builder, referenceProviderManager, attributeProviderManager)
    {
    }

    #endregion

    #region IScanDeviceNode Methods

    /// <summary>
    /// Does the actual work for ScanDevice start.
    /// </summary>
    /// <param name="specifier">The specifier.</param>
    /// <param name="callback">The async callback.</param>
    /// <param name="asyncState">The async state.</param>
    /// <returns>The IAsyncResult.</returns>
    public IAsyncResult BeginScanDevice(ScanDeviceSpecifier specifier, AsyncCallback callback, object asyncState)
    {
      // The scan is handed straight to the configuration manager with the caller's callback and
      // state unchanged, so the returned IAsyncResult belongs to the manager and must be passed
      // back to EndScanDevice on this node or the manager.
      return ConfigurationManager.BeginScanDevice(specifier, callback, asyncState);
    }

    /// <summary>
    /// Does the actual work for EndScanDevice.
    /// </summary>
    /// <param name="asyncResult">The async result.</param>
    /// <returns>A scan device result.</returns>
    public ScanDeviceResult EndScanDevice(IAsyncResult asyncResult)
    {
      // Completion, blocking and any failure of the scan come from the configuration manager; this
      // node adds no checks of its own, so a result from another Begin call is not caught here.
      return ConfigurationManager.EndScanDevice(asyncResult);
    }

    #endregion
  }
}
