using System.Collections.Generic;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Builds the request data of a GPE command from the workspace values and parses its response
/// into per-item results.
/// </summary>
public interface ICommandHandler
{
    void EncodeWriteCommand(RequestContext commandDefinition, IWorkspaceDirector workspaceDirector, WriteValueInfo valueInfo, CallHandleContext callHandleContext, out byte[] commandData);

    /// <summary>
    /// Returns true when the command is treated as failed.
    /// </summary>
    bool TryProcessCommandResponse(RequestBase requestData, RequestContext commandDefinition, GpeResponseData response, IWorkspaceDirector workspaceDirector, CallHandleContext callHandleContext, out List<ParsedResponseEntry> commandResultsData);
}
