using System.Collections.Generic;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
    /// <summary>
    ///     Handles retrieving common X and Y axis across all waveforms being plotted
    /// </summary>
    public class GraphAxisResolver : IGraphAxisResolver
    {
        private readonly ILogger _logger;

        public GraphAxisResolver(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        ///     Retrieves the X axis from the WaveformList viewmodel, returning null for an empty range (i.e. min equals max)
        /// </summary>
        public IAxisViewModel GetXAxisFromWaveformList(WaveformListViewModel waveformList,
            IAxisViewModel horizontalAxisViewModel)
        {
            if (horizontalAxisViewModel != null)
            {
                // The Id is assigned even when the axis is later dropped as empty.
                horizontalAxisViewModel.Id = "XPrimary";

                // If either bound is missing, the range cannot be judged empty, so the axis is
                // kept.
                if (horizontalAxisViewModel.ViewMin.Data == null || horizontalAxisViewModel.ViewMax.Data == null)
                {
                    return horizontalAxisViewModel;
                }

                // Equal bounds mean an empty range. Callers must handle a null result.
                if (horizontalAxisViewModel.ViewMin.Data.Equals(horizontalAxisViewModel.ViewMax.Data))
                {
                    return null;
                }

                return horizontalAxisViewModel;
            }

            // Return default XAxis as no axis ranges were specified from over-the-wire.
            return new DefaultGraphAxisViewModel("XPrimary");
        }

        /// <summary>
        ///     Iterate across all waveforms to define unique list of Y axis to be drawn on the graph.
        /// </summary>
        public ICollection<IAxisViewModel> GetYAxes(WaveformListViewModel waveformList)
        {
            var yAxis = new ItemCollection<IAxisViewModel>();
            IAxisViewModel firstAxis = null;

            var useFirstAxis = false;
            foreach (IWaveformViewModel waveform in waveformList)
            {
                if (waveform.VerticalAxis != null)
                {
                    // A trace whose axis has equal min and max is skipped entirely. It gets no Id
                    // and does not trigger the default axis.
                    if (waveform.VerticalAxis.ViewMin.Data != null && waveform.VerticalAxis.ViewMax.Data != null &&
                        waveform.VerticalAxis.ViewMin.Data.Equals(waveform.VerticalAxis.ViewMax.Data))
                    {
                        continue;
                    }

                    // When an equal axis is already listed, the trace takes that entry's Id, so
                    // every trace sharing an axis points at one identifier.
                    if (yAxis.Contains(waveform.VerticalAxis))
                    {
                        var index = yAxis.IndexOf(waveform.VerticalAxis);
                        waveform.VerticalAxis.Id = yAxis[index].Id;
                    }
                    else
                    {
                        // The Id comes from the first trace that uses this axis. Later traces with
                        // an equal axis reuse it.
                        waveform.VerticalAxis.Id = "YPrimary_" + waveform.Name;
                        yAxis.Add(waveform.VerticalAxis);
                    }
                }
                else
                {
                    useFirstAxis = true;
                }
            }

            // The default axis is added at most once and always after the trace axes. An empty
            // waveform list returns an empty collection.
            if (useFirstAxis)
            {
                firstAxis = new DefaultGraphAxisViewModel("YPrimary");
                yAxis.Add(firstAxis);
            }

            return yAxis;
        }
    }
}
