using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;

/// <summary>
/// Implements the online data source.
/// </summary>
public partial class OnlineDataSource : IOnlineDataSource, IDataSource, IDataNotification, IDisposable, IScannable
{
	#region IOnlineDataSource Interface Methods

	/// <summary>
	/// IDataSource interface - Initiate getting a source value.
	/// </summary>
	/// <param name="getSourceValueSpecifier">The specifier.</param>
	/// <param name="context">The context.</param>
	/// <param name="callback">The callback.</param>
	/// <param name="state">The state.</param>
	/// <returns>The async result for the get source value.</returns>
	public IAsyncResult BeginGetSourceValue(GetSourceValueSpecifier getSourceValueSpecifier, CallHandleContext context, AsyncCallback callback, object state)
	{
		if (getSourceValueSpecifier == null)
		{
			throw new ArgumentNullException("getSourceValueSpecifier");
		}

		if (callback == null)
		{
			throw new ArgumentNullException("callback");
		}

		// Get full reference identifier and system ID.

		var refId = getSourceValueSpecifier.ReferenceIdentifier.ToFullReferenceIdentifier();
		var systemId = getSourceValueSpecifier.SystemId;

		// Create the async result.

		var result = new AsyncResult<GetSourceValueResult>(callback, state);

		// Get the call context for this operation.

		var callContext = this.WorkspaceDirector.CallContextManager.GetCallContext(context.CallHandle);

		// Log the method entry.

		this.Logger.Log(new LogEntry(string.Format("BeginGetSourceValue - [{0}]", this.GetReferenceKey(getSourceValueSpecifier.ReferenceIdentifier))));

		// Try the configuration change counter first...

		GetSourceValueResult localGetSourceValueResult = this.TryReadFromConfigChangeCounter(getSourceValueSpecifier, context);

		if (localGetSourceValueResult != null)
		{
			this.CompleteReadAndNotify(systemId, context, refId, result, localGetSourceValueResult);

			return result;
		}

		// ...then the source value itself.

		localGetSourceValueResult = this.ReadSourceValue(getSourceValueSpecifier, context);

		if (localGetSourceValueResult != null)
		{
			this.CompleteReadAndNotify(systemId, context, refId, result, localGetSourceValueResult);

			return result;
		}

		Status status = new ConfigurationStatus();

		try
		{
			// Check if the variable is local.

			if (this.IsLocalVariable(refId, context))
			{
				var output = (IVariable)this.LocalStorage.Get(systemId, refId);
				object valueData;
				QualityEnum valueQuality;
				object qualityStatus = null;

				if (output != null)
				{
					// Get it locally.

					valueData = output.GetValue(refId);
					valueQuality = QualityEnum.Good;
				}
				else
				{
					// Otherwise get the default value and set the quality accordingly.

					DefaultValue dv = this.DefaultValueResolver.GetDefaultValue(refId, context);

					qualityStatus = new DataQuality(QualityEnum.DeviceCommunicationError, new Status(StatusCodes.ConfigurationStatusCode.LocalValueNotAvailable, StatusType.error, true), QualityEnum.Good);
					valueData = dv.Data;
					valueQuality = dv.Quality.Quality;
				}

				// Mask if necessary, concerning bit enumerated items.

				valueData = new ValueBitMasker().MaskBitIfNecessary(refId, valueData);

				// Report to the property its current value.

				var sourceValueCached = new SourceValue(
					valueData,
					new DataQuality(valueQuality, qualityStatus, QualityEnum.Good),
					DateTime.UtcNow);

				var callbackValueCached = new GetSourceValueResult(status, sourceValueCached);

				// Set as completed.

				result.SetAsCompleted(callbackValueCached, null, completedSynchronously: true);

				// Return the result.

				return result;
			}

			// If the item cannot be read from the device, report its default value.

			if (this.CanReadItem(refId, context) && !refId.Equals(Constants.BurstModeSelectRefId))
			{
				DefaultValue dv = this.DefaultValueResolver.GetDefaultValue(refId, context);

				var qualityInfo = new DataQuality(QualityEnum.DeviceCommunicationError, new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NotYetAvailableNoAttemptMade), QualityEnum.Good);

				// Mask if necessary, concerning bit enumerated items.

				object valueToReport = new ValueBitMasker().MaskBitIfNecessary(refId, dv.Data);

				// Report to the property its current value.

				var sourceValue = new SourceValue(
					valueToReport,
					new DataQuality(QualityEnum.DdDefaultValue, qualityInfo, QualityEnum.Good),
					DateTime.UtcNow);

				var callbackValue = new GetSourceValueResult(status, sourceValue);

				// Set as completed.

				result.SetAsCompleted(callbackValue, null, completedSynchronously: true);

				// Return the result.

				return result;
			}

			// Mark that the request started.

			callContext.DependencyRecorder.RecordRequestStart(RequestOperation.Read, refId);

			try
			{
				// Refuse requests that would form a circular dependency.

				if (this.DependencyChecker.CheckForRequestRecordCircularDependency(callContext.DependencyRecorder))
				{
					status = new Status(StatusCodes.ConfigurationStatusCode.CircularDependencyDetected, StatusType.error, false);

					// Set as completed.

					this.CompleteWithStatus(status, refId, result);

					// Return the result.

					return result;
				}

				// The item may already be served by a pending request.

				if (this.ItemResolver.TryCompleteSourceValue(refId, result, ""))
				{
					return result;
				}

				// Otherwise, submit the request.

				var deviceRequest = this.Translator.CreateWriteRequest(systemId, refId, null, context, RequestOperation.Read, ref this.ItemResolver, result, getSourceValueSpecifier.Priority);

				if (deviceRequest == null)
				{
					return result;
				}

				// Check for null command specifier - could be in the event that there is a race condition of a disconnect.

				if (deviceRequest.Request == null)
				{
					throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InternalStateMachineInconsistency), string.Format("Detected null CommRequest for DeviceRequest {0}", deviceRequest.Name));
				}

				// Form the specifier.

				var specifier = new SendRequestSpecifier(systemId, deviceRequest.Request, context.Context);

				// Form the state.

				var requestState = new Tuple<SendRequestSpecifier, string>(specifier, deviceRequest.Name);

				// Perform the request.

				this.CommunicationManager.BeginSendRequest(specifier, this.OnSendRequestCompleted, requestState);
			}
			finally
			{
				// Mark that the request ended.

				callContext.DependencyRecorder.RecordRequestEnd(RequestOperation.Read, refId);
			}
		}
		catch (StatusException e)
		{
			// Form the log entry text and IDs list.

			var logText = "OnlineDataSource 1: Status exception caught";
			var idList = new List<string> { systemId.ToString(), refId.ToFullString() };

			LogEntry logEntry;

			if (!(e.Status is ConfigurationStatus) || !(e.Status.StatusData is StatusCodes.ConfigurationStatusCode))
			{
				// No configuration status code: it's an error.

				logEntry = new LogEntry(logText, idList, TraceEventType.Error);
			}
			else if (((StatusCodes.ConfigurationStatusCode)e.Status.StatusData == StatusCodes.ConfigurationStatusCode.UnsentBufferOverflow)
					||
					((StatusCodes.ConfigurationStatusCode)e.Status.StatusData == StatusCodes.ConfigurationStatusCode.InternalStateMachineInconsistency))
			{
				// Information log only.

				logEntry = new LogEntry(logText, idList, TraceEventType.Information);
			}
			else
			{
				// Otherwise, it's an error.

				logEntry = new LogEntry(logText, idList, TraceEventType.Error);
			}

			logEntry.ExtendedProperties.Add("Exception", e);
			if (this.Logger.ShouldLog(logEntry))
			{
				this.Logger.Log(logEntry);
			}

			status = e.Status;

			// Set status and completed.

			this.CompleteWithStatus(status, refId, result);
		}
		catch (ObjectDisposedException)
		{
			status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ConfigurationManagerHasBeenDisposed);

			// Set status and completed.

			this.CompleteWithStatus(status, refId, result);
		}
		catch (Exception e)
		{
			LogEntry logEntry = new LogEntry("Unable to encode request", TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Exception", e);

			if (this.Logger.ShouldLog(logEntry))
			{
				this.Logger.Log(logEntry);
			}

			status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ProgrammingError);

			// Set status and completed.

			this.CompleteWithStatus(status, refId, result);
		}

		// Return the async result.

		return result;
	}

	#endregion

	#region IDataSource Methods

	/// <summary>
	/// Determine whether the handling of the DD item lacks the read flag.
	/// </summary>
	/// <param name="fromReferenceIdentifier">The reference identifier.</param>
	/// <param name="context">The call handle context.</param>
	/// <returns>
	/// true if the handling is checked and not readable; otherwise, false.
	/// </returns>
	/// <exception cref="Velledex.CCS.Common.Status.StatusException"></exception>
	private bool CanReadItem(DdItemReferenceIdentifier fromReferenceIdentifier, CallHandleContext context)
	{
		if (!this.Translator.IsReady)
		{
			return false;
		}

		// Get the handling of the item.

		AttributeHandlingEnum attrHandling;
		Status status = this.GetAttributeStatus(fromReferenceIdentifier, AttributeNameEnum.Handling, context, out object value);

		if (!status.IsSuccessful)
		{
			throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NetworkCommunicationError, status), $"Failed getting handling of data item {fromReferenceIdentifier}.");
		}

		attrHandling = AttributeHandlingEnum.read_write;

		if (value != null)
		{
			attrHandling = (AttributeHandlingEnum)value;
		}

		int handlingBits = (int)attrHandling;

		return (handlingBits & (int)AttributeHandlingEnum.Read) == 0;
	}

	/// <summary>
	/// Get selected attributes.
	/// </summary>
	/// <param name="refId">The reference id.</param>
	/// <param name="attrName">The attribute name.</param>
	/// <param name="context">The call handle context.</param>
	/// <param name="value">The attribute value, when the request succeeded.</param>
	/// <returns>The status.</returns>
	private Status GetAttributeStatus(DdItemReferenceIdentifier refId, AttributeNameEnum attrName, CallHandleContext context, out object value)
	{
		value = null;

		IEnumerable<AttributeResult> results = this.EddService.GetAttributes(new EddAttributesSpecifier(refId, new List<AttributeSpecifier> { new AttributeSpecifier(attrName) }, context));

		IList<AttributeResult> attributeRequestResults;

		if (results is IList<AttributeResult> list)
		{
			attributeRequestResults = list;
		}
		else
		{
			attributeRequestResults = results.ToList();
		}

		AttributeResult attributeRequestResult = attributeRequestResults.FirstOrDefault(r => r.AttributeName == attrName);

		if (attributeRequestResult == null)
		{
			return new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.AttributeDoesNotExist);
		}

		if (!attributeRequestResult.Status.IsSuccessful)
		{
			return attributeRequestResult.Status;
		}

		value = attributeRequestResult.Value;

		return new ConfigurationStatus();
	}
	#endregion

	/// <summary>
	/// Perform the SendRequest complete operation.
	/// </summary>
	/// <param name="asyncResult">The async result.</param>
	private void OnSendRequestCompleted(IAsyncResult asyncResult)
	{
		try
		{
			// Get the parameters.

			var asyncState = (Tuple<SendRequestSpecifier, string>)asyncResult.AsyncState;

			// End the request.

			var sendParamRequestResult = this.CommunicationManager.EndSendRequest(asyncResult);

			// Queue this to stop deadlock.

			var workerItemContext = new WorkItemContext(sendParamRequestResult.Device, asyncState.Item1.Context, this.HandleSendReply, new Tuple<SendRequestResult, string>(sendParamRequestResult, asyncState.Item2), "SendParamRequestCallback");

			this.threadPool.QueueUserWorkItem(workerItemContext);
		}
		catch (Exception e)
		{
			// Log the exception.

			var logEntry = new LogEntry("SendParamRequestCallback() has experienced an exception", new List<string> { nameof(OnlineDataSource) }, TraceEventType.Error);

			logEntry.ExtendedProperties.Add("Exception", e);

			this.Logger.Log(logEntry);

			// Get the pending results of this request.

			var requestState = asyncResult.AsyncState as Tuple<SendRequestSpecifier, string>;

			var pendingDependency = this.ItemResolver.LookupItem(requestState != null ? requestState.Item2 : (string)asyncResult.AsyncState);

			var idsInDependency = pendingDependency.ResultSet.GetReferences().ToList();

			// Completion value for the item.

			var status = new DataQuality(QualityEnum.DeviceCommunicationError, new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ConfigurationManagerHasBeenDisposed), QualityEnum.Good);

			List<SourceValue> results = this.CreateSourceValues(idsInDependency.Count, null, status);

			// Apply the final values...

			this.scanController.ApplySourceValues(idsInDependency, results);

			// Completion processing.

			foreach (var pair in pendingDependency.ResultPairs)
			{
				pair.Result.SetAsCompleted(null, e, false);
			}
		}
	}

	/// <summary>
	/// Determine whether the variable is local.
	/// </summary>
	/// <param name="idedRefId">A IDed reference ID.</param>
	/// <param name="context">The call handle context.</param>
	/// <returns>
	/// true if local; otherwise, false.
	/// </returns>
	private bool IsLocalVariable(IdedValueItemReferenceIdentifier idedRefId, CallHandleContext context)
	{
		return this.EddService.IsVariableLocal(idedRefId, context);
	}

	/// <summary>
	/// Determine if is a device based variable.
	/// </summary>
	/// <param name="idedRefId">A IDed reference ID.</param>
	/// <param name="context">The call handle context.</param>
	/// <returns>
	/// true if device contained; otherwise, false.
	/// </returns>
	private bool IsClassDefined(IdedValueItemReferenceIdentifier idedRefId, CallHandleContext context)
	{
		return this.EddService.IsThisClassDefined(idedRefId, context, ClassEnum.Device);
	}

	/// <summary>
	/// Determine whether a definition exists for the item.
	/// </summary>
	/// <param name="idedRefId">A IDed reference ID.</param>
	/// <returns>
	/// true if a definition exists; otherwise, false.
	/// </returns>
	private bool HasDefinition(IdedValueItemReferenceIdentifier idedRefId)
	{
		return this.Translator.IsReferenceSupported(idedRefId);
	}
}
