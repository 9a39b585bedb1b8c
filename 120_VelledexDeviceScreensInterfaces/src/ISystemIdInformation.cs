/*
 * Internal lookup from a SystemId to its information, visible only within this assembly.
 */
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceScreens.Interfaces
{
    internal interface ISystemIdInformation
    {
        ISystemIdInformation GetSystemIdInformation(SystemId id);
    }
}
