/*
 * Platform a UIP targets; Workstation is the zero default.
 */
namespace Velledex.CCS.UipHosting.Interfaces
{
    public enum UipPlatform
    {
        Workstation = 0,
        Mobile = 1
    }
}
