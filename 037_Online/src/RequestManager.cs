/*
 * Tracks pending device requests in a dictionary keyed by request name, and every access goes
 * through a Monitor lock on that dictionary. TryHandleCall stores a new request context, except
 * that a read for an item already covered by a pending read joins that read as an extra caller.
 * TryWriteValue moves one read's callers onto another matching read. LookupItem removes an entry
 * and returns it as a batch, while LookupItemByAlias returns one without removing it. Methods call
 * each other while holding the lock, which works because Monitor is reentrant.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

public class RequestManager : IItemValueProvider
{
    private readonly IRequestContextFactory _requestContextFactory;
    private readonly ILogger _logger;

    /// <summary>
    /// Keyed by the request's Name (its id). Also serves as the lock object, so it must never be
    /// reassigned.
    /// </summary>
    private Dictionary<string, IRequestContext> requestContexts;

    /// <summary>
    /// Only the factory is null-checked. The dictionary is created once here because it doubles as
    /// the lock.
    /// </summary>
    public RequestManager(IRequestContextFactory requestContextFactory, ILogger logger)
    {
        if (requestContextFactory == null)
        {
            throw new ArgumentNullException("requestContextFactory");
        }
        _requestContextFactory = requestContextFactory;
        _logger = logger;
        requestContexts = new Dictionary<string, IRequestContext>();
    }
    /// <summary>
    /// Attaches the caller to the first pending read, in enumeration order, whose request can
    /// handle the identifier, and returns true. It returns false and changes nothing when none
    /// matches, including when no requests are stored. For example, with a pending write W and a
    /// pending read R that handles X, W fails the operation test and R receives the new ResultPair.
    /// </summary>
    public bool TryCompleteSourceValue(IdedValueItemReferenceIdentifier referenceIdentifier, AsyncResult<GetSourceValueResult> asyncResult, string tag = "")
    {
        if (referenceIdentifier == null)
        {
            throw new ArgumentNullException("referenceIdentifier");
        }

        if (asyncResult == null)
        {
            throw new ArgumentNullException("asyncResult");
        }

        var result = false;
        StringBuilder strbld = new StringBuilder();
        // Monitor.Enter sets lockTaken only once the lock is held, so the finally block exits only
        // a lock this call actually entered.
        var requestDictionaryLock = requestContexts;
        var lockTaken = false;
        try
        {
            Monitor.Enter(requestDictionaryLock, ref lockTaken);
            strbld.AppendLine(String.Format("AppendRead[{1}] - {0}", referenceIdentifier.ToFullString(), tag));

            foreach (var allRequestContext in requestContexts)
            {
                strbld.AppendLine(String.Format("RequestContext - {0}, # of callers {1}, {2}",
                allRequestContext.Key, allRequestContext.Value.GetAsyncResults().Count(), allRequestContext.Value.Request.GetDescription()));
                // Every stored request is cast to OperationRequest, so storing any other request
                // type makes this throw InvalidCastException.
                if (((OperationRequest)allRequestContext.Value.Request).Operation == RequestOperation.Read
                    && allRequestContext.Value.Request.CanHandle(referenceIdentifier))
                {
                    result = true;
                    var requestContext = new ResultPair(asyncResult, referenceIdentifier);
                    allRequestContext.Value.AddAsyncResult(requestContext);
                    strbld.AppendLine(String.Format("Appended to RequestContext - {0}, # of callers {1}, {2}",
                    allRequestContext.Key, allRequestContext.Value.GetAsyncResults().Count(), allRequestContext.Value.Request.GetDescription()));
                    break;
                }
            }
        }
        finally
        {
            if (lockTaken) Monitor.Exit(requestDictionaryLock);
        }
        // The log text is collected under the lock but written after the lock is released, so the
        // logger runs without holding the dictionary.
        strbld.AppendLine(String.Format("Return - {0}", result));
        _logger.Log(new LogEntry(strbld.ToString(), new List<string> { "General", "RequestManager" }, null, TraceEventType.Information));
        return result;
    }
    /// <summary>
    /// Moves all callers of the request named readId onto another pending read that can handle the
    /// identifier, removes readId's entry, and returns true. The entry named readId is never the
    /// target. For example, if reads R1 and R2 both handle X and readId is R1, R1 is skipped and R2
    /// matches; LookupItem then removes R1, and R1's callers are appended to R2. If only R1
    /// matches, the method returns false and R1 stays stored.
    /// </summary>
    public bool TryWriteValue(IdedValueItemReferenceIdentifier referenceIdentifier, string readId)
    {
        if (referenceIdentifier == null)
        {
            throw new ArgumentNullException("referenceIdentifier");
        }
        var result = false;
        StringBuilder strbld = new StringBuilder();
        var requestDictionaryLock = requestContexts;
        var lockTaken = false;
        try
        {
            Monitor.Enter(requestDictionaryLock, ref lockTaken);
            strbld.AppendLine(String.Format("AppendReadAndRemove - {0}, {1}", referenceIdentifier.ToFullString(), readId));
            foreach (var allRequestContext in requestContexts)
            {
                strbld.AppendLine(String.Format("RequestContext - {0}, # of Callers {1}, {2}",
                    allRequestContext.Key, allRequestContext.Value.GetAsyncResults().Count(), allRequestContext.Value.Request.GetDescription()));
                if (((OperationRequest)allRequestContext.Value.Request).Operation == RequestOperation.Read
                    && allRequestContext.Value.Request.CanHandle(referenceIdentifier))
                {
                    if (allRequestContext.Value.Request.Name != readId)
                    {
                        result = true;
                        // LookupItem takes the same lock again on this thread. It throws
                        // ArgumentException when readId is not stored, and that exception leaves
                        // this method after the finally releases the lock and before anything is
                        // logged.
                        var requestManagerContext = LookupItem(readId);
                        foreach (var caller in requestManagerContext.ResultPairs)
                        {
                            allRequestContext.Value.AddAsyncResult(caller);
                        }
                        strbld.AppendLine(String.Format("Found RequestContext and updated - {0}, # of Callers {1}, {2}",
                            allRequestContext.Key, allRequestContext.Value.GetAsyncResults().Count(), allRequestContext.Value.Request.GetDescription()));
                        // This break is required because LookupItem removed an entry from the
                        // dictionary being enumerated, and advancing the foreach would throw
                        // InvalidOperationException.
                        break;
                    }
                }
            }
        }
        finally
        {
            if (lockTaken) Monitor.Exit(requestDictionaryLock);
        }
        strbld.AppendLine(String.Format("Return - {0}", result));
        _logger.Log(new LogEntry(strbld.ToString(), new List<string> { "General", "RequestManager" }, null, TraceEventType.Information));
        return result;
    }
    /// <summary>
    /// Registers a caller for a request. A read first tries to join an existing pending read, and
    /// true means it joined without storing a new entry. Otherwise, and for every non-read
    /// operation, a context built by the factory is stored under request.Name and false is
    /// returned.
    /// </summary>
    public bool TryHandleCall(IdedValueItemReferenceIdentifier referenceIdentifier, AsyncResult<GetSourceValueResult> asyncResult, AsyncRefIdPair request, CallHandleContext context)
    {
        if (referenceIdentifier == null)
        {
            throw new ArgumentNullException("referenceIdentifier");
        }
        if (asyncResult == null)
        {
            throw new ArgumentNullException("asyncResult");
        }
        if (request == null)
        {
            throw new ArgumentNullException("request");
        }
        var result = false;
        var requestContext = new ResultPair(asyncResult, referenceIdentifier);
        StringBuilder strbld = new StringBuilder();
        var requestDictionaryLock = requestContexts;
        var lockTaken = false;
        try
        {
            Monitor.Enter(requestDictionaryLock, ref lockTaken);
            strbld.AppendLine(String.Format("AddRequest - {0} - Id[{1}]", referenceIdentifier.ToFullString(), request.Name));

            if (((OperationRequest)request).Operation == RequestOperation.Read)
            {
                // The nested call re-enters the lock already held here and writes its own log
                // entry tagged Add.
                if (TryCompleteSourceValue(referenceIdentifier, asyncResult, "Add"))
                {
                    result = true;
                }
                else
                {
                    var rc = _requestContextFactory.CreateRequestContext(request, requestContext, context);
                    // Dictionary.Add throws ArgumentException if a request with the same Name is
                    // already stored, so names must be unique among pending requests.
                    requestContexts.Add(request.Name, rc);
                }
            }
            else
            {
                var rc = _requestContextFactory.CreateRequestContext(request, requestContext, context);
                requestContexts.Add(request.Name, rc);
            }
        }
        finally
        {
            if (lockTaken) Monitor.Exit(requestDictionaryLock);
        }
        strbld.AppendLine(String.Format("Return - {0}", result));
        _logger.Log(new LogEntry(strbld.ToString(), new List<string> { "General", "RequestManager" }, null, TraceEventType.Information));
        return result;
    }

    /// <summary>
    /// Removes the entry and returns its request, collected callers and context as one batch, so
    /// each stored request can be taken out only once. An unknown id throws ArgumentException after
    /// the log entry is written.
    /// </summary>
    public DeviceResultBatch LookupItem(string requestId)
    {
        if (requestId == null)
        {
            throw new ArgumentNullException("requestId");
        }
        var requestDictionaryLock = requestContexts;
        var lockTaken = false;
        DeviceResultBatch result;
        try
        {
            Monitor.Enter(requestDictionaryLock, ref lockTaken);

            _logger.Log(new LogEntry(string.Format("RemoveRequest - {0}", requestId),
                new List<string> { "General", "RequestManager" }, null, TraceEventType.Information));
            if (requestContexts.TryGetValue(requestId, out var rc))
            {
                requestContexts.Remove(requestId);
                result = new DeviceResultBatch(rc.Request, rc.GetAsyncResults(), rc.Context);
            }
            else
            {
                throw new ArgumentException(string.Format("Invalid id {0}", requestId));
            }
        }
        finally
        {
            if (lockTaken) Monitor.Exit(requestDictionaryLock);
        }
        return result;
    }

    /// <summary>
    /// This is the same lookup as LookupItem, but the entry stays stored, so it can be read
    /// repeatedly and still be joined by later callers.
    /// </summary>
    public DeviceResultBatch LookupItemByAlias(string requestId)
    {
        if (requestId == null)
        {
            throw new ArgumentNullException("requestId");
        }

        var requestDictionaryLock = requestContexts;
        var lockTaken = false;
        DeviceResultBatch result;
        try
        {
            Monitor.Enter(requestDictionaryLock, ref lockTaken);

            _logger.Log(new LogEntry(string.Format("GetRequest - {0}", requestId),
                new List<string> { "General", "RequestManager" }, null, TraceEventType.Information));
            if (requestContexts.TryGetValue(requestId, out var rc))
            {
                result = new DeviceResultBatch(rc.Request, rc.GetAsyncResults(), rc.Context);
            }
            else
            {
                throw new ArgumentException(string.Format("Invalid id {0}", requestId));
            }
        }
        finally
        {
            if (lockTaken) Monitor.Exit(requestDictionaryLock);
        }

        return result;
    }
}
