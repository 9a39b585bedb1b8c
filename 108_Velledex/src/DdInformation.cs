using Velledex.CCS.Common.Data;

/// <summary>
/// The value of a DD template node's DdInformation attribute: the device description's header
/// information and the short path of its package.
/// </summary>
public class DdInformation
{
    /// <summary>
    /// Holds the header information read from the configuration and the package's short DD path.
    /// </summary>
    public DdInformation(DdHeaderInformation headerInformation, string shortDdPath)
    {
        HeaderInformation = headerInformation;
        ShortDdPath = shortDdPath;
    }

    /// <summary>
    /// The device description's header information.
    /// </summary>
    public DdHeaderInformation HeaderInformation { get; }

    /// <summary>
    /// The short path of the device description in its package.
    /// </summary>
    public string ShortDdPath { get; }
}
