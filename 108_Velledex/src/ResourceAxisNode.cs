/// <summary>
/// A node that shows an axis of a resource-file graph.
/// </summary>
public interface ResourceAxisNode : ConfigurationNode3
{
    /// <summary>
    /// The resource file's XML of the axis.
    /// </summary>
    string AxisXml { get; }
}
