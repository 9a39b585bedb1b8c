using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// A data source for the configuration manager that keeps the workspace storage
/// up to date with the value notifications of the device and evaluates the action handler
/// when cached values are read.
/// </summary>
public class ParameterCacheSource : DataSourceWorkspace
{
	private readonly IDataNotification dataNotification;

	private IDataNotification DataNotification
	{
		get
		{
			return this.dataNotification;
		}
	}

	/// <summary>
	/// The constructor of the parameter cache source object.</summary>
	/// <param name="dataSource">The data source</param>
	/// <param name="dataNotification">The data notification</param>
	/// <param name="eddService">EDD service</param>
	/// <param name="view">View management which is being used</param>
	/// <param name="defaultValueResolver">The resolver for the default value</param>
	/// <param name="workspaceCache">To store the session variable values</param>
	/// <param name="attributeResolverLocator">To resolve the attributes</param>
	/// <param name="logger">Logger to log</param>
	/// <param name="configurationSettings">Configuration settings</param>
	/// <param name="contextManager">Call context manager</param>
	/// <param name="circularDependencyChecker">To detect circular dependency in online actions</param>
	/// <param name="actionHandler">Action handler to execute a method</param>
	public ParameterCacheSource(IDataSource dataSource, IDataNotification dataNotification, IEddService eddService, IView view, IDefaultValueResolver defaultValueResolver, IWorkspaceStorage workspaceCache, IAttributeResolverLocator attributeResolverLocator, ILogger logger, IConfigurationSettings configurationSettings, ICallContextManager contextManager, ICircularDependencyChecker circularDependencyChecker, IActionHandler actionHandler)
		: base(dataSource, eddService, view, defaultValueResolver, workspaceCache, attributeResolverLocator, logger, configurationSettings, contextManager, circularDependencyChecker, actionHandler)
	{
		this.dataNotification = dataNotification;
		// Handlers are attached here and must be detached in Dispose, or the notifier keeps this
		// object alive and calling into a disposed cache.
		this.DataNotification.NotifyValueChanged += new System.Action<Velledex.CCS.Fdi.Core.ValueChangedEventArgs>(this.OnNotifyValueChanged);   // Subscribing to notification.
		this.DataNotification.NotifyValueWritten += new System.Action<Velledex.CCS.Fdi.Core.ValueChangedEventArgs>(this.OnNotifyValueWritten);
	}

	/// <summary>
	/// Clean up of open DataSource reference.
	/// </summary>
	public override void Dispose()
	{
		// Unsubscribing to notification.
		this.DataNotification.NotifyValueChanged -= new System.Action<Velledex.CCS.Fdi.Core.ValueChangedEventArgs>(this.OnNotifyValueChanged);
		// Removing a new delegate works because delegate equality compares the target and the
		// method.
		this.DataNotification.NotifyValueWritten -= new System.Action<Velledex.CCS.Fdi.Core.ValueChangedEventArgs>(this.OnNotifyValueWritten);

		// Unsubscribing to data source.
		this.DataSource.NotifyValueChanged -= new System.Action<Velledex.CCS.Fdi.Core.ValueChangedEventArgs>(this.OnNotifyValueChanged);
		// The handlers are also removed from the data source, in case the base class attached them
		// there; removing a handler that was never added does nothing.
		this.DataSource.NotifyValueWritten -= new System.Action<Velledex.CCS.Fdi.Core.ValueChangedEventArgs>(this.OnNotifyValueWritten);
	}

	/// <summary>
	/// Updates the cached variables with the values of the notified value changes.
	/// Variables that are not cached yet are created with the notified value.
	/// </summary>
	/// <param name="dataEvents">The list of value changes.</param>
	private void UpdateCachedValues(ValueChangedEventArgs dataEvents)
	{ 
		// Each change is handled on its own, so a failure on one entry removes only that entry
		// from the cache and the loop goes on.
		foreach (ValueChange dataEvent in dataEvents.ValueList)
		{                
			IdedValueItemReferenceIdentifier referenceIdentifier = dataEvent.ReferenceIdentifier;
			SourceValue sourceValue = dataEvent.Value;
			try
			{                   
				IVariable variable = this.GetWorkspaceStorage().Get(this.GetView().SystemId, referenceIdentifier) as IVariable;
				
				// Add the parameter to the cache or replace the existing parameter if it is being cached.
				if (variable != null)
				{
					LogEntry logEntry = new LogEntry(string.Format("Updating Cached Variable {0}", referenceIdentifier), new List<string> { "General", "ConfigurationManager", "ParamCache" }, TraceEventType.Information);
					logEntry.ExtendedProperties.Add("Variable", referenceIdentifier);
					logEntry.ExtendedProperties.Add("Value", sourceValue);
					logger.Log(logEntry);
					// IsModified is saved before the forced write and restored after it, so a
					// value pushed by the device does not mark a pending user edit as changed, or
					// clear one.
					bool isModified = variable.IsModified;
					variable.ForceSetValue(this.GetView().SystemId, this.DataSource, this.GetEddService(), referenceIdentifier, sourceValue.Data, dataEvent.Context);                        
					variable.IsModified = isModified;
				}
				else
				{
					// A variable created from a notification starts unmodified because its value
					// matches the device.
					variable = this.GetWorkspaceStorage().CreateWithValue(this.GetView().SystemId, referenceIdentifier, this.DataSource, this.GetEddService(), dataEvent.Context, sourceValue) as IVariable;
					if (variable != null)
					{
						variable.IsModified = false;
						LogEntry logEntry = new LogEntry(string.Format("Creating Cached Variable {0}", referenceIdentifier), new List<string> { "General", "ConfigurationManager", "ParamCache" }, TraceEventType.Information);
						logEntry.ExtendedProperties.Add("Variable", referenceIdentifier);
						logEntry.ExtendedProperties.Add("Value", sourceValue);
						logger.Log(logEntry);
					}
					else
					{
						LogEntry logErrorEntry = new LogEntry("Variable is null after get/create from the workspace storage.", new List<string> { "General", "ConfigurationManager", "ParamCache" }, TraceEventType.Error);
						logger.Log(logErrorEntry);
					}
				}
			}
			catch (StatusException exception)
			{
				// Is necessary to remove the variable from the cache because it doesn't have a correct value.
				this.GetWorkspaceStorage().Remove(referenceIdentifier);

				LogEntry logEntry = new LogEntry("StatusException was caught.", new List<string> { "General", "ConfigurationManager", "ParamCache" }, TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", exception);

				// Both error paths remove the entry before logging, so the next read goes back to
				// the data source.
				if (logger.ShouldLog(logEntry))
				{
					logger.Log(logEntry);
				}
			}
			catch (System.ObjectDisposedException)
			{
				//Ignore these type of exceptions
			}
			catch (Exception exception)
			{
				// Is necessary to remove the variable from the cache because it doesn't have a correct value.
				this.GetWorkspaceStorage().Remove(referenceIdentifier);

				LogEntry logEntry = new LogEntry("Exception was caught.", new List<string> { "General", "ConfigurationManager", "ParamCache" }, TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", exception);

				if (logger.ShouldLog(logEntry))
				{
					logger.Log(logEntry);
				}
			}
		}
	}
	
	/// <summary>
	/// Handles the value change notifications by updating the cached variables.
	/// </summary>
	/// <param name="dataEvents">The device events</param>
	public override void OnNotifyValueChanged(ValueChangedEventArgs dataEvents)
	{ 
		this.UpdateCachedValues(dataEvents);
	}
	
	/// <summary>
	/// Begins an asynchronous operation to read a variable value.
	/// </summary>
	/// <param name="referenceIdentifier">Identifies the variable.</param>
	/// <param name="context">Identifies a method call handle context.</param>
	/// <param name="callback">The callback.</param>
	/// <param name="state">Stores state information for this asynchronous request.</param>
	/// <returns>The result of the asynchronous operation.</returns>
	public override IAsyncResult BeginGetValueWithoutPendingQuality(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state)
	{
		// Arguments are checked before the AsyncResult is built, so a bad call throws at once and
		// the callback never runs.
		if (referenceIdentifier == null)
		{
			throw new ArgumentNullException("referenceIdentifier");
		}
		
		if (callback == null)
		{
			throw new ArgumentNullException("callback");
		}
		
		AsyncResult<Value> result = new AsyncResult<Value>(callback, state);
		IVariable variable = this.GetWorkspaceStorage().Get(this.GetView().SystemId, referenceIdentifier) as IVariable;

		if (variable == null)
		{
			// Read the value from the data source when it is not cached.
			GetSourceValueSpecifier specifier = new GetSourceValueSpecifier(this.GetView().SystemId, referenceIdentifier, configurationSettings.DefaultParameterReadPriority, context, true);
			// On a cache miss the result is finished later by OnValueRetrieved; the specifier and
			// result travel in the state tuple.
			this.DataSource.BeginGetSourceValueWithoutPendingQuality(specifier, context, new AsyncCallback(this.OnValueRetrieved), new Tuple<GetSourceValueSpecifier, IAsyncResult>(specifier, result));
			return result;
		}

		// Get the appropriate default value.
		Timestamp timestamp = new Timestamp(DateTime.UtcNow, DateTime.UtcNow);
		DataQuality defaultQuality = new DataQuality(QualityEnum.ValueNotInitialized, null, QualityEnum.Good);
		// Quality starts as not initialized, passed through the quality chain, and is then raised
		// or lowered by the pre-read actions.
		DataQuality originalDefaultQuality = this.ApplyQualityChain(defaultQuality, context);
		object data = variable.GetValue(referenceIdentifier);
		// The value before the actions is kept so the code can tell whether the actions changed
		// data in place.
		object cachedData = data;

		List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> updatedResults;
		bool resultsWasModified = this.actionHandler.ExecuteVariableActionsOnAccess(context, null, VariableActionType.PreRead, this.WorkspaceHandle, referenceIdentifier, ref data, out updatedResults);

		if (resultsWasModified == true)
		{
			// If data was not changed in place, the value comes from the action's result list;
			// only an entry with the same value access key is used, and the first match wins.
			if (this.AreValuesEqual(cachedData, data))
			{
				foreach (KeyValuePair<IdedValueItemReferenceIdentifier, object> updatedResult in updatedResults)
				{
					// Both casts throw InvalidCastException for a reference identifier that is not
					// a DdItemReferenceIdentifier.
					if (((DdItemReferenceIdentifier)updatedResult.Key).ValueAccessKeyEquals((DdItemReferenceIdentifier)referenceIdentifier) == true)
					{
						data = updatedResult.Value;
						originalDefaultQuality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
						break;
					}
				}
			}
		}
		else
		{
			// When no pre-read action changed anything, the cached value is returned with
			// Uncertain quality.
			originalDefaultQuality = new DataQuality(QualityEnum.Uncertain, originalDefaultQuality.AdditionalInformation, QualityEnum.Good);
		}

		// The check on null comes first so Convert.ToUInt64 never sees a missing value.
		if (data != null && ((DdItemReferenceIdentifier)referenceIdentifier).ResolvedItemType == ItemTypeEnum.Bit)
		{
			// Reduce the bit enumeration to the state of the referenced bit.
			if ((referenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId & Convert.ToUInt64(data)) == 0)
			{
				data = 0u;
			}
			else
			{
				data = 1u;
			}
		}

		// The range check runs on the reduced value, so for bit enumerations it sees 0 or 1.
		if (this.IsValueInAllowedRange(referenceIdentifier, context, data))
		{
			// IsValueInAllowedRange returns true when the value lies outside every min/max range.
			originalDefaultQuality.UpdateSecondaryQuality(QualityEnum.ValueOutOfRange);
		}
		
		Value value = new Value(data, timestamp, originalDefaultQuality);
		// The result completes synchronously here; the callback is expected to run before this
		// method returns.
		result.SetAsCompleted(value, null, true);
		return result;
	}
}
