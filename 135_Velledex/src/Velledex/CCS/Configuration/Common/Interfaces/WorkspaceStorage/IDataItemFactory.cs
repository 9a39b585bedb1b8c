using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage
{
    /// <summary>
    /// Factory for <see cref="IDataItem"/>.
    /// </summary>
    public interface IDataItemFactory
    { 
        /// <summary>
        /// Creates a new IDataItem object.
        /// </summary>
        /// <param name="itemType">DataType of Item</param>
        /// <param name="itemId">ItemId of Item</param>
        /// <param name="eddService">EddEngineProxy object</param>
        /// <param name="context">The call context object.</param>
        /// <param name="parentKeyElements">Key elements of the parent data item.</param>
        /// <returns>The new IDataItem object</returns>     
        IDataItem CreateDataItem(ItemTypeEnum itemType, uint itemId, IEddService eddService, CallHandleContext context, List<ReferenceIdentifierElement> parentKeyElements);
    }
}
