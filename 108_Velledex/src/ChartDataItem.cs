/// <summary>
/// A chart (or other referencable element) of a device's resource file, reached from the resource UID node by its
/// resource key, with its definition XML.
/// </summary>
public class ChartDataItem : BookmarkEntry
{
    public ChartDataItem(string resourceKey, string definition)
        : base(resourceKey)
    {
        Definition = definition;
    }

    /// <summary>The element's definition XML from the resource file.</summary>
    public string Definition { get; private set; }
}
