using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Base of the GPE request handler: the workspace director whose call contexts and values the
/// requests use, the EDD service the commands are looked up in, and the logger.
/// </summary>
public abstract class GpeProtocolBase
{
    protected GpeProtocolBase(IWorkspaceDirector workspace, IEddService eddService, ILogger logger)
    {
        Workspace = workspace;
        EddService = eddService;
        Logger = logger;
    }

    /// <summary>
    /// Gets the workspace director.
    /// </summary>
    protected IWorkspaceDirector Workspace { get; private set; }

    /// <summary>
    /// Gets the EDD service.
    /// </summary>
    protected IEddService EddService { get; private set; }

    protected ILogger Logger { get; private set; }

    /// <summary>
    /// Gets or sets whether the handler's requests solicit data from the device on their own.
    /// </summary>
    protected bool IsDataSolicitationRequest { get; set; }

    /// <summary>
    /// Tells whether the handler takes requests; it does from its construction on.
    /// </summary>
    protected bool IsEnabled
    {
        get { return true; }
    }

    /// <summary>
    /// Refuses a request whose call handle has no call context in the workspace director.
    /// </summary>
    protected void VerifyCallHandleContext(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext callHandleContext, RequestOperation operation)
    {
        if (callHandleContext == null)
        {
            throw new ArgumentNullException(nameof(callHandleContext));
        }

        if (Workspace.CallContextManager.GetCallContext(callHandleContext.CallHandle) == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument),
                string.Format("No call context for call handle [{0}] of the {1} request for [{2}]", callHandleContext.CallHandle, operation, referenceIdentifier.ToFullString()));
        }
    }
}
