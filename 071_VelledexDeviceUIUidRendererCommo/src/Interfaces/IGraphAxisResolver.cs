using Velledex.DeviceUI.UidRenderer.Common.ViewModels;

using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface that helps resolve axes from waveforms and declared axes.
    /// </summary>
    public interface IGraphAxisResolver
    {
        /// <summary>
        /// Resolves the data source from which to fetch x axis data.
        /// Used when no x axis is explicitly declared in the graph.
        /// Will default to the primary x axis declared in the first waveform.
        /// </summary>
        /// <param name="waveformList">Waveform list view model.</param>
        /// <param name="horizontalAxisViewModel">The explicit declared x axis view model.</param>
        /// <returns>Implicit declared x axis that should be used.</returns>
        IAxisViewModel GetXAxisFromWaveformList(
            WaveformListViewModel waveformList,
            IAxisViewModel horizontalAxisViewModel);

        /// <summary>
        /// Resolves the collection of Y axes either from camparing with the explicitly declared axis list in the graph or inferring
        /// them from waveform declares y axes.
        /// </summary>
        /// <param name="waveformList">Waveform list view model</param>
        /// <returns>Collection of y axes that should be used.</returns>
        ICollection<IAxisViewModel> GetYAxes(WaveformListViewModel waveformList);
    }
}
