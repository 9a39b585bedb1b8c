using System;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Defines a commit workspace to which completion handlers can be registered.
/// </summary>
public interface IWorkspaceCompletionNotifier : ICommitWorkspace, IWritableWorkspace
{
    /// <summary>
    /// Registers a handler that is called on completion.
    /// </summary>
    /// <param name="handler">The handler to register.</param>
    void RegisterCompletedHandler(Action handler);

    /// <summary>
    /// Unregisters a handler previously registered.
    /// </summary>
    /// <param name="handler">The handler to unregister.</param>
    void UnregisterCompletedHandler(Action handler);
}
