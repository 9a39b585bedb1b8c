using Velledex.CCS.Configuration.Interfaces.Items.Reference;

/// <summary>
/// An entry a UID generator leaves in the UID context (IReferenceStore) under the UID node: the browse name of a
/// child node the UID refers to and the DD item behind it (none for the resource-file entries). The reference
/// providers of UID nodes browse these entries.
/// </summary>
public abstract class BookmarkEntry : NamedItem
{
    protected BookmarkEntry(string browseName)
        : base(browseName)
    {
    }

    protected BookmarkEntry(string browseName, Reference item)
        : base(browseName)
    {
        Item = item;
    }

    /// <summary>The browse name of the child node (the attribute access key of the item).</summary>
    public string BrowseName
    {
        get { return GetName(); }
    }

    /// <summary>The DD item behind the child node.</summary>
    public Reference Item { get; private set; }
}
