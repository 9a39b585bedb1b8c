/*
 * Looks up the IUipInformation for a UIP Guid on a given device.
 */
namespace Velledex.CCS.UipHosting.Interfaces
{
    using System;
    using Velledex.CCS.Common.Data;

    public interface IUipInformationProvider
    {
        IUipInformation GetUipInformation(SystemId deviceId, Guid uipId);
    }
}
