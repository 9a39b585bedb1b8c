using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Defines the write operations of a commit workspace.
/// </summary>
public interface IValueWriteHandler : ICommitWorkspace
{
    /// <summary>
    /// Writes a range of a non-value item.
    /// </summary>
    /// <param name="identifiedNonValueItemReference">The reference to the non-value item.</param>
    /// <param name="startIndex">The start of the range.</param>
    /// <param name="count">The size of the range.</param>
    /// <param name="context">Call handler context.</param>
    void WriteNonValueItemRange(IdedNonValueItemReferenceIdentifier identifiedNonValueItemReference, uint startIndex, uint count, CallHandleContext context);

    /// <summary>
    /// Writes a non-value item.
    /// </summary>
    /// <param name="identifiedNonValueItemReference">The reference to the non-value item.</param>
    /// <param name="index">The index within the item.</param>
    /// <param name="context">Call handler context.</param>
    void WriteNonValueItem(IdedNonValueItemReferenceIdentifier identifiedNonValueItemReference, uint index, CallHandleContext context);

    /// <summary>
    /// Tries to write the values of the data source.
    /// </summary>
    /// <param name="dataSource">The data source holding the values.</param>
    /// <param name="context">Call handler context.</param>
    /// <param name="systemId">The system identifier.</param>
    /// <param name="writeValueInfoResults">The results of the written values.</param>
    bool TryWriteValues(IDataSource dataSource, CallHandleContext context, SystemId systemId, out List<WriteValueInfoResult> writeValueInfoResults);
}
