/*
 * Contract for a component that is initialized with an HSI configuration and sends HART messages
 * described by an AvengerHartHostSpecifier. It reports outcomes only through its events: the sent
 * flag, received activity, timeouts, burst messages and shutdown completion.
 */
using System;
using Velledex.CCS.Communication.Hsi.Interfaces;

namespace Velledex.Communication.HartInterfaces.AvengerXP
{
    public interface IAvengerHartComm
    {
        void Send(AvengerHartHostSpecifier hostspec);
        void Initialize(IHsiConfiguration configuration);
        void UpdateHsiConfig(IHsiConfiguration hsiConfiguration);
        /// <summary>
        /// ShutdownCompleted is declared alongside this method as the event that signals shutdown
        /// has finished.
        /// </summary>
        void Shutdown();

        event Action<bool> HartMessageSent;
        event Action<HartActivity> HartMessageReceived;
        event Action HartMessageTimeout;
        event Action<HartBurstMessage> HartBurstMessageReceived;
        event Action ShutdownCompleted;
    }
}
