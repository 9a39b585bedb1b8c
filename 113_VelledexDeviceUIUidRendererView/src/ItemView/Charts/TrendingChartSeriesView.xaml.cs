/*
 * Code-behind for a SciChart fast line series whose content is defined in XAML; the constructor
 * only loads that markup.
 */
using SciChart.Charting.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Charts
{
    /// <summary>
    /// Interaction logic for TrendingChartSeriesView.xaml
    /// </summary>
    public partial class TrendingChartSeriesView : FastLineRenderableSeries
    {
        public TrendingChartSeriesView()
        {
            InitializeComponent();
        }
    }
}
