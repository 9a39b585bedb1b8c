/*
 * Marks where a UIP launch came from; External is the zero default.
 */
namespace Velledex.CCS.UipHosting.Interfaces
{
    public enum LaunchSource
    {
        External = 0,
        Uip
    }
}
