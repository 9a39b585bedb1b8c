using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using LogEntry = Velledex.CCS.Common.Logging.Interfaces.LogEntry;

namespace Velledex.CCS.Configuration.Common
{
  /// <summary>
  /// Provides a mechanism for managing the contexts that are provided in calls (<see cref="CallContext"/>).
  /// </summary>
  public class CallContextManager : ICallContextManager
  {
    /// <summary>
    /// Handles start at 1 because the counter starts at 0 and is incremented before use. It is read
    /// and written only while m_callContextMap is locked.
    /// </summary>
    private readonly ILogger m_logger;
    /// <summary>
    /// Guarded by its own instance lock. A handle stays here until DestroyCallContext removes it.
    /// </summary>
    private readonly IDictionary<uint, ICallContext> m_callContextMap;
    private uint m_currentCallHandle;

    /// <summary>
    /// Map of caller context handle to dictionary of dynamic variable -> full reference string
    /// </summary>
    private readonly Dictionary<uint, Dictionary<IdedValueItemReferenceIdentifier, string>> m_dynamicVariableCacheDictionary;

    /// <summary>
    /// Initializes a new instance of the <see cref="CallContextManager"/> class.
    /// </summary>
    /// <param name="logger">
    /// The logger to which this object will log information.
    /// </param>
    public CallContextManager(ILogger logger)
    {
      this.m_logger = logger;
      this.m_callContextMap = new Dictionary<uint, ICallContext>();
      this.m_dynamicVariableCacheDictionary = new Dictionary<uint,Dictionary<IdedValueItemReferenceIdentifier,string>>();
    }
    
    #region ICallContextManager Members

    /// <summary>
    /// Creates a new call context.
    /// </summary>
    /// <param name="workspace">The workspace.</param>
    /// <param name="context">
    /// The call context.
    /// </param>
    /// <param name="usage">
    /// A string providing a description of how the context will be used.
    /// </param>
    /// <returns>
    /// The unique call context handle for the new context.
    /// </returns>
    public CallHandleContext CreateCallContext(IWorkspace workspace, CallContext context, string usage)
    {
      CallHandleContext callHandleContext;
      lock (this.m_callContextMap)
      {
        // The handle is a uint, so after reaching uint.MaxValue it wraps to 0 and handles are
        // issued again. Add on the next line throws if the reused handle is still in the map.
        ++this.m_currentCallHandle;

        // Make sure the reserved call handle is skipped
        if (this.m_currentCallHandle == ConfigConstants.ReservedCallHandle)
        {
          // Jumping one past the reserved value keeps that handle from ever being issued, even
          // after the counter wraps around.
          this.m_currentCallHandle = ConfigConstants.ReservedCallHandle + 1;
        }

        callHandleContext = new CallHandleContext(this.m_currentCallHandle, context);
        // The map stores a CallContext2 that wraps both the workspace and the returned handle
        // context. GetCallContext hands back that wrapper, not the CallContext passed in.
        this.m_callContextMap.Add(this.m_currentCallHandle, new CallContext2(workspace, callHandleContext));

        // Logging happens inside the lock so that create entries appear in the same order in which
        // handles were assigned.
        LogEntry logEntry = new LogEntry(string.Format("CallContextManager.CreateCallContext[{0}, {1}]", this.m_currentCallHandle, usage), new List<string> { "CallContext" }, new Dictionary<string, object>(), TraceEventType.Information);
        this.m_logger.Log(logEntry);
      }

      return callHandleContext;
    }

    /// <summary>
    /// Gets the <see cref="ICallContext"/> associated with the given call handle.
    /// </summary>
    /// <param name="callHandle">The call handle to retrieve the call context.</param>
    /// <returns>The <see cref="ICallContext"/> for the given handle.</returns>
    public ICallContext GetCallContext(uint callHandle)
    {
      ICallContext callContext;
      lock (this.m_callContextMap)
      {
        // The indexer throws KeyNotFoundException for a handle that was never created or was
        // already destroyed. There is no null return.
        callContext = this.m_callContextMap[callHandle];
      }

      return callContext;
    }

    /// <summary>
    /// Adds a dynamic variable to the cache
    /// </summary>
    /// <param name="idedValueItemReferenceIdentifier">
    /// Dynamic variable reference
    /// </param>
    /// <param name="callHandleContext">
    /// Associated call handle
    /// </param>
    /// <returns>
    /// True if the variable is added to the cache
    /// False if the variable existed already in the cache.
    /// </returns>
    public bool AddDynamicVariable(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext callHandleContext)
    {
      lock (this.m_dynamicVariableCacheDictionary)
      {
        bool added = false;
        Dictionary<IdedValueItemReferenceIdentifier, string> cacheDictionary;
        // The per-handle cache is independent of m_callContextMap. A variable can be cached under
        // a handle that has no live context, and that entry stays until DestroyCallContext is
        // called for that handle.
        if (this.m_dynamicVariableCacheDictionary.ContainsKey(callHandleContext.CallHandle))
        {
          cacheDictionary = this.m_dynamicVariableCacheDictionary[callHandleContext.CallHandle];
        }
        else
        {
          cacheDictionary = new Dictionary<IdedValueItemReferenceIdentifier, string>();
          this.m_dynamicVariableCacheDictionary.Add(callHandleContext.CallHandle, cacheDictionary);
        }

        // Duplicates are detected with the identifier's equality. The full string is computed only
        // once, on the first add, and a repeat call returns false without changing it.
        if (!cacheDictionary.ContainsKey(idedValueItemReferenceIdentifier))
        {
          cacheDictionary.Add(idedValueItemReferenceIdentifier, idedValueItemReferenceIdentifier.ToFullString());
          added = true;
        }

        return added;
      }
    }

    /// <summary>
    /// Destroys the call context associated with the given handle.
    /// </summary>
    /// <param name="callHandle">
    /// The call handle for the context to be destroyed.
    /// </param>
    /// <param name="usage">
    /// A string explaining why the call context is being destroyed.
    /// </param>
    public void DestroyCallContext(uint callHandle, string usage)
    {
      lock (this.m_callContextMap)
      {
        LogEntry logEntry = new LogEntry(string.Format("CallContextManager.DestroyCallContext[{0}, {1}]", callHandle, usage), new List<string> { "CallContext" }, new Dictionary<string, object>(), TraceEventType.Information);
        this.m_logger.Log(logEntry);
        // Remove does nothing for an unknown handle, so destroying twice only logs a second time.
        this.m_callContextMap.Remove(callHandle);
      }

      // The two locks are taken one after the other, never nested, so this method cannot deadlock
      // against CreateCallContext or AddDynamicVariable.
      lock (this.m_dynamicVariableCacheDictionary)
      {
        if (this.m_dynamicVariableCacheDictionary.ContainsKey(callHandle))
        {
          this.m_dynamicVariableCacheDictionary.Remove(callHandle);
        }
      }
    }

    #endregion

    /// <summary>
    /// The call opened by GetReadContext, closed by EndCall.
    /// </summary>
    private CallHandleContext m_readContext;

    /// <summary>
    /// Opens this manager's read call in the workspace under the given call context.
    /// </summary>
    public CallHandleContext GetReadContext(IWorkspace workspace, bool isInteractive, CallContext context)
    {
      this.m_readContext = this.CreateCallContext(workspace, context, isInteractive ? "interactive read" : "read");
      return this.m_readContext;
    }

    /// <summary>
    /// Cancels the read call opened by GetReadContext.
    /// </summary>
    public CancellationTokenSource CallCancellationTokenSource { get; } = new CancellationTokenSource();

    /// <summary>
    /// Closes the read call opened by GetReadContext; without one open it does nothing.
    /// </summary>
    public void EndCall()
    {
      var readContext = Interlocked.Exchange(ref this.m_readContext, null);
      if (readContext != null)
      {
        this.DestroyCallContext(readContext.CallHandle, "read completed");
      }
    }
  }
}
