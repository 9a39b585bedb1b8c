/*
 * Builds a SciChart line annotation for one waveform, binding it to the waveform view model and
 * adding a label that carries the waveform's legend text.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using SciChart.Charting.Visuals.Annotations;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs
{
    public partial class VerticalWaveformLineAnnotationView
    {
        #region Constructors and Destructors

        public VerticalWaveformLineAnnotationView(IWaveformViewModel waveformViewModel)
        {
            this.InitializeComponent();
            DataContext = waveformViewModel;

            // Text is assigned, not bound, so the label keeps the legend text from construction
            // time; passing a null view model throws on this property read.
            var labelSign = new AnnotationLabel { Text = waveformViewModel.LegendLabel };
            this.AddLabelToLabelContainer(labelSign);
        }

        #endregion
    }
}
