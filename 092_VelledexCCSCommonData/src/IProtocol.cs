namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// Marker for the protocol a device speaks (IHartProtocol, INoProtocol, ...); callers test the concrete kind with "is".
    /// </summary>
    public interface IProtocol
    {
    }
}
