/*
 * Stateless implementation of IConventionalProtocol; its parameterless constructor does nothing.
 */
namespace Velledex.CCS.Conventional.Core.Data
{
    public class ConventionalProtocol : IConventionalProtocol
    {
        public ConventionalProtocol()
        {

        }

    }
}
