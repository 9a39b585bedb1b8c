/*
 * Declares an empty internal class whose constructor does nothing.
 */
namespace Velledex.CdbServices.FfLib.Implementation
{
    class ErrorHandling
    {
        public ErrorHandling()
        {
        }
    }
}
