using System;
using System.Linq;
using System.Threading.Tasks;
using SciChart.Data.Model;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    /// <summary>
    /// The scope chart's first refresh after it started running: the sources' values are read
    /// again, over the window that starts at <see cref="StartDateTime"/> when one is set.
    /// </summary>
    public partial class ScopeTrendingChartViewModel
    {
        /// <summary>How the chart's time axis is counted.</summary>
        public enum TimeUnits
        {
            DateTime,
            TimeSpan,
        }

        /// <summary>Set once the first refresh after the chart started running was made.</summary>
        protected bool IsInitRefreshDone { get; set; }

        /// <summary>The time window the chart shows (its length).</summary>
        protected TimeSpan TimeSpan => TimeSpan.FromMilliseconds(Length);

        /// <summary>Where the shown window starts; null: it follows the current time.</summary>
        public DateTime? StartDateTime { get; set; }

        /// <summary>
        /// Shows the window from <paramref name="start"/> to <paramref name="end"/> and reads the
        /// sources' values again.
        /// </summary>
        protected Task ReadParameterValuesOverInterval(DateTime start, DateTime end)
        {
            HorizontalAxis = new DateRange(start, end);
            UpdateVisibleRange();
            return RefreshData();
        }

        /// <summary>Reads the values of the data sources' parameters again from the device.</summary>
        protected Task RefreshData()
        {
            var sources = SourceList?.ToList();
            if (sources == null)
            {
                return Task.CompletedTask;
            }

            var reads = sources.Where(source => source.IsData() && source.Parameters != null)
                .SelectMany(source => source.Parameters.ToList())
                .Where(parameter => parameter?.Value != null)
                .Select(parameter => parameter.Value.GetDataAsync(true));
            return Task.WhenAll(reads);
        }
    }
}
