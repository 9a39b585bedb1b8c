using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage
{
    /// <summary>
    /// Represents a Workspace storage
    /// </summary>
    public interface IWorkspaceStorage
    {
        /// <summary>
        /// Creates the <see cref="IDataItem"/> with the values belonging to the datatyped item
        /// </summary>
        /// <param name="systemId">The <see cref="SystemId"/> which is associated to the workspace the <see cref="IDataItem"/> resides in.</param>
        /// <param name="valueRid">The reference to the DataType item</param>
        /// <param name="dataSource">The <see cref="IDataSource"/> object to retrieve data from.</param>
        /// <param name="eddService">The <see cref="IEddService"/> object to retrieve data from.</param>
        /// <param name="context">The call context object.</param>
        /// <returns><see cref="IDataItem"/> that was created</returns>
        IDataItem Create(SystemId systemId, IdedItemReferenceIdentifier valueRid, IDataSource dataSource, IEddService eddService, CallHandleContext context);

        /// <summary>
        /// Creates the <see cref="IDataItem"/> with the values belonging to the given <see cref="SourceValue"/>
        /// </summary>
        /// <param name="systemId">The <see cref="SystemId"/> which is associated to the workspace the <see cref="IDataItem"/> resides in.</param>
        /// <param name="valueRid">The reference to the DataType item</param>
        /// <param name="dataSource">The <see cref="IDataSource"/> object to retrieve data from.</param>
        /// <param name="eddService">The <see cref="IEddService"/> object to retrieve data from.</param>
        /// <param name="context">The call context object.</param>
        /// <param name="sourceValue">The source values to build the data item from.</param>
        /// <returns><see cref="IDataItem"/> that was created</returns>
        IDataItem CreateWithValue(SystemId systemId, IdedItemReferenceIdentifier valueRid, IDataSource dataSource, IEddService eddService, CallHandleContext context, SourceValue sourceValue);

        /// <summary>
        /// Gets the specified <see cref="IVariable"/> contained in the workspace.
        /// If no <see cref="IVariable"/> exist, null is returned
        /// </summary>
        /// <param name="systemId">The <see cref="SystemId"/> which is associated to the workspace the Variable resides in.</param>
        /// <param name="valueRid">The Id of the <see cref="IVariable"/></param>
        /// <returns>Existing <see cref="IVariable"/> or null</returns>
        IDataItem Get(SystemId systemId, IdedItemReferenceIdentifier valueRid);

        /// <summary> 
        /// Removes the values associated with a value-type <see cref="IdedItemReferenceIdentifier"/> from the workspace data.
        /// </summary>
        /// <param name="valueRid">The Id of the variable to be removed.</param>
        /// <returns>
        /// True if a variable was removed from the workspace.
        /// False if variable was not found in the workspace and no data was removed.
        /// </returns>
        bool Remove(IdedItemReferenceIdentifier valueRid);

        /// <summary>
        /// Creates a new container object, if it does not already exist otherwise returns the existing one.
        /// </summary>
        /// <param name="systemId">System id of the system the list is a part of.</param>
        /// <param name="containerRid">Reference id of the container that is to be added or created.</param>
        /// <param name="dataSource">DataSource object.</param>
        /// <param name="eddService">EddService object.</param>
        /// <param name="context">Current call context.</param>
        /// <returns>Either created or already present IDataItem object.</returns>
        IDataItem CreateContainer(SystemId systemId, IdedNonValueItemReferenceIdentifier containerRid, IDataSource dataSource, IEddService eddService, CallHandleContext context);

        /// <summary>
        /// Gets the container.
        /// </summary>
        /// <param name="systemId">System id of the system the list is a part of.</param>
        /// <param name="containerRid">Reference id of the container object.</param>
        /// <returns>IDataItem object.</returns>
        IDataItem GetContainer(SystemId systemId, IdedNonValueItemReferenceIdentifier containerRid);

        /// <summary>
        /// Builds a list of values for all modified variables.
        /// </summary>
        /// <returns>List of KeyedValue with all modified variables</returns>
        List<KeyedValue> BuildModifiedKeyedValues();

        /// <summary>
        /// Discards all changes.   
        /// </summary>
        void DiscardChanges();

        /// <summary>
        ///  Gets the container all element Rids.
        /// </summary>
        /// <param name="systemId">The systemId for a certain system.</param>
        /// <param name="containerRid">The containerRid to process.</param>
        /// <param name="dataSource">The IDataSource object to use to get all element rids from.</param>
        /// <param name="eddService">The IEddService object to use to get all element rids from.</param>
        /// <param name="context">The call context object.</param>
        /// <returns>List of all element rids.</returns>
        IList<IdedValueItemReferenceIdentifier> GetContainerAllElementRids(SystemId systemId, IdedNonValueItemReferenceIdentifier containerRid, IDataSource dataSource, IEddService eddService, CallHandleContext context);

        /// <summary>
        /// Sets the <see cref="Quality"/> below
        /// </summary>
        /// <param name="systemId">The <see cref="SystemId"/> which is associated to the workspace the IDataItem resides in.</param>
        /// <param name="refId">Represents the refernce id.</param>
        /// <param name="exceptedParamRefIds">List of Parameter to be excepted.</param>
        /// <param name="quality">The quality to be set on below IVariable.</param>
        /// <returns>Changed variable collection.</returns>
        IEnumerable<IVariable> SetQualityBelow(SystemId systemId, ReferenceIdentifier refId, List<IdedValueItemReferenceIdentifier> exceptedParamRefIds, DataQuality quality);
        
        /// <summary>
        /// Validation of the variable value.
        /// </summary>
        /// <param name="referenceIdentifier">IdedValueItemReferenceIdentifier</param>
        /// <param name="value">Object</param>
        /// <param name="eddService">EddService</param>
        /// <param name="context">The call context object.</param>
        void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value,  IEddService eddService, CallHandleContext context);
    }
}
