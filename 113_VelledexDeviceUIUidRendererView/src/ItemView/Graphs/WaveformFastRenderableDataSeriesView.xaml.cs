/*
 * Creates a SciChart renderable series for one waveform. The series is bound to the waveform view
 * model, and its stroke colour is taken from the model's numeric LineColor through
 * UintToBrushConverter.
 */
using System.Windows.Media;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.Converters;
using SciChart.Charting.Visuals.RenderableSeries;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs
{
    public partial class WaveformFastRenderableDataSeriesView
    {
        #region Constructors and Destructors

        public WaveformFastRenderableDataSeriesView(IWaveformViewModel waveformViewModel)
        {
            this.InitializeComponent();

            this.DataContext = waveformViewModel;
            // A null view model is allowed: the series then has no data context and keeps the
            // stroke it already has.
            if (waveformViewModel != null)
            {
                // This relies on the converter returning a Color for the typeof(Color) target,
                // because the result is unboxed straight to Color; the stroke is fixed at
                // construction time.
                var stroke =
                    (Color)new UintToBrushConverter().Convert(
                        waveformViewModel.LineColor,
                        typeof(Color),
                        null,
                        null);
                this.Stroke = stroke;
            }
        }

        #endregion
    }
}
