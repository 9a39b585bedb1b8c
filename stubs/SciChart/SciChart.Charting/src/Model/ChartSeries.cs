// Stand-in for SciChart.Charting.Model.ChartSeries (SciChart is not served here): view-model
// descriptions of a chart's series.
using SciChart.Charting.Model.DataSeries;

namespace SciChart.Charting.Model.ChartSeries
{
    /// <summary>Describes one series of a chart: its data and how it is drawn.</summary>
    public interface IChartSeriesViewModel
    {
        IDataSeries DataSeries { get; set; }
    }
}
