using Velledex.CCS.Common.Data;

/// <summary>
/// Provides the request builder for a device.
/// </summary>
public interface IProtocolProvider
{
    /// <summary>
    /// Returns the request builder used for the given device.
    /// </summary>
    IRequestBuilder GetRequestBuilder(SystemId systemId);
}
