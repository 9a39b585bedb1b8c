using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage
{
    /// <summary>
    /// Workspace storage interface.
    /// </summary>
    public interface ILocalWorkspaceStorage : IWorkspaceStorage
    {
        /// <summary>
        /// Inserts a blank item into a list.
        /// </summary>
        /// <returns>List count info to be written- tuple of ElementRid and value.</returns>
        /// <param name="listRid">Indicates the index of the <see cref="IList"/> to insert the list item to.</param>
        /// <param name="index">Indicates the index of the <see cref="IList"/> to insert the list item to.</param>
        /// <param name="systemId">System id of the system the list is a part of.</param>
        /// <param name="dataSource">The <see cref="IDataSource"/> from which to get list element references from.</param>
        /// <param name="context">The call context object.</param>
        /// <param name="valuePairs">List Count Information to be written- Tuple of ElementRid and value.</param>
        List<IdentifiedValue> ListInsert(IdedNonValueItemReferenceIdentifier listRid, uint index, SystemId systemId, IDataSource dataSource, CallHandleContext context, IList<WriteValueInfo> valuePairs);

        /// <summary>
        /// Deletes a list item from the <see cref="IList"/>
        /// </summary>
        /// <param name="listRid">Indicates the index of the <see cref="IList"/> to insert the list item to.</param>
        /// <param name="index">The index of the <see cref="IList"/> to remove the item at.</param>
        /// <param name="systemId">System id of the system the list is a part of.</param>
        /// <param name="dataSource">The IDataSource from which to get list element references from.</param>
        /// <param name="context">The call context object.</param>
        /// <returns>List count info to be written- tuple of ElementRid and value.</returns>
        List<IdentifiedValue> ListDeleteElementAt(IdedNonValueItemReferenceIdentifier listRid, uint index, SystemId systemId, IDataSource dataSource, CallHandleContext context);

        /// <summary>
        /// Gets the Count of the number of element in the list.
        /// </summary>
        /// <param name="listRid">The ReferenceIdentifier of the list</param>
        /// <param name="systemId">System id of the system the list is a part of.</param>
        /// <param name="context">The call context object.</param>
        /// <param name="dataSource">The IDataSource object to use to get the list count from.</param>
        /// <returns>List count for from <paramref name="systemId"/> and <paramref name="listRid"/></returns>
        uint GetListCount(IdedNonValueItemReferenceIdentifier listRid, SystemId systemId, CallHandleContext context, IDataSource dataSource);
    }
}
