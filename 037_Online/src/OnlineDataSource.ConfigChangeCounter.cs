/*
 * Reads a device's configuration change counter through a temporary call context and checks
 * whether a stored value exists for that counter. ReadConfigChangeCounter reads only when the
 * counter service wants to monitor the counter. It opens a call context in the device workspace,
 * runs a source-value read through Begin and End, and destroys the context before inspecting the
 * result. IsCccCurrent uses that read to look up the last stored parameter value keyed by the
 * counter.
 */
#region

using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

#endregion

public partial class OnlineDataSource : IOnlineDataSource, IDataSource, IDataNotification, IDisposable, IScannable
{
    #region Public Methods and Operators

    public GetSourceValueResult EndGetSourceValue(IAsyncResult asyncResult)
    {
        if (asyncResult == null)
        {
            throw new ArgumentNullException("asyncResult");
        }

        // A result of any other type is reported as an unreachable host, not as a cast failure.
        var result = asyncResult as AsyncResult<GetSourceValueResult>;
        if (result == null)
        {
            throw new StatusException(
                new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.HostUnreachable));
        }

        return result.EndInvoke();
    }

    public bool ReadConfigChangeCounter(
        CallHandleContext context,
        IdedValueItemReferenceIdentifier cccRefId,
        out uint value)
    {
        // Every false return leaves value at zero.
        value = 0;

        if (this.configChangeCounterService.HostWantsToMonitorCcc)
        {
            var workspaceId = this.WorkspaceDirector.GetWorkspaceHandle(WorkspaceId.Device);
            IWorkspace virtualWorkspace = this.WorkspaceDirector.GetWorkspace(workspaceId);
            // The caller's trace ids are copied and one unique entry is added, so each counter
            // read can be told apart in traces.
            var traceId = new List<string>(context.Context.GetTraceIds())
                              {
                                  $"FDI:{"Read CCC from device"}:{Guid.NewGuid()}"
                              };
            var callContext = new CallContext(context.Context.UserContext, context.Context.LanguageName, 0, traceId);
            var virtualCallHandle = this.WorkspaceDirector.CallContextManager.CreateCallContext(virtualWorkspace, callContext, "create temp context for getting CCC from device");

            var specifier = new GetSourceValueSpecifier(
                this.WorkspaceDirector.View.SystemId,
                cccRefId,
                this.configurationSettings.ConfigurationChangeCounterCommPriority,
                virtualCallHandle,
                true);

            // Begin is handed straight to End, so the method returns only once End yields the
            // result. The callback is cached in a static field on first use.
            var result = this.EndGetSourceValue(
                this.BeginGetSourceValue(
                    specifier,
                    virtualCallHandle,
                    AsyncCallbacks.DeviceReadCompleteCallback
                    ?? (AsyncCallbacks.DeviceReadCompleteCallback = AsyncCallbacks.Instance.OnDeviceReadComplete),
                    null));
            // The temporary context is released before the result is checked, whatever its status.
            this.WorkspaceDirector.CallContextManager.DestroyCallContext(virtualCallHandle.CallHandle, "remove temp context for getting CCC from device");
            if (result.Status.IsSuccessful && result.Value.Quality.IsUsable)
            {
                // A usable value with default quality counts as no counter, so the method returns
                // false with zero.
                if (result.Value.Quality.IsDefault)
                {
                    value = 0;
                    return false;
                }

                // Convert.ToUInt32 throws for data outside the uint range, such as -1.
                value = System.Convert.ToUInt32(result.Value.Data);
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    public bool IsCccCurrent(CallHandleContext context, IdedValueItemReferenceIdentifier cccRefId)
    {
        uint ccc;
        var systemId = this.WorkspaceDirector.View.SystemId;
        // When the counter cannot be read, it is treated as not current and the service is never
        // queried.
        if (!this.ReadConfigChangeCounter(context, cccRefId, out ccc))
        {
            return false;
        }

        var getCccSpecifier = new ParamValueByConfigChangeCounterSpecifier(
            systemId,
            cccRefId,
            ccc,
            context.Context);
        // The counter is current when the service finds a last value for this system, reference
        // and counter.
        return this.configChangeCounterService.GetParameterLastValue(getCccSpecifier).Status.IsSuccessful;
    }

    public bool GetConfigChangeCounterRefIds(
        CallHandleContext context,
        List<IdedValueItemReferenceIdentifier> refIds,
        out List<IdedValueItemReferenceIdentifier> cccRefIds)
    {
        // Success and the pending references come straight from the translator.
        return this.Translator.TryGetPendingReferences(context, refIds, out cccRefIds);
    }

    #endregion

    private List<GetSourceValueResult> CreateSourceValueResults(
        IEnumerable<ResultPair> refIds,
        object source,
        DataQuality quality)
    {
        var list = new List<GetSourceValueResult>();
        // The list is materialized only when needed, because its count drives the loop.
        IList<ResultPair> items = refIds as IList<ResultPair> ?? refIds.ToList();
        for (var i = 0; i < items.Count; i++)
        {
            // Only the number of pairs is used, not their contents. For example, three pairs yield
            // three results that share source and quality, each with its own UTC timestamp.
            list.Add(new GetSourceValueResult(new SourceValue(source, quality, DateTime.UtcNow)));
        }

        return list;
    }
}
