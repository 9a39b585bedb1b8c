using Velledex.CCS.Common.Data;

/// <summary>
/// A node that shows an image of a device's resource file.
/// </summary>
public interface ResourceImageNode
{
    /// <summary>
    /// The image's path within the device's resource files.
    /// </summary>
    string ResourceImagePath { get; }

    /// <summary>
    /// The device whose resource files hold the image.
    /// </summary>
    SystemId SystemId { get; }
}
