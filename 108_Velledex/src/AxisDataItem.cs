/// <summary>
/// A vertical axis of a resource-file chart, reached from the resource UID node by its axis id, with its definition XML.
/// </summary>
public class AxisDataItem : BookmarkEntry
{
    public AxisDataItem(string definition, string axisId)
        : base(axisId)
    {
        Definition = definition;
    }

    /// <summary>The axis's definition XML from the resource file.</summary>
    public string Definition { get; private set; }
}
