using Velledex.CCS.Configuration.Interfaces.Items.Reference;

/// <summary>
/// A UID element's DD item (menu, sub-UID, edit display ...) reached from the UID node by its attribute access key.
/// </summary>
public class AccessKeyReference : BookmarkEntry
{
    public AccessKeyReference(string attributeAccessKey, Reference item)
        : base(attributeAccessKey, item)
    {
    }
}
