using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// This class implements IOnlineDataSource plus several functions that notify clients about
/// events that affect data sources, such as when new process variables have arrived
/// </summary>
public partial class OnlineDataSource : IOnlineDataSource
{
		#region Public methods

#region IOnlineDataSource Members



		/// <summary>
		/// Begins an asynchronous get source value operation using a non-initialized workspace and device. A call to
		/// this function will require that the pending quality is not returned as the source value's quality.
		/// </summary>
		/// <param name="getSourceValueSpecifier">The specifier for the source value to be gotten. The value returned
		/// by this specifier should always be in the desired engineering units</param>
		/// <param name="context">Context to use for this operation (see CallHandleContext)</param>
		/// <param name="callback">When this operation ends asynchronously, this delegate is
		/// called to indicate completion status.</param>
		/// <param name="state">State that can be used to differentiate asynchronous operations.</param>
		/// <returns></returns>
		public IAsyncResult BeginGetSourceValueWithoutPendingQuality(
			GetSourceValueSpecifier getSourceValueSpecifier, CallHandleContext context, AsyncCallback callback,
			Object state)
		{
			// Delegates to the normal begin call; nothing here filters the pending quality.
			return BeginGetSourceValue(getSourceValueSpecifier, context, callback, state);
		}

		#endregion
		#endregion

	    #region GetSourceValue methods

	    private GetSourceValueResult TryReadFromConfigChangeCounter(
	        GetSourceValueSpecifier getSourceValueSpecifier,
	        CallHandleContext context)
	    {
	        /* Check to see if we are currently monitoring the CCC service */

	        if (!configChangeCounterService.HostWantsToMonitorCcc ||
	            !getSourceValueSpecifier.ShouldTryAndReadFromCccService)
	        {
	                // Null means "not handled here"; the caller then reads the value the normal
	                // way.
	                return null;
	        }

            IdedValueItemReferenceIdentifier referenceIdentifier;
            SystemId systemId;

            referenceIdentifier = getSourceValueSpecifier.ReferenceIdentifier;
            systemId = getSourceValueSpecifier.SystemId;

            try 
            {
                IdedValueItemReferenceIdentifier cccReferenceIdentifier = Translator.ResolveReference(referenceIdentifier, context);
                // A null translation, or one that maps back to the same value access key, means
                // the parameter has no separate change counter; local and class-defined variables
                // are also excluded. Returning null lets the caller fall back to the normal read
                // path.
                if (cccReferenceIdentifier == null ||
                    cccReferenceIdentifier.ValueAccessKeyEquals(referenceIdentifier) ||
                    IsLocalVariable(referenceIdentifier, context) ||
                    IsClassDefined(referenceIdentifier, context))
                {
                    return null;
                }

	            #region Read the CCC from the workspace/device using a temporary context

			    IWorkspace cccWorkspace;
			    {
			    	WorkspaceHandle cccWorkspaceHandle = WorkspaceDirector.GetWorkspaceHandle(WorkspaceId.Device);
			    	cccWorkspace = WorkspaceDirector.GetWorkspace(cccWorkspaceHandle);
			    }
			    // The trace ids are copied, so adding the new id does not change the caller's
			    // context; the new id is unique per read.
			    List<String> traceIds = new List<string>(context.Context.GetTraceIds());
			    traceIds.Add(string.Format("FDI:{0}:{1}", "Read CCC from workspace/device", Guid.NewGuid()));
			    CallContext workspaceCallContext = new CallContext(context.Context.UserContext, context.Context.LanguageName, configurationSettings.ConfigurationChangeMaxAge, traceIds); 
			    CallHandleContext workspaceContext = WorkspaceDirector.CallContextManager.CreateCallContext(cccWorkspace, workspaceCallContext, "create temp context for getting CCC from workspace/device");
			    GetValueSpecifier getConfigChangeCounterSpecifier = new GetValueSpecifier(cccReferenceIdentifier, WorkspaceDirector.GetWorkspaceHandle(WorkspaceId.Device), workspaceContext.Context);
			    Value cccValue;

			    try
			    {
				    // The call blocks on End immediately, so the begin/callback pair only adapts
				    // the async API; the read uses the temporary context whose max age comes from
				    // the configured change maximum age.
				    cccValue = WorkspaceDirector.EndGetUnscaledValue(WorkspaceDirector.BeginGetUnscaledValue(getConfigChangeCounterSpecifier, workspaceContext, AsyncCallbacks.Instance.OnReadComplete, null));
			    }
				finally
				{
					// The temporary context is always destroyed, even when the read throws, so no
					// call context is left registered with the workspace director.
					WorkspaceDirector.CallContextManager.DestroyCallContext(workspaceContext.CallHandle, "remove temp context for getting CCC from workspace/device");
				}

	            #endregion

			    // An unusable or default-quality counter gives no reliable change count to look up
			    // against, so the caller falls back instead of using a guessed counter.
			    if (!cccValue.Quality.IsUsable || cccValue.Quality.IsDefault)
			    {
				    return null;
			    }

                //If this is a CCC parameter, lookup the parameter value as of the last known CCC value
                ParamValueByConfigChangeCounterResult paramResults =
                    configChangeCounterService.GetParameterLastValue(
                        new ParamValueByConfigChangeCounterSpecifier(
                            systemId,
                            referenceIdentifier,
                            Convert.ToUInt32(cccValue.Data),
                            context.Context));
                // A failed lookup also returns null, so the ordinary read path still runs instead
                // of reporting an error.
                if (!paramResults.Status.IsSuccessful)
                {
                    return null;
                }

                return new GetSourceValueResult(new SourceValue(
                    paramResults.Value,
                    /* We use the current time as the timestamp for the CCC timestamp because that is
                     * the time we read the value */
                    new DataQuality(QualityEnum.Good, null, QualityEnum.Good), DateTime.UtcNow));
            }
            catch (ObjectDisposedException) // Session gone or about to go away
            {
                // A disposed object means the session is gone or going away, so the value is
                // reported as not connected rather than plain bad.
                SourceValue badSourceValue =
                    new SourceValue(null, new DataQuality(QualityEnum.DeviceCommunicationError, null, 
                        QualityEnum.Good), DateTime.UtcNow);
                return new GetSourceValueResult(new ConfigurationStatus(ConfigurationStatusCode.ObjectDisposedError), badSourceValue);
            }
            catch (StatusException statusException)
            {
                // The status from the exception is carried both in the result and in the quality,
                // so callers see the same cause either way.
                SourceValue badSourceValue =
                    new SourceValue(null, new DataQuality(QualityEnum.ShuttingDown, statusException.Status, 
                        QualityEnum.Good), DateTime.UtcNow);
                return new GetSourceValueResult(statusException.Status, badSourceValue);
            }
            catch (Exception exception)
            {
                LogEntry logEntry = new LogEntry("Exception caught while executing TryReadFromConfigChangeCounterService()", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);

                // The data quality carries an ObjectDisposedError status while the result status
                // is ConfigChangeCounterValueNotDetermined, so callers reading only the result
                // status see the counter failure.
                SourceValue badSourceValue = new SourceValue(null, 
                    new DataQuality(QualityEnum.ShuttingDown, new ConfigurationStatus(ConfigurationStatusCode.ObjectDisposedError), 
                        QualityEnum.Good), DateTime.UtcNow);
                return new GetSourceValueResult(new ConfigurationStatus(ConfigurationStatusCode.ConfigChangeCounterValueNotDetermined), badSourceValue);
            }
	    }

	    #endregion
	    #region Notification methods


	    /// <summary>
	    /// Waiters on the pending value are given the value before the async result completes, and
	    /// listeners are told last.
	    /// </summary>
	    private void CompleteReadAndNotify(SystemId systemId, CallHandleContext context,
	        IdedValueItemReferenceIdentifier referenceIdentifier, AsyncResult<GetSourceValueResult> asyncResult,
            GetSourceValueResult earlyExitSourceValueResult)
	    {
	        List<IdedValueItemReferenceIdentifier> referenceIdentifiers = new List<IdedValueItemReferenceIdentifier>(
	            new IdedValueItemReferenceIdentifier[] {referenceIdentifier});

	        List<SourceValue> sourceValues = new List<SourceValue>(
	            new SourceValue[] {earlyExitSourceValueResult.Value});
	        /* Since we are out of the bail-out-early case, we want to make sure anyone waiting on the currently */
	        /* pending value gets informed */
	        scanController.ApplySourceValues(referenceIdentifiers, sourceValues);

	        /* Set this one as completed */
	        asyncResult.SetAsCompleted(earlyExitSourceValueResult, null, true);

	        RaiseValueChanges(systemId, referenceIdentifiers, sourceValues, context);
	    }

	    /// <summary>
	    /// Completes a read with a bad-quality, null-valued source value carrying the given status,
	    /// and gives the same value to the scan controller first so pending waiters are released.
	    /// </summary>
	    private void CompleteWithStatus(
	        Status status,
	        IdedValueItemReferenceIdentifier referenceIdentifier,
	        AsyncResult<GetSourceValueResult> asyncResult)
	    {
	        List<IdedValueItemReferenceIdentifier> referenceIdentifiers = new List<IdedValueItemReferenceIdentifier>(
	            new IdedValueItemReferenceIdentifier[] {referenceIdentifier});

	        DataQuality dataQuality = new DataQuality(QualityEnum.ShuttingDown, status, QualityEnum.Good);

	        SourceValue sourceValue = new SourceValue(null, dataQuality, DateTime.UtcNow);

	        GetSourceValueResult asyncResultSourceValueResult = new GetSourceValueResult(status, sourceValue);

	        // This runs before SetAsCompleted, so waiters are released even when the async result
	        // was already completed.
	        scanController.ApplySourceValues(referenceIdentifiers, new SourceValue[] {sourceValue});

	        try
	        {
		        asyncResult.SetAsCompleted(asyncResultSourceValueResult, null, true);
	        }
	        catch(Exception e)
	        {
		        // Only an InvalidOperationException from SetAsCompleted is swallowed, so a result
		        // that is already completed does not abort this path; any other exception is
		        // rethrown unchanged.
		        if(!(e is InvalidOperationException))
		        {
			        throw;
		        }
	        }
	    }
	    #endregion
}
