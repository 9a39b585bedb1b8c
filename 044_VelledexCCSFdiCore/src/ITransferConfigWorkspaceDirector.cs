namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// The workspace director of a configuration transfer: it holds the transfer's workspaces (the
    /// upload or download workspace) and routes values between them as any director does.
    /// </summary>
    public interface ITransferConfigWorkspaceDirector : IWorkspaceDirector
    {
    }
}
