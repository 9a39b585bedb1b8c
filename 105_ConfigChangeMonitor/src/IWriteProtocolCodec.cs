/*
 * Contract for encoding a write of an item's value into a byte payload and parsing a byte response
 * back into a list of parsed entries.
 */
using System.Collections.Generic;

using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Fdi.Core;


public interface IWriteProtocolCodec
{
    byte[] BuildWriteData(ItemIdentifierBase item, RequestOperation operation, IWorkspaceDirector workspaceDirector, WriteValueInfo writeValueInfo, CallHandleContext context);
    List<ParsedResponseEntry> ParseWriteResponse(ItemIdentifierBase item, RequestOperation operation, byte[] response, IWorkspaceDirector workspaceDirector, CallHandleContext context);
}
