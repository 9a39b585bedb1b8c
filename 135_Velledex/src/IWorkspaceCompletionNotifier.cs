using System;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Defines a commit workspace to which completion handlers can be registered.
/// </summary>
public interface IWorkspaceCompletionNotifier : ICommitWorkspace, IWritableWorkspace
{
    /// <summary>
    /// Raised on completion; handlers are added and removed as on any event.
    /// </summary>
    event Action ValueChanged;
}
