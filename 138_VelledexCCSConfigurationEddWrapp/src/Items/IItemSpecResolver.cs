/*
 * Builds the wrapper item spec for the item named by a DD item reference identifier.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.EddWrapper.Interop;


namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items
{
    public interface IItemSpecResolver
    {
        ItemSpec GetEddWrapperItemSpec(DdItemReferenceIdentifier ddItemReferenceIdentifier);
    }
}
