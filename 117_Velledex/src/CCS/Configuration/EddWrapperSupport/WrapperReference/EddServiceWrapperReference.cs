/*
 * Turns a DdItemReferenceIdentifier into the flat key path that the interop wrapper reads.
 * CreateWrapperReference stores the resolved item type and a filtered copy of the identifier's key
 * elements. The count and row getters then index that list and translate each ItemTypeEnum to the
 * interop ItemType through an EddWrapperItemTypeResolver. CreateWrapperReference must run first,
 * because until then KeyElements is null and the getters throw. The feature methods report no
 * features for any input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;

namespace Velledex.CCS.Configuration.EddWrapperSupport.WrapperReference
{
    public class EddServiceWrapperReference : IEddServiceWrapperReference
    {
        private ItemTypeEnum ResolvedItemType { get; set; }
        /// <summary>
        /// ToList makes a new list, so the RemoveAt calls below change only this copy and not the
        /// identifier's key.
        /// </summary>
        private List<ReferenceIdentifierElement> KeyElements { get; set; }
        private readonly IEddWrapperItemTypeResolver _eddWrapperItemTypeResolver = new EddWrapperItemTypeResolver();

        public void CreateWrapperReference(DdItemReferenceIdentifier ddItemReferenceIdentifier)
        {
            ResolvedItemType = ddItemReferenceIdentifier.ResolvedItemType;
            // This cast is checked before the attribute-access cast, so an identifier that is both
            // uses its value access key.
            IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier =
                ddItemReferenceIdentifier as IdedValueItemReferenceIdentifier;
            var ddValueItemAccessReferenceIdentifier = ddItemReferenceIdentifier as IDdAttributeAccessIdentifier;
            int i;
            if (idedValueItemReferenceIdentifier != null)
            {
                KeyElements = idedValueItemReferenceIdentifier.ValueAccessKey.KeyElements.ToList();
            }
            else if (ddValueItemAccessReferenceIdentifier != null)
            {
                KeyElements = ddValueItemAccessReferenceIdentifier.AttributeAccessKey.KeyElements.ToList();
            }
            else
            {
                throw new ArgumentException(
                    "ddItemReferenceIdentifier is not IdedValueItemReferenceIdentifier or IDdAttributeAccessIdentifier.");
            }
            // Aggregate and AttributeAccess elements, and an FF parameter's block elements (the
            // engine is given the block as its instance), are dropped from the path sent to the
            // interpreter.
            for (i = 0; i < KeyElements.Count; i++)
            {
                if (KeyElements[i].ItemType==ItemTypeEnum.Aggregate ||
                    KeyElements[i].ItemType==ItemTypeEnum.AttributeAccess ||
                    KeyElements[i].ItemType==ItemTypeEnum.Block ||
                    KeyElements[i].ItemType==ItemTypeEnum.BlockIndex)
                {
                    KeyElements.RemoveAt(i);
                    // Setting i to -1 restarts the scan at index 0 after the loop's increment. For
                    // example, types [Block, BlockIndex, Variable] become [BlockIndex, Variable]
                    // and then [Variable], and the remaining elements keep their order.
                    i = -1;
                }
            }
        }

        public ItemType GetResolvedItemType()
        {
            return _eddWrapperItemTypeResolver.ResolveEddWrapperItemType(ResolvedItemType);
        }

        public uint GetReferenceKeyCount()
        {
            return Convert.ToUInt32(KeyElements.Count());
        }

        /// <summary>
        /// nIndex must be below GetReferenceKeyCount(); a larger value makes ElementAt throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void GetReferenceKeyRow(uint nIndex, out uint itemId, out ItemType type)
        {
            itemId = KeyElements.ElementAt(Convert.ToInt32(nIndex)).ItemId;
            ItemTypeEnum itemType = KeyElements.ElementAt(Convert.ToInt32(nIndex)).ItemType;
            type = _eddWrapperItemTypeResolver.ResolveEddWrapperItemType(itemType);
        }

        /// <summary>
        /// With zero rows, callers that loop over GetFeatureRow never call it; GetFeature likewise
        /// reports 0 with a null value.
        /// </summary>
        public uint GetFeatureRowCount()
        {
            return 0;
        }

        public void GetFeatureRow(uint nIndex, out WrapperFeatureTypeEnum featureType, out WrapperValueArgument value,
                                  out int defined)
        {
            featureType = new WrapperFeatureTypeEnum();
            value = null;
            defined = 0;
        }

        public int GetFeature(WrapperFeatureTypeEnum featureType, out WrapperValueArgument value)
        {
            value = null;
            return 0;
        }
    }
}
