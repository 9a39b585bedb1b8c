using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Represents service provider read operation.
/// </summary>
/// <typeparam name="T">
/// Type of element.
/// </typeparam>
public class ReadOperation<T> : IAsyncReadSourceHost<T>
{
    /// <summary>Logging service.</summary>
    private readonly Velledex.CCS.Common.Logging.Interfaces.ILogger logger;

    /// <summary>Sync object.</summary>
    private readonly object syncObject = new object();

    /// <summary>List of read sub operations.</summary>
    private readonly IList<IAsyncReadSource<T>> readSubOperations = new List<IAsyncReadSource<T>>();

    /// <summary>Asynchronous result of read operation.</summary>
    private IAsyncResult asyncResult;

    /// <summary>Dictionary of sub operation and its result.</summary>
    private IDictionary<IAsyncReadSource<T>, SubOperationResult> subOperationResults;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReadOperation{T}"/> class.
    /// </summary>
    /// <param name="logger">
    /// Logging service.
    /// </param>
    public ReadOperation(Velledex.CCS.Common.Logging.Interfaces.ILogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Adds a read sub operation.
    /// </summary>
    /// <param name="subOperation">
    /// The sub operation.
    /// </param>
    public void AddSource(IAsyncReadSource<T> subOperation)
    {
        // Null sources are rejected here, so the loops in BeginReadSources can call every entry
        // without checking.
        if (subOperation == null)
        {
            throw new ArgumentNullException("subOperation", "SubOperation is null");
        }

        this.readSubOperations.Add(subOperation);
    }

    /// <summary>
    /// Executes <see cref="IAsyncResult"/> logic from service provider, when all sub operations callbacks completed.
    /// </summary>
    /// <param name="context">
    /// Call context.
    /// </param>
    /// <param name="callback">
    /// Asynchronous callback.
    /// </param>
    /// <param name="asyncState">
    /// Custom object.
    /// </param>
    /// <returns>
    /// Asynchronous result.
    /// </returns>
    public IAsyncResult BeginReadSources(CallContext context, AsyncCallback callback, object asyncState)
    {
        // The result must exist before any source starts, because a source may invoke its callback
        // inside BeginRead, and that callback completes this field.
        this.asyncResult = new AsyncResult<IEnumerable<T>>(callback, asyncState);

        // Every source gets a slot before any read starts. This way a source that finishes early
        // cannot find the set complete while later slots are still missing.
        this.InitializeSubOperationResults();

        if (this.readSubOperations.Count == 0)
        {
            ((AsyncResult<IEnumerable<T>>)this.asyncResult).SetAsCompleted(new List<T>(), null, true);
        }

        foreach (var subOperation in this.readSubOperations)
        {
            var source = subOperation;
            // The per-iteration copy is what the lambda captures, so each callback reports the
            // source it was started for.
            source.BeginRead(context, result => this.OnSubOperationCompletedCallback(source, result), asyncState);
        }

        return this.asyncResult;
    }

    private void InitializeSubOperationResults()
    {
        // A new dictionary is created on each call, so results from a previous BeginReadSources
        // are discarded.
        subOperationResults = new Dictionary<IAsyncReadSource<T>, SubOperationResult>();
        foreach (var operation in this.readSubOperations)
        {
            // An empty slot has its completed flag false. The merge below waits until every slot's
            // flag is true.
            var emptyResult = new SubOperationResult();
            emptyResult.SetAsyncResult(null);
            emptyResult.SetResults(null);
            emptyResult.SetCompletedSynchronously(false);
            subOperationResults.Add(operation, emptyResult);
        }
    }

    /// <summary>
    /// Stores the result of a completed sub operation, or logs a <see cref="LogEntry"/> when it fails.
    /// </summary>
    /// <param name="subOperation">
    /// The completed sub operation.
    /// </param>
    /// <param name="asyncResult">
    /// Completed asynchronous result.
    /// </param>
    private void OnSubOperationCompletedCallback(IAsyncReadSource<T> subOperation, IAsyncResult asyncResult)
    {
        // Any exception from EndRead or the merge is logged here and does not reach the source's
        // callback thread.
        try
        {
            var subRunResult = subOperation.EndRead(asyncResult);

            var subOperationResult = new SubOperationResult();
            subOperationResult.SetAsyncResult(asyncResult);
            subOperationResult.SetResults(subRunResult);
            // This flag marks the slot as finished, not synchronous completion. The real
            // synchronous flag is taken from the stored IAsyncResult when the results are merged.
            subOperationResult.SetCompletedSynchronously(true);

            SaveSubOperationResult(subOperation, subOperationResult);
        }
        catch (StatusException exception)
        {
            var logEntry = new LogEntry(
                "BeginRun() ended unsuccessfully with StatusException.",
                new List<string> { "General", "Information Model" },
                null,
                TraceEventType.Error);

            logEntry.ExtendedProperties.Add("Operation", this);
            logEntry.ExtendedProperties.Add("Exception", exception);

            this.logger.Log(logEntry);
            this.SaveFailedSubOperationResult(subOperation, asyncResult);
        }
        catch (Exception exception)
        {
            var logEntry = new LogEntry(
                "Unhandled exception occurred while executing BeginRun() for read operation.",
                new List<string> { "General", "Information Model" },
                null,
                TraceEventType.Error);

            logEntry.ExtendedProperties.Add("Operation", this);
            logEntry.ExtendedProperties.Add("Exception", exception);

            this.logger.Log(logEntry);
            this.SaveFailedSubOperationResult(subOperation, asyncResult);
        }
    }

    private void SaveFailedSubOperationResult(IAsyncReadSource<T> subOperation, IAsyncResult asyncResult)
    {
        lock (this.syncObject)
        {
            if (this.subOperationResults[subOperation].GetCompletedSynchronously())
            {
                return;
            }

            var failedResult = new SubOperationResult();
            failedResult.SetAsyncResult(asyncResult);
            failedResult.SetResults(Enumerable.Empty<T>());
            failedResult.SetCompletedSynchronously(true);
            this.SaveSubOperationResult(subOperation, failedResult);
        }
    }

    /// <summary>
    /// Ends asynchronous operation.
    /// </summary>
    /// <param name="asyncResult">
    /// Completed asynchronous result.
    /// </param>
    /// <returns>
    /// Enumeration of elements.
    /// </returns>
    public IEnumerable<T> EndReadSources(IAsyncResult asyncResult)
    {
        // The stored operation result is ended, not the argument passed in.
        return ((AsyncResult<IEnumerable<T>>)this.asyncResult).EndInvoke();
    }

    private void SaveSubOperationResult(IAsyncReadSource<T> subOperation, SubOperationResult subOperationResult)
    {
        // Callbacks from different sources may run concurrently. The slot update, the all-finished
        // check and completion must happen together under one lock.
        lock (this.syncObject)
        {
            this.subOperationResults[subOperation] = subOperationResult;

            // Completion fires only once, from whichever callback fills the last unfinished slot.
            if (!this.subOperationResults.Values.All(result => result.GetCompletedSynchronously()))
            {
                return;
            }

            var runResult = new List<T>();

            foreach (var subOperationPair in this.subOperationResults)
            {
                // All elements from every source are merged into one flat list.
                runResult.AddRange(subOperationPair.Value.GetResults() ?? Enumerable.Empty<T>());
            }

            // The merged result counts as synchronous only if every source completed
            // synchronously. For example, with three sources where one finished asynchronously,
            // this is false.
            var completedSynchronously = this.subOperationResults.All(a => a.Value.GetAsyncResult().CompletedSynchronously);

            ((AsyncResult<IEnumerable<T>>)this.asyncResult).SetAsCompleted(runResult, null, completedSynchronously);
        }
    }

    private class SubOperationResult
    {
        private IAsyncResult asyncResult;

        private IEnumerable<T> results;

        private bool completedSynchronously;

        public IAsyncResult GetAsyncResult()
        {
            return this.asyncResult;
        }

        public void SetAsyncResult(IAsyncResult value)
        {
            this.asyncResult = value;
        }

        public IEnumerable<T> GetResults()
        {
            return this.results;
        }

        public void SetResults(IEnumerable<T> value)
        {
            this.results = value;
        }

        public bool GetCompletedSynchronously()
        {
            return this.completedSynchronously;
        }

        public void SetCompletedSynchronously(bool value)
        {
            this.completedSynchronously = value;
        }
    }
}

/// <summary>
/// Represents service provider read operation, which will be executed asynchronously.
/// </summary>
public class AttributeReadSubOperation : IAsyncReadSource<AttributeReadResult>
{
    /// <summary>Attribute provider.</summary>
    private readonly IAttributeProvider attributeProvider;

    /// <summary>Logging service.</summary>
    private readonly ILogger logger;

    /// <summary>Representation of read request.</summary>
    private readonly InternalReadSpecifier internalReadSpecifier;

    /// <summary>
    /// Initializes a new instance of the <see cref="AttributeReadSubOperation"/> class.
    /// </summary>
    /// <param name="attributeProvider">
    /// Attribute provider.
    /// </param>
    /// <param name="internalReadSpecifier">
    /// Representation of read request.
    /// </param>
    /// <param name="logger">
    /// Logging service.
    /// </param>
    public AttributeReadSubOperation(IAttributeProvider attributeProvider, InternalReadSpecifier internalReadSpecifier, ILogger logger)
    {
        this.attributeProvider = attributeProvider;
        this.internalReadSpecifier = internalReadSpecifier;
        this.logger = logger;
    }

    /// <summary>
    /// Ends asynchronous operation.
    /// </summary>
    /// <param name="asyncResult">
    /// Completed asynchronous result.
    /// </param>
    /// <returns>
    /// Enumeration of elements.
    /// </returns>
    public IEnumerable<AttributeReadResult> EndRead(IAsyncResult asyncResult)
    {
        var result = new List<AttributeReadResult>();

        try
        {
            // The list is replaced only on success. If EndReadAttributes or ToList throws, result
            // is still the empty list from above, and the catch blocks fill it.
            result = this.attributeProvider.EndReadAttributes(asyncResult).ToList();
        }
        catch (StatusException exception)
        {
            // A failed read still yields one entry per requested attribute, each carrying the
            // exception's own status, so callers see every name reported as failed.
            foreach (var attribute in this.internalReadSpecifier.AttributeNames)
            {
                result.Add(HandleAttributeReadResultError(attribute, exception.Status));
            }

            var logEntry = new LogEntry(
                "Read sub operation EndRun() ended unsuccessfully with StatusException.",
                new List<string> { "General", "Information Model" },
                null,
                TraceEventType.Error);

            logEntry.ExtendedProperties.Add("SubOperation", this);
            logEntry.ExtendedProperties.Add("Exception", exception);

            this.logger.Log(logEntry);
        }
        catch (Exception exception)
        {
            // Exceptions without a status are reported with a Bad status of type
            // CompatibilityError for every requested attribute.
            foreach (var attribute in this.internalReadSpecifier.AttributeNames)
            {
                result.Add(HandleAttributeReadResultError(attribute, new Status(StatusCodes.InformationModelStatus.Bad, StatusType.CompatibilityError, false)));
            }

            var logEntry = new LogEntry(
                "Unhandled exception occurred while executing EndRun() for read sub operation.",
                new List<string> { "General", "Information Model" },
                null,
                TraceEventType.Error);

            logEntry.ExtendedProperties.Add("SubOperation", this);
            logEntry.ExtendedProperties.Add("Exception", exception);

            this.logger.Log(logEntry);
        }

        // When the read fails this method does not throw. The failure reaches the caller only as
        // per-attribute statuses and a log entry.
        return result;
    }

    private AttributeReadResult HandleAttributeReadResultError(string attributeName, Status status)
    {
        // A failed attribute keeps its name but has a null value.
        return new AttributeReadResult() { AttributeName = attributeName, AttributeValue = null, Status = status };
    }

    /// <summary>
    /// Executes <see cref="IAsyncResult"/> logic from service provider, when sub operation calback completes.
    /// </summary>
    /// <param name="context">
    /// Call context.
    /// </param>
    /// <param name="callback">
    /// Asynchronous callback.
    /// </param>
    /// <param name="state">
    /// Custom object.
    /// </param>
    /// <returns>
    /// Asynchronous result.
    /// </returns>
    public IAsyncResult BeginRead(CallContext context, AsyncCallback callback, object state)
    {
        // The caller's callback and state are passed straight to the provider, so the provider's
        // IAsyncResult is the one given to EndRead.
        return this.attributeProvider.BeginReadAttributes(this.internalReadSpecifier, callback, state);
    }
}
