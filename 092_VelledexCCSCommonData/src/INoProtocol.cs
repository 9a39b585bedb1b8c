namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// Marker for the absence of a protocol (see NoProtocol).
    /// </summary>
    public interface INoProtocol : IProtocol
    {
    }
}
