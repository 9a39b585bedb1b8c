/*
 * Creates a SciChart line series for one waveform. It binds the series to the waveform view model
 * and converts the model's numeric LineColor into the series stroke with UintToBrushConverter.
 */
using System.Windows.Media;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.Converters;
using SciChart.Charting.Visuals.RenderableSeries;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs
{
    public partial class WaveformTransparentLineTypeRenderableDataSeries
    {
        #region Constructors and Destructors

        public WaveformTransparentLineTypeRenderableDataSeries(IWaveformViewModel waveform)
        {
            InitializeComponent();
            DataContext = waveform;
            // If the waveform is null, DataContext becomes null and the stroke is left untouched
            // instead of failing on LineColor.
            if (waveform != null)
            {
                // The converter is asked for a Color and its result is unboxed directly, so any
                // other return type would fail here; the stroke is fixed once and does not track
                // later colour changes.
                var stroke =
                    (Color)new UintToBrushConverter().Convert(
                        waveform.LineColor,
                        typeof(Color),
                        null,
                        null);
                this.Stroke = stroke;
            }
        }

        #endregion
    }
}
