using System.Threading.Tasks;

using Velledex.CCS.Common.Status;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface for waveform source's actions that is used to invoke action when a waveform action request comes in.
    /// </summary>
    public interface ISourceActionsHandler
    {
        /// <summary>
        /// Invokes waveform's init action.
        /// </summary>
        /// <param name="chartLabel">chart's label</param>
        /// <returns></returns>
        Task<Status> InvokeInitActionsAsync(string chartLabel);

        /// <summary>
        /// Invokes waveform's refresh action.
        /// </summary>
        /// <param name="chartLabel">chart's label</param>
        /// <returns></returns>
        Task<Status> InvokeRefreshActionsAsync(string chartLabel);

        /// <summary>
        /// Invokes waveform's exit action.
        /// </summary>
        /// <param name="chartLabel">chart's label/name</param>
        /// <returns></returns>
        Task<Status> InvokeExitActionsAsync(string chartLabel);
    }
}
