/*
 * Exposes three read-only integer values named Error, Audit and Verbose.
 */
namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface ILogs
    {
        int Error { get; }

        int Audit { get; }

        int Verbose { get; }
    }
}
