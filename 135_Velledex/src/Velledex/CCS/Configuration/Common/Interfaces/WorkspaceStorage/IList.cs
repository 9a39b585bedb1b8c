using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage
{
    /// <summary>
    /// interface list ,reponsible for list releted operations.
    /// </summary>
    public interface IList : IDataItem
    {
        /// <summary>
        /// Inserts a blank item into a list.
        /// </summary>
        /// <param name="listRid">Indicates the index of the <see cref="IList"/> to insert the list item to.</param>
        /// <param name="index">Indicates the index of the <see cref="IList"/> to insert the list item to.</param>
        /// <param name="itemId">Indicates the ItemId of the list item element to insert.</param>
        /// <param name="systemId">System id of the system the list is a part of.</param>
        /// <param name="dataSource">The <see cref="IDataSource"/> from which to get list element references from.</param>
        /// <param name="eddService">The <see cref="IEddService"/> from which to get list element references from.</param>
        /// <param name="wsStorage">object containing workspace data</param>
        /// <param name="context">The call context object.</param>
        /// <param name="countParamInfo">List Count Info to be written- Tuple of ElementRid and value.</param>
        /// <returns>List of rids that were shifted.</returns>
        IList<IdentifiedValue> ListInsert(IdedNonValueItemReferenceIdentifier listRid, uint index, uint itemId, SystemId systemId, IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, CallHandleContext context, out Tuple<DdItemReferenceIdentifier, object> countParamInfo);

        /// <summary>
        /// insert test data to IList.
        /// </summary>
        /// <param name="index">the element position in the list</param>
        void ListInsert(uint index);

        /// <summary>
        /// Deletes a list item from the <see cref="IList"/>
        /// </summary>
        /// <param name="index">The index of the <see cref="IList"/> to remove the item at.</param>
        /// <returns>List count info to be written- tuple of ElementRid and value.</returns>
        Tuple<DdItemReferenceIdentifier, object> ListDeleteElementAt(uint index);

        /// <summary>
        /// Gets the Count of the number of element in the list.
        /// </summary>
        uint Count { get; }

        /// <summary>
        /// returns shifted list elements on insert or delete.
        /// </summary>
        /// <param name="index">List Element index.</param>
        /// <param name="listRid">List Identifier.</param>
        /// <param name="eddService">The <see cref="IEddService"/> from which to get list element references from.</param>
        /// <param name="wsStorage">object containing workspace data</param>
        /// <param name="systemId">System id of the system the list is a part of.</param>
        /// <param name="context">The call context object.</param>
        /// <returns>Shifted Element Rids and its index values.</returns>
        List<IdentifiedValue> GetShiftedListElements(uint index, IdedNonValueItemReferenceIdentifier listRid, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context);
    }
}
