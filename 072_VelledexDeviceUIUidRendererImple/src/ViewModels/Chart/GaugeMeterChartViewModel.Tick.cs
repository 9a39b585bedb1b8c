using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    /// <summary>
    /// What a tick of the gauge's polling timer works on: the tick lock, the axes' range read
    /// again, the cycle refresh and the tooltip of the current values.
    /// </summary>
    public partial class GaugeMeterChartViewModel
    {
        /// <summary>Taken by a tick for its whole run, so ticks never overlap.</summary>
        private readonly SemaphoreSlim TickProcessLock = new SemaphoreSlim(1, 1);

        /// <summary>Set when the tooltip shows the sources' values and follows them each tick.</summary>
        private bool _shouldRefreshTooltip;

        /// <summary>The polling interval in milliseconds.</summary>
        private uint TimerInterval => CycleTime;

        /// <summary>
        /// Reads the range (minimum and maximum) of the sources' vertical axes again; null when no
        /// source has an axis.
        /// </summary>
        private Task UpdateAxisData()
        {
            var axes = SourceList?.Where(source => source?.VerticalAxis != null).Select(source => source.VerticalAxis).Distinct().ToList();
            if (axes == null || axes.Count == 0)
            {
                return null;
            }

            return Task.WhenAll(axes.SelectMany(axis => new Task[] { axis.MinimumValue.GetDataAsync(true), axis.MaximumValue.GetDataAsync(true) }));
        }

        /// <summary>Logs the values of this refresh cycle (one cycle every <paramref name="interval"/> ms).</summary>
        private void RefreshCycleModel(uint interval)
        {
            _ = LogCycleRefresh();
        }

        /// <summary>Shows each data source's parameters with their current values in the tooltip.</summary>
        private void RefreshTooltip()
        {
            var text = new StringBuilder();
            foreach (var source in SourceList.Where(source => source?.Parameters != null && source.IsData()))
            {
                foreach (var parameter in source.Parameters.Where(parameter => parameter != null))
                {
                    text.AppendLine($"{parameter.Label}: {parameter.Value?.Data}");
                }
            }

            Tooltip = text.ToString().TrimEnd();
        }
    }
}
