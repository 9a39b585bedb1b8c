using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;

/// <summary>
/// Chart element whose properties are each fetched through the result converter, so each value is
/// produced by the converter rather than read straight from the chart data.
/// </summary>
public class ChartContent2 : UidContentBase, IUidChartContent
{
    /// <summary>
    /// One converter handle per property; each is created once in the constructor and reused by the
    /// matching getter.
    /// </summary>
    private readonly object m_LabelDeferred;
    private readonly object m_HelpDeferred;
    private readonly object m_LengthDeferred;
    private readonly object m_CycleTimeDeferred;
    private readonly object m_ChartTypeDeferred;
    private readonly object m_SourceListDeferred;
    private readonly object m_HeightDeferred;
    private readonly object m_WidthDeferred;
    private readonly object m_ValidityDeferred;
    private readonly object m_VisibilityDeferred;

    public ChartContent2(ChartT chartT,
                         IUidResultConverter resultConverter,
                         IModelContext modelContext,
                         SystemId clientId)
        : base(chartT, resultConverter, modelContext)
    {
        // The lambdas capture chartT, so the converter calls the chart accessors rather than the
        // constructor doing so; label, help and the rest are therefore read on the converter's
        // terms.
        m_LabelDeferred = ResultConverter.ConvertFromFunc(() => chartT.GetLabel(), modelContext, clientId);
        m_HelpDeferred = ResultConverter.ConvertFromFunc(() => chartT.GetHelp(), modelContext, clientId);
        m_LengthDeferred = ResultConverter.ConvertFromFunc(() => chartT.GetLength(), modelContext, clientId);
        m_CycleTimeDeferred = ResultConverter.ConvertFromFunc(() => chartT.GetCycleTime(), modelContext, clientId);
        m_ChartTypeDeferred = ResultConverter.ConvertFromFunc(() => chartT.GetChartType(), modelContext, clientId);
        // The source list goes through the same converter but its getter turns it into a
        // ResultList rather than a SingleResult.
        m_SourceListDeferred = ResultConverter.ConvertFromFunc(() => chartT.GetSourceList(), modelContext, clientId);
        m_HeightDeferred = ResultConverter.ConvertFromFunc(() => chartT.GetHeight(), modelContext, clientId);
        m_WidthDeferred = ResultConverter.ConvertFromFunc(() => chartT.GetWidth(), modelContext, clientId);
        m_ValidityDeferred = ResultConverter.ConvertFromFunc(() => chartT.GetValidity(), modelContext, clientId);
        m_VisibilityDeferred = ResultConverter.ConvertFromFunc(() => chartT.GetVisibility(), modelContext, clientId);
    }

    /// <summary>
    /// Each getter hands its stored handle back to the converter; the type argument must match what
    /// the captured accessor yields, or conversion depends on the converter's handling of a
    /// mismatch.
    /// </summary>
    public SingleResult<string> GetLabel()
    {
        return ResultConverter.ConvertToSingleResult<string>(m_LabelDeferred);
    }

    public SingleResult<string> GetHelp()
    {
        return ResultConverter.ConvertToSingleResult<string>(m_HelpDeferred);
    }

    public SingleResult<int> GetLength()
    {
        return ResultConverter.ConvertToSingleResult<int>(m_LengthDeferred);
    }

    public SingleResult<uint> GetCycleTime()
    {
        return ResultConverter.ConvertToSingleResult<uint>(m_CycleTimeDeferred);
    }

    public SingleResult<ChartTypeEnum> GetChartType()
    {
        return ResultConverter.ConvertToSingleResult<ChartTypeEnum>(m_ChartTypeDeferred);
    }

    public ResultList<IUidSource> GetSourceList()
    {
        return ResultConverter.ConvertToResultList<IUidSource>(m_SourceListDeferred);
    }

    /// <summary>
    /// Height and width share HeightAndWidthEnum, so one enum describes both dimensions.
    /// </summary>
    public SingleResult<HeightAndWidthEnum> GetHeight()
    {
        return ResultConverter.ConvertToSingleResult<HeightAndWidthEnum>(m_HeightDeferred);
    }

    public SingleResult<HeightAndWidthEnum> GetWidth()
    {
        return ResultConverter.ConvertToSingleResult<HeightAndWidthEnum>(m_WidthDeferred);
    }

    public SingleResult<bool> GetValidity()
    {
        return ResultConverter.ConvertToSingleResult<bool>(m_ValidityDeferred);
    }

    public SingleResult<bool> GetVisibility()
    {
        return ResultConverter.ConvertToSingleResult<bool>(m_VisibilityDeferred);
    }
}
