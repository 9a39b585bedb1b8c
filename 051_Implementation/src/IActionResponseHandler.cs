/*
 * Declares Begin/End pairs that pass a user's selection or parameter input response, together with
 * a configure callback, the node, the action name and the ActionId, to an asynchronous operation
 * that ends in a Status.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Common;
using System;

/// <summary>
/// Handles the user's responses to selection and parameter input actions.
/// </summary>
public interface IActionResponseHandler
{
    IAsyncResult BeginSelectionResponse(SelectionResponse response, ISelectionResponseConfigureCallback configureCallback, INode node, string actionName, ActionId actionId, AsyncCallback callback, object state);

    Status EndSelectionConfiguration(IAsyncResult asyncResult);

    /// <summary>
    /// Mirrors BeginSelectionResponse for parameter input, and its End method is likewise named for
    /// configuration rather than response.
    /// </summary>
    IAsyncResult BeginParameterInputResponse(ParameterInputActionResponse response, IParameterInputActionResponseConfigureCallback configureCallback, INode node, string actionName, ActionId actionId, AsyncCallback callback, object state);

    Status EndParameterInputConfiguration(IAsyncResult asyncResult);
}
