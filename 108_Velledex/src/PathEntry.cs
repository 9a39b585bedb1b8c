/// <summary>
/// An image of a device's resource file, reached from the resource UID node by its label (the path with '/' made '_'),
/// with the image's path.
/// </summary>
public class PathEntry : BookmarkEntry
{
    public PathEntry(string path, string label)
        : base(label)
    {
        Path = path;
    }

    /// <summary>The image's path in the resource file.</summary>
    public string Path { get; private set; }
}
