/*
 * Adapts a SourceT element for the client. The constructor wraps each of fifteen source getters in
 * a lambda and hands it to the result converter, together with the model context and system id,
 * then keeps the opaque object the converter returns. Each public getter later passes its stored
 * object back to the same converter to get a typed SingleResult or ResultList, so construction
 * must finish before any getter is used.
 */
using System;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;

/// <summary>
/// Implements IUidSource on top of ResultUidBase, whose GetResultConverter supplies the converter
/// given to the base constructor.
/// </summary>
public class ElementSource : ResultUidBase, IUidSource
{
    /// <summary>
    /// Each of these fields holds what ConvertFromFunc returned for one source getter; it is typed
    /// as object because only the converter reads it.
    /// </summary>
    private readonly object uidVisibility;
    private readonly object uidValidity;
    private readonly object uidColor;
    private readonly object uidLabel;
    private readonly object uidName;
    private readonly object uidHelp;
    private readonly object uidMemberHelp;
    private readonly object uidMemberDescription;
    private readonly object uidLineType;
    private readonly object uidEmphasis;
    private readonly object uidVerticalAxis;
    private readonly object uidInitActions;
    private readonly object uidRefreshActions;
    private readonly object uidExitActions;
    private readonly object uidMemberParameters;

    public ElementSource(SourceT source, IUidResultConverter converter, IModelContext context, SystemId systemId)
        :
        base(converter)
    {
        // A null source is rejected before any lambda that captures it reaches the converter.
        if (source == null)
        {
            throw new ArgumentNullException("sourceT", "the sourceT cannot be null.");
        }
        // All fifteen conversions receive the same context and systemId.
        uidEmphasis = GetResultConverter().ConvertFromFunc(() => source.GetEmphasisObject(), context, systemId);
        uidColor = GetResultConverter().ConvertFromFunc(() => source.GetLineColorObject(), context, systemId);
        uidLineType = GetResultConverter().ConvertFromFunc(() => source.GetLineTypeObject(), context, systemId);
        uidVerticalAxis = GetResultConverter().ConvertFromFunc(() => source.GetVerticalAxisObject(), context, systemId);
        uidInitActions = GetResultConverter().ConvertFromFunc(() => source.GetInitActionsObject(), context, systemId);
        uidRefreshActions = GetResultConverter().ConvertFromFunc(() => source.GetRefreshActionsObject(), context, systemId);
        uidExitActions = GetResultConverter().ConvertFromFunc(() => source.GetExitActionsObject(), context, systemId);
        uidMemberParameters = GetResultConverter().ConvertFromFunc(() => source.GetMemberParametersObject(), context, systemId);
        // Validity, label, help and visibility come from GetValidity, GetLabel, GetHelp and
        // GetVisibility, not from the ...Object getters used for the other fields.
        uidValidity = GetResultConverter().ConvertFromFunc(() => source.GetValidity(), context, systemId);
        uidLabel = GetResultConverter().ConvertFromFunc(() => source.GetLabel(), context, systemId);
        uidHelp = GetResultConverter().ConvertFromFunc(() => source.GetHelp(), context, systemId);
        uidMemberHelp = GetResultConverter().ConvertFromFunc(() => source.GetMemberHelpObject(), context, systemId);
        uidMemberDescription = GetResultConverter().ConvertFromFunc(() => source.GetMemberDescriptionObject(), context, systemId);
        uidName = GetResultConverter().ConvertFromFunc(() => source.GetNameObject(), context, systemId);
        uidVisibility = GetResultConverter().ConvertFromFunc(() => source.GetVisibility(), context, systemId);
    }

    /// <summary>
    /// Every getter calls the converter again on its stored object; the type argument, bool here,
    /// sets what the SingleResult carries.
    /// </summary>
    public SingleResult<bool> GetEmphasis()
    {
        return GetResultConverter().ConvertToSingleResult<bool>(uidEmphasis);
    }

    /// <summary>
    /// The line colour is read as a uint from the object produced by GetLineColorObject.
    /// </summary>
    public SingleResult<uint> GetLineColor()
    {
        return GetResultConverter().ConvertToSingleResult<uint>(uidColor);
    }

    public SingleResult<LineTypeEnum> GetLineType()
    {
        return GetResultConverter().ConvertToSingleResult<LineTypeEnum>(uidLineType);
    }

    public SingleResult<bool> GetValidity()
    {
        return GetResultConverter().ConvertToSingleResult<bool>(uidValidity);
    }

    public SingleResult<string> GetLabel()
    {
        return GetResultConverter().ConvertToSingleResult<string>(uidLabel);
    }

    public SingleResult<string> GetHelp()
    {
        return GetResultConverter().ConvertToSingleResult<string>(uidHelp);
    }

    public SingleResult<string> GetMemberHelp()
    {
        return GetResultConverter().ConvertToSingleResult<string>(uidMemberHelp);
    }

    public SingleResult<string> GetMemberDescription()
    {
        return GetResultConverter().ConvertToSingleResult<string>(uidMemberDescription);
    }

    public SingleResult<string> GetName()
    {
        return GetResultConverter().ConvertToSingleResult<string>(uidName);
    }

    public SingleResult<bool> GetVisibility()
    {
        return GetResultConverter().ConvertToSingleResult<bool>(uidVisibility);
    }
    #region IUidSource Members

    /// <summary>
    /// The vertical axis comes back as a single IUidAxis, while the action and member parameter
    /// getters below use ConvertToResultList.
    /// </summary>
    public SingleResult<IUidAxis> GetVerticalAxis()
    {
        return GetResultConverter().ConvertToSingleResult<IUidAxis>(uidVerticalAxis);
    }

    /// <summary>
    /// Init, refresh and exit actions are stored in separate fields, so each list reflects only its
    /// own source getter.
    /// </summary>
    public ResultList<IUidAction> GetInitActionList()
    {
        return GetResultConverter().ConvertToResultList<IUidAction>(uidInitActions);
    }

    public ResultList<IUidAction> GetRefreshActionList()
    {
        return GetResultConverter().ConvertToResultList<IUidAction>(uidRefreshActions);
    }

    public ResultList<IUidAction> GetExitActionList()
    {
        return GetResultConverter().ConvertToResultList<IUidAction>(uidExitActions);
    }

    public ResultList<IUidMemberParameter> GetMemberParameterList()
    {
        return GetResultConverter().ConvertToResultList<IUidMemberParameter>(uidMemberParameters);
    }
    #endregion
}
