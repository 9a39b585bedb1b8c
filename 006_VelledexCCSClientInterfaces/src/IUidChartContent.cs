/*
 * Content of a chart: label, help, length, cycle time, chart type, height, width, validity and
 * visibility, plus the IUidSource list it draws from.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Data;
    using Results;

    public interface IUidChartContent : IUidContent
    {
        SingleResult<string> GetLabel();
        SingleResult<string> GetHelp();
        SingleResult<int> GetLength();
        SingleResult<uint> GetCycleTime();
        SingleResult<ChartTypeEnum> GetChartType();
        ResultList<IUidSource> GetSourceList();

        SingleResult<HeightAndWidthEnum> GetHeight();

        SingleResult<HeightAndWidthEnum> GetWidth();

        SingleResult<bool> GetValidity();

        SingleResult<bool> GetVisibility();
    }
}
