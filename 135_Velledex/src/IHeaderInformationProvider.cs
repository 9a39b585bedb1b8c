using Velledex.CCS.Configuration.Interfaces.Results;

/// <summary>
/// Exposes a mechanism for retrieving header information.
/// </summary>
public interface IHeaderInformationProvider
{
    /// <summary>
    /// Gets the header information.
    /// </summary>
    GetHeaderInformationResult GetHeaderInformation();
}
