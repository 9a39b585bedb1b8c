/// <summary>
/// Something that has a name.
/// </summary>
public interface INamed
{
    /// <summary>
    /// Name of this object.
    /// </summary>
    string Name { get; }
}
