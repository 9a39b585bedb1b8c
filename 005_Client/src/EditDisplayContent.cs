/*
 * Wraps an EditDisplayT so its label, help, validity, visibility, parameter lists and action lists
 * can be read as typed results. The constructor turns each value into an untyped source object
 * through the result converter, and each getter hands its source back to the converter's typed
 * ConvertTo method. Before storage, the display and edit parameter lists are flattened by
 * ProcessList so that write-as-one groups become their individual parameters.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;

/// <summary>
/// An easier, type-safe way to consume an <see href="EditDisplay"/>
/// </summary>
public class EditDisplayContent : UidContentBase, IUidEditDisplayContent
{
    /// <summary>
    /// Each source field is set once in the constructor and holds whatever the converter produced,
    /// which the matching getter later converts to a typed result.
    /// </summary>
    private readonly object _labelSource;
    private readonly object _helpSource;
    private readonly object _visibilitySource;
    private readonly object _displayParameterListSource;
    private readonly object _editParameterListSource;
    private readonly object _preEditActionListSource;
    private readonly object _postEditActionListSource;
    private readonly object _validitySource;

    /// <summary>
    /// Creates a strongly typed wrapper instance for this interface
    /// This allows the consumer to not have to deal with type casting
    /// </summary>
    public EditDisplayContent(EditDisplayT editDisplay, IUidResultConverter converter, IModelContext modelContext, SystemId systemId) : base(editDisplay, converter, modelContext)
    {
        // ConvertFromFunc is called once per value here, so each getter reuses the object stored
        // at construction.
        _labelSource               = converter.ConvertFromFunc(editDisplay.GetLabel, modelContext, systemId);
        _helpSource                = converter.ConvertFromFunc(editDisplay.GetHelp, modelContext, systemId);
        _validitySource            = converter.ConvertFromFunc(editDisplay.GetValidity, modelContext, systemId);
        // Only the two parameter lists are flattened; the pre- and post-edit action lists are
        // stored as the converter returned them.
        _displayParameterListSource = ProcessList(converter.ConvertFromFunc(editDisplay.GetDisplayParameterList, modelContext, systemId));
        _editParameterListSource    = ProcessList(converter.ConvertFromFunc(editDisplay.GetEditParameterList, modelContext, systemId));
        _preEditActionListSource    = converter.ConvertFromFunc(editDisplay.GetPreEditActionList, modelContext, systemId);
        _postEditActionListSource   = converter.ConvertFromFunc(editDisplay.GetPostEditActionList, modelContext, systemId);
        _visibilitySource          = converter.ConvertFromFunc(editDisplay.GetVisibility, modelContext, systemId);
    }

    /// <inheritdoc />
    public SingleResult<string> GetLabel() { return GetResultConverter().ConvertToSingleResult<string>(_labelSource); }

    /// <inheritdoc />
    public SingleResult<string> GetHelp() { return GetResultConverter().ConvertToSingleResult<string>(_helpSource); }

    /// <inheritdoc />
    public SingleResult<bool> GetValidity() { return GetResultConverter().ConvertToSingleResult<bool>(_validitySource); }

    /// <inheritdoc />
    public ResultList<IUidParameter> GetDisplayParameterList() { return GetResultConverter().ConvertToResultList<IUidParameter>(_displayParameterListSource); }

    /// <inheritdoc />
    public ResultList<IUidParameter> GetEditParameterList() { return GetResultConverter().ConvertToResultList<IUidParameter>(_editParameterListSource); }

    /// <inheritdoc />
    public ResultList<IUidAction> GetPreEditActionList() { return GetResultConverter().ConvertToResultList<IUidAction>(_preEditActionListSource); }

    /// <inheritdoc />
    public ResultList<IUidAction> GetPostEditActionList() { return GetResultConverter().ConvertToResultList<IUidAction>(_postEditActionListSource); }

    /// <summary>
    /// Builds a new list rather than changing the source. For example, a source of [p1, w, p2],
    /// where w is a write-as-one group holding q1 and q2, becomes [p1, q1, q2, p2].
    /// </summary>
    private object ProcessList(object source)
    {
        // A source that is not a List<object> is returned as it came, so no flattening happens.
        if (!(source is List<object> lResultList))
            return source;


        var newList = new List<object>();

        using (List<object>.Enumerator myEnum = lResultList.GetEnumerator())
        {
            while (myEnum.MoveNext())
            {
                object listEntry = myEnum.Current;

                // Entries that are not write-as-one groups are copied unchanged, keeping their
                // order.
                if (!(listEntry is IUidWriteAsOne writeAsOne))
                {
                    newList.Add(listEntry);
                    continue;
                }

                var writeContent = writeAsOne.GetContent();
                // If the group's content cannot be read, the whole group becomes one
                // WriteAsOneInvalid status that wraps the failed status, so for [p1, w, p2] the
                // result is [p1, status, p2].
                if (!writeContent.Status.IsSuccessful)
                {
                    newList.Add(
                        new Status(ClientStatus.WriteAsOneInvalid, StatusType.Client, writeContent.Status, false));
                    continue;
                }

                var displayParamList = writeContent.Data.GetParameterList();
                // A failed parameter list is handled the same way, replacing the group with one
                // WriteAsOneInvalid status.
                if (!displayParamList.Status.IsSuccessful)
                {
                    newList.Add(new Status(ClientStatus.WriteAsOneInvalid, StatusType.Client,
                        displayParamList.Status, false));
                    continue;
                }

                foreach (SingleResult<IUidParameter> loopItem in displayParamList.ItemsList)
                {
                    // A single failed parameter becomes a WriteAsOneParameterInvalid status in its
                    // own slot, while its successful siblings are still added.
                    if (!loopItem.Status.IsSuccessful)
                    {
                        newList.Add(new Status(ClientStatus.WriteAsOneParameterInvalid, StatusType.Client,
                            loopItem.Status, false));
                        continue;
                    }

                    newList.Add(loopItem.Data);
                }
            }
        }

        // The returned list mixes parameters and status objects, leaving ConvertToResultList to
        // turn each entry into a result item.
        return newList;

    }

    /// <inheritdoc />
    public SingleResult<bool> GetVisibility() { return GetResultConverter().ConvertToSingleResult<bool>(_visibilitySource); }
}
