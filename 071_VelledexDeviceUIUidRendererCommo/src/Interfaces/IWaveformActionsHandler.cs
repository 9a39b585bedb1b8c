using System;
using System.Threading.Tasks;
using Velledex.CCS.Common.Status;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Component which holds IWaveformViewModel and control waveform actions invocation
    /// </summary>
    public interface IWaveformActionsHandler : IWaveformViewModel, IDisposable
    {
        /// <summary>
        /// Invokes the init action(s) within the IWaveformViewModel
        /// </summary>
        Task<Status> InvokeInitActionsAsync(String graphLabel);

        /// <summary>
        /// Invokes the refresh action(s) within the IWaveformViewModel
        /// </summary>
        Task<Status> InvokeRefreshActionsAsync(String graphLabel);

        /// <summary>
        /// Invokes the exit action(s) within the IWaveformViewModel
        /// </summary>
        Task<Status> InvokeExitActionsAsync(String graphLabel);
    }
}
