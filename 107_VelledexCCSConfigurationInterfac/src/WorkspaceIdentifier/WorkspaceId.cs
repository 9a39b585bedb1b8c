/*
 * Workspace kinds are numbered by position, Device 0 through TransferConfigWorkspace 6, so
 * reordering members changes their values.
 */
namespace Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier
{
    public enum  WorkspaceId
    {
        Device,

        Edit,

        Method,

        Download,

        Upload,
        
        Unused,

        TransferConfigWorkspace,
    }
}
