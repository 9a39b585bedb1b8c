/*
 * Declares factory methods that turn configure callbacks into response callbacks for selection,
 * simple, parameter input and local input actions.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Creates the callbacks that deliver user responses to actions.
/// </summary>
public interface IResponseCallbackFactory
{
    ISelectionResponseCallback CreateSelectionCallback(ISelectionResponseConfigureCallback configureCallback);

    /// <summary>
    /// Takes the same response handler, node, string system id and ActionId as
    /// CreateParameterInputCallback, so the returned callback has the action context that
    /// CreateSelectionCallback lacks.
    /// </summary>
    ISelectionResponseCallback CreateSelectionCallbackForAction(ISelectionResponseConfigureCallback configureCallback, IActionResponseHandler handler, INode node, string systemId, ActionId actionId);

    ISimpleActionResponseCallback CreateSimpleCallback(ISimpleActionResponseConfigureCallback configureCallback);

    /// <summary>
    /// Parameter input has only this form, so a handler, node, system id and ActionId are always
    /// required.
    /// </summary>
    IParameterInputActionResponseCallback CreateParameterInputCallback(IParameterInputActionResponseConfigureCallback configureCallback, IActionResponseHandler handler, INode node, string systemId, ActionId actionId);

    IInputLocalResponseCallback CreateInputLocalCallback(IInputResponseConfigureCallback configureCallback);
}
