using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

/// <summary>
/// A graph a UID shows, reached from the UID node by its browse name, with the workspace it is read in.
/// </summary>
public class GraphReferenceCandidate : BookmarkEntry
{
    public GraphReferenceCandidate(string browseName, Reference item, WorkspaceHandle workspaceHandle)
        : base(browseName, item)
    {
        WorkspaceHandle = workspaceHandle;
    }

    /// <summary>The workspace the graph is read in.</summary>
    public WorkspaceHandle WorkspaceHandle { get; private set; }
}
