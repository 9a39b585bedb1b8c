/*
 * Builds a SciChart line annotation for one waveform, binding it to the waveform view model and
 * adding a label that shows the waveform's legend text.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using SciChart.Charting.Visuals.Annotations;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs
{
    public partial class HorizontalWaveformLineAnnotationView
    {
        #region Constructors and Destructors

        public HorizontalWaveformLineAnnotationView(IWaveformViewModel waveformViewmodel)
        {
            this.InitializeComponent();
            DataContext = waveformViewmodel;

            // The legend text is copied once into Text rather than bound, so later LegendLabel
            // changes do not reach the label; a null view model fails at this read.
            var labelSign = new AnnotationLabel { Text = waveformViewmodel.LegendLabel };
            this.AddLabelToLabelContainer(labelSign);
        }

        #endregion
    }
}
