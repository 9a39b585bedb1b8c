/*
 * Protocol contract that adds a read-only Revision number to IProtocol.
 */
namespace Velledex.CCS.Common.Data
{
    public interface IHartProtocol : IProtocol
    {
        uint Revision { get; }
    }
}
