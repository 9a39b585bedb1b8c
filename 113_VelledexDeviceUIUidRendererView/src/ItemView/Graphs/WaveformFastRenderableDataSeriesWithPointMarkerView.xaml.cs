/*
 * Creates a SciChart renderable series with point markers for one waveform. It binds the series to
 * the waveform view model and sets its stroke from the model's numeric LineColor through
 * UintToBrushConverter.
 */
using System.Windows.Media;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.Converters;
using SciChart.Charting.Visuals.RenderableSeries;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs
{
    public partial class WaveformFastRenderableDataSeriesWithPointMarkerView
    {
        #region Constructors and Destructors

        public WaveformFastRenderableDataSeriesWithPointMarkerView(IWaveformViewModel waveformViewModel)
        {
            // Unlike the sibling series views, DataContext is assigned before InitializeComponent,
            // so the view model is already in place while the markup loads.
            DataContext = waveformViewModel;
            this.InitializeComponent();
            // With a null view model, Stroke is left as it is; otherwise it is set once here and
            // does not follow later LineColor changes.
            if (waveformViewModel != null)
            {
                // The converter must return a Color when typeof(Color) is the target, since the
                // result is cast directly to Color.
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
