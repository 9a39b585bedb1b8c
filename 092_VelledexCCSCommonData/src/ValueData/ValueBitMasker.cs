/*
 * Reduces a value to a single bit when its access key ends in a bit element, and otherwise returns
 * the value unchanged.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using System;
using System.Linq;

namespace Velledex.CCS.Common.Data.ValueData
{
    public class ValueBitMasker
    {
        public object MaskBitIfNecessary(IdedValueItemReferenceIdentifier referenceIdentifier, object variableValue)
        {
            if (referenceIdentifier.ValueAccessKey.KeyElements.Last().ItemType == ItemTypeEnum.Bit)
            {
                var bitMask = referenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId;
                var nValue = Convert.ToUInt32(variableValue);

                // The last key element's ItemId is the mask. For example, mask 4 against value 6
                // gives 4, so the result is 1u, and against value 3 it gives 0, so 0u. KeyElements
                // must not be empty.
                return ((bitMask &= nValue) == 0) ? 0u : 1u;
            }

            return variableValue;
        }
    }
}
