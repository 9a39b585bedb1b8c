using System;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Common.Interfaces
{
    /// <summary>
    /// Hands out the HSI channel (IHsiComm) that serves a request's device, creating it on first use.
    /// </summary>
    public interface IHsiInstanceFactory
    {
        /// <summary>
        /// Raised with the host name when a host's connection comes up or goes down.
        /// </summary>
        event Action<string, bool> HostConnectionEvent;

        IHsiComm CreateHsiComm(SpecifierBase sendSpec);

        IHsiComm CreateHsiComm(IdentifyDeviceSpecifier identifierSpec);
    }
}
