using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Data.UidModels;

/// <summary>
/// Wraps one Waveform data object. Every value comes back as a result with its own status, so a
/// failed attribute surfaces as a failure carrying the source status plus a client status.
/// </summary>
public abstract class WaveformBase : IUidBaseWaveform
{
    private readonly Waveform m_dataObject;
    private readonly IModelContext m_modelContext;
    private readonly IUidActionFactory m_uidActionFactory;
    private readonly IUidParameterFactory m_uidParameterFactory;
    private readonly SystemId m_systemId;
    private readonly ResultList<IUidAction> m_initAction;
    private readonly ResultList<IUidAction> m_refreshAction;
    private readonly ResultList<IUidAction> m_exitAction;
    private readonly SingleResult<IUidAxis> m_verticalAxis;
    private readonly ResultList<object> m_keyPointXValues;
    private readonly ResultList<object> m_keyPointYValues;

    protected WaveformBase(Waveform dataObject, IModelContext modelContext, IUidAxisFactory uidFactory,
        IUidActionFactory uidActionFactory, IUidParameterFactory uidParameterFactory, SystemId systemId)
    {
        m_dataObject = dataObject;
        m_modelContext = modelContext;
        m_uidActionFactory = uidActionFactory;
        m_uidParameterFactory = uidParameterFactory;
        m_systemId = systemId;

        //Create lists of child object of valid and invalidate all child containers if parent container was invalid
        if (m_dataObject.VerticalAxis.Status.IsSuccessful)
        {
            // The axis and all five lists below are built once here and never rebuilt. Every
            // getter call returns the same instance, and later changes to the data object are not
            // reflected in them.
            IUidAxis axis =
                uidFactory.CreateUidAxis(m_dataObject.VerticalAxis.AttributeValue, m_modelContext, m_systemId);
            m_verticalAxis = new SingleResult<IUidAxis>(axis);
        }
        else
        {
            m_verticalAxis = new SingleResult<IUidAxis>(m_dataObject.VerticalAxis.Status,
                ClientStatus.AttributeNotAccessible);
        }

        if (m_dataObject.InitActions.Status.IsSuccessful)
        {
            m_initAction = CreateActionList(m_dataObject.InitActions.AttributeValue);
        }
        else
        {
            // A failed list attribute yields an empty list whose own status is the failure.
            // Callers must check the list status, because an empty list alone does not mean the
            // attribute had no entries.
            m_initAction = new ResultList<IUidAction>();
            m_initAction.SetStatusFailure(m_dataObject.InitActions.Status, ClientStatus.AttributeListNotAccessible);
        }

        if (m_dataObject.RefreshActions.Status.IsSuccessful)
        {
            m_refreshAction = CreateActionList(m_dataObject.RefreshActions.AttributeValue);
        }
        else
        {
            m_refreshAction = new ResultList<IUidAction>();
            m_refreshAction.SetStatusFailure(m_dataObject.RefreshActions.Status, ClientStatus.AttributeListNotAccessible);
        }

        if (m_dataObject.ExitActions.Status.IsSuccessful)
        {
            m_exitAction = CreateActionList(m_dataObject.ExitActions.AttributeValue);
        }
        else
        {
            m_exitAction = new ResultList<IUidAction>();
            m_exitAction.SetStatusFailure(m_dataObject.ExitActions.Status, ClientStatus.AttributeListNotAccessible);
        }

        // The X and Y key point lists are built independently. One can fail while the other
        // succeeds, and nothing here checks that their lengths match.
        if (m_dataObject.KeyPointsXValues.Status.IsSuccessful)
        {
            m_keyPointXValues = CreateValueList(m_dataObject.KeyPointsXValues.AttributeValue);
        }
        else
        {
            m_keyPointXValues = new ResultList<object>();
            m_keyPointXValues.SetStatusFailure(m_dataObject.KeyPointsXValues.Status, ClientStatus.AttributeListNotAccessible);
        }

        if (m_dataObject.KeyPointsYValues.Status.IsSuccessful)
        {
            m_keyPointYValues = CreateValueList(m_dataObject.KeyPointsYValues.AttributeValue);
        }
        else
        {
            m_keyPointYValues = new ResultList<object>();
            m_keyPointYValues.SetStatusFailure(m_dataObject.KeyPointsYValues.Status, ClientStatus.AttributeListNotAccessible);
        }
    }

    /// <summary>
    /// Gets handling attribute.
    /// </summary>
    public SingleResult<AttributeHandlingEnum> GetHandling()
    {
        if (m_dataObject.Handling.Status.IsSuccessful)
        {
            return new SingleResult<AttributeHandlingEnum>(m_dataObject.Handling.AttributeValue);
        }
        else
        {
            return new SingleResult<AttributeHandlingEnum>(m_dataObject.Handling.Status, ClientStatus.AttributeNotAccessible);
        }
    }

    /// <summary>
    /// Gets emphasis attribute.
    /// </summary>
    public SingleResult<bool> GetEmphasis()
    {
        if (m_dataObject.Emphasis.Status.IsSuccessful)
        {
            return new SingleResult<bool>(m_dataObject.Emphasis.AttributeValue);
        }
        else
        {
            return new SingleResult<bool>(m_dataObject.Emphasis.Status, ClientStatus.AttributeNotAccessible);
        }
    }

    /// <summary>
    /// Gets the line color of the waveform.
    /// </summary>
    public SingleResult<uint> GetLineColor()
    {
        if (m_dataObject.LineColor.Status.IsSuccessful)
        {
            return new SingleResult<uint>(m_dataObject.LineColor.AttributeValue);
        }
        else
        {
            return new SingleResult<uint>(m_dataObject.LineColor.Status, ClientStatus.AttributeNotAccessible);
        }
    }

    /// <summary>
    /// Gets the line type of the waveform.
    /// </summary>
    public SingleResult<LineTypeEnum> GetLineType()
    {
        if (m_dataObject.LineType.Status.IsSuccessful)
        {
            return new SingleResult<LineTypeEnum>(m_dataObject.LineType.AttributeValue);
        }
        else
        {
            return new SingleResult<LineTypeEnum>(m_dataObject.LineType.Status, ClientStatus.AttributeNotAccessible);
        }
    }

    /// <summary>
    /// Gets the VerticalAxis of the waveform.
    /// </summary>
    public SingleResult<IUidAxis> GetVerticalAxis()
    {
        return m_verticalAxis;
    }

    /// <summary>
    /// Gets array of actions when entering visual object.
    /// </summary>
    /// <returns>Array of actions of the waveform</returns>
    public ResultList<IUidAction> GetInitActionList()
    {
        return m_initAction;
    }

    /// <summary>
    /// Gets array of actions when data is refreshed.
    /// </summary>
    /// <returns>Array of actions of the waveform</returns>
    public ResultList<IUidAction> GetRefreshActionList()
    {
        return m_refreshAction;
    }

    /// <summary>
    /// Gets array of actions when exiting visual object.
    /// </summary>
    /// <returns>Array of actions of the waveform</returns>
    public ResultList<IUidAction> GetExitActionList()
    {
        return m_exitAction;
    }

    /// <summary>
    /// Gets validity attribute.
    /// </summary>
    public SingleResult<bool> GetValidity()
    {
        if (m_dataObject.Validity.Status.IsSuccessful)
        {
            return new SingleResult<bool>(m_dataObject.Validity.AttributeValue);
        }
        else
        {
            return new SingleResult<bool>(m_dataObject.Validity.Status, ClientStatus.AttributeNotAccessible);
        }
    }

    /// <summary>
    /// Gets label attribute.
    /// </summary>
    public SingleResult<string> GetLabel()
    {
        if (m_dataObject.Label.Status.IsSuccessful)
        {
            return new SingleResult<string>(m_dataObject.Label.AttributeValue);
        }
        else
        {
            return new SingleResult<string>(m_dataObject.Label.Status, ClientStatus.AttributeNotAccessible);
        }
    }

    /// <summary>
    /// Gets help attribute. 
    /// </summary>
    public SingleResult<string> GetHelp()
    {
        if (m_dataObject.Help.Status.IsSuccessful)
        {
            return new SingleResult<string>(m_dataObject.Help.AttributeValue);
        }
        else
        {
            return new SingleResult<string>(m_dataObject.Help.Status, ClientStatus.AttributeNotAccessible);
        }
    }

    /// <summary>
    /// Gets memberHelp attribute. 
    /// </summary>
    public SingleResult<string> GetMemberHelp()
    {
        if (m_dataObject.MemberHelp.Status.IsSuccessful)
        {
            return new SingleResult<string>(m_dataObject.MemberHelp.AttributeValue);
        }
        else
        {
            return new SingleResult<string>(m_dataObject.MemberHelp.Status, ClientStatus.AttributeNotAccessible);
        }
    }

    /// <summary>
    /// Gets memberDescription attribute. 
    /// </summary>
    public SingleResult<string> GetMemberDescription()
    {
        if (m_dataObject.MemberDescription.Status.IsSuccessful)
        {
            return new SingleResult<string>(m_dataObject.MemberDescription.AttributeValue);
        }
        else
        {
            return new SingleResult<string>(m_dataObject.MemberDescription.Status, ClientStatus.AttributeNotAccessible);
        }
    }

    /// <summary>
    /// Gets the legend label string
    /// Returns label attribute if the member description is empty
    /// Returns an empty string if the label has no data either.
    /// </summary>
    public SingleResult<string> GetLegendLabel()
    {
        // The fallback applies only when the member description is NoData, or is successful but
        // null or empty. Any other failure is returned as is, without trying the label.
        SingleResult<string> singleResultLabel = GetMemberDescription();

        if (IsEmptyDataResult(singleResultLabel))
        {
            //if legend label is empty then return label attribute
            singleResultLabel = GetLabel();

            // Only NoData is replaced here. A successful empty label, or one that failed for
            // another reason, is returned unchanged.
            if (IsEmptyDataStatus(singleResultLabel))
            {
                // add empty string only when there is no label and legend label
                singleResultLabel = new SingleResult<string>(string.Empty);
            }
        }
        
        return singleResultLabel;
    } 

    /// <summary>
    /// Gets the x-axis values of the key points.
    /// </summary>
    /// <returns>
    /// List of key point x-axis values
    /// </returns>
    public ResultList<object> GetKeyPointXValueList()
    {
        return m_keyPointXValues;
    }

    /// <summary>
    /// Gets the y-axis values of the key points.
    /// </summary>
    /// <returns>
    /// List of key point y-axis values
    /// </returns>
    public ResultList<object> GetKeyPointYValueList()
    {
        return m_keyPointYValues;
    }

    /// <summary>
    /// Gets the legend help string
    /// Returns help attribute if the member help is empty
    /// Returns an empty string if the help has no data either.
    /// </summary>
    public SingleResult<string> GetLegendHelp()
    {
        // The same fallback rules as GetLegendLabel apply, to member help and then help.
        SingleResult<string> singleResultHelp = GetMemberHelp();

        if (IsEmptyDataResult(singleResultHelp))
        {
            //if legend help is empty then return help attribute
            singleResultHelp = GetHelp();

            if (IsEmptyDataStatus(singleResultHelp))
            {
                // add empty help when legend help and help attribute are empty
                singleResultHelp = new SingleResult<string>(string.Empty);
            }
        }

        return singleResultHelp;
    }

    /// <summary>
    /// Gets name of waveform.
    /// </summary>
    public SingleResult<string> GetName()
    {
        if (m_dataObject.ItemId.Status.IsSuccessful)
        {
            // The name is ItemId passed through ToString, so its format is whatever that type's
            // ToString produces.
            return new SingleResult<string>(m_dataObject.ItemId.AttributeValue.ToString());
        }
        else
        {
            return new SingleResult<string>(m_dataObject.ItemId.Status, ClientStatus.AttributeNotAccessible);
        }
    }

    /// <summary>
    /// A method to check whether the status result data is empty or not.
    /// </summary>
    /// <param name="ResultData"></param>
    /// <returns> true if result data is empty / null, otherwhise false</returns>
    private bool IsEmptyDataResult(SingleResult<string> ResultData)
    {
        // A failed status other than NoData counts as not empty. Callers then keep that failure
        // instead of falling back.
        bool empty = IsEmptyDataStatus(ResultData);

        if (ResultData.Status.IsSuccessful)
            empty |= String.IsNullOrEmpty(ResultData.Data);

        return empty;
    }

    private bool IsEmptyDataStatus(StatusResult statusResult)
    {
        // Only CommonStatus.NoData counts. Any other status data, including other CommonStatus
        // values, gives false.
        if (statusResult.Status.StatusData is CommonStatus commonStatus && commonStatus == CommonStatus.NoData)
            return true;
        return false;
    }

    /// <summary>
    /// Creates a list of UidValue based on the given list of Attribe values.
    /// </summary>
    /// <returns>A ResultList<object> containing all values from the list</returns>
    protected ResultList<object> CreateValueList(IEnumerable<AttributeResult<IXyValue>> attributeResultList)
    {
        Constant constant;
        Variable variable;

        var returnList = new ResultList<object>();
        // Every input entry adds exactly one result, failures included, so the output keeps the
        // input's count and order. For example, five source entries with the third failing still
        // give five results, with a failure at the third position.
        foreach (AttributeResult<IXyValue> attributeResult in attributeResultList)
        {
            if (!attributeResult.Status.IsSuccessful)
            {
                returnList.AddSingleResult(new SingleResult<object>(attributeResult.Status,
                    ClientStatus.AttributeNotAccessible));
                continue;
            }

            switch (attributeResult.AttributeValue)
            {
                // A Variable becomes whatever the parameter factory creates, while a Constant
                // contributes its raw value. One list can therefore mix both kinds, and consumers
                // must check each element's type.
                case Variable _:
                    variable = (Variable)attributeResult.AttributeValue;
                    returnList.AddSingleResult(new SingleResult<object>(m_uidParameterFactory.CreateUidParameter(variable.NodeId, variable.VariableType, m_modelContext, m_systemId)));
                    break;
                case Constant _:
                    constant = (Constant)attributeResult.AttributeValue;
                    returnList.AddSingleResult(new SingleResult<object>(constant.Value));
                    break;
                default:
                    // Any other IXyValue type becomes a failure entry rather than being skipped,
                    // so positions still match the source list.
                    returnList.AddSingleResult(new SingleResult<object>(
                        new Status(ClientStatus.AttributeNotAccessible), new Status(ClientStatus.InvalidParameters)));
                    break;
            }
        }

        return returnList;
    }

    /// <summary>
    /// Creates a list of UidAction based on the given list of NodeIds.
    /// </summary>
    /// <returns>A ResultList<IUidAction> containing all actions from the list</returns>
    private ResultList<IUidAction> CreateActionList(IEnumerable<AttributeResult<NodeId>> nodeIdList)
    {
        var returnList = new ResultList<IUidAction>();
        // As with values, a failed NodeId adds a failure entry in its place, so the action list
        // matches the source in count and order.
        foreach (AttributeResult<NodeId> nodeId in nodeIdList)
        {
            if (!nodeId.Status.IsSuccessful)
            {
                returnList.AddSingleResult(new SingleResult<IUidAction>(nodeId.Status, ClientStatus.AttributeNotAccessible));
                continue;
            }

            returnList.AddSingleResult(new SingleResult<IUidAction>(m_uidActionFactory.CreateUidAction(nodeId.AttributeValue, m_modelContext, m_systemId)));
        }

        return returnList;
    }

    /// <summary>
    /// Gets visibility attribute.
    /// </summary>
    public SingleResult<bool> GetVisibility()
    {
        if (m_dataObject.Visibility.Status.IsSuccessful)
        {
            return new SingleResult<bool>(m_dataObject.Visibility.AttributeValue);
        }
        else
        {
            return new SingleResult<bool>(m_dataObject.Visibility.Status, ClientStatus.AttributeNotAccessible);
        }
    }
}
