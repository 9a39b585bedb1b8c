using System;
using System.Collections.Generic;
using System.Diagnostics;

using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using SendRequestSpecifier = Velledex.CCS.Communication.Interfaces.SendRequestSpecifier;

/// <summary>
/// This class represents an activity to be performed with Transfer method.
/// </summary>
public class TransferActivity : NodeActivityBase
{
	private readonly IAddressSpace _addressSpace;
	private readonly ILogger _logger;
	private readonly IConfigurationSettings _configurationSettings;
	private readonly ICommunicationManager _communicationManager;
	private readonly IProtocolProvider _protocolProvider;

	/// <summary>
	/// Represents the Specifier for Transfer method
	/// </summary>
	private TransferSpecifier ActivitySpecifier
	{
		// Yields null when the specifier passed to the base is not a TransferSpecifier, so callers
		// that use TransferData rely on the constructor having set a TransferSpecifier.
		get { return Specifier as TransferSpecifier; }
		set { SetNodeSpecifier(value); }
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="TransferActivity" /> class.
	/// </summary>
	/// <param name="addressSpace">The address space.</param>
	/// <param name="specifier">Specifier for Transfer method.</param>
	/// <param name="asyncResult">IAsyncResult instance of the asynchronous operation.</param>
	/// <param name="logger">The logger.</param>
	/// <param name="configurationSettings">The configuration settings.</param>
	/// <param name="communicationManager">The communicationManager</param>
	/// <param name="protocolProvider">The protocol provider.</param>
	public TransferActivity(IAddressSpace addressSpace, TransferSpecifier specifier, IAsyncResult asyncResult, ILogger logger, IConfigurationSettings configurationSettings, ICommunicationManager communicationManager, IProtocolProvider protocolProvider) : base(asyncResult, specifier.Id, specifier.CallContext)
	{
		_addressSpace = addressSpace;
		ActivitySpecifier = specifier;
		_logger = logger;
		_configurationSettings = configurationSettings;
		_communicationManager = communicationManager;
		_protocolProvider = protocolProvider;
	}

	/// <summary>
	/// Processes the work of the thread.
	/// </summary>
	public override void Invoke()
	{
		try
		{
			// Specifier here is the node specifier stored by the setter above; its
			// NodeRelativePath and CallContext pick the node and the caller's identity.
			var node = _addressSpace.GetNode(Specifier.NodeRelativePath, Specifier.CallContext);

			var deviceNode = node as IDeviceNode;
			if (deviceNode == null)
			{
				throw new StatusException(new Status(StatusCodes.InformationModelStatus.NotImplemented), $@"Node is not a Device Node, node relative path : {node.BrowsePath}");
			}

			// A failed status means either the device does not support transfer or the calling
			// user does not hold the device lock, so nothing is sent.
			var lockStatus = deviceNode.GetStatus(Specifier.CallContext.UserContext);
			if (!lockStatus.IsSuccessful)
			{
				throw new StatusException(lockStatus, $@"Transfer activity failed.  Device does not support transfer or this user does not have the lock.");
			}

			// The request builder is chosen per system, and the same builder is passed on to the
			// callback so the reply is read with the protocol that built the request.
			var requestBuilder = _protocolProvider.GetRequestBuilder(deviceNode.SystemId);
			var request = requestBuilder.CreateRequest(ActivitySpecifier.TransferData, _configurationSettings.DirectAccessCommPriority);
			var sendRequest = new SendRequestSpecifier(deviceNode.SystemId, request, Specifier.CallContext);
			// Completion is not raised here on success; TransferCallback raises it once the reply
			// arrives, so every path raises completion exactly once.
			_communicationManager.BeginSendRequest(sendRequest, TransferCallback, new Tuple<IRequestBuilder, IDeviceNode>(requestBuilder, deviceNode));
		}
		catch (StatusException ex)
		{
			// A failed transfer reports no node and an empty tag rather than null, so consumers
			// can read the tag without a null check.
			Result = new TransferResult(Target, ex.Status, null, "");

			// Log Unhandled Exception
			var logEntry = new LogEntry("Transfer Activity RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);

			_logger.Log(logEntry);

			RaiseCompleted();
		}
		catch (Exception ex)
		{
			Result = new TransferResult(Target, new Status(StatusCodes.InformationModelStatus.UnexpectedError), null, "");

			// Log Unhandled Exception
			var logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for Transfer activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);

			_logger.Log(logEntry);

			RaiseCompleted();
		}
	}

	/// <summary>
	/// The callback function is called when the request is done.
	/// </summary>
	/// <param name="asyncResult">The result of "doing" the callback.</param>
	private void TransferCallback(IAsyncResult asyncResult)
	{
		try
		{
			// EndSendRequest must be called with the same async result; its status decides whether
			// the response is parsed at all.
			var sendResult = _communicationManager.EndSendRequest(asyncResult);
			if (!sendResult.Status.IsSuccessful)
			{
				Result = new TransferResult(Target, sendResult.Status, null, "");
			}
			else
			{
				// The state is the tuple passed to BeginSendRequest; changing that tuple's shape
				// there requires changing this cast too.
				var callbackState = (Tuple<IRequestBuilder, IDeviceNode>)asyncResult.AsyncState;

				var deviceNode = (INode)callbackState.Item2;

				// The parsed response string is returned to the caller as the device tag alongside
				// a copy of the device node's identity.
				string deviceNodeTag = callbackState.Item1.ReadResponse(sendResult.Response);

				//Create result
				Result = new TransferResult(Target, sendResult.Status, new Node {
					NodeId = deviceNode.NodeId,
					BrowseName = deviceNode.BrowseName,
					BrowsePath = deviceNode.BrowsePath,
					TypeDefinition = deviceNode.TypeDefinition
				}, 
				deviceNodeTag);
			}
		}
		catch (StatusException ex)
		{
			Result =  new TransferResult(Target, ex.Status, null, "");

			// Log Unhandled Exception
			var logEntry = new LogEntry("Transfer Activity RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);

			_logger.Log(logEntry);
		}
		catch (Exception ex)
		{
			Result = new TransferResult(Target, new Status(StatusCodes.InformationModelStatus.UnexpectedError), null, "");

			// Log Unhandled Exception
			var logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for Transfer activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);

			_logger.Log(logEntry);
		}

		// Sits outside the try so completion is raised on success, on a failed send and after
		// either exception path.
		RaiseCompleted();
	}
}
