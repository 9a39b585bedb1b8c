using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Defines the service provided by a concrete configuration tool/server workspace
/// </summary>
public interface ICommitWorkspace : IWritableWorkspace, IDataNotification
{
    /// <summary>
    /// Commits the changes made in the workspace.
    /// </summary>
    /// <param name="isMenu">Flag passed on to the commit.</param>
    /// <param name="context">Call Handle Context</param>
    /// <returns>Result of the commit action</returns>
    CommitChangesResult CommitChanges(bool isMenu, CallHandleContext context);

    /// <summary>
    /// Discards the changes made in the workspace.
    /// </summary>
    /// <param name="context">Call Handle Context</param>
    void DiscardChanges(CallHandleContext context);

    /// <summary>
    /// Returns values for each changed parameter. 
    /// </summary>
    /// <param name="context">Call context</param>
    /// <returns>Result of GetModifiedVarListocation.</returns>
    GetModifiedVarListResult GetModifiedVariables(CallHandleContext context);

    /// <summary>
    /// Modifies the device with a value for a single variable identified by the input variable reference.
    /// </summary>
    /// <param name="variableReferenceIdentifier">Variable to be modified</param>
    /// <param name="context">Call context</param>
    /// <param name="value">Value of the variable</param>
    void SetValue(IdedValueItemReferenceIdentifier variableReferenceIdentifier, CallHandleContext context, object value);
}
