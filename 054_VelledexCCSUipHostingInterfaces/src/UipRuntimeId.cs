/*
 * Runtime a UIP needs; dotNetFrameworkCLR4 is the zero default.
 */
namespace Velledex.CCS.UipHosting.Interfaces
{
    public enum UipRuntimeId
    {
        dotNetFrameworkCLR4 = 0,
        FdiHTML1 = 1
    }
}
