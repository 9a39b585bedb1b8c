using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Base of a protocol's command service: the workspace director whose call contexts and values the
/// requests use, the EDD service the command definitions are looked up in, and the logger.
/// </summary>
public abstract class CommandServiceBase
{
    protected CommandServiceBase(IWorkspaceDirector workspaceDirector, IEddService eddService, ILogger logger)
    {
        WorkspaceDirector = workspaceDirector;
        RequestSearch = eddService;
        Logger = logger;
    }

    /// <summary>
    /// Gets the workspace director.
    /// </summary>
    protected IWorkspaceDirector WorkspaceDirector { get; private set; }

    /// <summary>
    /// Gets the EDD service that command lists, transactions, response codes and items are looked up in.
    /// </summary>
    protected IEddService RequestSearch { get; private set; }

    /// <summary>
    /// Gets the logger.
    /// </summary>
    protected ILogger Logger { get; private set; }

    /// <summary>
    /// Tells whether the service takes requests; it does from its construction on.
    /// </summary>
    protected bool KeepAlive()
    {
        return true;
    }
}
