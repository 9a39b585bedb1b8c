using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage
{
    /// <summary>
    /// Interface for a data item in the <see cref="IWorkspaceStorage"/>.
    /// </summary>
    public interface IDataItem
    {
        /// <summary>
        /// Creates all <see cref="IVariable"/> and <see cref="IList"/> objects belonging to this IDataItem
        /// </summary>
        /// <param params="systemId">System this <see cref="IDataItem"/> is associated to.</param>
        /// <param params="startingKeyElements">Sequence of <see cref="ReferenceIdentifierElement"/>'s leading down to the current <see cref="IDataItem"/></param>
        /// <param params="eddService">The device edd service containing this <see cref="IDataItem"/></param>
        /// <param params="context">The call context object.</param>
        /// <returns><see cref="IDataItem"/></returns>
        IDataItem Create(SystemId systemId, List<ReferenceIdentifierElement> startingKeyElements, IEddService eddService, CallHandleContext context);

        /// <summary>
        /// Removes a <see cref="IDataItem"/> from the <see cref="IWorkspaceStorage"/>.
        /// </summary>
        /// <param name="keyElementList">List of <see cref="ReferenceIdentifierElement"/> that lead the the <see cref="IDataItem"/></param>
        /// <returns>Flag indiciating whether the <see cref="IDataItem"/> was previously present or not.</returns>
        bool Remove(List<ReferenceIdentifierElement> keyElementList);

        /// <summary>
        /// Gets a child <see cref="IDataItem"/> belonging to this <see cref="IDataItem"/> or creates a new one if it does not exist.
        /// Note that all <see cref="IDataItem"/>'s are only ever created with the <see cref="Create(SystemId, List{ReferenceIdentifierElement}, IEddService, CallHandleContext)"/>
        /// method, using this method is the only way to add new <see cref="IDataItem"/>'s to this object.
        /// </summary>
        /// <param name="systemId">System this <see cref="IDataItem"/> is associated to.</param>
        /// <param name="keyElementList">The Collection of <see cref="ReferenceIdentifierElement"/> between the original parent <see cref="IDataItem"/> to the child <see cref="IDataItem"/>.</param>
        /// <returns>Child <see cref="IDataItem"/> or null if it does not exist.</returns>
        IDataItem Get(SystemId systemId, List<ReferenceIdentifierElement> keyElementList);

        /// <summary>
        /// Builds a modification tree and returns the values belonging to this <see cref="IDataItem"/>
        /// </summary>
        /// <returns>Modified values</returns>
        List<KeyedValue> BuildModifiedKeyedValues();

        /// <summary>
        /// Builds a collection of <see cref="IdentifiedValue"/> objects representing all the listelements of a <see cref="IList"/> object.
        /// </summary>
        /// <param name="dataRid">The ReferenceIdentifier of the list</param>
        /// <param name="typeRid">The ReferenceIdentifier of the list type</param>
        /// <param name="dataSource">The IDataSource object to use to get all element rids from.</param>
        /// <param name="eddService">The IEddService object to use to get all element rids from.</param>
        /// <param name="wsStorage">object containing workspace data</param>
        /// <param name="systemId">Represents a SystemId to use.</param>
        /// <param name="context">The call context object.</param>
        /// <returns>Container rids</returns>
        IList<IdentifiedValue> BuildListElementRids(DdItemReferenceIdentifier dataRid, DdItemReferenceIdentifier typeRid, IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context);

        /// <summary>
        /// Gets the Reference and value to the child IDataItem referenced by the rid.
        /// </summary>
        /// <param name="rid">Reference to the child IDataItem</param>
        /// <param name="eddService">Edd service instance</param>
        /// <param name="wsStorage">object containing workspace data</param>
        /// <param name="systemId">System id</param>
        /// <param name="context">The call context object.</param>
        /// <returns>List of references and values to the child IDataItems.</returns>
        IList<IdentifiedValue> GetElementRids(DdItemReferenceIdentifier rid, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context);

        /// <summary>
        /// Builds a collection of <see cref="IdedValueItemReferenceIdentifier"/> objects representing all the container and valueitem elements of an <see cref="IDataItem"/> object.
        /// </summary>
        /// <param name="dataRid">The ReferenceIdentifier of the {@link IDataItem} object.</param>
        /// <param name="dataSource">The {@link IDataSource} object to use to get all element rids from.</param>
        /// <param name="eddService">The {@link IEddService} object to use to get all element rids from.</param>
        /// <param name="wsStorage">object containing workspace data</param>
        /// <param name="systemId">Represents a SystemId to use.</param>
        /// <param name="context">The call context object.</param>
        /// <returns>Reference identifiers</returns>
        IList<IdedValueItemReferenceIdentifier> BuildAllElementRids(DdItemReferenceIdentifier dataRid, IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context);

        /// <summary>
        /// Sets the <see cref="Quality"/> below
        /// </summary>
        /// <param params="exceptedParamRefIds">List of Parameter to be excepted.</param>
        /// <param params="quality"> The quality to be set on below IVariable.</param>
        /// <returns>Changed variable collection.</returns>
        IEnumerable<IVariable> SetQualityBelow(List<IdedValueItemReferenceIdentifier> exceptedParamRefIds, DataQuality quality);
    }
}
