/*
 * Contract for a polling service that starts a scan from a specifier and can halt it. It reports
 * each address reached, each new device found and the final result through events.
 */
using System;

namespace Velledex.Communication.HartInterfaces.AvengerXP
{
    public interface IHartPollingService
    {
        bool InitiatePolling(HartPollingSpecifier pollingSpec);
        void HaltPolling();
        bool IsPollingInProgress();

        event
            EventHandler<HartPollingResult> PollingCompleted;

        event EventHandler<HartPollingInfo> CurrentPollingInfo;
        event EventHandler<HartPollingResult> NewDeviceFound;
    }
}
