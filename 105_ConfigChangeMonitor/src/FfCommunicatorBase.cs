using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Base of the FF communication handler: the workspace director whose call contexts and values the
/// requests use, the EDD service the blocks, parameter offsets and attributes are looked up in, the
/// logger, and whether the handler runs in the Dbmount state.
/// </summary>
public abstract class FfCommunicatorBase
{
    protected readonly ILogger _ccsLogger;

    protected FfCommunicatorBase(IWorkspaceDirector workspaceDirector, IEddService eddService, ILogger logger)
    {
        WorkspaceDirector = workspaceDirector;
        EddBlock = eddService;
        _ccsLogger = logger;
    }

    /// <summary>
    /// Gets the workspace director.
    /// </summary>
    protected IWorkspaceDirector WorkspaceDirector { get; private set; }

    /// <summary>
    /// Gets the EDD service.
    /// </summary>
    protected IEddService EddBlock { get; private set; }

    /// <summary>
    /// Gets whether the handler runs in the Dbmount state.
    /// </summary>
    protected bool InDbmount { get; private set; }

    protected void SetInDbmount(bool inDbmount)
    {
        InDbmount = inDbmount;
    }

    /// <summary>
    /// Logs the request about to be built: its operation, the reference and the call handle.
    /// </summary>
    protected void LogInformation(ReferenceIdentifier referenceIdentifier, CallHandleContext context, RequestOperation operation)
    {
        _ccsLogger.Log(new LogEntry(string.Format("FF {0} request for [{1}], call handle [{2}]", operation, referenceIdentifier.ToFullString(), context.CallHandle),
            new List<string> { "General", "Configuration" }, TraceEventType.Information));
    }
}
