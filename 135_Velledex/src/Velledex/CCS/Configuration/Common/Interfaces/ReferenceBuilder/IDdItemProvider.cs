using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder
{
    /// <summary>
    /// Provides an interface for building DdItem.
    /// </summary>
    public interface IDdItemProvider
    {
        /// <summary>
        /// Gets the supported ItemType from this IDdItemProvider.
        /// </summary>
        ItemTypeEnum ItemType { get; }

        /// <summary>
        /// Creates an DdItem by which method calls.
        /// </summary>
        /// <param name="eddServiceReference">The service reference of the edd.</param>
        /// <returns>DdItem</returns>
        DdItem CreateDdItem(EddServiceReference eddServiceReference);

        /// <summary>
        /// Creates an DdItemReferenceIdentifier.
        /// </summary>
        /// <param name="childAttributeAccessKey">ChildAttributeAccessKey for child.</param>
        /// <param name="parentReferenceIdentifier">ParentReferenceIdentifier for child.</param>
        /// <returns>Child DdItemReferenceIdentifier.</returns>
        DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(CompoundKey childAttributeAccessKey, ReferenceIdentifier parentReferenceIdentifier);
    }
}
