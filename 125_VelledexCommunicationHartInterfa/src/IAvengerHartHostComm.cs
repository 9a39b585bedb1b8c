/*
 * Extends the host communication contract with access to the Avenger HART communicator and a call
 * that passes it a new HSI configuration.
 */
using Velledex.CCS.Communication.Hsi.Interfaces;

namespace Velledex.Communication.HartInterfaces.AvengerXP
{
    public interface IAvengerHartHostComm : IHostComm
    {
        IAvengerHartComm AvengerHartComm { get; }
        void UpdateHsiConfig(IHsiConfiguration hsiConfiguration);
    }
}
