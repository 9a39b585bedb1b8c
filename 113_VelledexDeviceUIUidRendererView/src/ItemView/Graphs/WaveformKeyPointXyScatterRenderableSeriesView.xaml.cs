/*
 * Creates a SciChart scatter series for a waveform's key points; the constructor loads the markup
 * and then binds the series to the given view model.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using SciChart.Charting.Visuals.RenderableSeries;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs
{
    public partial class WaveformKeyPointXyScatterRenderableSeriesView
    {
        #region Constructors and Destructors

        public WaveformKeyPointXyScatterRenderableSeriesView(IWaveformViewModel dataContext)
        {
            this.InitializeComponent();
            // There is no null check, so a null argument just leaves the series without a data
            // context.
            this.DataContext = dataContext;
        }

        #endregion
    }
}
