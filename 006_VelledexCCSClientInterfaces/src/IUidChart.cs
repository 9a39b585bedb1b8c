/*
 * A bookmarkable chart layout whose content is IUidChartContent, adding label, help, validity,
 * chart type and visibility.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Data;
    using Results;

    public interface IUidChart : IUidLayout<IUidChartContent>, IBookmarkable
    {
        SingleResult<string> GetLabel();
        SingleResult<string> GetHelp();
        SingleResult<bool> GetValidity();
        SingleResult<ChartTypeEnum> GetChartType();
        SingleResult<bool> GetVisibility();
    }
}
