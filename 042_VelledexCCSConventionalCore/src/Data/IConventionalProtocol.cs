using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Conventional.Core.Data
{
    /// <summary>
    /// Marker for the protocol of a conventional device.
    /// </summary>
    public interface IConventionalProtocol : IProtocol
    {
    }
}
