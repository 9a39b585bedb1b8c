/*
 * Converts a raw attribute value from the wrapper into its workspace form, for the attribute names
 * it reports handling.
 */
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System.Collections.Generic;


namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes
{
    public interface IAttributeValueResolver
    {
        IEnumerable<AttributeNameEnum> AttributeNames { get; }

        object ResolveAttributeValue(object eddWrapperAttributeValue);
    }
}
