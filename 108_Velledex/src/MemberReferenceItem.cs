using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

/// <summary>
/// A parameter (variable or bit) a UID shows, reached from the UID node by its attribute access key, with the
/// workspace it is read in.
/// </summary>
public class MemberReferenceItem : BookmarkEntry
{
    public MemberReferenceItem(string attributeAccessKey, Reference item, WorkspaceHandle workspaceHandle)
        : base(attributeAccessKey, item)
    {
        WorkspaceHandle = workspaceHandle;
    }

    /// <summary>The workspace the parameter is read in.</summary>
    public WorkspaceHandle WorkspaceHandle { get; private set; }

    /// <summary>Whether the parameter may be read (shown).</summary>
    public bool Viewable { get; private set; }

    /// <summary>Whether the parameter may be written.</summary>
    public bool Editable { get; private set; }

    /// <summary>Whether the parameter's members are expanded as well.</summary>
    public bool ExpandedRecursively { get; private set; }

    /// <summary>Whether the parameter belongs to another block than the UID node (a resource-file chart's source).</summary>
    public bool IsForeign { get; private set; }

    public void SetViewable(bool viewable)
    {
        Viewable = viewable;
    }

    public void SetEditable(bool editable)
    {
        Editable = editable;
    }

    public void SetExpandedRecursively(bool expandedRecursively)
    {
        ExpandedRecursively = expandedRecursively;
    }

    public void SetIsForeign(bool isForeign)
    {
        IsForeign = isForeign;
    }
}
