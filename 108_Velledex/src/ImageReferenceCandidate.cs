using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// An image a UID shows, reached from the UID node by its browse name, with the menu style of the menu it is in.
/// ImageReferenceProvider turns it into an ImageNode.
/// </summary>
public class ImageReferenceCandidate : BookmarkEntry
{
    public ImageReferenceCandidate(string browseName, Reference item, ImsMenuStyle parentMenuStyle)
        : base(browseName, item)
    {
        ParentMenuStyle = parentMenuStyle;
    }

    /// <summary>The style of the menu the image is in.</summary>
    public ImsMenuStyle ParentMenuStyle { get; private set; }
}
