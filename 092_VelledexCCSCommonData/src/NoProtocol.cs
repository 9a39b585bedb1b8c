/*
 * Implements INoProtocol while declaring no members of its own.
 */
namespace Velledex.CCS.Common.Data
{
    public class NoProtocol : INoProtocol
    {
    }
}
