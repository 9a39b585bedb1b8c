using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

/// <summary>
/// An axis (or other attribute item) a UID refers to, reached from the UID node by its attribute access key, with
/// the workspace it is read in.
/// </summary>
public class AttributeAccessEntry : BookmarkEntry
{
    public AttributeAccessEntry(Reference item, WorkspaceHandle workspaceHandle, string attributeAccessKey)
        : base(attributeAccessKey, item)
    {
        WorkspaceHandle = workspaceHandle;
    }

    /// <summary>The workspace the item is read in.</summary>
    public WorkspaceHandle WorkspaceHandle { get; private set; }
}
