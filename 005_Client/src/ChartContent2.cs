/*
 * Presents one chart model through IUidChartContent by routing each of its ten properties through
 * the result converter returned by GetResultConverter. The constructor gives the converter one
 * lambda per property, each wrapping a ChartT getter, together with the model context and client
 * id, and keeps the ten objects it returns. Each public getter later hands its stored object back
 * to the converter and asks for a typed SingleResult, or a ResultList for the source list. ChartT
 * itself is reached only through those lambdas.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;

public class ChartContent2 : UidContentBase, IUidChartContent
{
    /// <summary>
    /// Each field holds what ConvertFromFunc returned for one chart property; the getters only pass
    /// it back to the converter and never call chartT themselves.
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

    /// <summary>
    /// The base constructor runs first and throws ArgumentNullException for a null chartT or
    /// modelContext, so no lambda is built over a null model. clientId is not passed to the base;
    /// it reaches only the converter here.
    /// </summary>
    public ChartContent2(ChartT chartT,
                         IUidResultConverter resultConverter,
                         IModelContext modelContext,
                         SystemId clientId)
        : base(chartT, resultConverter, modelContext)
    {
        // The lambda captures chartT, so the chart getter runs whenever the converter invokes the
        // delegate.
        m_LabelDeferred = GetResultConverter().ConvertFromFunc(() => chartT.GetLabel(), modelContext, clientId);
        m_HelpDeferred = GetResultConverter().ConvertFromFunc(() => chartT.GetHelp(), modelContext, clientId);
        m_LengthDeferred = GetResultConverter().ConvertFromFunc(() => chartT.GetLength(), modelContext, clientId);
        m_CycleTimeDeferred = GetResultConverter().ConvertFromFunc(() => chartT.GetCycleTime(), modelContext, clientId);
        m_ChartTypeDeferred = GetResultConverter().ConvertFromFunc(() => chartT.GetChartType(), modelContext, clientId);
        m_SourceListDeferred = GetResultConverter().ConvertFromFunc(() => chartT.GetSourceList(), modelContext, clientId);
        m_HeightDeferred = GetResultConverter().ConvertFromFunc(() => chartT.GetHeight(), modelContext, clientId);
        m_WidthDeferred = GetResultConverter().ConvertFromFunc(() => chartT.GetWidth(), modelContext, clientId);
        m_ValidityDeferred = GetResultConverter().ConvertFromFunc(() => chartT.GetValidity(), modelContext, clientId);
        m_VisibilityDeferred = GetResultConverter().ConvertFromFunc(() => chartT.GetVisibility(), modelContext, clientId);
    }

    public SingleResult<string> GetLabel()
    {
        // Reuses the object stored at construction, so every call works from the same stored value
        // instead of building a new one.
        return GetResultConverter().ConvertToSingleResult<string>(m_LabelDeferred);
    }

    public SingleResult<string> GetHelp()
    {
        return GetResultConverter().ConvertToSingleResult<string>(m_HelpDeferred);
    }

    public SingleResult<int> GetLength()
    {
        return GetResultConverter().ConvertToSingleResult<int>(m_LengthDeferred);
    }

    public SingleResult<uint> GetCycleTime()
    {
        // The type argument given to the converter follows each getter's return type, e.g. uint
        // here while GetLength uses int; keep both in step when changing a return type.
        return GetResultConverter().ConvertToSingleResult<uint>(m_CycleTimeDeferred);
    }

    public SingleResult<ChartTypeEnum> GetChartType()
    {
        return GetResultConverter().ConvertToSingleResult<ChartTypeEnum>(m_ChartTypeDeferred);
    }

    public ResultList<IUidSource> GetSourceList()
    {
        // The only list-valued property, so it uses ConvertToResultList instead of
        // ConvertToSingleResult.
        return GetResultConverter().ConvertToResultList<IUidSource>(m_SourceListDeferred);
    }

    public SingleResult<HeightAndWidthEnum> GetHeight()
    {
        return GetResultConverter().ConvertToSingleResult<HeightAndWidthEnum>(m_HeightDeferred);
    }

    public SingleResult<HeightAndWidthEnum> GetWidth()
    {
        return GetResultConverter().ConvertToSingleResult<HeightAndWidthEnum>(m_WidthDeferred);
    }

    public SingleResult<bool> GetValidity()
    {
        return GetResultConverter().ConvertToSingleResult<bool>(m_ValidityDeferred);
    }

    public SingleResult<bool> GetVisibility()
    {
        return GetResultConverter().ConvertToSingleResult<bool>(m_VisibilityDeferred);
    }
}
