namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
  using System;

  using Velledex.CCS.Common.Contexts;
  using Velledex.CCS.Configuration.Interfaces.Specifiers;
  using Velledex.CCS.InformationModel.Framework.Common;

  using Velledex.CCS.Configuration.Interfaces.Results;
  using Velledex.CCS.InformationModel.Fdi.Interfaces;
  using Velledex.CCS.Communication.Interfaces;

  /// <summary>
  /// This class represents a view node in the online context; that is,
  /// while in the directory panel with an online device (new or existing) selected.
  /// It extends the base view node implementation.
  /// </summary>
  public class OnlineViewNode : BaseViewNode, DeviceOnlineViewNode, IConfigurationOperations, IViewNode, INode, ActionDispatcher
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OnlineViewNode"/> class.
    /// </summary>
    /// <param name="nodeData">The node data.</param>
    /// <param name="builder">The builder.</param>
    /// <param name="referenceProviderManager">The reference provider manager.</param>
    /// <param name="attributeProviderManager">The attribute provider manager.</param>
    public OnlineViewNode(NodeData nodeData, INodeBuilder builder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
      : base(nodeData, builder, referenceProviderManager, attributeProviderManager)
    {
    }

    #endregion

    #region Communication Request Methods

    /// <summary>
    /// Does the actual work for SendRequest start.
    /// </summary>
    /// <param name="specifier">The specifier.</param>
    /// <param name="callback">The async callback.</param>
    /// <param name="asyncState">The async state.</param>
    /// <returns>The IAsyncResult.</returns>
    public IAsyncResult BeginSendRequest(SendCommRequestSpecifier specifier, AsyncCallback callback, object asyncState)
    {
      // Requests go to the configuration manager unchanged; this node holds no state for them, so
      // several may be in flight at once if the manager allows it.
      return ConfigurationManager.BeginSendRequest(specifier, callback, asyncState);
    }

    /// <summary>
    /// Does the actual work for EndSendRequest.
    /// </summary>
    /// <param name="asyncResult">The async result.</param>
    /// <returns>The send command request result.</returns>
    public SendCommRequestResult EndSendRequest(IAsyncResult asyncResult)
    {
      return ConfigurationManager.EndSendRequest(asyncResult);
    }

    /// <summary>
    /// Does the actual work for SendRawRequest start.
    /// </summary>
    /// <param name="specifier">The specifier.</param>
    /// <param name="callback">The async callback.</param>
    /// <param name="asyncState">The async state.</param>
    /// <returns>The IAsyncResult.</returns>
    public IAsyncResult BeginSendRawRequest(SendRawCommRequestSpecifier specifier, AsyncCallback callback, object asyncState)
    {
      // Raw requests take their own specifier type and follow the same pass-through rule as
      // ordinary requests.
      return ConfigurationManager.BeginSendRawRequest(specifier, callback, asyncState);
    }

    /// <summary>
    /// Does the actual work for EndSendRawRequest.
    /// </summary>
    /// <param name="asyncResult">The async result.</param>
    /// <returns>The send raw command request result.</returns>
    public SendRequestResult EndSendRawRequest(IAsyncResult asyncResult)
    {
      // The raw path returns SendRequestResult rather than SendCommRequestResult, so callers must
      // not treat the two End methods' results as one type.
      return ConfigurationManager.EndSendRawRequest(asyncResult);
    }
    #endregion

    #region Polling Methods

    /// <summary>
    /// Begins the pause polling operation.
    /// </summary>
    /// <param name="callContext">The call context.</param>
    /// <param name="callback">Callback to perform upon completion of the operation.</param>
    /// <param name="asyncState">Custom state to be carried through with this operation.</param>
    /// <returns>The result of this operation.</returns>
    public IAsyncResult BeginPausePolling(CallContext callContext, AsyncCallback callback, object asyncState)
    {
      // Callers supply only a call context; the specifier is built here so every pause request
      // carries just that context and nothing else from the node.
      var specifier = new PausePollingSpecifier(callContext);
      // The manager, not this node, decides which device polling stops for; the returned
      // IAsyncResult must go to EndPausePolling.
      return ConfigurationManager.BeginPausePolling(specifier, callback, asyncState);
    }

    /// <summary>
    /// Ends the pause polling operation.
    /// </summary>
    /// <param name="asyncResult">The result returned from begin.</param>
    /// <returns>The result status contained within the device.</returns>
    public PausePollingResult EndPausePolling(IAsyncResult asyncResult)
    {
      // Ending a pause is a pure pass-through, so an IAsyncResult from a different Begin method
      // reaches the manager unchecked.
      return ConfigurationManager.EndPausePolling(asyncResult);
    }
    /// <summary>
    /// Begins the resume polling operation.
    /// </summary>
    /// <param name="callContext">The call context.</param>
    /// <param name="callback">Callback to perform upon completion of the operation.</param>
    /// <param name="asyncState">Custom state to be carried through with this operation.</param>
    /// <returns>The result of this operation.</returns>
    public IAsyncResult BeginResumePolling(CallContext callContext, AsyncCallback callback, object asyncState)
    {
      // Mirrors the pause path: the specifier wraps only the call context, so a resume cannot
      // target anything the manager would not infer from that context.
      var specifier = new ResumePollingSpecifier(callContext);
      // Pausing and resuming are separate calls with no pairing kept on this node; a pause without
      // a matching resume stays in effect as far as this class is concerned.
      return ConfigurationManager.BeginResumePolling(specifier, callback, asyncState);
    }

    /// <summary>
    /// Ends the resume polling operation.
    /// </summary>
    /// <param name="asyncResult">The result returned from begin.</param>
    /// <returns>The result status contained within the device.</returns>
    public ResumePollingResult EndResumePolling(IAsyncResult asyncResult)
    {
      return ConfigurationManager.EndResumePolling(asyncResult);
    }
    #endregion

    #region IScanDeviceNode Methods

    /// <summary>
    /// Does the actual work for scan device start.
    /// </summary>
    /// <param name="specifier">The specifier.</param>
    /// <param name="callback">The async callback.</param>
    /// <param name="asyncState">The async state.</param>
    /// <returns>The IAsyncResult.</returns>
    public IAsyncResult BeginScanDevice(ScanDeviceSpecifier specifier, AsyncCallback callback, object asyncState)
    {
      // Same forwarding as on the offline node: the scan runs through the configuration manager,
      // whose callback and state are the caller's own.
      return ConfigurationManager.BeginScanDevice(specifier, callback, asyncState);
    }

    /// <summary>
    /// Does the actual work for EndScanDevice.
    /// </summary>
    /// <param name="asyncResult">The async result.</param>
    /// <returns>A scan device result.</returns>
    public ScanDeviceResult EndScanDevice(IAsyncResult asyncResult)
    {
      // Whatever the manager throws or returns for the scan reaches the caller directly.
      return ConfigurationManager.EndScanDevice(asyncResult);
    }

    #endregion
  }
}
