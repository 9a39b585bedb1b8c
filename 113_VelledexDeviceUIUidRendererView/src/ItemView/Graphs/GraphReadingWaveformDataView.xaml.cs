using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs {
    /// <summary>
    /// GraphReadingWaveformDataView.xaml 的交互逻辑.
    /// </summary>
    public partial class GraphReadingWaveformDataView : UserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="GraphReadingWaveformDataView"/> class.
        /// </summary>
        public GraphReadingWaveformDataView() => InitializeComponent();
    }
}
