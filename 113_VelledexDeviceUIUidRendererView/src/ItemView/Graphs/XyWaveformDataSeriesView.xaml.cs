/*
 * Creates a SciChart series for an XY waveform; the constructor loads the markup and binds the
 * series to the XY waveform view model.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using SciChart.Charting.Visuals.RenderableSeries;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs
{
    public partial class XyWaveformDataSeriesView
    {
        #region Constructors and Destructors

        public XyWaveformDataSeriesView(IXyWaveformViewModel xyWaveformViewModel)
        {
            this.InitializeComponent();
            // Unlike the other waveform series views, this one sets no stroke from the view model
            // in code.
            this.DataContext = xyWaveformViewModel;
        }
        #endregion
    }
}
