/*
 * Creates an EddServiceWrapperReference for an identifier whose resolved item type is Variable,
 * Record or Array, and returns it as the interop WrapperReference. Any other type throws
 * ArgumentOutOfRangeException before a key path is built.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;

namespace Velledex.CCS.Configuration.EddWrapperSupport.WrapperReference
{
    public class EddServiceWrapperReferenceFactory:IEddServiceWrapperReferenceFactory
    {
        public EddWrapper.Interop.WrapperReference GetWrapperReferenceReplicator(DdItemReferenceIdentifier ddItemReferenceIdentifier)
        {
            EddWrapper.Interop.WrapperReference eddServiceTestWrapperReference = null;
            var eddServiceTestWrapperReferenceTemp=new EddServiceWrapperReference();
            switch (ddItemReferenceIdentifier.ResolvedItemType)
            {
                case ItemTypeEnum.Variable:
                case ItemTypeEnum.Record:
                case ItemTypeEnum.Array:
                    // A permitted type does not guarantee success: CreateWrapperReference still
                    // throws ArgumentException when the identifier is neither an
                    // IdedValueItemReferenceIdentifier nor an IDdAttributeAccessIdentifier.
                    eddServiceTestWrapperReferenceTemp.CreateWrapperReference(ddItemReferenceIdentifier);
                    eddServiceTestWrapperReference = eddServiceTestWrapperReferenceTemp;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return eddServiceTestWrapperReference;
        }
    }
}
