/*
 * Declares the two operations of a HART command handler. One encodes a write request into a
 * command number and request bytes. The other parses a HART response into entries and reports
 * through its bool result whether parsing succeeded.
 */
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;

public interface IHartCommandHandler
{
    void WriteHartCommand(ReferenceCommandRequest request, IWorkspaceDirector workspaceDirector, WriteValueInfo writeValueInfo, CallHandleContext context, out uint commandNumber, out byte[] requestDataBytes);
    bool TryParseHartResponse(ReferenceCommandRequest request, HartResponseData hartResponseData, IWorkspaceDirector workspaceDirector, CallHandleContext context, out uint commandNumber, out List<ParsedResponseEntry> responseItems);
}
