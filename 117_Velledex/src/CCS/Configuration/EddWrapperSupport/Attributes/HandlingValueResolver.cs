/*
 * Converts a wrapper handling bit set into AttributeHandlingEnum read and write flags by testing
 * each named WrapperHandlingEnumerations member against the input and OR-ing the mapped results;
 * it serves only the Handling attribute.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    public class HandlingValueResolver : IAttributeValueResolver
    {
        public IEnumerable<AttributeNameEnum> AttributeNames { get; private set; }

        /// <summary>
        /// Only HT_READ and HT_WRITE are mapped; any other nonzero member that overlaps the input
        /// makes GetHandling throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<WrapperHandlingEnumerations, AttributeHandlingEnum> Handlings = new Dictionary<WrapperHandlingEnumerations, AttributeHandlingEnum>
        {
            { WrapperHandlingEnumerations.HT_READ, AttributeHandlingEnum.Read },
            { WrapperHandlingEnumerations.HT_WRITE, AttributeHandlingEnum.Write },
        };

        public HandlingValueResolver()
        {
            AttributeNames = new List<AttributeNameEnum>() { AttributeNameEnum.Handling };
        }

        private AttributeHandlingEnum GetHandling(WrapperHandlingEnumerations wrapperHandling)
        {
            if (!Handlings.TryGetValue(wrapperHandling, out var handling))
            {
                throw new KeyNotFoundException(string.Format("Handling {0} not found", wrapperHandling));
            }

            return handling;
        }

        public object ResolveAttributeValue(object eddWrapperAttributeValue)
        {
            // An input with neither bit set yields AttributeHandlingEnum 0; HT_READ | HT_WRITE
            // resolves to Read | Write, provided no other member shares those bits.
            AttributeHandlingEnum result = 0;
            // Members are read from the enum type on every call, so adding a member to the wrapper
            // enum without a table entry makes any input that overlaps it throw.
            foreach (WrapperHandlingEnumerations wrapperHandling in typeof(WrapperHandlingEnumerations).GetEnumValues())
            {
                if (((WrapperHandlingEnumerations)eddWrapperAttributeValue & wrapperHandling) != 0)
                {
                    AttributeHandlingEnum velranexHandling = GetHandling(wrapperHandling);
                    result |= velranexHandling;
                }
            }
            return result;
        }
    }
}
