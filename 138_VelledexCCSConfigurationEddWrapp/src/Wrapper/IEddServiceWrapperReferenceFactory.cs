/*
 * Produces the wrapper reference for an item given by a DD item reference identifier.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper
{
    public interface IEddServiceWrapperReferenceFactory
    {
        WrapperReference GetWrapperReferenceReplicator(DdItemReferenceIdentifier ddItemReferenceIdentifier);
    }
}
